/*
 * A timed ring that sits on the ball's on-screen position and tells the player when to juggle. Set
 * gives the ring its own copy of the material, hides it and registers it. Once the start time is
 * reached, LateUpdate reports the start to the gesture manager and runs runTap. That coroutine
 * steps through HINT, COLLAPSE_1, COLLAPSE_2 and WAIT, then plays a success or fail animation and
 * destroys the object. Outside callers can end any phase early with SetSuccess or SetFailure,
 * because every phase loop rechecks the state. CanTouch and GetPointRatio measure how far the
 * current time is from the moment the collapse ends.
 */
using System.Collections;
using UnityEngine;
using Easing;

public class SSRingGesture : SSGesturePlayer
{
	public static float PREFACE_TIME { get { return COLLAPSE_TIME + HINT_TIME; } }
	public static float HINT_TIME { get { return SSGestureManager.BALL_HINT_TIME; } }
	public static float COLLAPSE_TIME { get { return SSGestureManager.BALL_HIT_TIME; } }
	public static float POST_TIME { get { return 0.15f; } }
	/// <summary>
	/// The collapse is split so that COLLAPSE_2 covers its last JuggleTimeToStartPointCurve seconds
	/// and COLLAPSE_1 covers the time before that.
	/// </summary>
	public static float COLLAPSE_1_TIME { get { return COLLAPSE_TIME - COLLAPSE_2_TIME; } }
	public static float COLLAPSE_2_TIME { get { return SSGestureManager.JuggleTimeToStartPointCurve; } }
	public static float SUCCESS_TIME { get {  return SSGestureManager.BALL_HIT_TIME * 0.7f; } }
	public static float MISS_TIME { get { return SSGestureManager.BALL_HIT_TIME * 0.15f; } }
	
	public const float BALL_SIZE = 0.8f;
	public const float EXPLODE_SIZE = 1.15f;
	public const float MISS_SIZE = 0.6f;
	public const float MOVE_TIME = 0.4f;
	public const float ALPHA = 0.8f;

	/// <summary>
	/// Cached lookups are refilled whenever the field compares equal to null, which includes after
	/// OnDestroy clears them.
	/// </summary>
	private static Camera _mainCamera = null;
	public static Camera MainCamera { 
		get {
			if( _mainCamera==null ) {
				_mainCamera = Camera.main;
			}
			return _mainCamera;
		}
	}
	private static Camera _gestureCamera;
	public static Camera GestureCamera { 
		get {
			if( _gestureCamera==null ) {
				_gestureCamera = SSGestureManager.GestureCam;
			}
			return _gestureCamera;
		}
	}

	private static GameObject _ball;
	public static GameObject Ball {
		get {
			if( _ball==null ) {
				_ball = GameObject.Find("Ball");
			}
			return _ball;
		}
	}
	public static Vector3 BallPosition { get { return Ball.transform.position; } }
	/// <summary>
	/// The ball's main-camera position is passed through a shared viewport coordinate so the ring
	/// draws over the ball as the gesture camera sees it.
	/// </summary>
	public static Vector3 BallPositionGestureCam {
		get {
			var pos = MainCamera.WorldToViewportPoint( BallPosition );
			return GestureCamera.ViewportToWorldPoint( pos );
		}
	}

	public enum State
	{
		WAITING,
		HINT,
		COLLAPSE_1,
		COLLAPSE_2,
		WAIT,
		SUCCESS,
		FAIL,
		DONE
	}

	private float m_StartTime;
	public State state;
	private Transform m_BallTransform;
	private MeshRenderer m_BallRenderer;
	public Vector3 m_StartPosition;
	public Vector3 m_EndPosition;
	private Color startBallColor;

	private float m_LastSize;
	private bool m_bPerfect;
	private float stateStartTime;
	/// <summary>
	/// Infinity means no move is running; LateUpdate only animates while this is earlier than
	/// Time.time.
	/// </summary>
	public float m_StartMoveTime = Mathf.Infinity;
	public float m_ScaleFactor = 1;
	public bool m_FollowingBall = true;
	public bool m_Important = true;
	
	/// <summary>
	/// Starts a MOVE_TIME lerp from the current position and turns off ball following, so the ring
	/// stays at newPosition after the move.
	/// </summary>
	public void MoveTo( Vector3 newPosition )
	{
		m_StartPosition = transform.position;
		m_EndPosition = newPosition;
		m_StartMoveTime = Time.time;
		m_FollowingBall = false;
	}
	
	public override bool isDone() { return true; }

	#region
	public void MarkAsUnimportant()
	{
		m_Important = false;
	}
	#endregion

	public void Set( float startTime, Vector3 position )
	{
		m_StartTime = startTime;
		stateStartTime = 0;
		state = State.WAITING;
		m_BallTransform = transform;
		m_BallRenderer = GetComponent<MeshRenderer>();
		// A private material copy lets colour changes affect only this ring; OnDestroy destroys
		// the copy.
		m_BallRenderer.sharedMaterial = new Material( m_BallRenderer.sharedMaterial );
		m_BallTransform.position = position;
		startBallColor = m_BallRenderer.sharedMaterial.color;
		startBallColor.a = ALPHA;
		// The ring starts invisible, and the saved colour keeps ALPHA for ApplyColor.
		m_BallRenderer.sharedMaterial.color = Color.clear;
		Register();
	}

	public float GetPointRatio()
	{
		var ss = StreetStyleVariables.Instance;
		float time = Mathf.Infinity;
		
		// In COLLAPSE_2, stateStartTime marks the end of HINT, so time is the distance to the end
		// of the collapse; in WAIT it is the time since the collapse ended.
		if( state == State.COLLAPSE_2 ) {
			time =  Mathf.Abs( COLLAPSE_TIME - (Time.time - stateStartTime) );
		} else if( state == State.WAIT ) {
			time = Mathf.Abs( Time.time - stateStartTime );
		} else {
			return 0;
		}
		
		var curveStart = -SSGestureManager.JuggleTimeToStartPointCurve;
		var curveEnd = -SSGestureManager.JuggleTimeToEndPointCurve;
		// Maps -time onto the curve's input range. If the start were 0.3 and the end 0, time 0.15
		// gives (−0.15+0.3)/0.3 = 0.5, and time 0 gives 1.
		var f_curve = ( -time - curveStart ) / ( curveEnd - curveStart );
		return ss.m_JugglePointCurve.Evaluate( f_curve );
	}
	
	public bool CanTouch()
	{
		var ss = StreetStyleVariables.Instance;
		float time = Mathf.Infinity;
		if( state==State.COLLAPSE_2 || state==State.COLLAPSE_1 ) {
			time =  Mathf.Abs( COLLAPSE_TIME - (Time.time - stateStartTime) );
		} else if( state==State.WAIT ) {
			time = Mathf.Abs( Time.time - stateStartTime );
		} else {
			return false;
		}
		
		// A touch counts only within JuggleTimeToFalseHit of the end of the collapse, on either
		// side; unlike GetPointRatio, this window includes COLLAPSE_1.
		if( time <= SSGestureManager.JuggleTimeToFalseHit ) {
			return true;
		}
		
		return false;
	}
	
	public bool IsOver()
	{
		switch( state ) {
		case State.SUCCESS:
		case State.FAIL: return true;
		default: return false;
		}
	}
	
	public float GetSize()
	{
		switch( state ) {
		case State.HINT:
			// HINT always reports 2.0.
			return m_LastSize = Mathf.Max( 2.0f, 0.7f );
		case State.COLLAPSE_1:
		case State.COLLAPSE_2:
			float t = (Time.time - stateStartTime) / COLLAPSE_TIME;
			// Shrinks linearly from 2.0 over the whole collapse and is floored at 0.7, which it
			// reaches at t ≈ 0.87; the value is kept in m_LastSize for WAIT and SUCCESS.
			return m_LastSize = Mathf.Max( (2.0f-1.5f*Mathf.Clamp01(t)), 0.7f );
		case State.WAIT:
		case State.SUCCESS:
			return Mathf.Max( m_LastSize, 0.7f );
		case State.FAIL:
			return 0.7f;
		}
		// WAITING and DONE report size 0.
		return 0;
	}
	
	Color GetLiveColor()
	{
		if( m_Important ) {
			return Color.yellow;
		} else {
			return Color.cyan;
		}
	}
	
	public Color GetColor()
	{
		switch( state ) {
		case State.HINT:
			var timet = Mathf.Clamp01((Time.time - stateStartTime) / SUCCESS_TIME);
			var c = (Color.yellow*0.5f);
			c.a = 0.9f;
			return c;
		case State.SUCCESS:
			var t = Mathf.Clamp01((Time.time - stateStartTime) / SUCCESS_TIME);
			var c2 = new Color(0,0.71f,0.95f);
			if( !m_bPerfect ) {
				c2 *= 0.6f;
			}
			
			// Alpha fades from 1 to 0.5 over SUCCESS_TIME.
			c2.a = (1-t)*0.5f+0.5f;
			return c2;
		case State.FAIL:
			var tm = Mathf.Clamp01((Time.time - stateStartTime) / MISS_TIME);
			var cm = Color.red;
			cm.a = (1-tm)*0.5f+0.5f;
			return cm;
		}
		
		// States not listed above use half-bright yellow at alpha 0.4, brightened toward full
		// yellow by GetPointRatio.
		var color = Color.yellow*0.5f;
		color.a = 0.4f;
		color = Color.Lerp( color, Color.yellow, GetPointRatio() );
		return color;
	}
	
	public void SetFailure() { state = State.FAIL; }
	
	/// <summary>
	/// Changing the state makes runTap's current phase loop exit on its next check.
	/// </summary>
	public void SetSuccess( bool bPerfect ) 
	{
		state = SSRingGesture.State.SUCCESS;
		StreetStyle.Instance.OnJuggle( true );
		m_bPerfect = bPerfect;
	}
	
	private void LateUpdate()
	{
		if( m_StartMoveTime<Time.time ) {
			float t = ((Time.time-m_StartMoveTime) / MOVE_TIME);
			// m_ScaleFactor falls from 1 to 0 during the move, which shrinks the success burst of
			// a ring that has been moved.
			m_ScaleFactor = Mathf.Clamp01(1.0f-t);
			if( t >= 1 ) {
				transform.position = m_EndPosition;
				m_StartMoveTime = Mathf.Infinity;
			} else {
				transform.position = Vector3.Lerp( m_StartPosition, m_EndPosition, t );
			}
		} else if( m_FollowingBall ) {
			var vec = BallPositionGestureCam;
			// Keeps the ring's own depth and follows only x and y.
			vec.z = transform.position.z;
			transform.position = vec;
		}
		
		if( state==State.WAITING && m_StartTime <= Time.time ) {
			SSGestureManager.Instance.OnGestureStart( this );
			// StartCoroutine runs runTap up to its first yield, which sets HINT, so this branch
			// fires only once.
			StartCoroutine( runTap() );
		} else if( state==State.DONE ) {
			Destroy( gameObject );
		}
	}

	void ApplyColor(Color c)
	{
		// The colour is darkened to 40%, and since startBallColor.a is already ALPHA, the final
		// alpha is 0.8 × 0.8 = 0.64.
		c.r *= 0.4f; 
		c.g *= 0.4f; 
		c.b *= 0.4f; 
		c.a *= ALPHA;
		m_BallRenderer.sharedMaterial.color = c;
	}

	IEnumerator runTap()
	{	
		// Phases are timed from the scheduled start and not from the current frame, so a late
		// start shortens HINT rather than delaying the whole sequence.
		stateStartTime = m_StartTime;
		state = State.HINT;
		// The ring stays at zero scale until COLLAPSE_2.
		m_BallTransform.localScale = Vector3.zero;
		while( (Time.time - stateStartTime) < HINT_TIME && state==State.HINT ) {		
			ApplyColor(startBallColor);
			yield return null;
		}
		
		stateStartTime += HINT_TIME;
		state = State.COLLAPSE_1;
		while( (Time.time - stateStartTime) < COLLAPSE_1_TIME && state==State.COLLAPSE_1 ) {
			ApplyColor(startBallColor);
			yield return null;
		}
		
		StreetStyle.ssound.Play( "RingStart" ); 
		// A SUCCESS or FAIL set during an earlier phase is kept and skips the later phases.
		if( state!=State.SUCCESS && state!=State.FAIL ) {
			state = State.COLLAPSE_2;
		}
		while( (Time.time - stateStartTime) < COLLAPSE_TIME && state==State.COLLAPSE_2 ) {
			// t runs from 0 to 1 over the last COLLAPSE_2_TIME seconds, shrinking the ring from
			// BALL_SIZE to nothing.
			var t = ((Time.time - stateStartTime) - COLLAPSE_1_TIME) / COLLAPSE_2_TIME;
			ApplyColor(startBallColor);
			m_BallTransform.localScale = Vector3.one * BALL_SIZE * (1-t);
			yield return null;
		}
		m_BallTransform.localScale = Vector3.one * BALL_SIZE;
		
		stateStartTime += COLLAPSE_TIME;
		StreetStyle.ssound.Play( "RingHitPoint" );
		// WAIT is timed from the current frame, which is the reference point GetPointRatio and
		// CanTouch use in that state.
		stateStartTime = Time.time;
		if( state!=State.SUCCESS && state!=State.FAIL ) {
			state = State.WAIT;
			m_BallTransform.localScale = Vector3.zero;
			while( (Time.time - stateStartTime) < POST_TIME && state==State.WAIT ) {
				ApplyColor(startBallColor);
				yield return null;
			}
		}
		
		stateStartTime = Time.time;
		if( state==State.SUCCESS ) {
			StreetStyle.ssound.Play( "RingWin", 1, 1 );
			if( m_bPerfect ) {
				startBallColor = Color.green;
			} else {
				startBallColor = Color.green * 0.6f;
			}
			startBallColor.a = ALPHA;
			while( (Time.time - stateStartTime) < SUCCESS_TIME ) {
				float t = (Time.time - stateStartTime) / SUCCESS_TIME;
				// The burst is scaled by m_ScaleFactor, so a ring whose move has finished bursts
				// at zero size.
				m_BallTransform.localScale = Vector3.one * EXPLODE_SIZE * Bounce.easeOut( t ) * m_ScaleFactor;
				ApplyColor( new Color( startBallColor.r, startBallColor.g, startBallColor.b, Bounce.easeOut(t) * startBallColor.a ) );
				yield return null;
			}
		} else  {
			// Any ending other than SUCCESS, including WAIT running out, becomes FAIL and reports
			// a miss.
			state = State.FAIL;
			StreetStyle.ssound.Play( "RingLose", 1, 1 );
			SSGestureManager.Instance.MissedRing();
			startBallColor = Color.red;
			startBallColor.a = ALPHA;
			
			while( (Time.time - stateStartTime) < MISS_TIME ) {
				float t = (Time.time - stateStartTime) / MISS_TIME;
				m_BallTransform.localScale = Vector3.one * MISS_SIZE * Bounce.easeOut( t );
				ApplyColor( new Color( startBallColor.r, startBallColor.g, startBallColor.b, Bounce.easeOut(t) * startBallColor.a ) );
				yield return null;
			}
		}
		
		state = State.DONE;
		Destroy( gameObject );
	}

	public override Vector3 GetStartPosition() { return transform.position; }
	public override Vector3 GetEndPosition() { return GetStartPosition(); }
	public override float GetBeginTime() { return m_StartTime; }
	public override float GetStartTime() { return m_StartTime; }
	/// <summary>
	/// The end time is two collapse lengths after the start.
	/// </summary>
	public override float GetEndTime() { return m_StartTime + COLLAPSE_TIME*2; }
	public override bool ShouldBeTelegraphed() { return false; }
	protected override void OnDestroy()
	{
		// Clearing the static caches makes the next ring look up the cameras and ball again.
		_mainCamera = null;
		_gestureCamera = null;
		_ball = null;
		m_BallTransform = null;
		if ( m_BallRenderer != null )
			Destroy( m_BallRenderer.sharedMaterial );
		m_BallRenderer = null;
		base.OnDestroy();
	}
}
