/*
 * Coin bobs in place until a ball's trigger touches it, then pays BallHitPlayerReward once, spins
 * for half a second about an axis set by the ball's velocity, bursts into a particle and
 * deactivates. m_VanishStartTime is the shared state: below zero means idle, otherwise the spin
 * phase is running. While idle it sometimes plays a flip animation as a coroutine, and Reset puts
 * the coin back at its recorded position and rotation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;

public class Coin : TSGraffitiObject {
  private Vector3 spinAxis;
  private float hoverOffset;
  private bool amPopping;

  private float m_VanishStartTime = -1f;
  /// <summary>
  /// A z of 100 marks that no position has been recorded yet: the first Reset stores the current
  /// position and later Resets move the coin back to it. A coin placed above z 90 is recorded again
  /// on every Reset.
  /// </summary>
  private Vector3 m_origPos = new Vector3(0, 0, 100);

  protected override void OnStart() {
    base.OnStart();
    m_InfluenceBallTrajectoryPrediction = false;
    m_VanishStartTime = -1f;
    hoverOffset = UnityEngine.Random.Range(0, 2 * Mathf.PI);
  }

  public override void Reset() {
    base.Reset();
    m_VanishStartTime = -1f;
    transform.localEulerAngles = new Vector3(90f, 0, 0);
    if (m_origPos.z > 90)
      m_origPos = transform.position;
    else
      transform.position = m_origPos;
    amPopping = false;
  }

  protected override void OnSoccerBallTriggerEnter(Collider collider) {
    base.OnSoccerBallTriggerEnter(collider);
    if (m_VanishStartTime < 0) {
      AudioManager.PlaySFX("CollectCoin", 0.5f);
      // The axis is perpendicular to both the ball's velocity and the view axis, and its squared
      // length sets the spin speed in OnUpdate. For example, a velocity of (3,4,0) gives 25, which
      // turns the coin 12.5 per frame at timeScale 1.
      spinAxis = Vector3.Cross(collider.rigidbody.velocity, Vector3.back);
      Reward();
      Vanish();
    }
  }

  void Reward() {
    BallHitPlayerReward();
  }

  void Vanish() {
    m_VanishStartTime = Time.time;
  }

  protected override void OnUpdate() {
    base.OnUpdate();
    if (m_VanishStartTime > 0 && Time.time - m_VanishStartTime < 0.5f) {
      transform.RotateAround(spinAxis, spinAxis.sqrMagnitude * 0.5f * Time.timeScale);
    } else if (m_VanishStartTime > 0) {
      TrickShot.Instance.CreateParticle("CoinParticle", transform.position);
      gameObject.SetActiveRecursively(false);
      m_VanishStartTime = -1f;
    } else if (Time.timeScale > 0.0f) {
      transform.position = new Vector3(transform.position.x, transform.position.y + Mathf.Sin(Time.time * 0.8f + hoverOffset) * 1.5f/1000, transform.position.z);

      if (!amPopping) {
        // The integer Range excludes 200, so a coin that is not already popping has a 1 in 200
        // chance each frame to start the pop.
        int prob = UnityEngine.Random.Range(0, 200);
        if (prob == 0)
          StartCoroutine(AnimPop());
      }
    }
  }

  protected IEnumerator AnimPop() {
    amPopping = true;

    float t = 0f;
    float origZRot = transform.localEulerAngles.z;
    Vector3 localEuler = transform.localEulerAngles;

    while (t < 0.5f) {
      transform.position = new Vector3(transform.position.x, transform.position.y,
                                       m_origPos.z - 0.3f * Mathf.Sin(t * 2 * Mathf.PI));
      localEuler.z = origZRot + t * 2 * 180f;
      transform.localEulerAngles = localEuler;
      t += Time.fixedDeltaTime;
      yield return new WaitForFixedUpdate();
    }

    transform.position = new Vector3(transform.position.x, transform.position.y, m_origPos.z);
    localEuler.z = origZRot + 180f;
    transform.localEulerAngles = localEuler;

    amPopping = false;
  }
}
