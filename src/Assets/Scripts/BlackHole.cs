/*
 * Pulls a ball that enters its trigger toward its center, lets go once it is beyond suckRadius
 * ball sizes, and catches it near the center. A caught main ball is held and 0.7 s later play
 * restarts from the last location as a failure; other balls die at once. hitStartTime above zero
 * marks a pending catch and blocks new targets.
 */
using UnityEngine;

public class BlackHole : TSGraffitiObject {

	TSSoccerBall curBallTarget;
	public GameObject m_WhiteHole;
	
	float hitStartTime = -1.0f;	
	public float suckRadius = 2.0f;
	public float suckForce = 10.0f;
	
	protected override void OnSoccerBallTriggerEnter(Collider collider)
	{
		base.OnSoccerBallTriggerEnter(collider);

		if(hitStartTime > 0) return;
	
		if(curBallTarget == null)
			curBallTarget = collider.gameObject.GetComponent<TSSoccerBall>();
	}

	protected void CaughtBall()
	{
		if(curBallTarget.IsMainBall())
		{
			hitStartTime = Time.time;
			AudioManager.PlaySFXFadeOut("BlackHoleGurgle", 0.8f, 0.5f, 2f);
			curBallTarget.SetHoldingBall(true);
		}
		else
		{
			curBallTarget.Die();
		}
		curBallTarget = null;	
	}
	public bool HasWhiteHole()
	{
		return m_WhiteHole != null;
	}
	public Vector3 GetWhiteHolePosition()
	{
		Vector3 pos;
		if(m_WhiteHole)
			pos = m_WhiteHole.transform.position;
		else
			pos = new Vector3();
		return pos;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if(curBallTarget != null)
		{
			Vector3 ballPos = curBallTarget.transform.position;
			
			Vector3 dirToTarget = transform.position - ballPos;
			// Distance is measured in the x-y plane only.
			dirToTarget.z = 0.0f;
			// The radius is in units of m_ballDiameter, e.g. 2 × 2 releases beyond 4 units.
			if(dirToTarget.sqrMagnitude > ActiveSurface.m_ballDiameter * ActiveSurface.m_ballDiameter * suckRadius * suckRadius)
			{
				curBallTarget = null;
			}
			else if(dirToTarget.sqrMagnitude < 0.08f)
			{
				// Squared distance under 0.08 means within about 0.28 units.
				CaughtBall();
			}
			else
			{
				// Force falls with squared distance, e.g. suckForce 10 at distance 2 gives 2.5.
				curBallTarget.rigidbody.AddForce(dirToTarget.normalized * suckForce / dirToTarget.sqrMagnitude);
			}
		}
		
		if(hitStartTime > 0 && Time.time - hitStartTime > 0.7f)
		{
			// Uses the game's current ball, since curBallTarget was cleared when caught.
			TrickShot.Instance.StartFromLastLocation(true);
			TrickShot.Instance.SoccerBall.Dissappear();
			TrickShot.Instance.OnBallFail(this, System.EventArgs.Empty);
			hitStartTime = -1.0f;
		}
	}
}
