/*
 * A single crow that flies in, idles and taunts, then flies away after m_Lifetime or when hit by a
 * ball once IMMUNE_TIME has passed. It despawns once the flyaway animation is no longer enabled.
 * When the crow lands, joint13 is snapped back to its local offset recorded on first spawn.
 */
using UnityEngine;

public class Crow : RBObject {

	const float IMMUNE_TIME = 3.55f;
	bool m_bFlyingIn = false;
	float m_RuffleTime = -1.0f;
	float m_LandedTime = -1.0f;
	public float m_Lifetime = 30.0f;
	public bool m_Owned = false;
	bool m_OffsetGot = false;
	Vector3 m_Offset = Vector3.zero;
	
	protected override void OnSpawn()
	{
		base.OnSpawn();
		m_CawDelay = ((d6 + d6) * 30);
		m_RuffleTime = -1.0f;
		// Recorded only on the first spawn, so reused crows keep the original rest offset.
		if( m_OffsetGot == false )
		{
			GameObject c = gameObject.FindChildByName( "joint13" );
			m_Offset = transform.InverseTransformPoint( c.transform.position );
			m_OffsetGot = true;
		}
		child.animation.Play( "flyIn" );
		m_bFlyingIn = true;
		m_Owned = true;
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (m_RuffleTime < 0.0f && IMMUNE_TIME < age && collider.gameObject != null && collider.gameObject.GetComponent<SoccerBall>() != null) {
			RegisterHit( collider.gameObject.GetComponent<SoccerBall>() );
		}
	}
	
	public override void RegisterHit(SoccerBall ball)
	{
		if( !gameObject.active ) { return; } 
		ball.SetUseful();
		balconyShot.OnSpecialHit( BalconyShot.SpecialType.Bird, ball, transform.position );
		child.animation.Play( "flyaway" );
		bssound.Play( "CrowFlyAway" );
		m_RuffleTime = time;
	}
	
	int m_CawDelay = -1;
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if( m_bFlyingIn )
		{
			if( child.animation.isPlaying == false )
			{
				m_LandedTime = time;
				child.animation.Play( "idle" );
				m_bFlyingIn = false;
				GameObject c = gameObject.FindChildByName( "joint13" );
				// Restores joint13 to the recorded local offset after flyIn ends.
				c.transform.position = transform.TransformPoint( m_Offset );
			}
		}
		else if( m_RuffleTime < 0.0f )
		{
			
			if( m_CawDelay < 0 )
			{
				bssound.Play( "CrowTaunt" );
				// Taunts are timed by the countdown; idle resumes once the taunt animation stops.
				child.animation.Play( "taunt" );
				m_CawDelay = (d10+d10)*40;
			}
			m_CawDelay--;
			if(child.animation.isPlaying==false)
			{
				child.animation.Play( "idle" );
			}
			
			
			// Same as time - m_LandedTime > m_Lifetime: the lifetime counts from landing.
			if( time - m_Lifetime > m_LandedTime )
			{
				child.animation.Play( "flyaway" );
				m_RuffleTime = time;
			}
		}
		else if( child.animation["flyaway"].enabled == false )
		{
			Despawn();
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
}
