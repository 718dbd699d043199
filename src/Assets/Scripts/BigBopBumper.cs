/*
 * Bumper that bounces the ball only while it shows m_ActiveMat: touching the graffiti activates it
 * and the end of the touch effect deactivates it. Its first child acts as a button, visible while
 * inactive and pulsing its alpha while untouched.
 */
using UnityEngine;

public class BigBopBumper : ActiveSurface
{
	public Material m_ActiveMat;
	public Material m_DeactiveMat;
	public Material m_ChildButtonMat;

	GameObject m_Button;
	
	protected override void OnStart()
	{
		base.OnStart();
		
		if (transform.childCount > 0)
		{
			m_Button = transform.GetChild(0).gameObject;
		}
		
		if (m_Button)
		{
			DeactivateBigBumper();
			// Gives the button its own material created from m_ChildButtonMat.
			m_Button.renderer.sharedMaterial = new Material(m_ChildButtonMat);
		}
	}
	
	protected override void OnHitSoccerBall(Collision collisionInfo)
	{
		// Compared by reference, so while the reaction material from an earlier hit is showing
		// this fails and hits are ignored.
		if( renderer.sharedMaterial == m_ActiveMat)
		{
			AudioManager.PlaySFX("Bounce", 0.5f);
			
			CreateBallCollisionParticle(collisionInfo.transform.position);
			
			ReactToBall(collisionInfo);
			
			BallHitPlayerReward();		
		}
	}

	public override void Reset()
	{
		base.Reset();
		
		DeactivateBigBumper();
	}
	
	void DeactivateBigBumper()
	{
		renderer.sharedMaterial = m_DeactiveMat;
		if (m_Button)
		{
			m_Button.renderer.enabled = true;
		}
	}
	
	void ActivateBigBumper()
	{
		renderer.sharedMaterial = m_ActiveMat;
		if (m_Button)
		{
			m_Button.renderer.enabled = false;
		}
	}


	protected override void OnGraffitiTouched()
	{
		base.OnGraffitiTouched();
		
		ActivateBigBumper();
	}
	
	protected override void OnGraffitiTouchEffectEnd()
	{
		base.OnGraffitiTouchEffectEnd();
		
		DeactivateBigBumper();
	}
	
	protected override void SetRegMat()
	{
		// With a button, its visibility decides (visible means inactive); without one, m_Touched
		// decides.
		if (m_Button ? m_Button.renderer.enabled : !m_Touched) 
			renderer.material = m_DeactiveMat;
		else
			renderer.material = m_ActiveMat;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		if (!m_Touched && m_Button)
			UpdateButtonMatAnim();
	}
	
	void UpdateButtonMatAnim()
	{
		Color temp = m_Button.renderer.material.color;
		// Alpha follows |sin(2t)|, repeating about every 1.57 seconds.
		temp.a = Mathf.Abs(Mathf.Sin(Time.time * 2.0f));
		m_Button.renderer.material.color = temp;
	}
}
