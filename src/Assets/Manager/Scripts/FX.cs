/*
 * A pooled effect that restarts its own particle system on each spawn and emits 10 particles from
 * each direct child's system.
 */
using UnityEngine;

public class FX : LimitedLifespan {
	
	protected override void OnSpawn()
	{
		base.OnSpawn();
		
		if (particleSystem != null) {
			particleSystem.Clear();
			particleSystem.Play();
		}
		
		foreach (Transform t in transform) {
			ParticleSystem p = t.particleSystem;
			
			p.Emit(10);
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
