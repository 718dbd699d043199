using System;
using UnityEngine;

// The Trick Shot ball. The level's "Ball" is the main ball: the player drags from it to aim and lets go to shoot.
// The splitter's extra balls are pooled copies that die after their LifeTime or when an obstacle kills them.
public class TSSoccerBall : RBObject
{
	// a drag has to start this close to the ball, in screen heights
	const float TouchRadius = 0.1f;

	// the velocity of a shot for each pixel of drag
	public float ShootingFactor = 0.1f;
	public float MaxVelocity = 30f;

	[HideInInspector]
	public float LifeTime = -1f;

	[HideInInspector]
	public bool m_Dead = false;

	bool m_Aiming = false;
	Vector3 m_Force = Vector3.zero;
	bool m_HoldingBall = false;

	bool m_OverrideCollisionResponse = false;
	GameObject m_OverrideObject = null;
	Vector3 m_ResponseDir = Vector3.zero;

	// once a level, on the main ball
	public void Initialize()
	{
		m_Dead = false;
		m_HoldingBall = false;
		m_Aiming = false;
		m_Force = Vector3.zero;
		LifeTime = -1f;
		SetOverrideCollisionResponse(false, null);

		ListenToInput();

		foreach(BallIndicator indicator in FindObjectsOfType(typeof(BallIndicator)))
		{
			indicator.SetSoccerBall(this);
		}
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();

		m_Dead = false;
		m_HoldingBall = false;
		m_Aiming = false;
		LifeTime = -1f;
		SetOverrideCollisionResponse(false, null);
	}

	public bool IsMainBall()
	{
		return this == TrickShot.Instance.SoccerBall;
	}

	public void Appear()
	{
		m_Dead = false;
		m_HoldingBall = false;
		SetVisible(true);
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}

	public void Dissappear()
	{
		m_Aiming = false;
		SetHoldingBall(true);
		SetVisible(false);
	}

	void SetVisible(bool visible)
	{
		foreach(Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = visible;
		}
		collider.enabled = visible;
	}

	public void SetBallPosition(Vector3 pos)
	{
		transform.position = pos;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}

	public Vector3 GetForce()
	{
		return m_Force;
	}

	public int GetForceAngle()
	{
		return (int)(Mathf.Atan2(m_Force.y, m_Force.x) * Mathf.Rad2Deg);
	}

	public bool HoldingBall()
	{
		return m_HoldingBall;
	}

	// a held ball stays where it is put, without gravity, until it is fired or let go
	public void SetHoldingBall(bool hold)
	{
		m_HoldingBall = hold;
		if(hold)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
	}

	// the first surface the trajectory prediction meets sends the ball off along the predicted direction
	public void SetOverrideCollisionResponse(bool overrideResponse, GameObject obj)
	{
		m_OverrideCollisionResponse = overrideResponse;
		m_OverrideObject = obj;
	}

	public bool OverrideCollisionResponse(GameObject obj)
	{
		return m_OverrideCollisionResponse && m_OverrideObject == obj;
	}

	public void SetCollisionResponseDir(Vector3 dir)
	{
		m_ResponseDir = dir;
	}

	public Vector3 ResponseDir()
	{
		return m_ResponseDir;
	}

	public void SetBallVelocity(Vector3 velocity)
	{
		if(velocity.sqrMagnitude > MaxVelocity * MaxVelocity)
		{
			velocity = velocity.normalized * MaxVelocity;
		}
		rigidbody.velocity = velocity;
	}

	public void Fire(Vector3 velocity)
	{
		m_HoldingBall = false;
		SetBallVelocity(velocity);
	}

	// an extra ball leaves the game; the shot ends when it was the last ball still going
	public void Die()
	{
		if(m_Dead)
		{
			return;
		}
		m_Dead = true;
		TrickShot.Instance.DespawnSoccerBall(this);
		TrickShot.Instance.OnBallFail(this, EventArgs.Empty);
		Despawn();
	}

	bool CanAim()
	{
		return IsMainBall() && TrickShot.Instance.HandleGamePlayTouchEvents() && TrickShot.Instance.IsGamePlayState(TrickShot.TSGamePlayState.AIMING);
	}

	protected override void OnTouchStart(Vector2 screenPos)
	{
		m_Aiming = false;
		if(!CanAim())
		{
			return;
		}

		Vector2 ballPos = Camera.mainCamera.WorldToScreenPoint(transform.position);
		if((screenPos - ballPos).magnitude < TouchRadius * Screen.height)
		{
			m_Aiming = true;
			m_Force = Vector3.zero;
		}
	}

	protected override void OnTouchDrag(Vector2 screenPos)
	{
		if(!m_Aiming)
		{
			return;
		}

		Vector2 ballPos = Camera.mainCamera.WorldToScreenPoint(transform.position);
		m_Force = screenPos - ballPos;
		TrickShot.Instance.OnShootingForceChanged(screenPos);
	}

	protected override void OnTouchEnd(Vector2 screenPos)
	{
		if(!m_Aiming)
		{
			return;
		}
		m_Aiming = false;

		if(!CanAim() || m_Force == Vector3.zero)
		{
			return;
		}

		TrickShot.Instance.AnimateShadowGuy(m_Force, true);
		Fire(m_Force * ShootingFactor);
		TrickShot.Instance.OnBallShot();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if(LifeTime > 0f && age > LifeTime)
		{
			Die();
		}
	}

	// gravity only while the ball is in play, as the trajectory prediction assumes
	void FixedUpdate()
	{
		rigidbody.useGravity = false;

		if(m_HoldingBall)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
		else if(TrickShot.Instance && TrickShot.Instance.BallGravityGamePlayStates())
		{
			rigidbody.AddForce(Physics.gravity * gravityMultiplier, ForceMode.Acceleration);
		}
	}
}
