/*
 * Swings a camera up and down around its parent. OnPlay fixes a random yaw and distance scale into
 * a starting offset, picks a signed spin speed and a start pitch, and caches the object returned
 * by Guy. UpdateCamera advances the pitch by speed times frame time. EvaluateCamera tilts the
 * offset about world X and aims the camera at the cached object.
 */
using System;
using UnityEngine;


public class SSCameraVert : SSCameraBase {
	const float m_VVZoom = 1.0f;
	float m_CurrentAngle;
	float m_AutoRotate;
	GameObject guy;

	public float m_LeftCameraLimit   = -90.0f;
	public float m_RightCameraLimit  =  90.0f;
	public float m_TopCameraLimit    =  10.0f;
	public float m_BottomCameraLimit = -10.0f;
	public float m_CloseCameraLimit  =   0.9f;
	public float m_FarCameraLimit    =   1.1f;

	public bool m_UpClockwiseSpin       = true;
	public bool m_DownClockwiseSpin     = true;
	public float m_MinSpinSpeed  = 10.0f;
	public float m_MaxSpinSpeed  = 20.0f;

	protected Vector3 m_StartDisplacement = Vector3.zero;
	protected Quaternion m_StartRotation = Quaternion.identity;

	// -----------------------------------------------------------------
	// SSCameraBase implementation
	// -----------------------------------------------------------------
	protected override void UpdateCamera() {
		m_CurrentAngle += Time.deltaTime * m_AutoRotate;
	}
	protected override void OnPlay() {
		// select new random rotation
		float theta = UnityEngine.Random.Range( -m_RightCameraLimit,  -m_LeftCameraLimit); // yaw
		float distanceScale = UnityEngine.Random.Range(m_CloseCameraLimit, m_FarCameraLimit); // distance change

		m_AutoRotate = UnityEngine.Random.Range(m_MinSpinSpeed, m_MaxSpinSpeed);
		if( m_UpClockwiseSpin )
			if( !m_DownClockwiseSpin || UnityEngine.Random.Range(0,2)==0)
				m_AutoRotate *= -1;
		
		Vector3 disp = transform.position - this.Parent().transform.position;
		disp *= distanceScale;

		Quaternion rot = Quaternion.Euler(0, theta, 0);
		m_StartDisplacement = rot * ( disp );
		m_StartRotation = rot * transform.rotation;
		
		m_CurrentAngle = UnityEngine.Random.Range(m_BottomCameraLimit, m_TopCameraLimit);
		float remaining = RemainingDuration();
		// Keeps the pitch sweep over the remaining duration inside the bottom and top limits.
		// Example: speed 15, remaining 1, start 5 gives 5 + 15 = 20 > 10, so the start becomes 10
		// - 15 = -5. A sweep wider than the range moves the start below the bottom limit.
		if( m_AutoRotate < 0.0f ) {
			if( m_CurrentAngle + m_AutoRotate*RemainingDuration() < m_BottomCameraLimit )
				m_CurrentAngle = m_BottomCameraLimit + -m_AutoRotate*remaining;
		}
		else {
			if( m_CurrentAngle + m_AutoRotate*remaining > m_TopCameraLimit )
				m_CurrentAngle = m_TopCameraLimit - m_AutoRotate*remaining;
		}

		// the locator on the parent node must be located at the guy to ensure the camera
		// orbits the guy, rather than the collider
		guy = Guy;
		if( guy != null )
			guy.LocateAt(this.gameObject.Parent());
	}
	
	// -----------------------------------------------------------------
	// SSCameraBase : ICamera
	// -----------------------------------------------------------------
	public override void EvaluateCamera(out Vector3 position, out Quaternion rotation) {
		Quaternion x = Quaternion.AngleAxis(m_CurrentAngle, Vector3.right);
		
		// The inverse of the transform's current rotation is applied to the offset before the
		// pitch, and one world unit is added upward.
		position = this.Parent().transform.position + x * (Quaternion.Inverse( transform.rotation )) * m_StartDisplacement + Vector3.up;
		rotation = Quaternion.identity;

		if( guy != null ) {
			// Aims from Camera.main's current position, not from the position computed above,
			// toward a point one unit above the guy. Without a guy cached by OnPlay the rotation
			// stays identity.
			rotation = Quaternion.LookRotation( guy.transform.position + Vector3.up - Camera.main.transform.position );
		}
	}
}
