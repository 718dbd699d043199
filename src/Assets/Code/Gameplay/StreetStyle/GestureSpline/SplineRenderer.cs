/*
 * Runs one traced gesture along a spline: a coroutine started in Awake moves through the
 * TraceState phases over time, and LateUpdate reads the resulting state each frame. Each frame it
 * places the target and head objects, sends the visible range and colors to the arrow material,
 * and scores the touch. The coroutine and the per-frame updates share stateTime, the
 * start/end/lose offsets, and the color and scale fields. updateScore can switch m_TraceState from
 * WAIT_FOR_INPUT to ACTION, and that switch is what ends the coroutine's wait loops. Start builds
 * the arrow mesh, target and head, and each initializer returns early if its object already
 * exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Easing;

public class SplineRenderer : MonoBehaviour 
{
	/// <summary>
	/// updateScore multiplies the touch radius by this, so a touch still counts as on target at 1.5
	/// times the target's half-size plus tolerance.
	/// </summary>
	protected const float TOUCH_AREA_RATIO = 1.5f;
	private const float TOUCH_TOLERANCE = 0.01f;
	/// <summary>
	/// During ACTION this is divided by m_Data.m_ActionDuration and subtracted from startOffset to
	/// give loseOffset, so the arrow's lower visible V trails just behind the target.
	/// </summary>
	private const float LANGOLIER_OFFSET_IN_SECONDS = 0.1f;
	/// <summary>
	/// TryToAdvance can pull stateTime back by at most this many seconds per call, which limits how
	/// far one frame can jump the target forward.
	/// </summary>
	private const float MAX_ADVANCE = 0.3f;
	private const float ADVANCE_OFFSET = 0.05f;
	
	public float m_TimeOffset = 0.0f;
	private MeshRenderer m_MeshRenderer;
	private MeshRenderer m_TargetMeshRenderer;
	private MeshRenderer m_HeadMeshRenderer;
	private LagTouchPoint _lagTouchPoint;
	
	/// <summary>
	/// Added lazily to m_Target on first use, so using it before initializeTarget has created
	/// m_Target calls AddComponent on a null reference.
	/// </summary>
	private LagTouchPoint lagTouchPoint
	{
		get
		{
			if (_lagTouchPoint == null)
			{
				_lagTouchPoint = m_Target.AddComponent<LagTouchPoint>();
			}
			return _lagTouchPoint;
		}
	}
	
	public SplineData m_Data;
	public float m_TransparentDuration = 1.0f;
	public float m_ShowDuration = 1.0f;
	public float m_ActionDuration = 1.0f;
	public float m_PrepareDuration = 0.5f;
	
	private ParticleSystem m_TargetSparks = null;
	
	public float m_AnimatedTriDensity = 1.0f;
	public float m_AnimatedTriSpeed = 1.0f;
	
	private GameObject m_Target;
	private GameObject m_Head;
	
	private readonly Color TRANSPARENT = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	private readonly Color SEMI_TRANSPARENT = new Color(1.0f, 1.0f, 1.0f, 0.3f);
	
	private float startOffset = 0.0f;
	private float m_AnimatedTriUVOffset = 0.0f;
	
	/// <summary>
	/// Read-through views of m_Data. updateTargetPos treats m_SegmentsLength[i] divided by the
	/// total as the 0..1 fraction of the spline reached at point i.
	/// </summary>
	private Vector3[] m_Segments {get { return m_Data.m_Segments; } }
	private float m_TotalSegmentsLength { get { return m_Data.m_TotalSegmentsLength; } }
	private float[] m_SegmentsLength { get { return m_Data.m_SegmentsLength; } }
	
	private Color m_HeadColor = Color.white;
	private Color m_TargetColor = Color.white;
	private Color m_ArrowColor = Color.white;
	
	private float timeConnected = 0.0f;
	private float timeTotal = 0.0f;
	public float m_PossiblePoints = 100.0f;
	
	private Vector3 m_TargetPos;
	private float m_TargetScale;
	
	private Vector3 m_HeadPos;
	private Quaternion m_HeadRot;
	
	/// <summary>
	/// Sent to the arrow material as _MinV and _MaxV every frame; runGesture animates them to
	/// reveal and then consume the arrow.
	/// </summary>
	private float loseOffset = -1.0f;
	private float endOffset = 1.0f;
	
	private bool m_UseTouchWaitState = false;
	private bool m_UseAsLaunchGesture = false;
	
	/// <summary>
	/// runGesture walks these in declaration order. WAIT_FOR_INPUT is entered only in touch-wait or
	/// launch mode, and FAIL only when the launch countdown runs out.
	/// </summary>
	enum TraceState
	{
		WAIT = 0,
		HINT,
		ENTER,
		PREPARE,
		WAIT_FOR_INPUT,
		ACTION,
		FAIL,
		DONE
	}
	
	TraceState m_TraceState = TraceState.WAIT;
	
	/// <summary>
	/// The coroutine runs here up to its first yield, before Start has built the target; its HINT
	/// loop is a do-while, so m_Target is first used at least one frame later.
	/// </summary>
	void Awake ()
	{
		m_TraceState = TraceState.WAIT;
		StartCoroutine(runGesture());
	}
	
	void Start()
	{
		initializeMesh();
		initializeTarget();
		initializeHead();
	}
	
	void initializeMesh()
	{
		if (m_MeshRenderer != null) return;
		
		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		if (meshFilter == null)
			meshFilter = gameObject.AddComponent<MeshFilter>();
		
		m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
		if (m_MeshRenderer == null)
			m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
		
		// The material is copied so the per-instance SetFloat and color changes leave the shared
		// asset alone; OnDestroy destroys this copy.
		m_MeshRenderer.sharedMaterial = new Material(m_Data.m_ArrowMaterial);		
		meshFilter.sharedMesh = m_Data.m_ArrowMesh;
	}
	
	public bool isDone()
	{
		return (m_TraceState == TraceState.DONE);
	}
	
	public void WaitUntilTouch()
	{
		m_UseTouchWaitState = true;
	}
	
	public void UseAsLaunchGesture()
	{
		m_UseAsLaunchGesture = true;
	}
	
	public bool WaitingForTouch()
	{
		return m_UseTouchWaitState;
	}
	
	public Vector3 getTargetPos()
	{
		if (m_Target == null)
		{
			return Vector3.zero;
		}
		return m_Target.transform.position;
	}
	
	/// <summary>
	/// The target exists only if StreetStyleState is active and SSAnimationPlayer has an instance;
	/// otherwise m_Target stays null and every target-related step below skips itself.
	/// </summary>
	void initializeTarget()
	{
		if (!StreetStyleState.IsStateActive())
			return;
		
		if (m_Target != null) return;
		
		if (SSAnimationPlayer.Instance == null)
			return;
		
		m_Target = GameObject.Instantiate(SSAnimationPlayer.Instance.GetThumbTargetPrefab()) as GameObject;
		if (m_Target == null) return;
		
		m_TargetMeshRenderer = m_Target.GetComponent<MeshRenderer>();
		
		m_Target.transform.parent = transform;
		m_TargetColor = TRANSPARENT;
		m_TargetScale = 0.0f;
		
		CheckTargetSparks();
	}
	
	void initializeHead()
	{
		if (m_Head != null) return;
		
		m_Head = new GameObject("head");
		m_Head.AddComponent<MeshFilter>();
		m_HeadMeshRenderer = m_Head.AddComponent<MeshRenderer>();
		m_HeadMeshRenderer.sharedMaterial = new Material(m_Data.m_HeadMaterial);
		
		m_Head.GetComponent<MeshFilter>().sharedMesh = m_Data.m_HeadMesh;
		
		m_Head.transform.parent = transform;
		m_HeadColor = TRANSPARENT;
	}
	
	void LateUpdate()
	{
		if (!StreetStyleState.IsStateActive())
			return;
		
		updateArrow();
		updateTargetPos();
		updateScore();
		updateAnimatedTris();
		updateColor();
	}
	
	/// <summary>
	/// Retries the child lookup on each call until the sparks are found, then uses the cached
	/// system; the result tells callers whether it is safe to set emission.
	/// </summary>
	private bool CheckTargetSparks()
	{
		if (m_TargetSparks == null && m_Target != null)
		{
			GameObject sparkObj = m_Target.FindChildByName("Sparks");
			if (sparkObj != null)
			{
				m_TargetSparks = sparkObj.GetComponent<ParticleSystem>();
			}
		}
		return (m_TargetSparks != null);
	}
	
	private float GetDistance ()
	{
		Vector3 splinePosition = m_Data.closestPointOnSpline(lagTouchPoint.GetTouchPoint());
		return lagTouchPoint.GetDistanceToTouch();
	}
	
	private float stateTime = 0.0f;
	private bool m_bSoundLooping = false;
	private bool m_bColorFetched = false;
	
	private void SoundSetActive (bool bActive)
	{
		// Issues play or stop only when the state actually changes, so calling this every frame
		// does not restart the loop.
		if (m_bSoundLooping != bActive)
		{
			if(bActive)
			{
				StreetStyle.ssound.PlayLooped("CurveLoop");
			}
			else
			{
				StreetStyle.ssound.Stop("CurveLoop");
			}
			m_bSoundLooping = bActive;
		}
	}
	
	/// <summary>
	/// Moves stateTime earlier so that startOffset, which is (Time.time -
	/// stateTime)/m_ActionDuration, jumps toward the touch position but never moves back. Example:
	/// action 1s, touch at t 0.6, now 10, stateTime 9.8 (startOffset 0.2). Desired is 9.45, clamped
	/// to 9.5, so startOffset becomes 0.5.
	/// </summary>
	bool TryToAdvance()
	{
		float offset = m_Data.closestTOnSpline(transform.InverseTransformPoint(lagTouchPoint.GetTouchPoint()));
		float desiredStateTime = Time.time - m_ActionDuration*offset + ADVANCE_OFFSET;
		if (desiredStateTime < stateTime)
		{
			stateTime = Mathf.Max(desiredStateTime, stateTime - MAX_ADVANCE);
			return true;
		}
		return false;
	}
	
	Color m_Yellow = Color.white;
	Color m_Green = Color.white;
	
	private void updateScore()
	{
		// The gradient is read once: its 1.0 end is used as the off-target color and its 0.0 end
		// as the on-target color.
		if (!m_bColorFetched)
		{
			m_Yellow = SSColorManager.Master.m_GestureTarget.Evaluate(1.0f);
			m_Green = SSColorManager.Master.m_GestureTarget.Evaluate(0.0f);
			m_bColorFetched = true;
		}
		
		m_TargetColor = m_Yellow;
		
		// A touch inside the radius switches the state to ACTION, which the coroutine's wait loop
		// is polling for.
		if (m_TraceState == TraceState.WAIT_FOR_INPUT && m_Target != null)
		{
			float distance = GetDistance();
		
			// The radius follows the target's animated scale. Example: start radius 0.4 at scale 1
			// gives 0.21, and with the 1.5 ratio the threshold is 0.315.
			float radius = m_Data.m_TargetStartRadius * m_TargetScale * 0.5f + TOUCH_TOLERANCE;
			if (distance <= radius*TOUCH_AREA_RATIO)
			{
				m_TraceState = TraceState.ACTION;
			}
		}
		else if (m_TraceState == TraceState.ACTION && m_Target != null)
		{
			Camera cam = SSGestureManager.GestureCam;
			if (cam != null)
			{
				cam = null;
			}
			// timeTotal grows on every ACTION frame, but timeConnected grows only while the touch
			// is in range; getScore uses their ratio.
			timeTotal += Time.deltaTime;
			
			float multFactor;
			float distance = GetDistance();
		
			float radius = m_Data.m_TargetStartRadius * m_TargetScale * 0.5f + TOUCH_TOLERANCE;
			if (distance <= radius*TOUCH_AREA_RATIO)
			{
				TryToAdvance();
				
				timeConnected += Time.deltaTime;
				
				m_TargetColor = m_Green;
				multFactor = 1.0f;
				
				SoundSetActive(true);
			}
			else
			{
				multFactor = 0.0f;
				SoundSetActive(false);
			}
			
			if (CheckTargetSparks())
			{
				// Sparks emit only while the touch is on target, and never on low-end assets.
				m_TargetSparks.emissionRate = (GameManager.UseLowEndAssets() ? 0.0f : multFactor*20.0f);
				m_TargetSparks.startSize = multFactor*0.9f;
			}
		}
		else
		{
			// In any state other than WAIT_FOR_INPUT or ACTION, sparks are silenced.
			if (CheckTargetSparks())
			{
				m_TargetSparks.emissionRate = 0.0f;
			}
		}
	}
	
	private void updateArrow()
	{
		if (m_MeshRenderer != null)
		{
			m_MeshRenderer.sharedMaterial.SetFloat("_MaxV", endOffset);
			m_MeshRenderer.sharedMaterial.SetFloat("_MinV", loseOffset);
			m_MeshRenderer.sharedMaterial.SetFloat("_Fade", m_ActionDuration * 6.0f);
		}
	}
	
	private void updateAnimatedTris()
	{
		if (m_Data == null)
			return;
			
		// The number of animated tris scales with the spline's length over its half-width.
		// Example: length 3, half-width 0.25, density 1 gives 12.
		float density = m_Data.m_TotalSegmentsLength * m_AnimatedTriDensity / m_Data.m_HalfWidth;
		
		// The shader receives the negated offset from before this frame's increment; the increment
		// is scaled by 1/m_ActionDuration, so shorter gestures scroll faster.
		float deltaUV = -m_AnimatedTriUVOffset;
		m_AnimatedTriUVOffset += m_AnimatedTriSpeed * density * Time.deltaTime / m_ActionDuration;
		
		if (m_MeshRenderer != null)
		{ 
			m_MeshRenderer.sharedMaterial.SetFloat("_SecondMatrix5", density);
			m_MeshRenderer.sharedMaterial.SetFloat("_SecondMatrix13", deltaUV);
		}
	}
	
	private void resetScore ()
	{
		timeConnected = 0.0f;
		timeTotal = 0.0f;
	}
	
	public float getScore ()
	{
		// Returns zero until an ACTION frame has run, which also avoids dividing by zero. Example:
		// 0.8s connected out of 1.0s gives 80 of 100 points.
		if (timeTotal == 0.0f) return 0.0f;
		return m_PossiblePoints * (timeConnected / timeTotal);
	}
	
	/// <summary>
	/// Each phase measures from stateTime and then adds its own duration to it, instead of
	/// resetting to Time.time, so frame overshoot does not pile up between the timed phases.
	/// </summary>
	IEnumerator runGesture()
	{
		m_TraceState = TraceState.WAIT;
		
		loseOffset = -1.0f;
		startOffset = 0.0f;
		endOffset = 0.0f;
		// A positive m_TimeOffset delays the end of the hint phase by that many seconds.
		float startTime = Time.time + m_TimeOffset;
		
		stateTime = startTime;
		StreetStyle.ssound.Play("CurveShow");
		
		m_TraceState = TraceState.HINT;
		m_ArrowColor = SEMI_TRANSPARENT;
		m_TargetColor = TRANSPARENT;
		m_TargetScale = 0.0f;
		m_HeadColor = SEMI_TRANSPARENT;
		startOffset = 0.0f;
		endOffset = 1.0f;
		do
		{
			yield return null;
		}
		while (Time.time - stateTime < m_TransparentDuration);
		
		m_TraceState = TraceState.ENTER;
		stateTime += m_TransparentDuration;
		endOffset = 1.0f;
		m_ArrowColor = Color.white;
		m_TargetColor = TRANSPARENT;
		m_TargetScale = 0.0f;
		m_HeadColor = Color.white;
		while (Time.time - stateTime < m_ShowDuration)
		{
			// The cubic ease grows endOffset from 0 to 1, revealing the arrow; during ENTER,
			// updateTargetPos moves the head to the endOffset point.
			endOffset = Easing.Cubic.easeIn((Time.time - stateTime) / m_ShowDuration);
			yield return null;
		}
		
		m_TraceState = TraceState.PREPARE;
		SSGestureManager.RegisterSparkleMagnet(m_Target, m_ActionDuration + m_PrepareDuration);
		stateTime += m_ShowDuration;
		endOffset = 1.0f;
		while (Time.time - stateTime < m_PrepareDuration)
		{
			m_TargetColor = new Color(m_TargetColor.r, m_TargetColor.g, m_TargetColor.b, 
				Tweens.rpElasticEaseOut((Time.time - stateTime) / m_PrepareDuration)
			);
			m_TargetScale = Tweens.rpElasticEaseOut((Time.time - stateTime) / m_PrepareDuration);
			yield return null;
		}
		
		// Snaps to the final alpha and scale, because the loop can exit before its eased input
		// reaches 1.
		m_TargetColor = new Color(m_TargetColor.r, m_TargetColor.g, m_TargetColor.b, 1.0f);
		m_TargetScale = 1.0f;
		stateTime += m_PrepareDuration;
		
		// There are three paths: touch-wait blocks until updateScore switches to ACTION; launch
		// mode waits in slowed time and fails on timeout; otherwise ACTION starts at once. Both
		// wait paths restart stateTime from the current time.
		if (m_UseTouchWaitState)
		{
			m_TraceState = TraceState.WAIT_FOR_INPUT;
			while (m_TraceState == TraceState.WAIT_FOR_INPUT)
			{
				yield return null;
			}
			SSGestureManager.Instance.SetWaitFlag(false);
			m_UseTouchWaitState = false;
			stateTime = Time.time;
		}
		else if (m_UseAsLaunchGesture)
		{
			StreetStyleVariables data = StreetStyleVariables.Instance;
			// The countdown uses real time because timeScale is lowered. Both the timeScale and
			// the target shrink are reapplied only on frames where StreetStyleState is on top.
			// Example: 2s length, 0.5s counted, scale 0.75.
			float lastTime = Time.realtimeSinceStartup;
			float countingTime = 0.0f;
			m_TraceState = TraceState.WAIT_FOR_INPUT;
			Time.timeScale = data.m_BulletTimeRate;
			while (m_TraceState == TraceState.WAIT_FOR_INPUT && countingTime < data.m_BulletTimeLength)
			{
				yield return null;
				if (GameStateManager.Instance.isStateOnTop(StreetStyleState.Instance))
				{
					Time.timeScale = data.m_BulletTimeRate;
					countingTime += Time.realtimeSinceStartup - lastTime;
					lastTime = Time.realtimeSinceStartup;
					m_TargetScale = 1.0f - countingTime / data.m_BulletTimeLength;
				}
			}
			// Normal speed is restored whether the touch came or the time ran out.
			Time.timeScale = 1.0f;
			if (m_TraceState == TraceState.WAIT_FOR_INPUT)
			{
				m_TraceState = TraceState.FAIL;
				stateTime = Time.time;
				SSGestureManager.Instance.FlubCombo();
			}
			else
			{
				m_TargetScale = 1.0f;
				stateTime = Time.time;
			}
		}
		if (m_TraceState != TraceState.FAIL)
		{
			StreetStyle.ssound.Play("CurveDraw");
			m_TraceState = TraceState.ACTION;
			resetScore();
			// startOffset runs from 0 to 1 over m_ActionDuration, and reaches 1 sooner if
			// TryToAdvance has pulled stateTime back. Example: with m_Data.m_ActionDuration 1 and
			// startOffset 0.5, loseOffset is 0.4.
			while (Time.time - stateTime < m_ActionDuration)
			{
				startOffset = (Time.time - stateTime) / m_ActionDuration;
				loseOffset = Mathf.Clamp01(startOffset - LANGOLIER_OFFSET_IN_SECONDS/m_Data.m_ActionDuration);
				yield return null;
			}
			
			SSGestureManager.UnregisterSparkleMagnet(m_Target);
			SoundSetActive(false);
		}
		
		// The FAIL path also ends here, so isDone reports true after a timeout as well.
		m_TraceState = TraceState.DONE;
		
		m_TargetColor = TRANSPARENT;
		m_TargetScale = 0.0f;
	}
	
	/// <summary>
	/// Adds the transform's position only, with no rotation or scale, to the first local segment
	/// point.
	/// </summary>
	public Vector3 GetStartPosition()
	{
		return m_Data.m_Segments[0] + transform.position;
	}
	
	public Vector3 GetEndPosition()
	{
		return m_Data.m_Segments[m_Data.m_Segments.Length - 1] + transform.position;
	}
	
	/// <summary>
	/// Assumes at least two segment points, since len - 2 is indexed. Interpolation example:
	/// cumulative lengths 0, 1, 3 and offset 0.5. Point 2 is the first to reach 0.5 (3/3), and
	/// ratio (0.5 - 0.333)/0.667 = 0.25 puts the point a quarter of the way from point 1 to point
	/// 2.
	/// </summary>
	private void updateTargetPos ()
	{
		int len = m_Segments.Length;
		switch(m_TraceState)
		{
		case TraceState.WAIT:
		case TraceState.ENTER:
		case TraceState.PREPARE:
			// While the arrow is revealed, the target waits at the first point and the head tracks
			// endOffset.
			m_TargetPos = m_Segments[0];
			
			for (int i = 1; i < len; ++i)
			{
				if (m_SegmentsLength[i] / m_TotalSegmentsLength >= endOffset)
				{
					float ratio = (endOffset - m_SegmentsLength[i - 1] / m_TotalSegmentsLength)/((m_SegmentsLength[i] - m_SegmentsLength[i - 1]) / m_TotalSegmentsLength);
					m_HeadPos = ratio*(m_Segments[i]) + (1-ratio)*(m_Segments[i-1]);
					m_HeadRot = Quaternion.FromToRotation(Vector3.up, m_Segments[i] - m_Segments[i - 1]);
					break;
				}
			}
			break;
		case TraceState.ACTION:
			// While tracing, the target tracks startOffset and the head rests on the last point,
			// aimed along the final segment.
			for (int i = 1; i < len; ++i)
			{
				if (m_SegmentsLength[i] / m_TotalSegmentsLength >= startOffset)
				{
					float ratio = (startOffset - m_SegmentsLength[i - 1] / m_TotalSegmentsLength)/((m_SegmentsLength[i] - m_SegmentsLength[i - 1]) / m_TotalSegmentsLength);
					m_TargetPos = ratio*(m_Segments[i]) + (1-ratio)*(m_Segments[i-1]);
					break;
				}
			}
			m_HeadPos = m_Segments[len - 1];
			m_HeadRot = Quaternion.FromToRotation(Vector3.up, m_Segments[len - 1] - m_Segments[len - 2]);
			break;
		case TraceState.HINT:
		case TraceState.DONE:
			m_TargetPos = m_Segments[len - 1];
			m_HeadPos = m_Segments[len - 1];
			m_HeadRot = Quaternion.FromToRotation(Vector3.up, m_Segments[len - 1] - m_Segments[len - 2]);
			break;
		}
		if(m_Target != null)
		{
			// The target is moved 2 units along negative z from the spline and scaled in x and y
			// by its radius times the animated scale.
			m_Target.transform.position = m_TargetPos + transform.position - Vector3.forward * 2.0f;
			m_Target.transform.localScale = new Vector3(m_Data.m_TargetStartRadius * m_TargetScale,
			                                            m_Data.m_TargetStartRadius * m_TargetScale, 1.0f);
		}	
		
		if(m_Head != null)
		{
			m_Head.transform.position = m_HeadPos + transform.position;
			m_Head.transform.localRotation = m_HeadRot;
			m_Head.transform.localScale = new Vector3(m_Data.m_HalfWidth, m_Data.m_HalfWidth, 1.0f);
		}
	}
	
	private void updateColor ()
	{
		Color intensity = Color.white;
		
		if (m_HeadMeshRenderer != null)
			m_HeadMeshRenderer.sharedMaterial.color = intensity * m_HeadColor;
		
		// Renderer.material gives the target its own material instance, unlike the shared copies
		// used for the head and arrow.
		if (m_TargetMeshRenderer != null)
			m_TargetMeshRenderer.material.color = m_TargetColor;
		
		if(m_MeshRenderer != null)
		{
			Color mainColor = intensity * m_ArrowColor;
			m_MeshRenderer.sharedMaterial.color = mainColor;
			
			// The second color is the main color with hue shifted 30 degrees and saturation and
			// value cut to 60%; it is opaque only in ACTION, so this layer shows only while
			// tracing.
			ColorHSV ch = mainColor.ToHSV();
			ch.ShiftHue(30.0f);
			ch.s *= 0.6f;
			ch.v *= 0.6f;
			Color mixColor = ch.ToRGB();
			
			if(m_TraceState == TraceState.ACTION)
				mixColor.a = 1.0f;
			else
				mixColor.a = 0.0f;
			m_MeshRenderer.sharedMaterial.SetColor("_SecondColor", mixColor);
		}
	}
	
	protected void OnDestroy ()
	{
		// Destroys the two material copies made in initializeMesh and initializeHead.
		if (m_MeshRenderer != null)
			Destroy(m_MeshRenderer.sharedMaterial);
		if (m_HeadMeshRenderer != null)
			Destroy(m_HeadMeshRenderer.sharedMaterial);
		m_MeshRenderer = m_TargetMeshRenderer = m_HeadMeshRenderer = null;
		_lagTouchPoint = null;
		m_Data = null;
		m_TargetSparks = null;
		m_Target = null;
		m_Head = null;
	}
}
