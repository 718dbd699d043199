/*
 * Holds BallFlapControl's tuning: one ActionDetails per Action value in enum order, the wing angle
 * limits in degrees, the second wing's extra angle, and the glow pulse curve with its period.
 */
using UnityEngine;

public class BallFlapControlSO : ScriptableObject {
	public BallFlapControl.ActionDetails[] m_ActionDetails = new BallFlapControl.ActionDetails[]
	{
		new BallFlapControl.ActionDetails(),
		new BallFlapControl.ActionDetails(),
		new BallFlapControl.ActionDetails(),
		new BallFlapControl.ActionDetails(),
		new BallFlapControl.ActionDetails(),
		new BallFlapControl.ActionDetails(),
	};
	
	public float MIN = -35.0f;
	public float MAX = 35.0f;
	public float WING2_NORMAL_OFFSET = 15.0f;
	
	public AnimationCurve m_GlowPulse = new AnimationCurve();
	public float m_GlowPulseLength = 2.0f;
	
}
