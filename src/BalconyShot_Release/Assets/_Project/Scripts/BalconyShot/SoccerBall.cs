/*
 * A pooled shot ball: OnSpawn clears its flight state, SetType and SetEnglish set its look and a
 * constant sideways acceleration, and FixedUpdate adds that acceleration after the modified
 * gravity on each physics step. A hit reported through SetUseful marks the ball as useful, along
 * with every sibling from a split. Despawning a ball that was never marked useful resets the
 * streak. A fire ball explodes at most once, on its first collision or trigger contact, and hits
 * every RBObject within the fireball radius.
 */
using UnityEngine;

public class SoccerBall : RBObject
{
	const float SLOW_FACTOR = 0.5f;

	public BallLauncher.ShotType m_ShotType;
	public int m_BallID;

	SoccerBall[] m_Siblings;
	Vector3 m_English = Vector3.zero;
	bool m_bUseful = false;
	bool m_bLanded = false;
	bool m_bExploded = false;
	int m_Points = 0;

	protected override void OnSpawn()
	{
		base.OnSpawn();

		// Pooled balls come back with the state they had when they went, so every flight field is
		// reset here; if m_bExploded were not cleared, a reused fire ball would never burst.
		rigidbody.velocity = Vector3.zero;
		m_ShotType = BallLauncher.ShotType.Normal;
		m_Siblings = null;
		m_English = Vector3.zero;
		m_bUseful = false;
		m_bLanded = false;
		m_bExploded = false;
		m_Points = 0;
	}

	protected override void OnDespawn()
	{
		// a ball that goes without having been of use is a miss
		if (!m_bUseful)
		{
			balconyShot.ResetStreak();
		}
		base.OnDespawn();
	}

	public void SetType(BallLauncher.ShotType type)
	{
		m_ShotType = type;
		if (fabTrail != null)
		{
			fabTrail.SetMaterial((int)type);
			// Normal balls get no trail, and the trail material index is the shot type's enum
			// value.
			fabTrail.EnableTrail(type != BallLauncher.ShotType.Normal);
		}
	}

	// english is a sideways acceleration for the whole flight; the compensation (seconds) takes
	// the drift it causes back out of the starting velocity so the ball still arrives on target
	public void SetEnglish(Vector3 english, float compensation)
	{
		// A NaN compensation would turn the velocity into NaN, so it counts as none. With english
		// (2,0,0) and 0.5 s, the ball starts 1 unit/s slower along x.
		if (float.IsNaN(compensation))
		{
			compensation = 0f;
		}
		m_English = english;
		rigidbody.velocity -= english * compensation;
	}

	public void MakeSiblings(SoccerBall[] siblings)
	{
		m_Siblings = siblings;
	}

	public bool InAir()
	{
		return !m_bLanded;
	}

	public void SetUseful()
	{
		m_bUseful = true;
		if (m_Siblings != null)
		{
			foreach (SoccerBall sibling in m_Siblings)
			{
				sibling.m_bUseful = true;
			}
		}
	}

	public void TrackPoints(int points)
	{
		m_Points += points;
	}

	public void SplitBall()
	{
		Vector3 spread = Vector3.right * bstweak.m_SplitAmount;
		// The copies appear half a unit to either side of this ball. They fly at this ball's
		// velocity minus and plus the split amount along x, while this ball keeps its own velocity
		// as the middle one.
		SoccerBall left = spawnPool.Fetch("SoccerBall", transform, -Vector3.right * 0.5f) as SoccerBall;
		SoccerBall right = spawnPool.Fetch("SoccerBall", transform, Vector3.right * 0.5f) as SoccerBall;
		// All three balls share this one array, so a hit by any of them marks all three useful.
		SoccerBall[] siblings = new SoccerBall[] { this, left, right };

		SetType(BallLauncher.ShotType.Normal);
		MakeSiblings(siblings);
		Split(left, -spread, siblings);
		Split(right, spread, siblings);
	}

	void Split(SoccerBall ball, Vector3 spread, SoccerBall[] siblings)
	{
		ball.SetType(BallLauncher.ShotType.Normal);
		ball.MakeSiblings(siblings);
		ball.m_BallID = m_BallID;
		ball.gravityMultiplier = gravityMultiplier;
		ball.m_English = m_English;
		ball.rigidbody.velocity = rigidbody.velocity + spread;
		// A copy made 1.5 s into a 4 s ball lifetime gets a 2.5 s timer.
		ball.SetTimer("Despawn", bstweak.m_BallLifetime - age);
	}

	public void HitCar()
	{
		HitSpecial(BalconyShot.SpecialType.Car);
	}

	public void HitClothes()
	{
		HitSpecial(BalconyShot.SpecialType.Clothing);
	}

	public void HitShoes()
	{
		HitSpecial(BalconyShot.SpecialType.Shoes);
	}

	public void HitTrashcan()
	{
		HitSpecial(BalconyShot.SpecialType.Trashcan);
	}

	void HitSpecial(BalconyShot.SpecialType type)
	{
		SetUseful();
		balconyShot.OnSpecialHit(type, this, transform.position);
	}

	public void Slow()
	{
		rigidbody.velocity *= SLOW_FACTOR;
	}

	// a fire ball bursts on the first thing it touches and hits everything within its radius
	void Explode()
	{
		m_bExploded = true;
		spawnPool.Fetch("FlameGod", transform.position);

		float radius = bstweak.m_FireballRadius;
		foreach (RBObject obj in FindObjectsOfType(typeof(RBObject)) as RBObject[])
		{
			if (obj != this && (obj.transform.position - transform.position).sqrMagnitude <= radius * radius)
			{
				obj.RegisterHit(this);
			}
		}
	}

	void Touched()
	{
		if (m_ShotType == BallLauncher.ShotType.Fire && !m_bExploded)
		{
			Explode();
		}
	}

	void OnCollisionEnter(Collision info)
	{
		// Any collision counts as landing, and Target gives its bounce bonus to balls that are no
		// longer in the air.
		m_bLanded = true;
		Touched();
	}

	void OnTriggerEnter(Collider other)
	{
		Touched();
	}

	void FixedUpdate()
	{
		FixedUpdateModifiedGravity();
		rigidbody.AddForce(m_English, ForceMode.Acceleration);
	}
}
