/*
 * A Targetable slot at one floor and column that holds at most one Target fetched from the
 * environment spawn pool. SpawnTarget fetches a level-named prefab, copies the slot's position
 * into it and rolls a drape, while DestroyTarget despawns it again. Spawning or despawning the
 * slot also despawns any held target. While a target is live, the hitbox, timing and aim
 * properties forward to it, and otherwise they fall back to base values or this transform.
 */
using UnityEngine;

public class TargetLocation : Targetable
{
	Target m_Target;

	public int m_Column;
	public int m_Floor;
	bool m_bUseAlternateTarget = false;

	
	protected override void OnSpawn()
	{
		base.OnSpawn();
		DestroyTarget();
	}
	
	protected override void OnDespawn()
	{
		base.OnDespawn();
		DestroyTarget();
	}
	
	public void SetAlt(bool enable)
	{
		m_bUseAlternateTarget = enable;
	}
	
	public Target GetTarget()
	{
		return m_Target;
	}
	public int GetDrapeWeight()
	{
		if (HasTarget())
		{
			return m_Target.GetDrapeWeight();
		}
		else
		{
			return 0;
		}
	}

	public bool HasTarget()
	{
		// An inactive target counts as absent, so the methods that check this skip it.
		return (m_Target != null) && m_Target.gameObject.active;
	}

	/// <summary>
	/// Keeps the held target's copy of floor and column in step with the slot's own.
	/// </summary>
	public void SetLocation(int floor, int column)
	{
		if (HasTarget())
		{
			m_Target.m_Column = column;
			m_Target.m_Floor = floor;
		}
		m_Column = column;
		m_Floor = floor;
	}

	public void SetColumn(int column)
	{
		if (HasTarget())
		{
			m_Target.m_Column = column;
		}
		m_Column = column;
	}


	public bool IsDraped
	{
		get
		{
			if (!HasTarget()) 
			{
				return false;
			}

			return m_Target.IsDraped;
		}
	}

	public void Drape(bool enable = true)
	{
		if (!HasTarget())
			return;

		if (enable)
		{
			BalconyShotVariables tweak = bstweak;
			// One pass sums the weights of the types whose floor range holds m_Floor. The second
			// pass walks the same types, subtracting weights until the roll falls inside one.
			int max = 0;
			for (int i=0; i<(int)BalconyShot.DrapeType.MaxDrapingTypes; ++i)
			{
				if (m_Floor < tweak.m_DrapeMinFloor[i]-1) continue;
				if (m_Floor > tweak.m_DrapeMaxFloor[i]-1) continue;

				max += tweak.m_DrapeWeights[i];
			}
			
			// Default data on floor 0 allows types 0 and 1, so max is 5. Roll 0 picks type 0, and
			// rolls 1 to 4 pick type 1. If no type fits, SetDrape is never called.
			int roll = Random.Range(0, max);
			for (int i=0; i<(int)BalconyShot.DrapeType.MaxDrapingTypes; ++i)
			{
				if (m_Floor < tweak.m_DrapeMinFloor[i]-1) continue;
				if (m_Floor > tweak.m_DrapeMaxFloor[i]-1) continue;

				if (roll < tweak.m_DrapeWeights[i])
				{
					m_Target.SetDrape((BalconyShot.DrapeType)i);
					break;
				}
				
				roll -= tweak.m_DrapeWeights[i];
			}
		}
		else
		{
			m_Target.SetDrape(BalconyShot.DrapeType.None);
		}
	}

	public void SpawnTarget(bool draped = true)
	{
		if (HasTarget())
			return;

		string name = "Target" + balconyShot.GetLevelName();
		if (m_bUseAlternateTarget)
		{
			name += "Alt";
		}

		m_Target = game.environmentSpawnPool.Fetch(name, transform) as Target;
		m_Target.m_Column = m_Column;
		m_Target.m_Floor = m_Floor;
		
		// This runs after the fetch because Drape does nothing without a live target.
		Drape(draped);
	}

	public void DestroyTarget()
	{
		if (!HasTarget())
			return;
		
		m_Target.Despawn();
		m_Target = null;
	}
	
	protected override float BendDistance
	{
		get
		{
			// Every location uses the shared m_MaxBend value from the game's stats.
			return balconyShot.stats.m_MaxBend;
		}
	}
	
	protected override int Priority
	{
		get { return 0; }
	}
	
	protected override Vector2 HitBoxSize
	{
		get
		{
			if (!HasTarget())
				return base.HitBoxSize;
			
			return m_Target.HitBoxSize;
		}
	}
	
	protected override float MinTime
	{
		get
		{
			if (!HasTarget())
				return base.MinTime;
			
			return m_Target.MinTime;
		}
	}
	
	protected override float MaxTime
	{
		get
		{
			if (!HasTarget())
				return base.MaxTime;
			
			return m_Target.MaxTime;
		}
	}
	
	protected override Vector3 AimLocation
	{
		get
		{
			if (!HasTarget())
				return transform.position;
			
			return m_Target.AimPosition;
		}
	}
	
	protected override Vector3 HitboxCenter
	{
		get
		{
			if (!HasTarget())
				return transform.position;
			
			return m_Target.HitboxCenter;
		}
	}
	
	public override bool TimingGauge()
	{
		return true;
	}


}
