/*
 * A ball entering the net's trigger is slid over one second to the net's centre in x and y and
 * held there while the touch corners blink for Delay seconds. Touching the corners in that window
 * pays m_BallHitScore, a bonus ball and a higher end multiplier, and when splitterObj is set it
 * swaps the net for a splitter. If the window lapses, OnUpdate calls OnBallInNet, which pays
 * OutsideGoalScore instead. ballHitStartTime is the shared timer, -1 when idle. GoalLayer children
 * report scoring through OnBallInGoalLayer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;

/// <summary>
/// Soccer Net collision functionality implemented here.
/// </summary>
public class SoccerNet : TSGraffitiObject
{
    //---------InstanceVars---------
    public GameObject splitterObj;
    private TSSoccerBall soccerBall;
    public static SoccerNet highestScoreNet = null;//the net that has worth the highest amount of points
    public float Delay = 1; //secs
    private float ballHitStartTime = -1;
    public int OutsideGoalScore = 600;
    public int MiddleGoalScore = 1200;
    //-----------------------------------------
    // PUBLIC
	//-----------------------------------------
    public override void TrickShotComesAlive()
    {
        base.TrickShotComesAlive();
        // Keeps the live net with the largest MiddleGoalScore; on a tie the earlier net stays.
        if (highestScoreNet == null || MiddleGoalScore > highestScoreNet.MiddleGoalScore)
            highestScoreNet = this;
    }

    protected override void OnSoccerBallTriggerEnter(Collider collider)
    {
        base.OnSoccerBallTriggerEnter(collider);

        if (ballHitStartTime < 0) { //don't allow another ball to interrupt this one
            soccerBall = collider.gameObject.GetComponent<TSSoccerBall>();
            ballHitStartTime = Time.time;


            Vector3 newPos = transform.position;
            // The ball keeps its own depth, so only x and y move toward the net.
            newPos.z = soccerBall.transform.position.z;
            StartCoroutine(SuckBall(soccerBall.gameObject, newPos, 1));


            ShowTouchCorners(transform.position);
            if (m_TouchCorners)
                m_TouchCorners.SetBlinking(Delay);

            AudioManager.PlaySFX("GoalAchieved", 0.7f);
        }
    }

    protected override void OnUpdate()
    {
		base.OnUpdate();
        //check if it has been a while - this also tests if a ball is no longer getting hit
        if (ballHitStartTime > 0 && Time.time - ballHitStartTime > Delay)
        {
            ballHitStartTime = -1;
            OnBallInNet(soccerBall);
        }
    }

    private void PinTheBall(TSSoccerBall ball)
    {
        //a little hackish but i dislike processor usage
        ball.SetHoldingBall(true);
        ball.transform.position = transform.position - new Vector3(0, 0, 0.2f);
    }

    public override void OnTouchCorners()
    {
        HideTouchCorners();
        // Clearing the timer first stops OnUpdate from also calling OnBallInNet for this ball.
        ballHitStartTime = -1;
        soccerBall.SetHoldingBall(true);
        if(splitterObj!=null)
        {
            // The net is deactivated, and a splitter is spawned at its position facing -z, under
            // the same parent and flagged destroyOnReset.
            gameObject.active = false;
            GameObject splitter = (GameObject)(GameObject.Instantiate(splitterObj, transform.position, Quaternion.LookRotation(Vector3.back)));
            if(splitter != null)
            {
                splitter.transform.parent = this.transform.parent;
                BallSplitterAtom splitAtom = splitter.GetComponent<BallSplitterAtom>();
                if(splitAtom != null)
                {
                    splitAtom.destroyOnReset = true;
                }
            }
        }

        AudioManager.PlaySFX("AfterTouch", 0.6f);
        TrickShot.Instance.AddToShotPoint(m_BallHitScore, transform.position);
        TrickShot.Instance.IncreaseEndMultiplier();
		TrickShot.Instance.GiveBonusBall();
        if (soccerBall.IsMainBall())
        {
            TrickShot.Instance.OnBallSuccess(soccerBall, EventArgs.Empty);
            TrickShot.Instance.CreateParticle("Success", transform.position);
        }
        else {
            soccerBall.Die();
        }

        if (highestScoreNet == this)
        {
            TrickShot.Instance.HighestScoreNetHit(this);
        }

        for (int i = 0; i < 2; ++i)
        {
          // Fetches two sparkles from the pool at random offsets of up to 1 unit in x and y. A
          // fetch that returns nothing is skipped.
          Spawnable elem = spawnPool.Fetch("SoccerNetSparkle");
          if (elem) {
            elem.transform.position = this.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0);
            elem.gameObject.SetActiveRecursively(true);
          }
        }
    }

    private void OnBallInNet(TSSoccerBall ball)
    {
        HideTouchCorners();
        BallHitPlayerReward();
        ballHitStartTime = -1;
        if (ball.IsMainBall()) {
            TrickShot.Instance.OnBallSuccess(ball, EventArgs.Empty);
            TrickShot.Instance.CreateParticle("Success", transform.position);
        } else {
            soccerBall.Die();
        }
        ballHitStartTime = -1;
        TrickShot.Instance.AddToShotPoint(OutsideGoalScore, transform.position);
        for (int i = 0; i < 2; ++i)
        {
          Spawnable elem = spawnPool.Fetch("SoccerNetSparkle");
          if (elem) {
            elem.transform.position = this.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0);
            elem.gameObject.SetActiveRecursively(true);
          }
        }
    }

  protected override void OnReleaseSoccerBall(Collision collisionInfo) {
    base.OnReleaseSoccerBall(collisionInfo);
    // Only the main ball leaving the collider cancels the pending timer.
    if (soccerBall && soccerBall.IsMainBall()) {
      ballHitStartTime = -1;
    }
  }

  public void OnBallInGoalLayer(int layerIndex) {
    int score = 0;
    // Layer 1 pays OutsideGoalScore, layer 2 pays MiddleGoalScore and any other index pays 0. The
    // score is integer-divided by the shot count, with 0 treated as 1, so 1200 over 3 shots adds
    // 400 and 600 over 7 adds 85.
    if (layerIndex == 1) {
      score = OutsideGoalScore;
    } else if (layerIndex == 2) {
      score = MiddleGoalScore;
    }
    int count = TrickShot.Instance.GetShotsCount();
    if (count == 0) {
      count = 1;
    }
    TrickShot.Instance.AddToShotPoint(score / count);
  }
	
	private IEnumerator SuckBall(GameObject ball, Vector3 newPos, float time)
	{
		Vector3 oldPos = ball.transform.position;
		float count = 0;
		// Each fixed step advances the blend by fixedDeltaTime / time. Slerp treats the positions
		// as vectors from the origin, so the path can curve. The final lines set the exact target
		// and hold the ball.
		float inc = Time.fixedDeltaTime / time;
		while(count <1.0f)
		{
			ball.transform.position = Vector3.Slerp(oldPos, newPos, count);
			count += inc;
			yield return new WaitForFixedUpdate();
		}
		ball.transform.position = newPos;
		ball.GetComponent<TSSoccerBall>().SetHoldingBall(true);
	}
}
