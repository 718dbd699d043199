/*
 * Each balcony reads its hitbox size, time window, aim offset and drape weight from the game's
 * stats for its floor and column, looking them up again on every access. Game-wide offsets are
 * added to give the hitbox centre and the aim point. A ball entering the hitbox earns floor points
 * plus bonuses and any drape reward; then the ball is credited and the game is told of the hit and
 * the streak.
 */
using UnityEngine;

// A balcony: placed by its TargetLocation, scored when a ball enters its hitbox (a Detector child
// forwards the trigger), with one drape object per drape type shown while it is draped.
public class Target : Spawnable
{
	public int m_Floor;
	public int m_Column;
	public GameObject[] m_Drapes = new GameObject[0];

	BalconyShot.DrapeType m_Drape = BalconyShot.DrapeType.None;

	private BalconyShot _game;
	public BalconyShot game
	{
		get
		{
			// The found BalconyShot is cached. Unity's == null also holds for a destroyed one, so
			// a destroyed game is searched for again.
			if (_game == null)
			{
				_game = FindObjectOfType(typeof(BalconyShot)) as BalconyShot;
			}
			return _game;
		}
	}

	public BSEnvironmentStatsAsset.BalconyStats stats
	{
		get { return game.GetBalconyStats(m_Floor, m_Column); }
	}

	public Vector2 HitBoxSize { get { return stats.m_HitBoxSize; } }

	public float MinTime { get { return stats.m_MinTimeWindow; } }

	public float MaxTime { get { return stats.m_MaxTimeWindow; } }

	public Vector3 HitboxCenter
	{
		get { return transform.position + Vector3.up * game.stats.m_HitboxDisplacement; }
	}

	public Vector3 AimPosition
	{
		get { return transform.position + game.stats.m_AimOffset + stats.m_AimOffset; }
	}

	public int GetDrapeWeight()
	{
		return stats.m_DrapeWeight;
	}

	public bool IsDraped
	{
		get { return m_Drape != BalconyShot.DrapeType.None; }
	}

	public void SetDrape(BalconyShot.DrapeType drape)
	{
		m_Drape = drape;
		// Only the drape object whose index equals the drape's enum value stays active.
		for (int i = 0; i < m_Drapes.Length; i++)
		{
			m_Drapes[i].SetActiveRecursively(i == (int)drape);
		}
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();
		SetDrape(BalconyShot.DrapeType.None);
	}

	void OnChildTriggerEnter(Collider collider)
	{
		SoccerBall ball = collider.gameObject.GetComponent<SoccerBall>();
		if (ball == null)
		{
			return;
		}

		BalconyShotVariables tweak = game.tweak;
		int[] floorPoints = tweak.m_FloorPoints;
		// Floors past the end of the table use its last entry: with {100, 200, 300}, floor 5
		// scores 300 plus the balcony's bonus.
		int points = (m_Floor < floorPoints.Length ? floorPoints[m_Floor] : floorPoints[floorPoints.Length - 1]) + stats.m_PointBonus;
		// A ball that has already collided with something bounced before reaching the balcony.
		if (!ball.InAir())
		{
			points += tweak.m_PreBalconyBounceBonus;
		}

		int time = 0;
		string comment = null;
		if (IsDraped)
		{
			// a drape whose reward is time gives its value in seconds
			int drapePoints = tweak.m_DrapePoints[(int)m_Drape];
			BalconyShot.Reward reward = tweak.m_DrapeReward[(int)m_Drape];
			if (reward == BalconyShot.Reward.TimeBonus)
			{
				time = drapePoints;
			}
			else
			{
				points += drapePoints;
			}
			comment = game.GetReward(reward);
			if (reward != BalconyShot.Reward.None)
			{
				game.AddToStat(reward.ToString(), 1);
			}
			// The drape pays out once and is then removed.
			SetDrape(BalconyShot.DrapeType.None);
		}

		ball.SetUseful();
		ball.TrackPoints(points);
		game.ShowPointPopUp(points, time, comment, HitboxCenter);
		game.OnShotHit(m_Floor, ball.m_BallID);
		game.IncrementStreak(ball);
	}
}
