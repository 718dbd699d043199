using UnityEngine;

// The corners a graffiti object shows around itself while a tap there counts (the pool's "TouchCorners").
// A tap reaches it through GraffitiTouchManager and goes on to its graffiti object's OnTouchCorners.
public class TouchCorner : TSGraffitiObject
{
	const float BlinkPeriod = 0.15f;

	[HideInInspector]
	public TSGraffitiObject m_ParentGraffiti;

	float m_BlinkStartTime = -1f;
	float m_BlinkDuration = -1f;

	protected override void OnStart()
	{
		base.OnStart();
		m_InfluenceBallTrajectoryPrediction = false;
	}

	// blinks for that many seconds, the time left to tap; a negative time shows it steadily
	public void SetBlinking(float seconds)
	{
		m_BlinkStartTime = Time.time;
		m_BlinkDuration = seconds;
		renderer.enabled = true;
	}

	protected override void OnGraffitiTouched()
	{
		if(m_ParentGraffiti)
		{
			m_ParentGraffiti.OnTouchCorners();
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if(m_BlinkDuration > 0f)
		{
			float t = Time.time - m_BlinkStartTime;
			if(t < m_BlinkDuration)
			{
				renderer.enabled = ((int)(t / BlinkPeriod)) % 2 == 0;
			}
			else
			{
				renderer.enabled = true;
				m_BlinkDuration = -1f;
			}
		}
	}
}
