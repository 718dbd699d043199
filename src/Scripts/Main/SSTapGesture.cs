/*
 * A tap target made of a ball, a child "Target" ring and child "Sparks" particles, placed at
 * offsets in front of the gesture camera. Set copies its timings from a TapTiming, hides both
 * renderers and registers the target. LateUpdate starts runTap once m_InitTime + m_StartTime is
 * reached. During COLLAPSE and HOLD it scores a hit when the lagging touch point comes within
 * range. runTap steps through PREPARE, DELAY, HINT, COLLAPSE and HOLD, then plays a fail or
 * success animation and sets DONE, after which LateUpdate destroys the object. The Get* overrides
 * report the same timeline and positions.
 */
using System.Collections;
using UnityEngine;
using Easing;

public class SSTapGesture : SSGesturePlayer
{
	private const float APPEAR_TIME = 0.2f;
	public enum State
	{
		WAITING,
		PREPARE,
		DELAY,
		HINT,
		COLLAPSE,
		HOLD,
		SUCCESS,
		FAIL,
		DONE
	}
	
	public State state;
	private float m_InitTime;
	private float m_TargetSize;
	private float m_BallSize;
	private bool m_Telegraphed;
	private bool m_ChargesStars;
	
	private float m_StartTime;
	private float m_TransparentDuration;
	private float m_PrepDuration;
	private float m_DelayDuration;
	private float m_CollapseDuration;
	private float m_FailDuration;
	private Vector2 m_Offset;
	private Vector2 m_EndOffset;
	private int m_Points;
	
	private Transform m_TargetTransform;
	private MeshRenderer m_TargetRenderer;
	
	private Transform m_BallTransform;
	private MeshRenderer m_BallRenderer;
	private ParticleSystem m_Particles;
	private Color startBallColor;
	
	private LagTouchPoint _lagTouchPoint;
	/// <summary>
	/// Created on first use, which happens during COLLAPSE or HOLD; OnDestroy removes it.
	/// </summary>
	private LagTouchPoint lagTouchPoint {
		get {
			if( _lagTouchPoint == null ) {
				_lagTouchPoint = gameObject.AddComponent<LagTouchPoint>(); 
			}
			return _lagTouchPoint;
		}
	}
	
	public float PREVIEW_SCALE = 0.6f;
	
	/// <summary>
	/// A target counts as done as soon as it succeeds or fails, while its closing animation is
	/// still playing.
	/// </summary>
	public override bool isDone()
	{
		switch( state ) {
		case State.SUCCESS:
		case State.FAIL:
		case State.DONE:
			return true;
		}
		return false;
	}
	
	public void Set( SSSubSequence.TapTiming timing, float startTime )
	{
		// The target is a child of the ball, so its local scale is divided by the ball size; e.g.
		// ball 2 and target 6 give a local scale of 3, which shows at 6.
		m_TargetSize = timing.m_TargetSize / timing.m_BallSize;
		m_BallSize = timing.m_BallSize;
		m_InitTime = startTime;
		// The timeline is an offset from m_InitTime, set back from the timing's start by the prep,
		// collapse and transparent times.
		m_StartTime = timing.m_StartTime - timing.m_PrepTime - timing.m_CollapseTime - timing.m_TransparentTime;
		m_TransparentDuration = timing.m_TransparentTime;
		m_PrepDuration = timing.m_PrepTime;
		m_DelayDuration = timing.m_DelayTime;
		m_CollapseDuration = timing.m_CollapseTime;
		m_FailDuration = timing.m_FailDuration;
		m_Offset = timing.m_Offset;
		m_EndOffset = timing.m_Offset + timing.m_DeltaOffset;
		m_Points = timing.m_Points;
		m_Telegraphed = timing.m_Telegraph;
		m_ChargesStars = timing.m_ChargesStars;
		state = State.WAITING;
		m_BallTransform = transform;
		m_BallRenderer = GetComponent<MeshRenderer>();
		m_TargetTransform = gameObject.FindImmediateChildByName("Target").transform;
		m_TargetRenderer = m_TargetTransform.GetComponent<MeshRenderer>();
		m_Particles = gameObject.FindImmediateChildByName("Sparks").GetComponent< ParticleSystem >();
		// Playback is sped up so the sparks last about m_FailDuration; 0.5 s gives double speed.
		m_Particles.playbackSpeed = 1f / m_FailDuration;
		
		m_BallTransform.position = SSGestureManager.GestureCam.transform.position + new Vector3( m_Offset.x, m_Offset.y, 5 );
		m_TargetTransform.localPosition = Vector3.zero;
		
		startBallColor = m_BallRenderer.material.color;
		m_TargetRenderer.material.color = Color.clear;
		m_BallRenderer.material.color = Color.clear;
		Register();
	}



	private void LateUpdate()
	{
		// StartCoroutine sets PREPARE before its first yield, so this branch fires only once.
		if( state == State.WAITING && m_InitTime + m_StartTime <= Time.time ) {
			SSGestureManager.Instance.OnGestureStart( this );
			StartCoroutine( runTap() );
		} else if( (state == State.COLLAPSE || state == State.HOLD) ) {
			if( lagTouchPoint.isTouching() ) {
				float distance = lagTouchPoint.GetDistanceToTouch();
				// The hit radius grows with the ball size through TOUCH_AREA_RATIO.
				if( distance <= (m_BallSize*TOUCH_AREA_RATIO) ) {
					int achievementBonus = SSGestureManager.Instance.Success( this, 1 );
					SSGestureManager.Instance.ReportScore( m_Points + achievementBonus, m_Points+achievementBonus, gameObject.transform.position, false );
					if( !GameManager.UseLowEndAssets() ) {
						fx.Fetch( "SpreadCircle2", gameObject.transform.position + new Vector3( 0f, 0f, -1f) ); 
					}
					SSGestureManager.UnregisterSparkleMagnet( gameObject );
					m_Particles.Play();
					// SUCCESS makes runTap's COLLAPSE or HOLD loop exit and choose the win path.
					state = State.SUCCESS;
				}
			}
		} else if( state == State.DONE ) {
			Destroy( gameObject );
		}
	}

	IEnumerator runTap()
	{	
		// Phases are timed from the scheduled begin time, so a late frame shortens PREPARE.
		float stateStartTime = m_StartTime + m_InitTime;
		state = State.PREPARE;
		m_TargetTransform.localScale = Vector3.zero;
		m_TargetRenderer.material.color = Color.clear;
		
		while( UnityEngine.Time.time - stateStartTime < m_PrepDuration && state == State.PREPARE ) {
			var t = (UnityEngine.Time.time - stateStartTime) / m_PrepDuration;
			// Alpha follows an elastic ease up to 30% of the saved colour's alpha while the ball
			// grows to PREVIEW_SCALE.
			m_BallRenderer.material.color = new Color( startBallColor.r, startBallColor.g, startBallColor.b, 
					                                   startBallColor.a * Tweens.rpElasticEaseOut(t) * 0.3f );
			var sizeFactor = Mathf.Clamp01(Quartic.easeOut(t));
			m_BallTransform.localScale = Vector3.one * m_BallSize * sizeFactor * PREVIEW_SCALE;
			yield return null;
		}
		m_BallRenderer.material.color = new Color( startBallColor.r, startBallColor.g, startBallColor.b, 0.3f );
		m_BallTransform.localScale = Vector3.one * m_BallSize * PREVIEW_SCALE;
		
		stateStartTime += m_PrepDuration;
		// The sparkle magnet is registered here and unregistered on either a hit or a miss.
		SSGestureManager.RegisterSparkleMagnet( gameObject, m_DelayDuration );
		
		StreetStyle.ssound.Play( "TapShow", 1, 1 ); 
		state = State.DELAY;
		m_BallTransform.position = SSGestureManager.GestureCam.transform.position + new Vector3( m_Offset.x, m_Offset.y, 5 );
		while( UnityEngine.Time.time - stateStartTime < m_DelayDuration && state == State.DELAY ) {
			yield return null;
		}
		
		stateStartTime += m_DelayDuration;
		state = State.HINT;

		m_BallRenderer.material.color = new Color( startBallColor.r, startBallColor.g, startBallColor.b, 0.3f );
		m_TargetRenderer.material.color = SSColorManager.Master.m_TapCollapse.Evaluate( 0 );
		while( UnityEngine.Time.time - stateStartTime < m_TransparentDuration ) {
			// The drift spans HINT and COLLAPSE together; with transparent 0.5 and collapse 1.5,
			// the end of HINT is at a factor of 0.25.
			var factor = (Time.time - stateStartTime) / (m_CollapseDuration + m_TransparentDuration);
			var offset = m_Offset + ( m_EndOffset - m_Offset ) * factor;
			m_BallTransform.position = SSGestureManager.GestureCam.transform.position + new Vector3( offset.x, offset.y, 5 );
			yield return null;
		}
		
		stateStartTime += m_TransparentDuration;
		m_BallTransform.localScale = Vector3.one * m_BallSize;
		
		state = State.COLLAPSE;	
		m_BallRenderer.material.color = new Color(startBallColor.r, startBallColor.g, startBallColor.b, 1.0f); 
		while( UnityEngine.Time.time - stateStartTime < m_CollapseDuration  && state == State.COLLAPSE ) {

			// The target pops in over APPEAR_TIME with an elastic ease while the ball keeps
			// drifting along the same path.
			var scaleFactor = Tweens.rpElasticEaseOut(Mathf.Clamp01((Time.time - stateStartTime) / APPEAR_TIME));
			var factor = (Time.time - stateStartTime + m_TransparentDuration) / (m_CollapseDuration + m_TransparentDuration);
			m_TargetTransform.localScale = Vector3.one * m_TargetSize * scaleFactor;
			
			var offset = m_Offset + ( m_EndOffset - m_Offset ) * factor;
			m_BallTransform.position = SSGestureManager.GestureCam.transform.position + new Vector3( offset.x, offset.y, 5 );
			yield return null;
		}

		stateStartTime += m_CollapseDuration;
		if( state == State.COLLAPSE ) {		
			// HOLD lasts 1.2 times the collapse; the target reaches the ball's size at factor 1,
			// then keeps shrinking, e.g. target 3 ends at 3 − 2 × 1.2 = 0.6.
			var holdDuration = m_CollapseDuration * 1.2f;
			state = State.HOLD;
			m_BallTransform.position = SSGestureManager.GestureCam.transform.position + new Vector3( m_EndOffset.x, m_EndOffset.y, 5 );
			while( UnityEngine.Time.time - stateStartTime < holdDuration  && state == State.HOLD ) {			
				var factor = (Time.time - stateStartTime) / m_CollapseDuration;
				m_TargetTransform.localScale = Vector3.one * (m_TargetSize - (m_TargetSize-1) * factor);
				yield return null;
			}
			
			stateStartTime += holdDuration;
		}
		
		stateStartTime = Time.time;

		// Any result other than a hit reports a miss and scores 0 out of m_Points.
		if( state != State.SUCCESS ) {
			SSGestureManager.Instance.MissedRing();
			StreetStyle.ssound.Play( "TapLose" ); 
			SSGestureManager.UnregisterSparkleMagnet( gameObject );
			SSGestureManager.Instance.ReportScore( 0, m_Points, gameObject.transform.position, false );
			state = State.FAIL;
			m_BallRenderer.material.color = SSColorManager.Master.m_TapFail;
			while( UnityEngine.Time.time - stateStartTime < m_FailDuration ) {
				float factor = (UnityEngine.Time.time - stateStartTime) / m_FailDuration;
				// Multiplying by (1 − factor) makes the bounce end at zero scale.
				factor = Bounce.easeOut( factor ) * (1-factor);
				m_BallTransform.localScale = Vector3.one * m_BallSize * factor;
				yield return null;
			}
		} else {
			StreetStyle.ssound.Play( "TapWin", 1, 1 );
			m_TargetRenderer.material.color = SSColorManager.Master.m_TapSuccess;
			// The ball renderer is hidden, but its scale still enlarges the child target by up to
			// 20% as it shows the success colour.
			m_BallRenderer.enabled = false;
			while( UnityEngine.Time.time - stateStartTime < m_FailDuration ) {
				float factor = (UnityEngine.Time.time - stateStartTime) / m_FailDuration;
				m_BallTransform.localScale = Vector3.one * m_BallSize * (1 + 0.2f * Bounce.easeIn(factor));
				yield return null;
			}
		}

		// LateUpdate destroys the object on its next pass.
		state = State.DONE;
	}
	
	public override Vector3 GetStartPosition() { return SSGestureManager.GestureCam.transform.position + new Vector3( m_Offset.x, m_Offset.y, 5 ); }
	public override Vector3 GetEndPosition() { return SSGestureManager.GestureCam.transform.position + new Vector3( m_EndOffset.x, m_EndOffset.y, 5 ); }
	public override float GetBeginTime() { return m_InitTime+m_StartTime; }
	/// <summary>
	/// The collapse begins once prep, delay and transparent time have passed; the end time does not
	/// include HOLD.
	/// </summary>
	public override float GetStartTime() { return m_InitTime+m_StartTime+m_TransparentDuration+m_PrepDuration+m_DelayDuration; }
	public override float GetEndTime() { return m_InitTime+m_StartTime+m_TransparentDuration+m_PrepDuration+m_DelayDuration + m_CollapseDuration; }
	public override bool ShouldBeTelegraphed() { return m_Telegraphed; }
	
	protected override void OnDestroy()
	{
		m_TargetTransform = null;
		m_TargetRenderer = null;
		m_BallTransform = null;
		m_BallRenderer = null;

		// Particles are stopped and cleared, and the lazily added touch component is removed,
		// before the base cleanup runs.
		if( m_Particles != null ) {
			m_Particles.Stop();
			m_Particles.Clear();
			m_Particles = null;
		}
		if( _lagTouchPoint != null ) {
			Destroy( _lagTouchPoint );
			_lagTouchPoint = null;
		}
		
		base.OnDestroy();
	}
}
