/*
 * A bottle target with two hit responses. While kinematic and resting, a non-fire ball knocks it:
 * it moves to a ghost layer, stops colliding with that ball, launches up and back with spin, and
 * despawns after 7.5 s. A fire ball, or any hit while already flying, breaks it, spawns shards and
 * scores a special hit.
 */
using UnityEngine;

public class Bottle : Targetable {
	
	bool m_DespawnFX = false;
	
	public float m_Lifespan = 10f; // seconds
	
	/// <summary>
	/// Targetable only once it has been knocked into motion.
	/// </summary>
	protected override bool TargetableEnable { get { return !rigidbody.isKinematic; } }
	
	/// <summary>
	/// Matches the net gravity while flying: the -0.6 constant force leaves 0.4.
	/// </summary>
	protected override Vector3 Acceleration { get { return Physics.gravity * 0.4f; } }
	
	protected override Vector3 AimLocation { get { return rigidbody.worldCenterOfMass; } }
	
	protected override Vector3 HitboxCenter { get { return rigidbody.worldCenterOfMass; } }
	
	protected override void OnSpawn()
	{
		base.OnSpawn();
		
		spawnPool.Fetch("Appear", transform);
		SetTimer("Despawn", m_Lifespan);
		
		gameObject.layer = LayerMask.NameToLayer("Default");
		m_DespawnFX = false;
	}
	
	protected override void OnDespawn()
	{
		base.OnDespawn();
		
		if( !m_DespawnFX )
		{
			spawnPool.Fetch("Disappear", transform);
			m_DespawnFX = true;
		}
		
		// Resets the physics so a reused bottle starts at rest.
		constantForce.force = Vector3.zero;
		rigidbody.isKinematic = true;
	}
	
	void Solidify()
	{
		gameObject.layer = LayerMask.NameToLayer("Default");
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject != null) {
			// Any trigger passes through here; a non-ball gives a null ball, which does nothing
			// while resting and breaks the bottle while flying.
			RegisterHit(collider.gameObject.GetComponent<SoccerBall>());
		}
	}
	
	public override void RegisterHit(SoccerBall ball)
	{
		if( !gameObject.active ) { return; } 
		bool isAFire = ball != null && ball.m_ShotType == BallLauncher.ShotType.Fire;
		
		// Suppresses the Disappear effect when a ball hit it or it was already flying.
		m_DespawnFX = ball != null || !rigidbody.isKinematic;
		
		if (rigidbody.isKinematic && !isAFire) {
			// passthrough
			if (ball != null) {
				ball.SetUseful();
				gameObject.layer = LayerMask.NameToLayer("GhostObject");
				
				if( ball.gameObject.active && gameObject.active )
				{
					// Stops that ball from colliding with the bottle it has just knocked.
					Physics.IgnoreCollision(collider,ball.collider);
				}
				
				
				rigidbody.isKinematic = false;
				rigidbody.AddForce(Vector3.up*7f+Vector3.back*1f, ForceMode.VelocityChange);
				rigidbody.AddTorque(new Vector3(12f, 0f, 0f), ForceMode.VelocityChange);
				
				constantForce.force = -Physics.gravity * 0.6f;
				
				SetTimer("Despawn", 7.5f);
			}
		}
		else
		{
			Break();
			if (ball != null) {
				ball.SetUseful();
				balconyShot.OnSpecialHit( BalconyShot.SpecialType.Bottle, ball, transform.position );
			}
		}
	}
	
	void Break()
	{
		bssound.Play( "BottleBreak" );
		
		Spawnable fx = spawnPool.Fetch( "BrokenBottle", transform );
		fx.transform.localScale = transform.localScale;
		
		Despawn();
	}
}
