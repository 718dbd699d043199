/*
 * Base behaviour for wall objects that a ball can hit and a player can touch. Unity collision and
 * trigger callbacks pass to virtual hooks only while TrickShot reports the ball flying and the
 * other object's name starts with "BALL" in any case. A ball hit records its time, attempts the
 * touch reward and, unless already touched, shows blinking touch corners taken from TrickShot's
 * spawn pool. OnUpdate returns them after m_TouchEffectEndurance seconds. Touching the corners
 * grants the reward and hides them. m_Touched and the two timestamps are the shared state, where
 * -1 means no timer is running.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TSGraffitiObject : TSObject
{
	protected bool m_Touched;
	public int m_BallHitScore = 10;
	protected Vector3 m_OrigScale;

	protected TouchCorner m_TouchCorners;
	public int m_TouchScore = 10;
	public float m_TouchEffectEndurance = 1f;
	private float m_lastTouchedTime = -1;
	/// <summary>
	/// Number of m_CollisionEffectList slots used since the last shot. OnBallShot resets it to 0 so
	/// that existing entries are overwritten rather than added again.
	/// </summary>
	private int m_EffectEnd;
	protected float m_TouchScaleFactor = 1.5f;
	protected bool m_ShowTouchCorners = true;
	private float m_lastBallHitTime = -1;

	private List<CollisionEffect> m_CollisionEffectList = new List<CollisionEffect>();

	private class CollisionEffect {
		public Vector3 exitVelocity;
	}

	[HideInInspector]public bool m_InfluenceBallTrajectoryPrediction = true;

	public virtual void TrickShotComesAlive () {
		// Until this is called, OnBallShot never runs and m_EffectEnd keeps counting.
		TrickShot.Instance.OnBallShotEvent += OnBallShot;
	}

	protected virtual void OnBallShot (object sender, EventArgs e) {
		m_EffectEnd = 0;
	}

	
	private void RecordCollisionEffect (Vector3 exitVel) {
		// The list grows only when every slot is in use. For example, with 3 entries and
		// m_EffectEnd at 1, slot 1 is overwritten and m_EffectEnd becomes 2.
		if (m_CollisionEffectList.Count <= m_EffectEnd) {
			m_CollisionEffectList.Add(new CollisionEffect());
		}
		m_CollisionEffectList[m_EffectEnd].exitVelocity = exitVel;
		
		m_EffectEnd++;
	}
	
	void Awake () {
		// Reset restores this captured scale.
		m_OrigScale = transform.localScale;
	}

	void OnDisable () {
		// A disabled object hands its corners back to the pool and clears its touched flag.
		HideTouchCorners ();
		OnGraffitiTouchEffectEnd ();
	}

	public override void Reset () {
		base.Reset ();

		m_Touched = false;

		m_lastTouchedTime = -1;
		m_lastBallHitTime = -1;

		// The scale is restored only once game time has passed 0.
		if (Time.time > 0) {
			transform.localScale = m_OrigScale;
		}

		HideTouchCorners ();
	}

	public void GraffitiTouched () {
		OnGraffitiTouched ();
	}

	protected virtual void OnGraffitiTouched () {
		// A direct touch does nothing while corners are held. Otherwise it sets m_Touched once and
		// starts the effect timer.
		if (m_TouchCorners)
			return;

		if (!m_Touched) {
			m_Touched = true;

			m_lastTouchedTime = Time.time;
		}
	}

	protected virtual void OnGraffitiTouchEffectEnd () {
		m_Touched = false;
	}

	public virtual void OnTouchCorners () {
		// m_Touched is raised only for the reward call, which scores only when it is true. It is
		// then cleared so that later ball hits can show corners again.
		m_Touched = true;

		AfterTouchPlayerReward ();

		m_Touched = false;

		HideTouchCorners ();
	}


	protected virtual void ShowTouchCorners (Vector3 pos) {
		// New corners are fetched only when none are held, and if the pool returns nothing, none
		// appear. Existing corners are moved instead. In both cases they sit 0.9 lower in z than
		// the given position.
		if (m_TouchCorners == null) {
			Spawnable go = TrickShot.Instance.spawnPool.Fetch ("TouchCorners");
			if (go) {
				m_TouchCorners = go.GetComponent<TouchCorner> ();
				go.transform.position = pos + new Vector3 (0, 0, -0.9f);
				m_TouchCorners.m_ParentGraffiti = this;
				m_TouchCorners.gameObject.active = true;
				m_TouchCorners.renderer.enabled = true;
				
				m_TouchCorners.SetBlinking (-1f);
			}
		}
		else {
			if (m_TouchCorners.gameObject != null) {
				m_TouchCorners.gameObject.transform.position = pos + new Vector3 (0, 0, -0.9f);
                m_TouchCorners.m_ParentGraffiti = this;
                m_TouchCorners.gameObject.active = true;
				m_TouchCorners.renderer.enabled = true;
				
				m_TouchCorners.SetBlinking (-1f);
			}
		}	
	}
	
	protected virtual void HideTouchCorners () {
		// m_TouchCorners is kept, not cleared, whenever TrickShot, its pool or its active state is
		// missing.
		if (m_TouchCorners && TrickShot.Instance && TrickShot.Instance.gameObject.active && TrickShot.Instance.spawnPool) {
			TrickShot.Instance.spawnPool.Return (m_TouchCorners.GetComponent<Spawnable>());
			m_TouchCorners = null;
		}
	}


	protected override void OnUpdate () {
		base.OnUpdate ();

		// With an endurance of 1 and a touch at t=5, the effect ends on the first update after
		// t=6.
		if (m_lastTouchedTime > 0 && Time.time - m_lastTouchedTime > m_TouchEffectEndurance) {
			m_lastTouchedTime = -1;
			OnGraffitiTouchEffectEnd ();
		}

		if (m_lastBallHitTime > 0 && Time.time - m_lastBallHitTime > m_TouchEffectEndurance) {
			m_lastBallHitTime = -1;
			HideTouchCorners ();
		}
	}

	protected virtual void OnHitSoccerBall (Collision collisionInfo) {
		m_lastBallHitTime = Time.time;

		// This scores only if m_Touched is already set, placing the reward at any corners already
		// held.
		AfterTouchPlayerReward ();

		if (!m_Touched && m_ShowTouchCorners) {
			// The corners are placed at the ball's position, not at this object's.
			ShowTouchCorners (collisionInfo.transform.position);
		}
	}

	protected virtual void OnStayHittingSoccerBall (Collision collisionInfo) {}

	protected virtual void OnReleaseSoccerBall (Collision collisionInfo) {}

	void OnCollisionEnter (Collision collisionInfo) {
		if (!TrickShot.Instance.IsBallFlying ())
			return;
		
		// A name such as "Ball(Clone)" or "ball" matches.
		if (collisionInfo.gameObject.name.ToUpper ().StartsWith ("BALL")) {
			OnHitSoccerBall (collisionInfo);
		}
	}

	void OnCollisionStay (Collision collisionInfo) {
		if (!TrickShot.Instance.IsBallFlying ())
			return;

		if (collisionInfo.gameObject.name.ToUpper ().StartsWith ("BALL")) {
			OnStayHittingSoccerBall (collisionInfo);
		}
	}

	void OnCollisionExit (Collision collisionInfo) {
		if (!TrickShot.Instance.IsBallFlying ())
			return;

		if (collisionInfo.gameObject.name.ToUpper ().StartsWith ("BALL")) {
			OnReleaseSoccerBall (collisionInfo);
		}
	}
	
	protected virtual void OnSoccerBallTriggerEnter (Collider collider) {		
	}

	protected virtual void OnSoccerBallTriggerStay (Collider collider) {
	}

	protected virtual void OnSoccerBallTriggerExit (Collider collider) {
	}

	
	void OnTriggerEnter (Collider collider) {	
		if (!TrickShot.Instance.IsBallFlying ())
			return;
		
		if (collider.gameObject.name.ToUpper ().StartsWith ("BALL")) {
			OnSoccerBallTriggerEnter (collider);
		}
	}
	
	void OnTriggerStay (Collider collider) {
		if (!TrickShot.Instance.IsBallFlying ())
			return;

		if (collider.gameObject.name.ToUpper ().StartsWith ("BALL")) {
			OnSoccerBallTriggerStay (collider);
		}
	}
	
	void OnTriggerExit (Collider collider) {
		if (!TrickShot.Instance.IsBallFlying ())
			return;

		if (collider.gameObject.name.ToUpper ().StartsWith ("BALL")) {
			OnSoccerBallTriggerExit (collider);
		}
	}
	
	void SetEnableCollider (bool enabled) {
		collider.enabled = enabled;
	}
	
	void SetDepth (float z) {
		Vector3 newPos = transform.localPosition;
		newPos.z = z;
		transform.localPosition = newPos;
	}

	protected void BallHitPlayerReward () {
		BallHitPlayerReward (transform.position);
	}

	protected void BallHitPlayerReward (Vector3 hit) {
		// A score of zero adds nothing.
		if (m_BallHitScore != 0)
			TrickShot.Instance.AddToShotPoint (m_BallHitScore, hit);
	}

	protected void AfterTouchPlayerReward () {
		if (m_TouchScore == 0)
			return;

		if (m_Touched) {
			Vector3 rewardPosition = transform.position;

			// The reward appears at the corners when they exist, otherwise at this object's
			// position.
			if (m_TouchCorners) {
				rewardPosition = m_TouchCorners.transform.position;
			}

			TrickShot.Instance.CreateParticle ("AfterTouchParticle", rewardPosition);
			TrickShot.Instance.AddToShotPoint (m_TouchScore, rewardPosition);
		}
	}

}
