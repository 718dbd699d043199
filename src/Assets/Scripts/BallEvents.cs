using UnityEngine;
using System;

public class BallEvents : MonoBehaviour
{
	
	TSSoccerBall soccerBall;
	float stillFromTime;
	public float StandStillTimeThreshold = 1f;
	bool recordingTime = false;
	
	//Declare an Event
	public event EventHandler BallStopEvent;
	public event EventHandler BallSuccessEvent;

	// Use this for initialization
	void Start ()
	{
		//Store Reference to the attached Actor
		soccerBall = this.gameObject.GetComponent<TSSoccerBall>();
	}
	
	void SignalBallStop()
	{
		if(soccerBall.IsMainBall())
		{
			//Raise the BallStop Event
			if(BallStopEvent != null)
				BallStopEvent(soccerBall, EventArgs.Empty);
		}
		else
		{
			// Balls that are not the main ball are removed instead of raising BallStopEvent.
			soccerBall.Die();
		}
		
	}
	
	
	//function for checking that condition is true
	bool CheckBallStopCondition()
	{
		bool isStill = false;
		// The ball counts as still only while both x and y speed stay under 0.1, the game reports
		// the ball flying, and it is not held. Any other frame restarts the timer.
		if( Mathf.Abs( soccerBall.rigidbody.velocity.y ) < 0.1f )
		{
			if( Mathf.Abs( soccerBall.rigidbody.velocity.x ) < 0.1f && TrickShot.Instance.IsBallFlying() && !soccerBall.HoldingBall())
			{
				if(!recordingTime)
				{
					stillFromTime = Time.time;
					recordingTime = true;
				}
				else if(Time.time - stillFromTime > StandStillTimeThreshold)
				{
					// Fires once per continuous still period longer than StandStillTimeThreshold.
					// Clearing recordingTime restarts the timer, so a ball that stays still fires
					// again after another threshold.
					isStill = true;
					recordingTime = false;
				}
			}
			else
			{
				recordingTime = false;
			}
		}
		else
		{
			recordingTime = false;
		}
		
		if(isStill)
			SignalBallStop();
			
		return false;
	}
	//Call what you want to happen in Update
	void Update()
	{
		if(TrickShot.Instance)
		{
			CheckBallStopCondition();		
		}	
	}// update ends
}
