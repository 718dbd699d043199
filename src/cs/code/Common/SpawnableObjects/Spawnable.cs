using UnityEngine;

// the base of everything a SpawnManager pools: the pool hands it out with Spawn and takes it back with Despawn
public class Spawnable : MonoBehaviour
{
	[HideInInspector]
	public string m_PrefabName;

	[HideInInspector]
	public SpawnManager m_MySpawnManager;

	// called by the SpawnManager once the object is fetched and active
	public void Spawn()
	{
		OnSpawn();
	}

	// back to the pool it came from; also reached by SendMessage("Despawn") and SetTimer
	public void Despawn()
	{
		OnDespawn();

		if ( m_MySpawnManager != null )
		{
			m_MySpawnManager.Return( this );
		}
		else
		{
			gameObject.SetActiveRecursively( false );
		}
	}

	protected virtual void OnSpawn()
	{ }

	protected virtual void OnDespawn()
	{ }

	protected virtual void OnDestroy()
	{ }

	protected static float sqr( float f )
	{
		return f * f;
	}

	// pooled renderers keep their materials alive, drop them before the object goes
	public static void nullifyRendererMaterials( GameObject obj )
	{
		foreach ( Renderer r in obj.GetComponentsInChildren<Renderer>( true ) )
		{
			r.sharedMaterials = new Material[0];
		}
	}
}
