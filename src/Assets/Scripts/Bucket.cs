#define PLAY_AUDIO
using UnityEngine;
using System;
using System.Runtime;

/// <summary>
/// Bucket knocks ball out with extra force.
/// </summary>
public class Bucket : TSGraffitiObject
{
	//---------InstanceVars---------
    private TSSoccerBall soccerBall;
	private bool m_Kicked = false; //track whether the ball has been kicked out yet
    private bool m_boostShot = false; //track whether user did a touch stylus.
    public float KickOutDelay = 1.0f; //time to wait before kicking the ball out after it is hit.
    public float ForceMagnitude = 50.0f; //the strength of force that is applied in kicking out a ball.

    //--- debounce
    private float mlastHitTime = -1;//last hit time

    //-----------------------------------------
    // PRIVATE
    //-----------------------------------------
    private void EnableChildrenColliders(bool enable)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.collider)
                transform.GetChild(i).gameObject.collider.enabled = enable;
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        m_TouchScaleFactor = 1f;
    }
	/// <summary>
	/// While mlastHitTime &gt; 0 a ball is held, so any other ball entering is ignored until
	/// OnUpdate resets the timer.
	/// </summary>
	protected override void OnSoccerBallTriggerEnter(Collider collider)
	{
        base.OnSoccerBallTriggerEnter(collider);
        //don't create endless timer chokeholds on our ball
        if (mlastHitTime > 0) //don't allow another ball to interrupt this one
            return;

		ShowTouchCorners(transform.position);
		if (m_TouchCorners)
			m_TouchCorners.GetComponent<TouchCorner>().SetBlinking(KickOutDelay);
		soccerBall = collider.gameObject.GetComponent<TSSoccerBall>();
        m_Kicked = false;
        m_boostShot = false;
        // Starts the cycle: the kick comes after KickOutDelay and the bucket reopens after 1.5 ×
        // KickOutDelay.
        mlastHitTime = Time.time;
        soccerBall.SetHoldingBall(true);

        TrickShot.Instance.ShowTapForMorePower();
        AudioManager.PlaySFX("FirmBounce", 0.6f);
    }
	
    public override void OnTouchCorners()
    {
        base.OnTouchCorners();
        m_boostShot = true;

        // The achievement only counts while a ball is held and not yet kicked. The boost flag is
        // set either way.
        if ((!m_Kicked) && mlastHitTime > 0)
        {
            TrickShot.Instance.HandleAchievementConditionsMet(TrickShot.Achievements.TouchBucket);
        }
    }
	
    private void KickBall(TSSoccerBall ball)
    {
        float __forceMag = ForceMagnitude;
        float audioVol = 0.6f;
        if (m_boostShot)
        {
            // With the defaults a boosted kick uses 60 force instead of 50, and volume 0.7 instead
            // of 0.6.
            __forceMag *= 1.2f;
            audioVol += 0.1f;
        }

        AudioManager.PlaySFX("Kick2", audioVol);
        m_boostShot = false;
        // Adds up to ±5% sideways along transform.right, so repeated kicks differ slightly.
        float __dirAdjust = UnityEngine.Random.Range(-0.05f, 0.05f);
        ball.Fire(__forceMag * (transform.up + transform.right * __dirAdjust));
    }

	protected override void OnUpdate()
	{ 
        base.OnUpdate();
        //check if we are kicking the ball
		if (!m_Kicked
			&& mlastHitTime > 0 //check if the ball is in the bucket
			&& Time.time - mlastHitTime > KickOutDelay)
		{
			// Set first so the kick fires only once. The child colliders stay off until the reopen
			// below.
			m_Kicked = true;
            //you will forget to do this again
            EnableChildrenColliders(false);
            KickBall(soccerBall);

            TrickShot.Instance.HideTapForMorePower();
			HideTouchCorners();
		}
        
        //check if the current soccer ball is done
        if (mlastHitTime > 0 && Time.time - mlastHitTime > KickOutDelay * 1.5f)
		{
			//the bucket is now ready for a ball again.
            mlastHitTime = -1;
			EnableChildrenColliders(true);
		}
	}
}
