/*
 * A cactus target with a limited lifespan. It shows Appear on spawn and Disappear on despawn
 * unless broken. A ball entering its trigger breaks it, spawns a broken cactus at the same scale,
 * and reports a special hit.
 */
using UnityEngine;

public class Cactus : LimitedLifespan {
	
	bool m_DespawnFX = false;
	
	protected override void OnSpawn()
	{
		base.OnSpawn();
		
		spawnPool.Fetch("Appear", transform);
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
	}
	
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject != null && collider.gameObject.GetComponent<SoccerBall>() != null) {
			RegisterHit( collider.gameObject.GetComponent<SoccerBall>() );
		}
	}
	
	public override void RegisterHit(SoccerBall ball)
	{
		if( !gameObject.active ) { return; } 
		ball.SetUseful();
		Break();
		balconyShot.OnSpecialHit( BalconyShot.SpecialType.Cactus, ball, transform.position );
	}
	
	void Break()
	{
		bssound.Play( "CactusBreak" );
		
		m_DespawnFX = true; // Make particle fx before despawning since we need to make a new cactus FX instead
		Spawnable fx = spawnPool.Fetch( "CactusBroken", transform );
		fx.transform.localScale = transform.localScale;
		
		Despawn();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
