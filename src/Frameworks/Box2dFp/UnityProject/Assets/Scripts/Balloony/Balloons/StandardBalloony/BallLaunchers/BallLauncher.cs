/*
 * Drives a launcher for soccer balls as a seven-state shot machine that derived launchers fill in
 * by overriding per-state hooks. OnUpdate and the three touch callbacks dispatch to the hook for
 * m_ShotState, and SetShotState runs the old state's End hook before the new state's Begin hook. A
 * firing cycle runs BallInAir, then Reloading, then ShotReady. Swipes are recorded as screen
 * points, and a straight segment is fitted to them while they stay close to a line. Firing
 * computes a ballistic solution, consumes special-shot ammo and spins the ball.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallLauncher : RBObject
{
	/// <summary>
	/// Sub-state for rapid-fire aiming. Touch down moves Firing to Aiming, drags move the crosshair
	/// while Aiming, and touch up returns to Firing only while rapid-fire ammo remains.
	/// </summary>
	protected enum RapidFireState
	{
		WaitingForShot,
		Aiming,
		Firing,
	}
	/// <summary>
	/// The four special types Triple, Fire, RapidFire and Split take their ammo from bstweak.m_Ammo
	/// indices 0 to 3, which is their enum value minus one.
	/// </summary>
	public enum ShotType
	{
		Normal,
		Triple,
		Fire,
		RapidFire,
                Split,
            
		// Do not use.
		Count
	};
	public enum State
	{
		Idle,
		ShotReady,
		Shooting,
		PhaseTwo,
		PhaseThree,
		BallInAir,
		Reloading
	};

	/// <summary>
	/// The mean squared distance of points from the fitted line, divided by the line's squared
	/// length, must stay within sqr of this ratio, or line fitting stops.
	/// </summary>
	const float m_MaxErrorRatio = 0.05f;
	/// <summary>
	/// A fitted segment counts only once its length reaches this fraction of Screen.height. For
	/// example, a 1000-pixel-high screen needs a 150-pixel segment.
	/// </summary>
	const float m_MinLineLengthRatio = 0.15f;

	protected CrossHair m_Crosshair;
	/// <summary>
	/// When a ball is fetched during Reloading, it starts one unit along -x from the launcher.
	/// OnReloadingUpdate then slides it back to zero offset.
	/// </summary>
	Vector3 m_StartingOffset = new Vector3(-1f, 0f, 0f);
        
	protected RapidFireState m_RapidFireState;

	List<Vector2> m_DragPoints;
	Vector2 m_LineStart;
	Vector2 m_LineEnd;
	/// <summary>
	/// A negative value means no segment has yet passed the length and error checks. Otherwise it
	/// holds the accepted segment's mean squared perpendicular error.
	/// </summary>
	float m_ErrorSqr = -1.0f;
	/// <summary>
	/// A value of -1 means fitting is still active. Once set, this is the index where the swipe
	/// stopped being straight, and FindLine() stops refitting.
	/// </summary>
	int m_FinalLinePoint = -1;

    public State m_ShotState;
	float m_LastStateChangeTime;
	
	[HideInInspector]
	public SoccerBall m_SoccerBall = null;
	public ShotType m_ShotType;
	public int m_Ammo;

	/// <summary>
	/// Only the z component is read in the code shown. It moves the aim point 1.8 units back toward
	/// the ball along the horizontal direction.
	/// </summary>
	Vector3 m_TargetOffset = new Vector3(0.2f, 2f, -1.8f);
	/// <summary>
	/// Each fired ball receives the current value and the counter is then increased, so IDs start
	/// at 100 and each shot ball gets a unique one. A triple shot uses three IDs.
	/// </summary>
	protected int m_NextBallID = 100;
	protected float m_TrackingStartTime = -1f;

	bool m_bRecordingSwipe = false;
	protected bool m_bTrackingShot = false;

	public virtual float ReloadingDelay { get { return balconyShot.m_ReloadingDelay; } }

	public void ActivateTripleShot()
	{
		m_ShotType = ShotType.Triple;
		// Switching type replaces any ammo left from a previous special shot. The ball already
		// waiting is retyped so that it matches.
		m_Ammo = bstweak.m_Ammo[0];
		if (m_SoccerBall != null)
		{
			m_SoccerBall.SetType(m_ShotType);
		}
		bssound.Play( "TripleBanner" );
	}

	public void ActivateFireShot()
	{
		m_ShotType = ShotType.Fire;
		m_Ammo = bstweak.m_Ammo[1];
		if (m_SoccerBall != null)
		{
			m_SoccerBall.SetType(m_ShotType);
		}
		bssound.Play( "FireBanner" );
	}

	public void ActivateRapidFire()
	{
		m_ShotType = ShotType.RapidFire;
		m_Ammo = bstweak.m_Ammo[2];
		if (m_SoccerBall != null)
		{
			m_SoccerBall.SetType(m_ShotType);
			// The rapid-fire sub-state resets only when a ball is waiting and the crosshair is
			// hidden. An aim in progress is left alone.
			if (!m_Crosshair.IsVisible())
			{
				m_RapidFireState = RapidFireState.WaitingForShot;
			}
		}
		bssound.Play( "RapidFireBanner" );
	}

	public void ActivateSplitShot()
	{
		m_ShotType = ShotType.Split;
		m_Ammo = bstweak.m_Ammo[3];
		if (m_SoccerBall != null)
		{
			m_SoccerBall.SetType(m_ShotType);
		}
		bssound.Play( "SplitBanner" );
	}

    protected override int TouchCompensation
    {
        get { return 3; }
    }

    public virtual void onCameraLimited()
    {
	}

	/// <summary>
	/// base.OnSpawn runs first. ShotReady is then entered through SetShotState, so OnShotReadyBegin
	/// fires before input listening and the crosshair are set up.
	/// </summary>
	protected override void OnSpawn()
	{
		base.OnSpawn();

		m_ShotType = ShotType.Normal;
		m_Ammo = 0;
		
		SetShotState(State.ShotReady);

		ListenToInput();
		TargetUtility.SetOriginPoint(this.transform);

		m_Crosshair = new CrossHair(game);
	}

	protected override void OnDespawn ()
	{
		base.OnDespawn();

		m_SoccerBall = null;

		// Every SoccerBall in the scene is cleaned up, including ones still flying from earlier
		// shots. Inactive ones are skipped.
		SoccerBall[] balls = FindObjectsOfType(typeof(SoccerBall)) as SoccerBall[];
		foreach (SoccerBall ball in balls)
		{
			if (ball != null)
			{
				GameObject ballObject = ball.gameObject;
				if (ballObject != null && ballObject.active)
				{
					ball.SetUseful();
					ball.Despawn ();
				}
			}
		}
		
		if (m_Crosshair != null)
		{
			m_Crosshair.Clear();
		}
		m_Crosshair = null;
	} // OnDespawn

	// Generic input control stuff below

	protected virtual bool IsSwipeLegit()
	{
		// True only while a list exists and some fitted segment has been accepted, since
		// m_ErrorSqr becomes non-negative only in FindLine().
		return (m_DragPoints != null && m_ErrorSqr >= 0);
	}

	protected virtual bool ShouldSwipeBeCanceled()
	{
		// Catching up gameplay needs a swipe to not go indefinitely.
		return (m_DragPoints != null && m_DragPoints.Count > 2 * 100);
	}

	protected virtual void EnableRecordingSwipe()
	{
		m_bRecordingSwipe = true;
	}

	protected virtual void DisableRecordingSwipe()
	{
		m_bRecordingSwipe = false;
	}

	protected virtual bool IsRecordingSwipe()
	{
		return m_bRecordingSwipe;
	}

	protected virtual void ClearDragPoints()
	{
		// Setting the list to null makes RecordSwipe ignore further points and makes IsSwipeLegit
		// false. ClearSwipe instead starts a fresh, empty list.
		m_DragPoints = null;
	}

	protected virtual void ClearSwipe()
	{
                m_FinalLinePoint = -1;
		m_ErrorSqr = -1;
		m_DragPoints = new List<Vector2>();
		m_LineStart = Vector2.zero;
		m_LineEnd = Vector2.zero;
	}

	protected virtual void RecordSwipe(Vector2 screenPos)
	{
		// Points are kept only between a ClearSwipe and a ClearDragPoints. Each new point triggers
		// a full refit over all points so far.
		if (m_DragPoints != null)
		{
			m_DragPoints.Add(screenPos);
			AnalyzePoints();
		}
	}

	protected virtual void AnalyzePoints()
	{
		FindLine();
	}

	/// <summary>
	/// Returns the signed peak deviation of the interior points from the chord joining the first
	/// and last points, as a fraction of the chord's length. For example, points (0,0), (5,2) and
	/// (10,0) give a perpendicular of (0,-1), a peak of -2 and a result of -0.2. The sign shows
	/// which side the curve bows to.
	/// </summary>
	protected virtual float FindRelativeError()
	{
		// With two or fewer points there are no interior points. A zero-length chord would make
		// the division undefined, so both cases return 0.
		if (m_DragPoints == null || m_DragPoints.Count <= 2)
		{
			return 0.0f;
		}

		Vector2 toEnd = m_DragPoints[m_DragPoints.Count-1] - m_DragPoints[0];
		float lineLength = toEnd.magnitude;
		if (lineLength <= 0)
		{
			return 0.0f;
		}
		Vector2 perpendicular = new Vector2(toEnd.y, -toEnd.x) / lineLength;

		float relativeError = 0.0f;
		for (int i=1; i<m_DragPoints.Count-1; ++i)
		{
			float test = Vector2.Dot(perpendicular, m_DragPoints[i] - m_DragPoints[0]);
			if (Mathf.Abs(test) > Mathf.Abs(relativeError))
			{
				relativeError = test;
			}
		}

		return relativeError / lineLength;
	}

	protected virtual Vector2 GetLineEndpoint()
	{
		return m_LineEnd;
	}

	protected virtual void DrawLine(Vector2 vScreenPos1, Vector2 vScreenPos2, Color color)
	{
		// ScreenToWorldPoint treats z as the distance from the camera, so the debug line is drawn
		// on a plane 10 units in front of the main camera.
		Vector3 vDebugLine1 = Camera.main.ScreenToWorldPoint(combine(vScreenPos1, 10.0f));
		Vector3 vDebugLine2 = Camera.main.ScreenToWorldPoint(combine(vScreenPos2, 10.0f));
		Debug.DrawLine(vDebugLine1, vDebugLine2, color);
	}

	protected virtual void DrawPoints()
	{
		for (int i=1; i<m_DragPoints.Count; ++i)
		{
			DrawLine(m_DragPoints[i-1], m_DragPoints[i], Color.black);
		}
	}

	protected virtual void DrawLine()
	{
		// Red marks the RMS error, magenta the accepted segment, and green runs from the segment's
		// end to the newest point once fitting has stopped.
		DrawError(Color.red);
		if (m_ErrorSqr >= 0)
		{
			DrawLine(m_LineStart, m_LineEnd, Color.magenta);
			if (m_FinalLinePoint >= 0)
			{
				DrawLine(m_LineEnd, m_DragPoints[m_DragPoints.Count-1], Color.green);
			}
		}
	}

	protected virtual void DrawError(Color color)
	{
		if (m_ErrorSqr > 0)
		{
			Vector2 center = (m_LineStart + m_LineEnd) * 0.5f;
			Vector2 perpendicular = (m_LineEnd - m_LineStart).normalized;
			perpendicular = new Vector2(perpendicular.y, -perpendicular.x);
			// The marker extends from the segment midpoint along its clockwise normal. Its length
			// is the square root of the mean squared error, which is the RMS distance.
			perpendicular = center + perpendicular * Mathf.Sqrt(m_ErrorSqr);
			DrawLine(center, perpendicular, color);
		}
	}

	protected virtual Vector2 GetCurveEndpoint()
	{
		return m_DragPoints[m_DragPoints.Count-1];
	}

	protected virtual bool HasDragPoints()
	{
		return m_DragPoints != null;
	}

	protected virtual void FindLine()
	{
		// Fitting needs two points so that count/2 is at least 1 and neither half-moment divides
		// by zero. It stops for good once a straightness failure has been recorded.
		if (m_DragPoints.Count >= 2 && m_FinalLinePoint < 0)
		{
			Vector2 newStart, newEnd;
			float error = FindLine(m_DragPoints.Count, out newStart, out newEnd);
			float lineLengthSqr = (newEnd - newStart).sqrMagnitude;
			float minLen = Screen.height * m_MinLineLengthRatio;
			if (lineLengthSqr >= sqr(minLen))
			{
				// For example, a segment 200 pixels long has a squared length of 40000. A mean
				// squared error of 100 gives 0.0025, which is accepted. An error of 120 gives
				// 0.003, which freezes the swipe at the latest point when 0.003 exceeds sqr(0.05).
				float relativeError = error / lineLengthSqr;
				if (relativeError > sqr(m_MaxErrorRatio))
				{
					m_FinalLinePoint = m_DragPoints.Count-1;
				}
				else
				{
					m_ErrorSqr = error;
					m_LineStart = newStart;
					m_LineEnd = newEnd;
				}
			}
		}
	}

	protected virtual float FindLine(int count, out Vector2 start, out Vector2 end)
	{
		// The direction runs from a weighted moment of the first half of the points to one of the
		// second half, both taken about the overall centroid. For 5 points, the halves are indices
		// 0 to 1 and 2 to 4.
		Vector2 center = FindCenter(0, count);
		Vector2 momentA = FindMoment(0, count/2, center);
		Vector2 momentB = FindMoment(count/2, count - count/2, center);

		Vector2 dir = (momentB - momentA).normalized;
		Vector2 perp = new Vector2(dir.y, -dir.x);

		float maxProj = float.NegativeInfinity;
		float minProj = float.PositiveInfinity;
		float error = 0.0f;
		// Each point is projected onto the direction to find the extent of the segment, and onto
		// the normal to build up the error. The error is the mean squared perpendicular distance.
		for (int i=0; i<count; ++i)
		{
			Vector2 point = m_DragPoints[i] - momentA;
			float proj = Vector2.Dot(point, dir);
			float perpProj = Vector2.Dot(point, perp);
			maxProj = Mathf.Max(maxProj, proj);
			minProj = Mathf.Min(minProj, proj);
			error += sqr(perpProj);
		}
		error /= count;

		start = momentA + dir * minProj;
		end = momentA + dir * maxProj;

		return error;
	}

	/// <summary>
	/// The caller must pass a non-zero count, or the division yields NaN.
	/// </summary>
	protected virtual Vector2 FindCenter(int start, int count)
	{
		Vector2 sum = Vector2.zero;
		for (int i=start; i<start+count; ++i)
		{
			sum += m_DragPoints[i];
		}
		return sum / count;
	}

	/// <summary>
	/// Each offset from the pivot is rescaled to its squared length, averaged, and then
	/// square-rooted back to a length, so distant points count more than in a plain mean. For
	/// example, offsets (2,0) and (4,0) become (4,0) and (16,0), average to (10,0) and give pivot +
	/// (3.16,0), not the plain mean of 3. A point on the pivot normalizes to zero and adds nothing.
	/// </summary>
	protected virtual Vector2 FindMoment(int start, int count, Vector2 pivot)
	{
		Vector2 sum = Vector2.zero;
		for (int i=start; i<start+count; ++i)
		{
			Vector2 vec = m_DragPoints[i] - pivot;
			float lenSqr = vec.sqrMagnitude;
			vec.Normalize();
			vec *= lenSqr;
			sum += vec;
		}
		sum /= count;
		float len = Mathf.Sqrt(sum.magnitude);
		sum.Normalize();
		sum *= len;
		return sum + pivot;
	}

	public void SetShotState(State state)
	{
        // Setting the current state again does nothing, so repeated calls from a state's update,
        // or one call per ball in a triple shot, do not re-run hooks.
        if (m_ShotState != state)
        {
            // The End hook runs while m_ShotState still holds the old state. The timestamp is
            // reset before the Begin hook, so stateTime reads near zero inside it.
            OnShotStateEnd();

            m_LastStateChangeTime = this.time;

            m_ShotState = state;

            OnShotStateBegin();
        }
    }

	public float stateTime { get { return this.time - m_LastStateChangeTime; } }

	protected float zPlane
	{
		get
		{
            // Aiming raycasts land on the z depth of whichever target location the spawner
            // returns.
            return balconyShot.GetSpawner().GetAnyTargetLocation().transform.position.z;
		}
	}

	protected Vector2 screenMidPoint
	{
		get
		{
			// pixelWidth and pixelHeight are integers, so odd sizes round down. For example, a
			// width of 1081 gives 540.
			return new Vector2(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2);
		}
	}

	protected SoccerBall FetchSoccerBall()
	{
		// A new ball is spawned only when none is held. It is given the current shot type and zero
		// gravity, so it stays in place until FireSoccerBall sets a real multiplier.
		if (m_SoccerBall == null)
		{
			Vector3 offset = Vector3.zero;
			if (m_ShotState == State.Reloading)
			{
				offset = m_StartingOffset;
			}
			m_SoccerBall = spawnPool.Fetch("SoccerBall", transform, offset) as SoccerBall;
			m_SoccerBall.SetType(m_ShotType);
			m_SoccerBall.gravityMultiplier = 0f;
		}

		return m_SoccerBall;
	}

	protected void ReleaseSoccerBall()
	{
		m_SoccerBall.SendMessage("Despawn");
		m_SoccerBall = null;
	}

	protected Vector3 combine(Vector2 xy, float z)
	{
		return new Vector3(xy.x, xy.y, z);
	}

	protected Vector2 flatten(Vector3 xyz)
	{
		return new Vector2(xyz.x, xyz.y);
	}

	protected void FireSoccerBall(SoccerBall ball, Vector3 fireVector, float speed, float multiplier = 1f)
	{
        // A NaN speed from the firing solution becomes zero, so the ball is still released and
        // still despawns on its timer.
        if (float.IsNaN(speed))
        {
            speed = 0;
        }
		ball.SetTimer("Despawn", bstweak.m_BallLifetime);
		ball.rigidbody.velocity = fireVector * speed;
		ball.gravityMultiplier = multiplier;
		ball.m_BallID = m_NextBallID;
		++m_NextBallID;
		balconyShot.OnShotTaken();
		// Only a multiplier above 1 plays the hard kick. FireAt always uses the default of 1, so
		// its shots play "Kick".
		if (multiplier > 1f)
		{
			bssound.Play("HardKick");
		}
		else
		{
			bssound.Play("Kick", multiplier, 1);
		}
		// Every fired ball requests BallInAir. In a triple shot, only the first call changes
		// state.
		SetShotState(State.BallInAir);
	}

	protected void AddEnglish(SoccerBall ball, Vector3 english)
	{
		if (ball != null)
		{
			ball.SetEnglish(english, 0.3f);
		}
	}

	protected void AddEnglish(SoccerBall ball, Vector3 english, float compensation)
	{
		if (ball != null)
		{
			ball.SetEnglish(english, compensation);
		}
	}

	protected bool CanTakeShot()
	{
		return balconyShot.CanTakeShot();
	}

	public void OutOfTime()
	{
		SetShotState(State.Idle);
	}

	protected Vector2 rot90(Vector2 v)
	{
		return new Vector2(v.y, -v.x);
	}

	protected Vector2 rot270(Vector2 v)
	{
		return new Vector2(-v.y, v.x);
	}

	protected Vector3 rot90XZ(Vector3 v)
	{
		return new Vector3(v.z, v.y, -v.x);
	}

	protected Vector3 rot270XZ(Vector3 v)
	{
		return new Vector3(-v.z, v.y, v.x);
	}

	protected void FireAt(Vector3 target, Vector3 english, float speedFactor = 1f)
	{
		// Normal, Fire and RapidFire take the default path and fire the held ball alone. Split
		// fires it with a one-second "SplitBall" timer.
		switch (m_ShotType)
		{
		default:
			FireAt(m_SoccerBall, target, english, speedFactor);
			break;
                case ShotType.Split:
                    m_SoccerBall.SetTimer("SplitBall", 1f);
                    FireAt(m_SoccerBall, target, english, speedFactor);
                    break;
                case ShotType.Triple:
			// Two extra balls are fetched behind the launcher, 0.5 units to either side along x.
			// All three share one sibling array and aim 0.5 units apart, so they spread across the
			// target.
			SoccerBall ball2 = spawnPool.Fetch("SoccerBall", transform, Vector3.back*1.0f + Vector3.right*0.5f) as SoccerBall;
			SoccerBall ball3 = spawnPool.Fetch("SoccerBall", transform, Vector3.back*2.0f - Vector3.right*0.5f) as SoccerBall;
			ball2.SetType(ShotType.Triple);
			ball3.SetType(ShotType.Triple);
			
			SoccerBall[] siblings = new SoccerBall[]{m_SoccerBall, ball2, ball3};
			m_SoccerBall.MakeSiblings(siblings);
			ball2.MakeSiblings(siblings);
			ball3.MakeSiblings(siblings);
			
			FireAt(m_SoccerBall, target, english, speedFactor);
			FireAt(ball2, target + Vector3.right*0.5f, english, speedFactor);
			FireAt(ball3, target - Vector3.right*0.5f, english, speedFactor);
			break;
		}

		// Ammo is spent once per trigger, even for three balls. The type falls back to Normal when
		// the last round goes, and a Normal shot with 0 ammo is left unchanged.
		if (m_Ammo > 0)
		{
			--m_Ammo;
			if (m_Ammo <= 0)
			{
				m_ShotType = ShotType.Normal;
			}
		}
	}

	protected void FireAt(SoccerBall ball, Vector3 target, Vector3 english, float speedFactor = 1f)
	{
		Vector3 direction;
		float speed;
		// speedFactor scales only the launch speed. The english compensation below is worked out
		// from the unscaled firing solution.
		CalculateFiringSolution(ball, out direction, out speed, target);
		speed *= speedFactor;
		FireSoccerBall(ball, direction, speed);

		float compensation = CalculateRequiredCompensation(ball, target, english);
		AddEnglish(ball, english, compensation);
	}

	/// <summary>
	/// Returns the time of flight as horizontal distance over horizontal launch speed, with height
	/// ignored on both sides.
	/// </summary>
	protected float CalculateTimeToTarget(SoccerBall ball, Vector3 target)
	{
		Vector3 direction;
		float speed;
		CalculateFiringSolution(ball, out direction, out speed, target);
		Vector3 v0 = direction * speed;
        v0.y = 0f;
		Vector3 posDelta = target - ball.transform.position;
        posDelta.y = 0f;

		float timeDelta = posDelta.magnitude / v0.magnitude;
		return timeDelta;
	}

	protected Vector3 TotalEnglishDisplacement(SoccerBall ball, Vector3 target, Vector3 english)
	{
		float timeDelta = CalculateTimeToTarget(ball, target);
		// Uses the constant-acceleration displacement 0.5·t²·a, treating english as the
		// acceleration.
		return 0.5f * timeDelta * timeDelta * english;
	}

	protected float CalculateRequiredCompensation(SoccerBall ball, Vector3 target, Vector3 english)
	{
		float timeDelta = CalculateTimeToTarget(ball, target);
		Vector3 displacement = 0.5f * timeDelta * timeDelta * english;
		// (0.5·t²·e / t) has magnitude 0.5·t·|e|, so this reduces to half the time of flight. For
		// example, a 2-second flight gives 1.
		return (displacement / timeDelta).magnitude / english.magnitude;
	}

	protected void CalculateFiringSolution(SoccerBall ball, out Vector3 fireVector, out float speed, Vector3 target)
	{
		Vector3 displacement = target - ball.transform.position;
		// This is the horizontal unit direction toward the target. A target straight above
		// normalizes to zero, so no offset is applied.
		Vector3 profileZUnit = new Vector3(displacement.x, 0, displacement.z);
		profileZUnit.Normalize();
		displacement += profileZUnit * m_TargetOffset.z;
		
		float angle = PhysicsHelper.calculateDisplacementAngle(displacement);
		
		// High targets at a steep enough angle are solved with the apogee placed at the target
		// itself.
		if (displacement.y > 5f && angle >= 8f)
		{
			PhysicsHelper.calculateSolutionForApogee(displacement, out fireVector, out speed);
		}
		else
		{
			// Otherwise, speed comes from an apogee raised to max(5, y + 5), and the direction is
			// then re-solved for the real displacement at that speed. For example, y = 2 gives an
			// apogee height of 7, and y = -10 gives 5.
			Vector3 pushedUpTarget = displacement;
			pushedUpTarget.y = Mathf.Max(5f, displacement.y + 5f);
			PhysicsHelper.calculateSolutionForApogee(pushedUpTarget, out fireVector, out speed);
			fireVector = PhysicsHelper.calculateFireDirection(displacement, speed, true);
		}
	}

	protected override bool TouchInputEnabled()
	{
		return !game.m_bPaused;
	}

	protected virtual float GetHorzError()
	{
		return 0f;
	}

	protected virtual float GetVertError()
	{
		return 0f;
	}

	// ============================================================
	// IDLE

	protected virtual void OnIdleUpdate() {}
	protected virtual void OnIdleBegin()
	{
	}
	protected virtual void OnIdleEnd() {}

	protected virtual void OnIdleTouchStart(Vector2 screenPos) {}
	protected virtual void OnIdleTouchDrag(Vector2 screenPos) {}
	protected virtual void OnIdleTouchEnd(Vector2 screenPos) {}

	// ============================================================
	// SHOT_READY

	protected virtual void OnShotReadyUpdate()
	{
	}
	protected virtual void OnShotReadyBegin()
	{
	}
	protected virtual void OnShotReadyEnd() {}

	protected virtual void OnShotReadyTouchStart(Vector2 screenPos) {}
	protected virtual void OnShotReadyTouchDrag(Vector2 screenPos) {}
	protected virtual void OnShotReadyTouchEnd(Vector2 screenPos) {}

	// ============================================================
	// SHOOTING

	protected virtual void OnShootingUpdate() {}
	protected virtual void OnShootingBegin() {}
	protected virtual void OnShootingEnd() {}

	protected virtual void OnShootingTouchStart(Vector2 screenPos) {}
	protected virtual void OnShootingTouchDrag(Vector2 screenPos) {}
	protected virtual void OnShootingTouchEnd(Vector2 screenPos) {}

	// ============================================================
	// PHASE_TWO

	protected virtual void OnPhaseTwoUpdate() {}
	protected virtual void OnPhaseTwoBegin() {}
	protected virtual void OnPhaseTwoEnd()
	{
	}

	protected virtual void OnPhaseTwoTouchStart(Vector2 screenPos) {}
	protected virtual void OnPhaseTwoTouchDrag(Vector2 screenPos) {}
	protected virtual void OnPhaseTwoTouchEnd(Vector2 screenPos) {}

	// ============================================================
	// PHASE_THREE

	protected virtual void OnPhaseThreeUpdate() {}
	protected virtual void OnPhaseThreeBegin() {}
	protected virtual void OnPhaseThreeEnd() {}

	protected virtual void OnPhaseThreeTouchStart(Vector2 screenPos) {}
	protected virtual void OnPhaseThreeTouchDrag(Vector2 screenPos) {}
	protected virtual void OnPhaseThreeTouchEnd(Vector2 screenPos) {}

	// ============================================================
	// BALL_IN_AIR

	protected virtual void OnBallInAirUpdate()
	{
		// The state holds while the held ball exists, is active and is still in the air. Losing
		// the ball or landing it starts reloading.
		if
		(
			m_SoccerBall != null  &&
			m_SoccerBall.gameObject.active  &&
			m_SoccerBall.InAir()
		)
		{
			return;
		}

		SetShotState(State.Reloading);
	}

	protected virtual void OnBallInAirBegin()
	{
	}

	protected virtual void OnBallInAirEnd()
	{
	}

	protected virtual void OnBallInAirTouchStart(Vector2 screenPos)
	{
	}

	protected virtual void OnBallInAirTouchDrag(Vector2 screenPos)
	{
	}

	protected virtual void OnBallInAirTouchEnd(Vector2 screenPos)
	{
	}

	// ============================================================
	// RELOADING

	protected virtual void OnReloadingUpdate()
	{
		// When no shot may be taken, the machine goes Idle, and the waiting ball is marked with
		// SetUseful and despawned. Leaving Reloading still calls ReloadingComplete through
		// OnReloadingEnd.
		if (balconyShot.CanTakeShot())
                {
			if (stateTime > ReloadingDelay)
			{
				// The state changes before the ball is snapped, so OnReloadingEnd has already run
				// by the time it is placed on the launcher.
				SetShotState(State.ShotReady);

				// We might be displaced from our original position, slap us back where we belong before waiting state hijacks the motion.
				m_SoccerBall.transform.position = transform.position;
				m_SoccerBall.transform.rotation = transform.rotation;
			}
			else
			{
				// The offset shrinks linearly to zero as the ball winds back from 288 degrees
				// about z. For example, with a 1-second delay at 0.25 seconds, the offset is
				// (-0.75,0,0) and the roll is 216 degrees.
				float percentComplete = stateTime / ReloadingDelay;
				float percentRemaining = 1.0f - percentComplete;
				m_SoccerBall.transform.position = this.transform.position + m_StartingOffset * percentRemaining;
				m_SoccerBall.transform.rotation = transform.rotation * Quaternion.Euler(0f, 0f, percentRemaining * 360f * 0.8f);
			}
		}
        else
        {
            SetShotState(State.Idle);
            m_SoccerBall.SetUseful();
            m_SoccerBall.Despawn();
            m_SoccerBall = null;
        }
    }

	protected virtual void OnReloadingBegin()
	{
		// Clearing the reference first makes FetchSoccerBall spawn a fresh ball at the reload
		// offset. The ball in flight is left to its despawn timer.
		m_SoccerBall = null;
		m_bTrackingShot = false;
		FetchSoccerBall();
	}

	protected virtual void OnReloadingEnd()
	{
		balconyShot.ReloadingComplete();
	}

	protected virtual void OnReloadingTouchStart(Vector2 screenPos)
	{
		// A touch near the launcher starts swipe tracking for the next shot, and rapid fire can
		// resume aiming on the same touch.
		BeginTrackingShot(screenPos);
		RapidFireTouchDown(screenPos);
	}

	protected virtual void OnReloadingTouchDrag(Vector2 screenPos)
	{
		RapidFireTouchDrag(screenPos);

		if (m_bTrackingShot)
		{
			RecordSwipe(screenPos);
		}
	}

	protected virtual void OnReloadingTouchEnd(Vector2 screenPos)
	{
		RapidFireTouchUp(screenPos);

		// Points are recorded only for a touch that began near the launcher. Releasing that touch
		// discards the swipe.
		if (m_bTrackingShot)
		{
			m_bTrackingShot = false;
			ClearSwipe();
		}
	}

	protected void RapidFireTouchDown(Vector2 screenPos)
	{
		if (m_ShotType == ShotType.RapidFire && m_RapidFireState == RapidFireState.Firing)
		{
			m_RapidFireState = RapidFireState.Aiming;
		}
	}

	protected void RapidFireTouchDrag(Vector2 screenPos)
	{
		if (m_RapidFireState == RapidFireState.Aiming)
		{
			Vector3 crosshairTarget;
			// While aiming, the crosshair follows the finger's ray onto the target depth plane.
			RayCastFromCameraToZPlane(Camera.main.ScreenPointToRay(screenPos), zPlane, out crosshairTarget);
			m_Crosshair.SetPosition(crosshairTarget);
		}
	}

	protected void RapidFireTouchUp(Vector2 screenPos)
	{
		if (m_RapidFireState == RapidFireState.Aiming)
		{
			// The crosshair is shown only while rapid fire still has ammo. Otherwise aiming ends
			// in WaitingForShot.
			if (m_ShotType == ShotType.RapidFire && m_Ammo > 0)
			{
				m_Crosshair.Show();
				m_RapidFireState = RapidFireState.Firing;
			}
			else
			{
				m_RapidFireState = RapidFireState.WaitingForShot;
			}
		}
	}

	protected bool BeginTrackingShot(Vector2 screenPos)
	{
		Vector2 ballPosOnScreen = Camera.main.WorldToScreenPoint(transform.position);
		Vector2 delta = screenPos - ballPosOnScreen;
		float magnitude = delta.magnitude;
		// The radius scales with screen height. For example, a tolerance of 0.1 on an 800-pixel
		// screen accepts touches within 80 pixels of the launcher's screen position, not the
		// ball's.
		float threshold = BalconyShot.m_BallTouchTolerance * Camera.main.pixelHeight;

		if (magnitude < threshold)
		{
			// The swipe list is reset before the first point is recorded, because RecordSwipe
			// ignores input when the list is null.
			ClearSwipe();
			RecordSwipe(screenPos);
			m_bTrackingShot = true;
			m_TrackingStartTime = time;
			return true;
		}
		return false;
	}

	protected override void OnUpdate()
	{
		if (m_Crosshair != null)
		{
			// The crosshair updates every frame before any state work, in all states.
			m_Crosshair.Update();
		}

		switch (m_ShotState)
		{
		case State.Idle: OnIdleUpdate(); break;
		case State.ShotReady: OnShotReadyUpdate(); break;
		case State.Shooting: OnShootingUpdate(); break;
		case State.PhaseTwo: OnPhaseTwoUpdate(); break;
		case State.PhaseThree: OnPhaseThreeUpdate(); break;
		case State.BallInAir: OnBallInAirUpdate(); break;
		case State.Reloading: OnReloadingUpdate(); break;
		}
	}

	public void OnShotStateBegin()
	{
		switch (m_ShotState)
		{
		case State.Idle: OnIdleBegin(); break;
		case State.ShotReady: OnShotReadyBegin(); break;
		case State.Shooting: OnShootingBegin(); break;
		case State.PhaseTwo: OnPhaseTwoBegin(); break;
		case State.PhaseThree: OnPhaseThreeBegin(); break;
		case State.BallInAir: OnBallInAirBegin(); break;
		case State.Reloading: OnReloadingBegin(); break;
		}
	}

	public void OnShotStateEnd()
	{
		switch (m_ShotState)
		{
		case State.Idle: OnIdleEnd(); break;
		case State.ShotReady: OnShotReadyEnd(); break;
		case State.Shooting: OnShootingEnd(); break;
		case State.PhaseTwo: OnPhaseTwoEnd(); break;
		case State.PhaseThree: OnPhaseThreeEnd(); break;
		case State.BallInAir: OnBallInAirEnd(); break;
		case State.Reloading: OnReloadingEnd(); break;
		}
	}

	protected override void OnTouchStart(Vector2 screenPos)
	{
		switch (m_ShotState)
		{
		case State.Idle: OnIdleTouchStart(screenPos); break;
		case State.ShotReady: OnShotReadyTouchStart(screenPos); break;
		case State.Shooting: OnShootingTouchStart(screenPos); break;
		case State.PhaseTwo: OnPhaseTwoTouchStart(screenPos); break;
		case State.PhaseThree: OnPhaseThreeTouchStart(screenPos); break;
		case State.BallInAir: OnBallInAirTouchStart(screenPos); break;
		case State.Reloading: OnReloadingTouchStart(screenPos); break;
		}
	}

	protected override void OnTouchDrag(Vector2 screenPos)
	{
		switch (m_ShotState)
		{
		case State.Idle: OnIdleTouchDrag(screenPos); break;
		case State.ShotReady: OnShotReadyTouchDrag(screenPos); break;
		case State.Shooting: OnShootingTouchDrag(screenPos); break;
		case State.PhaseTwo: OnPhaseTwoTouchDrag(screenPos); break;
		case State.PhaseThree: OnPhaseThreeTouchDrag(screenPos); break;
		case State.BallInAir: OnBallInAirTouchDrag(screenPos); break;
		case State.Reloading: OnReloadingTouchDrag(screenPos); break;
		}
	}

	protected override void OnTouchEnd(Vector2 screenPos)
	{
		switch (m_ShotState)
		{
		case State.Idle: OnIdleTouchEnd(screenPos); break;
		case State.ShotReady: OnShotReadyTouchEnd(screenPos); break;
		case State.Shooting: OnShootingTouchEnd(screenPos); break;
		case State.PhaseTwo: OnPhaseTwoTouchEnd(screenPos); break;
		case State.PhaseThree: OnPhaseThreeTouchEnd(screenPos); break;
		case State.BallInAir: OnBallInAirTouchEnd(screenPos); break;
		case State.Reloading: OnReloadingTouchEnd(screenPos); break;
		}
	}
	
	public Spawnable FindClosestSpawnable(Vector3 pos, string type)
	{
		Spawnable closestTarget = null;
		float closestDistanceSqr = float.PositiveInfinity;
		// Scans every outstanding spawnable of the type and skips destroyed entries. It returns
		// null when none is found, and on ties it keeps the first one seen.
		List<Spawnable> spawnables = spawnPool.Outstanding(type);
		foreach (Spawnable target in spawnables)
		{
			if(target != null)
			{
				float distanceSqr = (pos - target.transform.position).sqrMagnitude;
				if (distanceSqr < closestDistanceSqr)
				{
					closestTarget = target;
					closestDistanceSqr = distanceSqr;
				}
			}
		}
		
		return closestTarget;
	}

   protected override void OnDestroy()
   {
      // References are dropped before the base teardown runs.
      m_Crosshair = null;
      m_DragPoints = null;
      m_SoccerBall = null;
      base.OnDestroy();
   }

}
