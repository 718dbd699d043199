using UnityEngine;

// a pooled object that goes back to its pool once its life is over
public class LimitedLifespan : RBObject
{
	public float m_Lifespan = 10f; // seconds

	protected override void OnSpawn()
	{
		base.OnSpawn();

		SetTimer( "Despawn", m_Lifespan );
	}
}
