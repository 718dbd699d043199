/*
 * Runs one hold gesture, in which the player must keep a touch near the ball long enough before a
 * timer runs out. Set copies the timing, finds the Target, Timer and Sparks children, places the
 * ball in front of the gesture camera, makes everything transparent and calls Register. LateUpdate
 * starts the runTap coroutine once the begin time passes. While in GO, it adds up the time the
 * touch stays connected and declares success when that exceeds the hold duration. The coroutine
 * steps through HINT, PREPARE and GO with fades and the timer animation, plays the fail or success
 * animation, then sets DONE so that LateUpdate destroys the object. The shared state field is how
 * the coroutine learns of success.
 */
using UnityEngine;
using System.Collections;

public class SSHoldGesture : SSGesturePlayer
{
	/// <summary>
	/// Phases run in order WAITING, HINT, PREPARE, GO, then SUCCESS or FAIL, then DONE; isDone
	/// treats the last three as finished.
	/// </summary>
	public enum State
	{
		WAITING,
		HINT,
		PREPARE,
		GO,
		SUCCESS,
		FAIL,
		DONE
	}
	public State state;
	
	/// <summary>
	/// Ball scale factor used during HINT, before PREPARE grows the ball to full size.
	/// </summary>
	public float PREVIEW_SCALE = .6f;
	
	/// <summary>
	/// During GO the target grows with connected time and reaches 0.8 of m_TimerSize at a full
	/// hold.
	/// </summary>
	private const float TARGET_END_FACTOR = .8f;
	
  private bool m_Telegraphed;
  private bool m_ChargesStars;

	private float m_InitTime;												// Timer.
	private float m_TimerSize;												// The size ratio of the timer/ball.
	private float m_BallSize;												// The size of the ball.
  private float m_StartTime;												// Time (from start time) that this gesture happens. Really should be zero, according to design documents.
  private float m_TransparentDuration;			// Duration of the fading in. Not really used, since the gesture is transparent while it counts down.
  private float m_PrepDuration;											// Duration before player should start holding.
  private float m_TimerDuration;										// How long player has to hold.
  private float m_HoldDuration;											// How long player has to connect.
	private float m_FailDuration;											// Duration of the fail animation.
  private Vector2 m_Offset;

  private int m_Points;															// The amount of points this gesture is worth.

  // References
  private Transform m_TargetTransform;
  private MeshRenderer m_TargetRenderer;
  private Transform m_BallTransform;
  private MeshRenderer m_BallRenderer;
  private Transform m_TimerTransform;
  private MeshRenderer m_TimerRenderer;
  private ParticleSystem m_Particles;
  private Color startBallColor;								// The original color of the ball.

  /// <summary>
  /// Reset to zero when PREPARE begins; it grows only in GO frames while the touch is close and is
  /// not reset when the touch leaves.
  /// </summary>
  private float connectTotal;										// The total amount of time the player has spent connected.

  private LagTouchPoint _lagTouchPoint;				// The point which connects to the ball.
  /// <summary>
  /// A LagTouchPoint component is added the first time this is read, and OnDestroy destroys it.
  /// </summary>
  private LagTouchPoint lagTouchPoint
  {
    get
    {
      if (_lagTouchPoint == null)
      {
        _lagTouchPoint = gameObject.AddComponent<LagTouchPoint>();
      }
      return _lagTouchPoint;
    }
  }


  // Sound loop status
  private bool m_bSoundLooping;

  public override bool isDone()
  {
    switch (state)
    {
    case State.SUCCESS:
    case State.FAIL:
    case State.DONE:
      return true;
    default:
      return false;
    }
  }

  // Convert information about classes into a nice, self-contained little bundle.
  public void Set(SSSubSequence.HoldTiming timing, float startTime)
  {
    m_InitTime = startTime;
    // The timer scale is the target size relative to the ball size: a target of 3 and a ball of
    // 1.5 give 2.
    m_TimerSize = timing.m_TargetSize / timing.m_BallSize;
    m_BallSize = timing.m_BallSize;
    // The begin time moves earlier by prep and transparent time so that GO begins at the timing's
    // start: start 5, prep 1 and transparent 0.5 give 3.5.
    m_StartTime = timing.m_StartTime - timing.m_PrepTime - timing.m_TransparentTime;
    m_TransparentDuration = timing.m_TransparentTime;
    m_PrepDuration = timing.m_PrepTime;
    m_TimerDuration = timing.m_TimerDuration;
    m_HoldDuration = timing.m_HoldDuration;
    m_FailDuration = timing.m_FailDuration;
    m_Telegraphed = timing.m_Telegraph;
    m_ChargesStars = timing.m_ChargesStars;
    m_Offset = timing.m_Offset;
    m_Points = timing.m_Points;
    

    state = State.WAITING;

    // References
    m_BallTransform = transform;
    m_BallRenderer = GetComponent<MeshRenderer>();
    // Looks up the immediate children named Target, Timer and Sparks.
    m_TargetTransform = gameObject.FindImmediateChildByName("Target").transform;
    m_TargetRenderer = m_TargetTransform.GetComponent<MeshRenderer>();
    m_TimerTransform = gameObject.FindImmediateChildByName("Timer").transform;
    m_TimerRenderer = m_TimerTransform.GetComponent<MeshRenderer>();
		m_Particles = gameObject.FindImmediateChildByName("Sparks").GetComponent<ParticleSystem>();
		// Particle playback speed is the reciprocal of the fail duration: 0.5 seconds gives speed
		// 2.
		m_Particles.playbackSpeed = 1f/m_FailDuration;

    // Default position and scale
    m_BallTransform.position = SSGestureManager.GestureCam.transform.position + new Vector3(m_Offset.x, m_Offset.y, 5);
    m_TargetTransform.localPosition = Vector3.back * .1f;
    // The original ball color is captured before all three renderers are cleared, so later phases
    // can restore it.
    startBallColor = m_BallRenderer.material.color;

    // Default colors
    m_TimerRenderer.material.color = Color.clear;
    m_TargetRenderer.material.color = Color.clear;
    m_BallRenderer.material.color = Color.clear;
    
    Register();
  }

  private void LateUpdate()
  {
    switch (state)
    {
      case State.WAITING:
        // Start the gesture
        if (m_InitTime + m_StartTime <= Time.time)
        {
          // New info
          SSGestureManager.Instance.OnGestureStart(this);
          StartCoroutine(runTap());
        }
        break;
        
      case State.GO:
        // The touch counts as connected while it lies within the ball size scaled by
        // TOUCH_AREA_RATIO.
        float distance = lagTouchPoint.GetDistanceToTouch();
        
        if (distance <= m_BallSize * TOUCH_AREA_RATIO)
        {
          connectTotal += Time.deltaTime;

          // Particles!
          m_Particles.Play();
          
          // Success is decided here rather than in the coroutine, and it reports full points plus
          // the bonus; setting SUCCESS ends the coroutine's GO loop on its next check.
          if (connectTotal > m_HoldDuration)
          {
            int bonus = SSGestureManager.Instance.Success(this, 1f);
            SSGestureManager.Instance.ReportScore(m_Points + bonus, m_Points + bonus, transform.position, true);
            if (!GameManager.UseLowEndAssets())
            {
              fx.Fetch("SpreadCircle2", gameObject.transform.position + new Vector3(0f, 0f, -1f));
            }
						SSGestureManager.UnregisterSparkleMagnet(gameObject);
            state = State.SUCCESS;
          }
					// The loop sound is switched on even in the frame that succeeds; the coroutine
					// switches it off once GO ends.
					SoundSetActive(true);
        }
        else
        {
					SoundSetActive(false);
        }
        break;
        
      case State.DONE:
        GameObject.Destroy(gameObject);
        break;
    }
  }

	//  Set the state of the sound to be either playing (Looping) or silent.
	protected void SoundSetActive(bool bActive)
	{
		// Returns early when nothing changes, so play and stop are each called only on a
		// transition.
		if (m_bSoundLooping == bActive)
		{
			return;
		}

		if (bActive)
		{
	  	StreetStyle.ssound.PlayLooped("HoldLoop");
		}
		else
		{
			StreetStyle.ssound.Stop("HoldLoop");
		}
		
		m_bSoundLooping = bActive;
	}

  // Coroutine which defines the whole process.
  // If you know your own state machines, this will seem really natural and straightforward.
  // Internally, it looks like this: foo(); yield; bar(); yield; etc.
  private IEnumerator runTap()
  {
    // Phase times are measured from the scheduled begin time, not from when the coroutine started,
    // so a late start shortens HINT.
    float stateStartTime = m_StartTime + m_InitTime;

		StreetStyle.ssound.Play("HoldShow");
    // Palm is there, hint that this exists
    state = State.HINT;
    m_TargetRenderer.material.color = new Color(0, 0, 0, 0);
    m_BallRenderer.material.color = new Color(startBallColor.r, startBallColor.g, startBallColor.b, .3f);
    m_BallTransform.localScale = Vector3.one * m_BallSize * PREVIEW_SCALE;
    Color timerColor = SSColorManager.Master.m_TapCollapse.Evaluate(0f);
    timerColor.a = .3f;
    m_TimerRenderer.material.color = timerColor;
    m_TimerTransform.localScale = Vector3.one * m_TimerSize;

    // HINT lasts the transparent duration and shows the ball and timer at 0.3 alpha.
    while (Time.time - stateStartTime < m_TransparentDuration)
    {
      yield return null;
    }
    // The clock is advanced by the planned duration instead of being reset to Time.time, which
    // keeps the later phases on schedule.
    stateStartTime += m_TransparentDuration; 
    SSGestureManager.RegisterSparkleMagnet(gameObject, m_PrepDuration);
    
    // Being prepared to connect, fade in and prepare
    state = State.PREPARE;
    connectTotal = 0f;
    
    // factor goes from 0 to 1 across PREPARE (0.25 seconds into a 1 second prep gives 0.25).
    // Alphas follow an elastic ease and the ball scale a quartic ease, while the target stays at
    // zero scale.
    while (Time.time - stateStartTime < m_PrepDuration)
    {
      float factor = (Time.time - stateStartTime) / m_PrepDuration;
      Color newColor = SSColorManager.Master.m_HoldMeter;
      newColor.a *= Tweens.rpElasticEaseOut(factor);
      m_TargetRenderer.material.color = newColor;
      m_TargetTransform.localScale = Vector3.zero;

			float tween_a = Tweens.rpElasticEaseOut(factor);
      timerColor.a = tween_a;
      m_TimerRenderer.material.color = timerColor;
			m_BallRenderer.material.color = new Color(startBallColor.r, startBallColor.g, startBallColor.b, startBallColor.a * tween_a);
			m_BallTransform.localScale = Vector3.one * m_BallSize * Easing.Quartic.easeOut(factor);
      yield return null;
    }
    
    // settle out
    m_TimerRenderer.material.color = SSColorManager.Master.m_TapCollapse.Evaluate(0f);
    m_TimerTransform.localScale = Vector3.one * m_TimerSize;
    m_BallRenderer.material.color = startBallColor;
    m_BallTransform.localScale = Vector3.one * m_BallSize;
    m_TargetRenderer.material.color = SSColorManager.Master.m_HoldMeter;
    m_TargetTransform.localScale = Vector3.one * m_BallSize;
    
    // Start timer
    state = State.GO;
    stateStartTime += m_PrepDuration;
    // Ends either when the timer runs out or when LateUpdate sets SUCCESS.
    while (Time.time - stateStartTime < m_TimerDuration && state == State.GO)
    {
      float factor = (Time.time - stateStartTime) / m_TimerDuration;
      // The timer makes one full clockwise turn over the duration and takes its color from the
      // collapse gradient, while the target grows with connectTotal.
      m_TimerTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -360 * factor));
      m_TimerRenderer.material.color = SSColorManager.Master.m_TapCollapse.Evaluate(factor);
      m_TargetTransform.localScale = Vector3.one * TARGET_END_FACTOR * ((m_TimerSize - m_BallSize) * connectTotal / m_HoldDuration + m_BallSize);
      yield return null;
    }
    m_TargetRenderer.transform.localScale = Vector3.zero;

    // Just in case
		SoundSetActive(false);
    // The result animation is timed from now, not from the schedule.
    stateStartTime = Time.time;

    
    // Fail
    if (state != State.SUCCESS)
    {
      SSGestureManager.Instance.MissedRing();
      StreetStyle.ssound.Play("HoldLose");
			SSGestureManager.UnregisterSparkleMagnet(gameObject);
      SSGestureManager.Instance.ReportScore(0, m_Points, gameObject.transform.position, false);
      state = State.FAIL;
      Color newColor = SSColorManager.Master.m_TapFail;
      newColor.a = SSColorManager.Master.m_HoldMeter.a;
      m_TimerRenderer.material.color = newColor;
      float scale = m_TimerRenderer.transform.localScale.x;
      while (Time.time - stateStartTime < m_FailDuration)
      {
        float factor = (Time.time - stateStartTime) / m_FailDuration;
        // The bounce ease multiplied by (1 - factor) shrinks the timer to nothing: factor 1 gives
        // scale 0.
        factor = Easing.Bounce.easeOut(factor) * (1f - factor);
        m_TimerRenderer.transform.localScale = Vector3.one * scale * factor;

        yield return null;
      }
    }
    
    // Success
    else
    {
      StreetStyle.ssound.Play("HoldWin");
      m_TimerRenderer.material.color = SSColorManager.Master.m_TapSuccess;
      m_BallRenderer.enabled = false;
      float scale = m_TimerRenderer.transform.localScale.x;
      // The success animation reuses m_FailDuration and bounces the timer up toward 1.2 times its
      // scale.
      while (Time.time - stateStartTime < m_FailDuration)
      {
        float factor = (Time.time - stateStartTime) / m_FailDuration;
        m_TimerRenderer.transform.localScale = Vector3.one * scale * (1f + .2f * Easing.Bounce.easeIn(factor));

        yield return null;
      }
    }
    
    state = State.DONE;
  }

  public override Vector3 GetStartPosition()
  {
    return SSGestureManager.GestureCam.transform.position + new Vector3(m_Offset.x, m_Offset.y, 5);
  }

  public override float GetBeginTime()
  {
    return m_InitTime + m_StartTime;
  }

  public override float GetStartTime()
  {
    // GetStartTime is when GO begins and the player should hold, and GetEndTime adds the timer
    // duration; both match the coroutine's schedule.
    return m_InitTime + m_StartTime + m_TransparentDuration + m_PrepDuration;
  }

  public override float GetEndTime()
  {
    return m_InitTime + m_StartTime + m_TransparentDuration + m_PrepDuration + m_TimerDuration;
  }

  public override bool ShouldBeTelegraphed()
  {
    return m_Telegraphed;
  }

  protected override void OnDestroy()
  {
    // Get rid of references, for cleanliness.
    m_TargetTransform = null;
    m_TargetRenderer = null;
    m_BallTransform = null;
    m_BallRenderer = null;
    m_TimerTransform = null;
    m_TimerRenderer = null;
		// Particles are stopped and cleared, and the LagTouchPoint added by the property is
		// destroyed.
		if (m_Particles != null)
		{
			m_Particles.Stop();
			m_Particles.Clear();
			m_Particles = null;
		}

    if (_lagTouchPoint != null)
    {
      GameObject.Destroy(_lagTouchPoint);
      _lagTouchPoint = null;
    }

    base.OnDestroy();
  }
}
