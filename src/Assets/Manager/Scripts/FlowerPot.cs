/*
 * A flower pot target with a limited lifespan. It shows Appear on spawn and Disappear on despawn
 * unless broken. A ball hit breaks it into a same-scale broken pot and reports a special hit.
 */
using UnityEngine;

public class FlowerPot : LimitedLifespan {
	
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
		balconyShot.OnSpecialHit( BalconyShot.SpecialType.RealFlowerPot, ball, transform.position );
	}
	
	void Break()
	{
		// Set first so the Disappear effect is skipped when Despawn runs below.
		m_DespawnFX = true;
		bssound.Play( "FlowerPotBreak" );
		
		Spawnable fx = spawnPool.Fetch( "FlowerPotBroken", transform );
		fx.transform.localScale = transform.localScale;
		
		Despawn();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
