/*
 * Turns touch input into soccer-ball shots, in a normal mode and a rapid-fire mode. In normal mode
 * a touch starts swipe tracking, drags are recorded, and on release the aim point comes from the
 * best target's hitbox or a z-plane raycast. Power is then scaled by swipe timing, and the ball is
 * fired with a sideways curve. In rapid-fire mode the first release only places a crosshair and
 * switches to firing, and each later ready update fires at it with random spread. After every
 * shot, m_SoccerBall is cleared and the state moves to Reloading.
 */
using UnityEngine;

public class BLDrag : BallLauncher
{
	
	override public float ReloadingDelay
	{
		get
		{
			// Rapid fire and normal shots use separate reload times.
			if (m_ShotType == ShotType.RapidFire)
				return bstweak.m_RapidFireReloadTime;
			else
				return bstweak.m_NormalReloadTime;
		}
	}

	override protected void OnShotReadyUpdate()
	{
		if (CanTakeShot())
		{
			SoccerBall ball = FetchSoccerBall();
			ball.transform.position = transform.position;

			if (m_ShotType == ShotType.RapidFire)
			{
				if (m_RapidFireState == RapidFireState.Firing)
				{
					Vector3 point = m_Crosshair.GetPosition();
					
					// Each axis is offset on its own within ±spread, so shots land inside a cube
					// around the crosshair.
					point.x += Random.Range(-bstweak.m_RapidFireSpread, bstweak.m_RapidFireSpread);
					point.y += Random.Range(-bstweak.m_RapidFireSpread, bstweak.m_RapidFireSpread);
					point.z += Random.Range(-bstweak.m_RapidFireSpread, bstweak.m_RapidFireSpread);				

					FireAt(point, Vector3.zero, 1.0f);
	
					// Dropping the reference lets the next ready update fetch a fresh ball.
					m_SoccerBall = null;

					if (m_Ammo <= 0)
						m_Crosshair.Hide();
				
					SetShotState(State.Reloading);
				}
			}
			else 
			{
				if (m_bTrackingShot)
					SetShotState(State.Shooting);
			}
		}
		else
		{						
			// When no shot is allowed, the launcher goes idle and despawns the ball it holds.
			SetShotState(State.Idle);

			m_SoccerBall.SetUseful();
			m_SoccerBall.Despawn();
			m_SoccerBall = null;
		}

	}

	override protected void OnShotReadyBegin()
	{
		SoccerBall ball = FetchSoccerBall();


		if (m_Crosshair != null)
		{
			if (m_ShotType == ShotType.RapidFire)
			{
				// A visible crosshair means firing is already under way, so the state is kept;
				// otherwise an aiming swipe is awaited.
				if (!m_Crosshair.IsVisible())
					m_RapidFireState = RapidFireState.WaitingForShot;
			}
			else 
			{
				m_Crosshair.Hide();
				
				m_RapidFireState = RapidFireState.WaitingForShot;
			}


		}
	}	

	

	override protected void OnShotReadyTouchStart(Vector2 screenPos)
	{
		// A swipe is tracked in normal mode, or in rapid fire before the crosshair is placed; any
		// other touch goes to rapid-fire handling.
		if (m_ShotType != ShotType.RapidFire || m_RapidFireState == RapidFireState.WaitingForShot)
		{
			bool started = BeginTrackingShot(screenPos);

			if (started) 
				SetShotState(State.Shooting);
		}
		else
		{
			RapidFireTouchDown(screenPos);			
		}
		
	}

	override protected void OnShotReadyTouchDrag(Vector2 screenPos)
	{
		base.OnShotReadyTouchDrag(screenPos);
		RapidFireTouchDrag(screenPos);
	}

	override protected void OnShotReadyTouchEnd(Vector2 screenPos)
	{
		base.OnShotReadyTouchEnd(screenPos);
		RapidFireTouchUp(screenPos);
	}




	

	override protected void OnShootingBegin()
	{
	}


	
	override protected void OnShootingTouchDrag(Vector2 screenPos)
	{
		RecordSwipe(screenPos);
	}

	override protected void AnalyzePoints()
	{
	}
	
	override protected void OnShootingTouchEnd(Vector2 screenPos)
	{
		if (m_ShotType != ShotType.RapidFire)
		{
			Ray ray = Camera.main.ScreenPointToRay(screenPos);
	
			float error = FindRelativeError();
			
			error = Mathf.Clamp(error, -1.0f, 1.0f);

		
			Vector3 point;

			ITargetable target = TargetUtility.FindBestTarget(ray);

			// With no target, nothing fires and the state stays Shooting.
			if (target == null)
				return;
			
			//If aimed at some goal
			if (target.WithinHitbox(ray))
			{
				float goalMaxBend = target.GetMaxBend();
				// The aim shifts sideways by maxBend times the clamped error, so error 0.5 with
				// maxBend 2 moves it 1 unit right.
				point = target.AimPosition + Vector3.right * goalMaxBend * error;

				target.NotifyGoodAim();
			}
			//see where it aimed
			else
			{
				RayCastFromCameraToZPlane(ray, zPlane, out point);
			}

	
			float powerFactor = 1.0f;
			
			{
				ITargetable timingGauge = TargetUtility.FindTimingGauge(point);

				// Check if correct time
				float elapsedTime = time - m_TrackingStartTime;
				
				if (!timingGauge.WithinTime(elapsedTime))
				{
					float timingError = timingGauge.TimeError(elapsedTime);
					
					if (timingError < 0.0f)
					{
						// A zero or negative margin applies the full power penalty at once.
						if (balconyShot.stats.m_UndertimeMargin <= 0.0f)
							powerFactor = balconyShot.stats.m_Underpower;
						else
						{
							timingError = -timingError / balconyShot.stats.m_UndertimeMargin;
							timingError = Mathf.Clamp(timingError, 0.0f, 1.0f);
							powerFactor = 1.0f - timingError * (balconyShot.stats.m_Underpower - 1.0f);
						}						
					}
					else
					{
						if (balconyShot.stats.m_OvertimeMargin <= 0.0f)
							powerFactor = balconyShot.stats.m_Overpower;
						else
						{
							// With margin 0.5 and error 0.25, the ratio is 0.5, and Overpower 1.4
							// gives power 1 + 0.5 × 0.4 = 1.2.
							timingError /= balconyShot.stats.m_OvertimeMargin;
							timingError = Mathf.Clamp(timingError, 0.0f, 1.0f);
							powerFactor = 1.0f + timingError * (balconyShot.stats.m_Overpower - 1.0f);
						}
					}
					
					timingGauge.NotifyBadAim();
				}
				else
				{
					timingGauge.NotifyGoodAim();
				}
			}
			
			// The curve points opposite to the aim offset and is scaled by m_BendArc.
			Vector3 curveDirection = Vector3.right * (-error * balconyShot.stats.m_BendArc);
			
			FireAt(point, curveDirection, powerFactor);
			
			m_SoccerBall = null;
			
			SetShotState(State.Reloading);
		}
		else
		{
			Ray ray = Camera.main.ScreenPointToRay(screenPos);

			Vector3 pos;

			RayCastFromCameraToZPlane(ray, zPlane, out pos);
			
			// This release only places the crosshair and returns to ShotReady; the actual firing
			// happens in OnShotReadyUpdate.
			m_RapidFireState = RapidFireState.Firing;

			m_Crosshair.Show();
			m_Crosshair.SetPosition(pos);
			
			SetShotState(State.ShotReady);
		}
	
	}
}
