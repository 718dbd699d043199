/*
 * Runs a game as a state machine in which each RBState value is the index of its StateCallbacks
 * entry in m_States. SetState runs the old entry's OnEnd, then the new entry's OnBegin, and each
 * OnUpdate runs the current entry's OnUpdate. OnStart has to build the list through PopulateStates
 * before the first SetState, because SetState indexes it. Camera moves share the m_Cam fields:
 * TransitionCameraFOVTo records the start and the target, UpdateCameraTransition eases toward the
 * target on every update, and clearing m_CamTarget marks the move as done.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// every state a game can be in; the base states come first, in the order of m_States, the games' own follow
public enum RBState
{
	/// <summary>
	/// Each value's integer is its index in m_States, so inserting or reordering values shifts
	/// every later state onto the wrong callbacks.
	/// </summary>
	Idle,
	Loading,
	Settings,
	Intro,
	Tutorial,
	Playing,
	Outro,
	SummaryScreen,
	/// <summary>
	/// Its index is 8, one past the eight base entries, so a game that sets it must first add a
	/// ninth entry.
	/// </summary>
	TrickShot_SelectLevel,
}

public class StateCallbacks
{
	public Action OnBegin;
	public Action OnUpdate;
	public Action OnEnd;
}

/** A game run as a list of states: SetState ends the current one and begins the next, and
 * every frame the current state's update runs. */
public abstract class RBStateBasedGame : GameBase
{
	public enum State
	{
		Idle = RBState.Idle,
		Loading = RBState.Loading,
		Settings = RBState.Settings,
		Intro = RBState.Intro,
		Tutorial = RBState.Tutorial,
		/// <summary>
		/// CountDown, Playing and RunGame all equal RBState.Playing, so they run the same
		/// callbacks, and a check for CountDown is also true while Playing.
		/// </summary>
		CountDown = RBState.Playing,
		Playing = RBState.Playing,
		RunGame = RBState.Playing,
		Outro = RBState.Outro,
		SummaryScreen = RBState.SummaryScreen,
	}

	protected List< StateCallbacks > m_States;

	/// <summary>
	/// Because it starts at Idle, the first SetState runs Idle's empty OnEnd, which does nothing.
	/// </summary>
	private RBState m_State = RBState.Idle;

	private float m_StateStartTime;

	// camera transition between locators
	private Transform m_CamTarget;
	private Vector3 m_CamStartPos;
	private Quaternion m_CamStartRot;
	private float m_CamStartFOV;
	private float m_CamTargetFOV;
	private float m_CamStartTime;
	private float m_CamDuration;
	private Func< float, float > m_CamEase;
	private bool m_CamLimitOnEnd;

	public float stateTime
	{
		// Gives the seconds since the last SetState; for example, a state entered at time 12.5
		// reads 1.5 at time 14.0.
		get { return time - m_StateStartTime; }
	}

	public State GetState()
	{
		return (State)m_State;
	}

	public bool IsPlayingState()
	{
		return m_State == RBState.Playing;
	}

	public void SetState( State state )
	{
		SetState( (RBState)state );
	}

	public void SetState( RBState state )
	{
		// OnEnd runs before m_State changes, so it still sees the old state. Setting the current
		// state again runs its OnEnd and then its OnBegin.
		Run( m_States[ (int)m_State ].OnEnd );
		m_State = state;
		m_StateStartTime = time;
		Run( m_States[ (int)m_State ].OnBegin );
	}

	public void SetStateAndUpdate( State state )
	{
		SetState( state );
		// Runs the new state's update at once instead of waiting for the next OnUpdate.
		Run( m_States[ (int)m_State ].OnUpdate );
	}

	private static void Run( Action callback )
	{
		if ( callback != null ) callback();
	}

	// one entry per RBState, in its order; a game with states of its own adds them after calling this
	protected virtual void PopulateStates()
	{
		m_States = new List< StateCallbacks >();
		m_States.Add( new StateCallbacks() );
		m_States.Add( new StateCallbacks() { OnBegin = OnLoadingBegin, OnUpdate = OnLoadingUpdate, OnEnd = OnLoadingEnd } );
		m_States.Add( new StateCallbacks() { OnBegin = OnSettingsBegin, OnUpdate = OnSettingsUpdate, OnEnd = OnSettingsEnd } );
		m_States.Add( new StateCallbacks() { OnBegin = OnIntroBegin, OnUpdate = OnIntroUpdate, OnEnd = OnIntroEnd } );
		// Tutorial has no OnEnd and SummaryScreen has no OnUpdate, so leaving or updating them
		// does nothing in the base class.
		m_States.Add( new StateCallbacks() { OnBegin = OnTutorialBegin, OnUpdate = OnTutorialUpdate } );
		m_States.Add( new StateCallbacks() { OnBegin = OnPlayingBegin, OnUpdate = OnPlayingUpdate, OnEnd = OnPlayingEnd } );
		m_States.Add( new StateCallbacks() { OnBegin = OnOutroBegin, OnUpdate = OnOutroUpdate, OnEnd = OnOutroEnd } );
		m_States.Add( new StateCallbacks() { OnBegin = OnSummaryScreenBegin, OnEnd = OnSummaryScreenEnd } );
	}

	protected override void OnStart()
	{
		base.OnStart();
		HowToPlayState.Instance.SetHowToPlayText( GetHowToPlayTitle(), GetHowToPlayDesc() );
		PopulateStates();
		SetState( State.Loading );
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// The camera moves before the state update, so states see this update's camera position
		// and an up-to-date IsCameraTransitionFinished.
		UpdateCameraTransition();
		Run( m_States[ (int)m_State ].OnUpdate );
	}

	// "RetryGame" and ResetGame start the level again
	protected override void OnResetGame()
	{
		RetryGame();
	}

	public virtual void RetryGame()
	{
		SetState( State.Intro );
	}

	public override string GetLevelName()
	{
		return levelOverride;
	}

	protected abstract string GetHowToPlayDesc();

	protected abstract string GetHowToPlayTitle();

	protected virtual void OnResetBegin() { }

	// a camera transition asked to limit the camera has arrived
	protected virtual void onCameraLimited() { }

	protected virtual void OnLoadingBegin() { }
	protected virtual void OnLoadingUpdate() { }
	protected virtual void OnLoadingEnd() { }

	protected virtual void OnSettingsBegin() { }
	protected virtual void OnSettingsUpdate() { }
	protected virtual void OnSettingsEnd() { }

	protected virtual void OnIntroBegin() { }
	protected virtual void OnIntroUpdate() { }
	protected virtual void OnIntroEnd() { }

	protected virtual void OnTutorialBegin() { }
	protected virtual void OnTutorialUpdate() { }

	protected virtual void OnPlayingBegin()
	{
		OnGameStart();
	}
	protected virtual void OnPlayingUpdate() { }
	protected virtual void OnPlayingEnd() { }

	protected virtual void OnOutroBegin() { }
	protected virtual void OnOutroUpdate() { }
	protected virtual void OnOutroEnd() { }

	protected virtual void OnSummaryScreenBegin() { }
	protected virtual void OnSummaryScreenEnd() { }

	//------------------------------------------------ camera moves between the level's locators

	// puts the main camera on the locator
	public void SetCamera( string locator )
	{
		// Clears any running transition, which would otherwise pull the camera off the locator on
		// the next update.
		StopCameraTransition();
		Transform target = locatorManager.GetLocator( locator ).transform;
		Camera.main.transform.position = target.position;
		Camera.main.transform.rotation = target.rotation;
	}

	// puts the camera on the first locator and takes it to the second while the camera's animation plays
	public void SetCameraAndAnimate( string from, string to, string animation )
	{
		SetCamera( from );
		// When the camera has no such clip, the duration stays 0 and the transition jumps straight
		// to the second locator.
		float duration = 0f;
		Animation anim = Camera.main.animation;
		if ( anim != null && anim[ animation ] != null )
		{
			duration = anim[ animation ].length;
			anim.Play( animation );
		}
		TransitionCameraTo( to, duration, Easing.Sinusoidal.easeInOut );
	}

	public void TransitionCameraTo( string locator, float duration, Func< float, float > ease, bool limitCamera = false )
	{
		TransitionCameraFOVTo( locator, Camera.main.fieldOfView, duration, ease, limitCamera );
	}

	public void TransitionCameraFOVTo( string locator, float fov, float duration, Func< float, float > ease, bool limitCamera = false )
	{
		Transform cam = Camera.main.transform;
		m_CamTarget = locatorManager.GetLocator( locator ).transform;
		m_CamStartPos = cam.position;
		m_CamStartRot = cam.rotation;
		m_CamStartFOV = Camera.main.fieldOfView;
		m_CamTargetFOV = fov;
		m_CamStartTime = time;
		m_CamDuration = duration;
		m_CamEase = ease;
		m_CamLimitOnEnd = limitCamera;
		// Applies the starting frame immediately; with a zero duration this finishes the whole
		// move here.
		UpdateCameraTransition();
	}

	public bool IsCameraTransitionFinished()
	{
		return m_CamTarget == null;
	}

	// leaves the camera where it is
	public void StopCameraTransition()
	{
		m_CamTarget = null;
	}

	private void UpdateCameraTransition()
	{
		if ( m_CamTarget == null ) return;

		// With a duration of 2 and 0.5 seconds gone, t is 0.25 and p is ease(0.25). Once t reaches
		// 1, p is exactly 1, so the camera lands on the locator whatever the ease returns.
		float t = m_CamDuration > 0f ? Mathf.Clamp01( ( time - m_CamStartTime ) / m_CamDuration ) : 1f;
		float p = t < 1f ? m_CamEase( t ) : 1f;

		Camera cam = Camera.main;
		cam.transform.position = Vector3.Lerp( m_CamStartPos, m_CamTarget.position, p );
		// Blends the forward and up axes separately and rebuilds the rotation from them with
		// LookRotation.
		Vector3 forward = Vector3.Slerp( m_CamStartRot * Vector3.forward, m_CamTarget.rotation * Vector3.forward, p );
		Vector3 up = Vector3.Slerp( m_CamStartRot * Vector3.up, m_CamTarget.rotation * Vector3.up, p );
		cam.transform.rotation = Quaternion.LookRotation( forward, up );
		cam.fieldOfView = Mathf.Lerp( m_CamStartFOV, m_CamTargetFOV, p );

		// m_CamTarget is cleared before the callback, so onCameraLimited runs once and sees the
		// transition as finished.
		if ( t >= 1f )
		{
			m_CamTarget = null;
			if ( m_CamLimitOnEnd ) onCameraLimited();
		}
	}

	protected static GameObject FindChildByName( GameObject obj, string name )
	{
		return obj.FindChildByName( name );
	}
}
