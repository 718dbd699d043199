/*
 * A tree of birds that fly in, sit and taunt, then fly away. On spawn every child plays flyIn.
 * When the first child finishes, all children are deactivated and the landing time is stored.
 * While perched, a taunt sound plays on a countdown. After m_Lifetime, or a ball hit once the
 * immune time has passed, every child plays flyaway; the tree then despawns once child's animation
 * stops.
 */
using UnityEngine;

public class BirdTree : RBObject {

	const float IMMUNE_TIME = 3.55f;
	bool m_bFlyingIn = false;
	float m_RuffleTime = -1.0f;
	float m_LandingTime = 0.0f;
	
	public float m_Lifetime = 30.0f;
	
	protected override void OnSpawn()
	{
		base.OnSpawn();
		// A countdown in update ticks before the first taunt, decremented once per OnUpdate.
		m_CawDelay = ((d6 + d6) * 30);
		m_RuffleTime = -1.0f;
		for( int i = 0; i < transform.childCount; ++i )
		{
			GameObject c = transform.GetChild(i).gameObject;
			c.animation.Play( "flyIn" );
		}
		m_bFlyingIn = true;
	}
	
	void OnTriggerEnter(Collider collider)
	{
		// Hits are ignored while flying away or within IMMUNE_TIME seconds of spawn.
		if (m_RuffleTime < 0.0f && IMMUNE_TIME < age && collider.gameObject != null && collider.gameObject.GetComponent<SoccerBall>() != null) {
			RegisterHit( collider.gameObject.GetComponent<SoccerBall>() );
		}
	}
	
	public override void RegisterHit(SoccerBall ball)
	{
		if( !gameObject.active ) { return; } 
		ball.SetUseful();
		balconyShot.OnSpecialHit( BalconyShot.SpecialType.BirdTree, ball, transform.position );
		for( int i=0; i<transform.childCount; ++i )
		{
			GameObject c = transform.GetChild(i).gameObject;
			// Children are reactivated first because landing deactivated them.
			c.SetActiveRecursively( true );
			c.animation.Play( "flyaway" );
		}
		bssound.Play( "CrowFlyAway" );
		m_RuffleTime = time;
	}
	
	int m_CawDelay = -1;
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if( m_bFlyingIn )
		{
			// Only the first child's animation decides when the whole flock has landed.
			GameObject c = transform.GetChild( 0 ).gameObject;
			if( c.animation.isPlaying == false && c.active )
			{
				for( int i = 0; i < transform.childCount; ++i )
				{
					c = transform.GetChild(i).gameObject;
					c.SetActiveRecursively( false );
				}
				
				m_LandingTime = time;
				m_bFlyingIn = false;
			}
		}
		else if( m_RuffleTime < 0.0f )
		{
			
			if( m_CawDelay < 0 )
			{
				bssound.Play( "CrowTaunt" );
				m_CawDelay = (d10+d10)*40;
			}
			m_CawDelay--;
			
			
			// Measured from landing, not from spawn.
			if( time - m_LandingTime > m_Lifetime )
			{
				for( int i=0; i<transform.childCount; ++i )
				{
					GameObject c = transform.GetChild(i).gameObject;
					c.SetActiveRecursively( true );
					c.animation.Play( "flyaway" );
				}
				m_RuffleTime = time;
			}
		}
		else if( child.animation.isPlaying == false )
		{
			Despawn();
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
}
