/*
 * Turns a graffiti object into a timed trap with three states. In ready, its collider is off and
 * its touch corners blink. Touching the corners makes it sticky, and it holds any soccer ball that
 * hits it. After two seconds it turns tired: it fires every held ball away, then goes back to
 * ready after three more seconds. SetState stores when each state began, and OnUpdate compares
 * that time against the limits.
 */
using UnityEngine;
using System.Collections.Generic;

public class StickyBox : TSGraffitiObject {
	public Material m_ReadyMat;
	public Material m_StickyMat;
	public Material m_TiredMat;
	private enum State {
		READY,
		STICKY,
		TIRED,
	}
	private State m_State;
	public float m_MinimumSpeed = 1f;

	private List<TSSoccerBall> soccerBalls = new List<TSSoccerBall>();

	public GameObject _touchCorners;

	private float m_StateStartTime = -1;


	protected override void OnStart () {
		base.OnStart ();

		Reset ();
	}

	public override void Reset () {
		base.Reset ();

		// Unlike the base class's pooled corners, these are instantiated once per Reset and
		// parented to the box.
		GameObject go = (GameObject) Instantiate (_touchCorners, transform.position + new Vector3 (0, 0, -0.9f), Quaternion.LookRotation (Vector3.back));
		m_TouchCorners = go.GetComponent<TouchCorner> ();
		m_TouchCorners.m_ParentGraffiti = this;
		m_TouchCorners.SetBlinking (-1);
		go.transform.parent = transform;

		// Assigning TIRED directly, not through SetState, keeps SetState(READY) below from
		// returning early and fires no balls.
		m_State = State.TIRED;
		SetState(State.READY);

		soccerBalls.Clear ();
	}

	protected override void OnHitSoccerBall (Collision collisionInfo) {
		if (m_State == State.STICKY) {
			TSSoccerBall ball = collisionInfo.gameObject.GetComponent<TSSoccerBall> ();
			// Repeated hits from a held ball are ignored, so it is stored and later fired only
			// once.
			if (!soccerBalls.Contains (ball)) {
				ball.SetHoldingBall (true);
				soccerBalls.Add (ball);
			}
		}
	}

	public override void OnTouchCorners () {
		if (m_State == State.READY) {
			SetState(State.STICKY);
		}
	}

	private void SetState (State state) {
		// Returns early when the state is unchanged, so the timers in OnUpdate restart only on a
		// real transition.
		if (state == m_State)
			return;

		m_StateStartTime = Time.time;
		m_State = state;

		switch (state) {
		case State.READY:
			renderer.sharedMaterial = m_ReadyMat;
			collider.enabled = false;
			if (m_TouchCorners != null) {
				m_TouchCorners.gameObject.active = true;
				m_TouchCorners.SetBlinking (-1);
			}
			break;
		case State.STICKY:
			renderer.sharedMaterial = m_StickyMat;
			collider.enabled = true;
			if (m_TouchCorners != null)
				m_TouchCorners.gameObject.active = false;
			break;
		case State.TIRED:
			renderer.sharedMaterial = m_TiredMat;
			collider.enabled = false;
			foreach (TSSoccerBall ball in soccerBalls) {
				ShootTheBall (ball);
			}
			soccerBalls.Clear ();
			break;
		}
	}

	private void ShootTheBall (TSSoccerBall ball) {
		// Three integer draws of 1 to 9 give a power of 3 to 27. For example, 4+5+6 = 15 gives a
		// launch vector of normal * 15 * m_MinimumSpeed * 0.01.
		int power = Random.Range (1, 10);
		power += Random.Range (1, 10);
		power += Random.Range (1, 10);

		RaycastHit hit = new RaycastHit ();
		// Casting from the ball toward the box centre finds the face it touches, and that face's
		// normal, flattened to z = 0, is the launch direction. If nothing is hit, the ball is only
		// released.
		if (Physics.Raycast (ball.transform.position, transform.position - ball.transform.position, out hit)) {
			Vector3 shootDir = hit.normal;
			shootDir.z = 0;

			ball.Fire (shootDir * power * m_MinimumSpeed * 0.01f);
		}

		ball.SetHoldingBall (false);
	}

	protected override void OnUpdate () {
		base.OnUpdate ();

		switch (m_State) {
		case State.READY:
			break;
		case State.STICKY:
			if (Time.time - m_StateStartTime > 2) {
				SetState(State.TIRED);
			}
			break;
		case State.TIRED:
			if (Time.time - m_StateStartTime > 3) {
				SetState(State.READY);
			}
			break;
		}
	}
}
