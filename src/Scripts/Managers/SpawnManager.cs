/*
 * Keeps fixed-size pools of pre-created prefab copies and hands them out by prefab name.
 * PopulatePools must run first, building one ring buffer of inactive Spawnables per PoolData
 * entry, all parented under this manager. Fetch takes the ring's head into the pool's allotted
 * list, places it and activates it. Return deactivates an object and writes it back at the ring's
 * tail, finding the pool by the name stamped on the object.
 */
using UnityEngine;
using System.Collections.Generic;
public class SpawnManager : Spawnable
{
	[System.Serializable]
	public class PoolData
	{
		public Object m_Prefab;
		public int m_Count;
	}
	
	public PoolData[] m_PoolData = new PoolData[0];
	
	/// <summary>
	/// Serialized but hidden, so pools built by PopulatePools are saved with the component.
	/// </summary>
	[SerializeField][HideInInspector] private Pool[] m_Pools = new Pool[0];

	/// <summary>
	/// Replaces any existing pools with new ones whose slots are all available. The prefab name is
	/// the pool key, and lookups match the first pool with that name, so duplicate names leave
	/// later pools unreachable. Each prefab must instantiate to a GameObject with a Spawnable
	/// component.
	/// </summary>
	public void PopulatePools ()
	{
		m_Pools = new Pool[m_PoolData.Length];
		for (int i = 0; i < m_PoolData.Length; i++)
		{
			PoolData data = m_PoolData[i];
			string name = data.m_Prefab.name;
			
			m_Pools[i] = new Pool();
			m_Pools[i].m_Name	=	name;
			m_Pools[i].m_Objects	=	new Spawnable[data.m_Count];
			m_Pools[i].m_Count	=	data.m_Count;
			Spawnable[] list = m_Pools[i].m_Objects;
			for (int j = 0; j < list.Length; j++)
			{
				GameObject obj = Instantiate(data.m_Prefab) as GameObject;
				obj.SetActiveRecursively(false);
				Spawnable rbObject	=	obj.GetComponent<Spawnable>();
				
				// Stamped so Return can route the object back to this pool.
				rbObject.m_PrefabName = name;
				rbObject.transform.parent = transform;
				list[j]	=	rbObject;
			}
		}
	}

	/// <summary>
	/// Capacity minus available, so 10 slots with 7 available gives 3. Unknown names give 0.
	/// </summary>
	public int CountOutstanding(string name)
	{
		foreach (Pool p in m_Pools)
		{
			if (p.m_Name.Equals(name))
			{
				return p.m_Objects.Length - p.m_Count;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Gives the pool's own allotted list, or null for an unknown name.
	/// </summary>
	public List<Spawnable> Outstanding(string name)
	{
		foreach(Pool p in m_Pools)
		{
			if (p.m_Name.Equals(name))	
				return p.m_Allotted;
		}
		return null;
	}
	
	/// <summary>
	/// Every Fetch overload takes from the pool, then places the object, then calls Activate, so
	/// Spawn sees the final transform. A null result means an unknown name or an empty pool.
	/// </summary>
	public Spawnable Fetch(string name, Transform _transform)
	{
		Spawnable fetchedObject = _Fetch(name);
		if ( fetchedObject != null )
		{
			fetchedObject.transform.rotation = _transform.rotation;
			fetchedObject.transform.position = _transform.position;
			Activate(fetchedObject);
		}
		return fetchedObject;
	}
	
	public Spawnable Fetch(string name, Vector3 point)
	{
		Spawnable fetchedObject = _Fetch(name);
		if ( fetchedObject != null )
		{
			fetchedObject.transform.rotation = Quaternion.identity;
			fetchedObject.transform.position = point;
			Activate(fetchedObject);
		}
		return fetchedObject;
	}
	
	/// <summary>
	/// The offset is added in world space and is not rotated by the source transform.
	/// </summary>
	public Spawnable Fetch(string name, Transform _transform, Vector3 offset)
	{
		Spawnable fetchedObject = _Fetch(name);
		if ( fetchedObject != null )
		{
			fetchedObject.transform.rotation = _transform.rotation;
			fetchedObject.transform.position = _transform.position;
			fetchedObject.transform.position += offset;
			Activate(fetchedObject);
		}
		return fetchedObject;
	}
	
	public Spawnable Fetch(string name, Transform _transform, Quaternion rotationOverride)
	{
		Spawnable fetchedObject = _Fetch(name);
		if ( fetchedObject != null )
		{
			fetchedObject.transform.rotation = rotationOverride;
			fetchedObject.transform.position = _transform.position;
			Activate(fetchedObject);
		}
		return fetchedObject;
	}
	
	/// <summary>
	/// Peeks at the ring's head without taking it, activating it or moving m_First.
	/// </summary>
	public Spawnable FetchWithoutSpawning(string name)
	{
		foreach(Pool p in m_Pools)
		{
			if (p.m_Name.Equals(name))
			{
				return FetchWithoutSpawning(p);
			}
		}
		
		return null;
	}
	
	public Spawnable _Fetch(string name)
	{
		foreach(Pool p in m_Pools)
		{
			if (p.m_Name.Equals(name))
			{
				Spawnable s = Fetch(p);
				if (s != null)
				{
					s.m_PrefabName	=	p.m_Name;
				}
				return s;
			}
		}
		
		return null;
	}
	
	public Spawnable Fetch(string name)
	{
		Spawnable fetchedObject = _Fetch(name);
		if ( fetchedObject != null )
		{
			Activate(fetchedObject);
		}
		return fetchedObject;
	}
	
	private Spawnable FetchWithoutSpawning(Pool p)
	{
		if (p.m_Count <= 0) return null;

		Spawnable fetchedObject = p.m_Objects[p.m_First];
		return fetchedObject;
	}
	
	/// <summary>
	/// Ring take example: with 4 slots, m_First 3 and m_Count 2, this returns slot 3 and clears it.
	/// m_First then wraps to 0 and m_Count drops to 1.
	/// </summary>
	private Spawnable Fetch(Pool p)
	{
		if (p.m_Count <= 0) return null;

		Spawnable fetchedObject = p.m_Objects[p.m_First];
		p.m_Objects[p.m_First]	=	null;
		p.m_Allotted.Add(fetchedObject);
		p.m_First++;
		p.m_Count--;

		if (p.m_First >= p.m_Objects.Length)
		{
			p.m_First = 0;
		}
		return fetchedObject;
	}

	public bool Return(Spawnable rbObject)
	{
		string s = rbObject.m_PrefabName;
		
		foreach(Pool p in m_Pools)
		{
			if (p.m_Name == s)
			{
				return Return(p, rbObject);
			}
		}

		return false;
	}

	/// <summary>
	/// Deactivation and reparenting happen before the capacity check. A return to a full pool
	/// therefore gives false but still leaves the object inactive under this manager.
	/// </summary>
	private bool Return(Pool p, Spawnable rbObject)
	{
		Deactivate(rbObject);
		rbObject.transform.parent = transform;
		if (p.m_Count >= p.m_Objects.Length)
		{
			return false;
		}
		
		// Ring tail: continuing the example, m_First 0 and m_Count 1 write the object to slot 1.
		int index = (p.m_First + p.m_Count) % p.m_Objects.Length;
		p.m_Count++;
		p.m_Objects[index] = rbObject;
		p.m_Allotted.Remove(rbObject);
		return true;
	}

	private void Activate(Spawnable rbObj)
	{
		rbObj.m_MySpawnManager = this;
		rbObj.gameObject.SetActiveRecursively(true);
		rbObj.Spawn();
	}

	private void Deactivate(Spawnable rbObj)
	{
		rbObj.gameObject.SetActiveRecursively(false);
	}
	
	[System.Serializable] private class	Pool
	{
		public string		m_Name;
		public int			m_First;	// Index of the next unspawned object
		public int			m_Count;	// Number of spawnable objects available
		public Spawnable[]	m_Objects = new Spawnable[0];
		public List<Spawnable>	m_Allotted = new List<Spawnable>();
	}
	
	/// <summary>
	/// Tears down only objects still in the ring, not handed-out ones in m_Allotted. For each,
	/// particles are cleared and stopped, renderers destroyed, and the particle system detached and
	/// destroyed. The GameObject and component are then destroyed and the slot is nulled.
	/// </summary>
	protected override void OnDestroy () {
		if (m_Pools != null)
		{
			for (int i = m_Pools.Length-1; i >= 0; --i)
			{
				Pool pool = m_Pools[i];
				for (int j = pool.m_Objects.Length-1; j >= 0; --j)
				{
					if (pool.m_Objects[j] != null)
					{
						if (pool.m_Objects[j].particleSystem != null)
						{
							pool.m_Objects[j].particleSystem.Clear(true);
							if (pool.m_Objects[j].particleEmitter != null)
							{
								pool.m_Objects[j].particleEmitter.ClearParticles();
								pool.m_Objects[j].particleEmitter.emit = false;
								pool.m_Objects[j].particleEmitter.enabled = false;
							}
							if (pool.m_Objects[j].particleSystem.particleEmitter != null)
							{
								pool.m_Objects[j].particleSystem.particleEmitter.ClearParticles();
								pool.m_Objects[j].particleSystem.particleEmitter.emit = false;
							}
							
							if (pool.m_Objects[j].particleSystem.renderer != null)
							{
								Destroy(pool.m_Objects[j].particleSystem.renderer);
							}
							if (pool.m_Objects[j].particleSystem.gameObject.renderer != null)
							{
								Destroy(pool.m_Objects[j].particleSystem.gameObject.renderer);
							}
							
							pool.m_Objects[j].particleSystem.transform.parent = null;
							Destroy(pool.m_Objects[j].particleSystem);
						}
						
						Destroy(pool.m_Objects[j].gameObject);
						Destroy(pool.m_Objects[j]);
						pool.m_Objects[j]	=	null;
					}
				}
			}
		}
		m_Pools	=	null;
		
		if (m_PoolData != null)
		{
			for (int i=m_PoolData.Length-1;i>=0;--i)
			{
				m_PoolData[i] = null;
			}
		}
		m_PoolData = null;
		
		base.OnDestroy();
	}
}
