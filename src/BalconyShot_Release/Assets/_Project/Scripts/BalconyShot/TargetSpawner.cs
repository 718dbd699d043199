/*
 * Builds its state in OnSpawn: every TargetLocation in the scene gets its target spawned and
 * registered, the highest floor is noted, and the first drape and each special's first try are
 * timed from the game's stats. Update then handles drapes and specials every frame, and OnDespawn
 * unregisters and destroys the targets.
 */
using UnityEngine;

// Runs the balconies of a round: places a balcony at every TargetLocation of the level, drapes some
// of them for a while, and brings on the specials (balloons, flower pots, birds) on the balconies.
public class TargetSpawner : Spawnable
{
	TargetLocation[] m_Locations = new TargetLocation[0];
	/// <summary>
	/// When each drape ends, matched to m_Locations by index.
	/// </summary>
	float[] m_DrapeEndTimes = new float[0];
	/// <summary>
	/// One slot per special; index i is also the BalconyShot.SpecialType value and the index into
	/// the stats' special arrays.
	/// </summary>
	float[] m_NextSpecialTimes = new float[0];
	float m_NextDrapeTime;
	int m_HighestFloor;

	private BalconyShot _game;
	public BalconyShot game
	{
		get
		{
			if (_game == null)
			{
				_game = FindObjectOfType(typeof(BalconyShot)) as BalconyShot;
			}
			return _game;
		}
	}

	public int HighestFloor
	{
		get { return m_HighestFloor; }
	}

	public TargetLocation GetAnyTargetLocation()
	{
		// Needs at least one location found by OnSpawn.
		return m_Locations[0];
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();

		m_Locations = FindObjectsOfType(typeof(TargetLocation)) as TargetLocation[];
		m_DrapeEndTimes = new float[m_Locations.Length];
		m_HighestFloor = 0;
		foreach (TargetLocation location in m_Locations)
		{
			location.SpawnTarget(false);
			TargetUtility.Register(location);
			m_HighestFloor = Mathf.Max(m_HighestFloor, location.m_Floor);
		}

		BSEnvironmentStatsAsset stats = game.stats;
		m_NextDrapeTime = Time.time + stats.m_DrapeSpawnDelay;
		m_NextSpecialTimes = new float[stats.m_SpecialSpawnDelay.Length];
		for (int i = 0; i < m_NextSpecialTimes.Length; i++)
		{
			m_NextSpecialTimes[i] = Time.time + stats.m_SpecialSpawnDelay[i];
		}
	}

	protected override void OnDespawn()
	{
		base.OnDespawn();

		foreach (TargetLocation location in m_Locations)
		{
			TargetUtility.Unregister(location);
			location.DestroyTarget();
		}
	}

	void Update()
	{
		UpdateDrapes();
		UpdateSpecials();
	}

	void UpdateDrapes()
	{
		BSEnvironmentStatsAsset stats = game.stats;
		int draped = 0;
		for (int i = 0; i < m_Locations.Length; i++)
		{
			// Expired drapes are lifted before counting, so the cap check below sees the current
			// number.
			if (m_Locations[i].IsDraped && m_DrapeEndTimes[i] < Time.time)
			{
				m_Locations[i].Drape(false);
			}
			if (m_Locations[i].IsDraped)
			{
				draped++;
			}
		}

		if (Time.time < m_NextDrapeTime)
		{
			return;
		}
		// The timer restarts even when the cap is reached, so a full set waits a whole delay
		// before the next try.
		m_NextDrapeTime = Time.time + stats.m_DrapeSpawnDelay;
		if (draped >= stats.m_MaxDrapes)
		{
			return;
		}

		// pick an undraped balcony, by the drape weights of the columns
		int total = 0;
		for (int i = 0; i < m_Locations.Length; i++)
		{
			if (m_Locations[i].HasTarget() && !m_Locations[i].IsDraped)
			{
				total += m_Locations[i].GetDrapeWeight();
			}
		}

		// Example: weights 2, 0, 3 give a total of 5. A roll of 3 passes the first (3 becomes 1)
		// and the second, and drapes the third. When the total is 0, nothing is draped.
		int roll = Random.Range(0, total);
		for (int i = 0; i < m_Locations.Length; i++)
		{
			if (!m_Locations[i].HasTarget() || m_Locations[i].IsDraped)
				continue;

			int weight = m_Locations[i].GetDrapeWeight();
			if (roll < weight)
			{
				m_Locations[i].Drape();
				m_DrapeEndTimes[i] = Time.time + stats.m_DrapeSpawnLifetime;
				break;
			}
			roll -= weight;
		}
	}

	void UpdateSpecials()
	{
		BSEnvironmentStatsAsset stats = game.stats;
		for (int i = 0; i < m_NextSpecialTimes.Length; i++)
		{
			if (Time.time < m_NextSpecialTimes[i])
				continue;

			// Rescheduled before the chance roll, so each special gets one try per delay.
			m_NextSpecialTimes[i] = Time.time + stats.m_SpecialSpawnDelay[i];
			if (Random.value >= stats.m_SpecialSpawnChance[i])
				continue;

			string name = ((BalconyShot.SpecialType)i).ToString();
			if (m_MySpawnManager.CountOutstanding(name) >= stats.m_SpecialSpawnMax[i])
				continue;

			// A random balcony without a target makes this try spawn nothing.
			TargetLocation location = m_Locations[Random.Range(0, m_Locations.Length)];
			if (location.HasTarget())
			{
				m_MySpawnManager.Fetch(name, location.GetTarget().transform);
			}
		}
	}
}
