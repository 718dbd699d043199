/*
 * Flytrap catches a ball that hits it and holds it for m_BallEatingDelay seconds. It then snaps
 * its arms shut and rewards the player. One second later it fails the main ball or destroys an
 * extra one. m_EatingStartTime and _BallFailureSignalTime are the timers OnUpdate checks, each -1
 * when idle, so hit, eat and failure happen over separate frames. Each eat switches the pose the
 * arms reopen to between the scene's easy angle and a tighter hard one. Touching the corners
 * raises the end multiplier.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;

/// <summary>
/// Flytrap eats balls
/// </summary>

public class Flytrap : TSGraffitiObject
{
    //---------InstanceVars---------
    private Transform m_LeftArm;
    private Transform m_RightArm;
    private TSSoccerBall soccerBall;
    private bool m_Open = true;
    private float m_LeftClosedRotation = -29;
    private float m_RightClosedRotation = -29;
    private float m_LeftOpenEasyRotation = -4;
    private float m_RightOpenEasyRotation = -4;
    private float m_LeftOpenHardRotation = -8;
    private float m_RightOpenHardRotation = -8;
    private float _BallFailureSignalTime = -1;

    public float m_BallEatingDelay = 1; //secs time to wait before eating the ball after recognizing it

    private float m_EatingStartTime = -1;

    private bool m_BallEaten = false;

    protected override void OnStart()
    {
        base.OnStart();
        m_LeftArm = transform.Find("LArm_Pivot");
        m_RightArm = transform.Find("RArm_Pivot");

        // The open angles are read from the scene's arm pivots when both pivots are found. The
        // hard angle is 7 degrees further closed, so an easy angle of -4 gives a hard angle of
        // -11.
        if (m_LeftArm != null && m_RightArm != null)
        {
            //ugh these were originally hard coded this way and then we made a few templates that had different angles...
            //lets just make the angles consist across the board
            m_LeftOpenEasyRotation = m_LeftArm.transform.localEulerAngles.z;
            m_RightOpenEasyRotation = m_RightArm.transform.localEulerAngles.z;

            m_LeftOpenHardRotation = m_LeftOpenEasyRotation - 7;
            m_RightOpenHardRotation = m_RightOpenEasyRotation - 7;
        }
    }

    protected override void OnHitSoccerBall(Collision collisionInfo)
    {
        base.OnHitSoccerBall(collisionInfo);
        TSSoccerBall bounceBall = collisionInfo.gameObject.GetComponent<TSSoccerBall>();

        // Any ball that is not already held gets held, grants a bonus ball and restarts play from
        // the last location. This happens even when another ball is already waiting to be eaten.
        if (!bounceBall.HoldingBall())
        {
            StopBall(bounceBall);
            TrickShot.Instance.GiveBonusBall();
            TrickShot.Instance.StartFromLastLocation(true);
            AudioManager.PlaySFXFadeOut("FlytrapEat", 0.8f, 0.5f, 2.0f);
        }

        // While a ball waits to be eaten, an extra ball that arrives is destroyed. The main ball
        // just returns, without restarting the timer.
        if (m_EatingStartTime > 0)
        { //kill any secondary ball that hits us here, return first so we don't initialize
            //count this as a Ball Fail, if it is an extra ball, then kill it, when IT hits us
            if (!bounceBall.IsMainBall())
                bounceBall.Die();
            return;
        }

        soccerBall = bounceBall;
        if (m_TouchCorners)
            m_TouchCorners.GetComponent<TouchCorner>().SetBlinking(m_BallEatingDelay);

        soccerBall.SetHoldingBall(true);
        m_EatingStartTime = Time.time;
        _BallFailureSignalTime = -1;
        m_BallEaten = false;
    }

    private void EatTheBall()
    {
        // OnUpdate reports the failure one second after the arms start to close.
        _BallFailureSignalTime = Time.time + 1.0f;

        // m_Open flips on every eat, and CloseArms reads it once the arms have closed to pick the
        // reopen pose. The first eat therefore reopens to the hard angles, the second to the easy
        // ones, and so on.
        if (m_Open)
        {
            m_Open = false;
            StartCoroutine(CloseArms());
        }
        else
        {
            m_Open = true;
            StartCoroutine(CloseArms());
        }
        BallHitPlayerReward();
    }

    protected override void OnStayHittingSoccerBall(Collision collisionInfo)
    {
        base.OnStayHittingSoccerBall(collisionInfo);
        TSSoccerBall ball = collisionInfo.gameObject.GetComponent<TSSoccerBall>();
        // Until the eat has completed, a held ball in contact is held again on every physics step.
        if (ball.HoldingBall() && !m_BallEaten)
        {
            StopBall(ball);
        }
    }

    private IEnumerator OpenArms(float leftRotation, float rightRotation)
    {
        float time = 0.0f;
        // Each fixed step advances the blend by fixedDeltaTime / m_BallEatingDelay, so the swing
        // lasts about m_BallEatingDelay seconds. For example, 0.02 and 1 give 50 steps.
        float inc = Time.fixedDeltaTime / m_BallEatingDelay;

        if (m_LeftArm != null && m_RightArm != null)
        {
            Vector3 euler;
            while (time < 1.0f)
            {
                time += inc;
                euler = m_LeftArm.localEulerAngles;
                euler.z = Mathf.LerpAngle(m_LeftClosedRotation, leftRotation, time);
                m_LeftArm.transform.localEulerAngles = euler;
                euler = m_RightArm.localEulerAngles;
                euler.z = Mathf.LerpAngle(m_RightClosedRotation, rightRotation, time);
                m_RightArm.transform.localEulerAngles = euler;
                yield return new WaitForFixedUpdate();
            }
            euler = m_LeftArm.localEulerAngles;
            euler.z = leftRotation;
            m_LeftArm.localEulerAngles = euler;
            euler = m_RightArm.localEulerAngles;
            euler.z = rightRotation;
            m_RightArm.localEulerAngles = euler;
        }
    }

    private IEnumerator CloseArms()
    {
        float time = 0.0f;
        float inc = Time.fixedDeltaTime / m_BallEatingDelay;

        if (m_LeftArm != null && m_RightArm != null)
        {
            Vector3 euler;
            while (time < 1.0f)
            {
                time += inc;
                euler = m_LeftArm.localEulerAngles;
                // Closing always starts from the easy open angles, not from the arms' current
                // pose.
                euler.z = Mathf.LerpAngle(m_LeftOpenEasyRotation, m_LeftClosedRotation, time);
                m_LeftArm.transform.localEulerAngles = euler;
                euler = m_RightArm.localEulerAngles;
                euler.z = Mathf.LerpAngle(m_RightOpenEasyRotation, m_RightClosedRotation, time);
                m_RightArm.transform.localEulerAngles = euler;
                yield return new WaitForFixedUpdate();
            }
            euler = m_LeftArm.localEulerAngles;
            euler.z = m_LeftClosedRotation;
            m_LeftArm.localEulerAngles = euler;
            euler = m_RightArm.localEulerAngles;
            euler.z = m_RightClosedRotation;
            m_RightArm.localEulerAngles = euler;
        }
        // Once closed, the arms open again to the easy or the hard angles, depending on m_Open.
        if (m_Open)
        {
            StartCoroutine(OpenArms(m_LeftOpenEasyRotation, m_RightOpenEasyRotation));
        }
        else
        {
            StartCoroutine(OpenArms(m_LeftOpenHardRotation, m_RightOpenHardRotation));
        }
    }

    private void StopBall(TSSoccerBall soccerBall)
    {
        soccerBall.SetHoldingBall(true);
    }

    protected override void OnUpdate()
    { 
        base.OnUpdate();
        if(m_EatingStartTime > 0 && Time.time - m_EatingStartTime > m_BallEatingDelay)
        {
            m_EatingStartTime = -1;
            EatTheBall();
        }

        // Once the failure time passes, m_BallEaten stops OnStayHittingSoccerBall from holding the
        // ball again. A main ball is reported to TrickShot as failed and an extra ball dies.
        if (_BallFailureSignalTime > 0 && _BallFailureSignalTime < Time.time)
        {
            m_BallEaten = true;
            if (soccerBall.IsMainBall())
                TrickShot.Instance.OnBallFail(soccerBall, EventArgs.Empty);
            else
                soccerBall.Die();
            _BallFailureSignalTime = -1;
        }
    }
    public override void OnTouchCorners()
    {
        base.OnTouchCorners();
        TrickShot.Instance.IncreaseEndMultiplier();
        AudioManager.PlaySFX("AfterTouch", 0.6f);
    }
}
