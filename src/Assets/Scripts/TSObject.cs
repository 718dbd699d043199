/*
 * Base for objects touched through a projection camera: StartTouch, ContinueTouch and EndTouch
 * forward screen positions to overridable hooks, and the last position is kept so drags get a
 * delta. Reset runs each time the object is enabled.
 */
using UnityEngine;

public class TSObject : RBObject
{
	[HideInInspector]
	public Camera	m_ProjectionCamera = null;

	public Vector2 m_TouchArea;

	Vector2 lastScreenPos = new Vector2();

	public virtual void Reset()
	{
	}

	void OnEnable()
	{
		Reset();
	}
	
	protected virtual void OnProjectionTouchedStart(Vector2 screenPos)
	{
	}

	protected virtual void OnProjectionTouchDrag(Vector2 screenPos, Vector2 deltaPos)
	{
	}

	protected virtual void OnProjectionTouchEnd(Vector2 screenPos)
	{
	}

	public void StartTouch(Vector2 screenPos)
	{
		OnProjectionTouchedStart(screenPos);
		lastScreenPos = screenPos;
	}
	
	public void ContinueTouch(Vector2 screenPos)
	{
		// The delta is measured from the previous StartTouch or ContinueTouch position, or from
		// (0,0) before any touch.
		OnProjectionTouchDrag(screenPos, screenPos - lastScreenPos);
		lastScreenPos = screenPos;
	}

	public void EndTouch(Vector2 screenPos)
	{
		OnProjectionTouchEnd(screenPos);
	}

	protected override void OnDestroy()
	{
		m_ProjectionCamera = null;

		base.OnDestroy();
	}
};
