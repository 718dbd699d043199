/*
 * Orbits a camera around its parent. OnPlay picks a random elevation tilt, distance scale, start
 * yaw and signed spin speed, and stores the resulting offset and rotation. UpdateCamera advances
 * the yaw by speed times frame time. EvaluateCamera turns the stored pose about world up by that
 * yaw and adds the parent's position.
 */
using System;
using UnityEngine;

public class SSCameraPoint : SSCameraBase {
	const float m_VVZoom = 1.0f;
	float m_CurrentAngle;
	float m_AutoRotate;

	public float m_LeftCameraLimit   = -90.0f;
	public float m_RightCameraLimit  =  90.0f;
	public float m_TopCameraLimit    =  10.0f;
	public float m_BottomCameraLimit = -10.0f;
	public float m_CloseCameraLimit  =   0.9f;
	public float m_FarCameraLimit    =   1.1f;

	public bool m_ClockwiseSpin         = true;
	public bool m_CounterClockwiseSpin  = true;
	public float m_MinSpinSpeed = 10.0f;
	public float m_MaxSpinSpeed = 20.0f;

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
		float phi   = UnityEngine.Random.Range( -m_BottomCameraLimit,  -m_TopCameraLimit); // spherical phi
		float distanceScale = UnityEngine.Random.Range(m_CloseCameraLimit, m_FarCameraLimit); // distance change

		// Speed is drawn between the min and max. It is made negative when clockwise spin is
		// enabled and either counter-clockwise spin is off or a 0/1 draw gives 0. With clockwise
		// spin off it stays positive.
		m_AutoRotate = UnityEngine.Random.Range(m_MinSpinSpeed, m_MaxSpinSpeed);
		if( m_ClockwiseSpin )
			if( !m_CounterClockwiseSpin || UnityEngine.Random.Range(0,2)==0)
				m_AutoRotate *= -1;
		
		Vector3 disp = transform.position - this.Parent().transform.position;
		// This is a horizontal axis at right angles to the offset, so turning about it raises or
		// lowers the camera around the parent rather than swinging it sideways.
		Vector3 axis = Vector3.Normalize( Vector3.Cross (Vector3.up, disp) );
		disp *= distanceScale;

		Quaternion rot = Quaternion.AngleAxis(phi, axis);
		m_StartDisplacement = rot * (disp);
		m_StartRotation = rot * transform.rotation;
		
		m_CurrentAngle  = UnityEngine.Random.Range( -m_LeftCameraLimit,  -m_RightCameraLimit);
		float remaining = RemainingDuration();
		// Example: speed -15 and remaining 4 give a -60 sweep. From -50 the sweep would end at
		// -110, past -90, so the start becomes -90 + 60 = -30 and the sweep ends exactly on the
		// limit.
		if( m_AutoRotate < 0.0f ) {
			if( m_CurrentAngle + m_AutoRotate*RemainingDuration() < -m_RightCameraLimit )
				m_CurrentAngle = -m_RightCameraLimit + -m_AutoRotate*remaining;
		}
		else {
			if( m_CurrentAngle + m_AutoRotate*remaining > -m_LeftCameraLimit )
				m_CurrentAngle = -m_LeftCameraLimit - m_AutoRotate*remaining;
		}

		// the locator on the parent node must be located at the guy to ensure the camera
		// orbits the guy, rather than the collider
		GameObject g = Guy;
		if( g != null )
			g.LocateAt(this.gameObject.Parent());
	}
	
	// -----------------------------------------------------------------
	// SSCameraBase : ICamera
	// -----------------------------------------------------------------
	public override void EvaluateCamera(out Vector3 position, out Quaternion rotation) {
		Quaternion x = Quaternion.Euler( 0, m_CurrentAngle, 0);
		
		position = this.Parent().transform.position + x * m_StartDisplacement;
		rotation = x * m_StartRotation;
	}
}
