/*
 * Drives a winged ball's wing angles, glow and height through a small state machine over the
 * Action values. When m_CanUpdate is set, each Update scales the glow by GetPulse. Once the
 * current action's length has run out, Update picks the next action by comparing m_CurrentHeight
 * with m_DesiredHeight. UpdateState then poses the wings from that action's curve and moves the
 * height along its movement curve. All timings and curves come from m_Data, indexed by the integer
 * value of Action, and the wing and glow children are looked up by name and cached.
 */
using UnityEngine;

public class BallFlapControl : MonoBehaviour
{
	/// <summary>
	/// The order matters: each value cast to int indexes m_Data.m_ActionDetails.
	/// </summary>
	public enum Action {Hidden, Show, Flap, Flapping, Glide, Hide}
	
	public BallFlapControlSO m_Data = null;
	
	GameObject _leftwing = null;
	/// <summary>
	/// The child lookup runs on first access and is cached; it repeats only while the cached value
	/// is still null. The three wing properties below follow the same pattern.
	/// </summary>
	GameObject leftwing
	{
		get
		{
			if( _leftwing == null )
			{
				_leftwing = gameObject.FindImmediateChildByName( "LWP" );
			}
			return _leftwing;
		}
	}
	
	GameObject _rightwing = null;
	GameObject rightwing
	{
		get
		{
			if( _rightwing == null )
			{
				_rightwing = gameObject.FindImmediateChildByName( "RWP" );
			}
			return _rightwing;
		}
	}
	
	GameObject _leftwing2 = null;
	GameObject leftwing2
	{
		get
		{
			if( _leftwing2 == null )
			{
				_leftwing2 = gameObject.FindImmediateChildByName( "LWGP" );
			}
			return _leftwing2;
		}
	}
	
	GameObject _rightwing2 = null;
	GameObject rightwing2
	{
		get
		{
			if( _rightwing2 == null )
			{
				_rightwing2 = gameObject.FindImmediateChildByName( "RWGP" );
			}
			return _rightwing2;
		}
	}
	
	GameObject _glow = null;
	GameObject glow
	{
		get
		{
			if( _glow == null )
			{
				_glow = gameObject.FindImmediateChildByName( "Glow" );
			}
			return _glow;
		}
	}
	
	UITextureGO _glowTex = null;
	/// <summary>
	/// Needs the Glow child to carry a UITextureGO component.
	/// </summary>
	UITextureGO glowTex
	{
		get
		{
			if( _glowTex == null )
			{
				_glowTex = glow.GetComponent<UITextureGO>();
			}
			return _glowTex;
		}
	}
	
	float m_CurrentHeight = 0.07f;
	public float m_DesiredHeight = 0.07f;
	/// <summary>
	/// The desired height captured at the last state switch; Flap and Glide clamp to it so they
	/// cannot overshoot.
	/// </summary>
	float m_CachedHeight = 0.07f;
	/// <summary>
	/// When both the current and desired heights are at or above this value, the ball loops in
	/// Flapping and the glow pulses.
	/// </summary>
	float m_FlappingHeight = 0.92f;
	
	Action m_DesiredAction = Action.Hidden;
	/// <summary>
	/// The total height change the current action spreads along its movement curve, clamped to that
	/// action's min and max.
	/// </summary>
	float m_MovementForState = 0.0f;
	Action m_CurrentAction = Action.Hidden;
	float m_CurrentActionTime = 0.0f;
	
	public bool m_CanUpdate = false;
	
	/// <summary>
	/// With an m_Length of zero this is true on every frame.
	/// </summary>
	bool ShouldSwitchState()
	{
		if( m_CurrentActionTime >= m_Data.m_ActionDetails[(int)m_CurrentAction].m_Length )
		{
			return true;
		}
		return false;
	}
	
	public float GetCurrentHeight()
	{
		return m_CurrentHeight;
	}
	
	void UpdateState()
	{
		
		// Reset every frame, so only Flapping shows the glow; while hidden through Hide, the zero
		// scale set in Update is what keeps it invisible.
		glowTex.texture.hidden = !(m_CurrentAction == Action.Flapping);
		
		//Calculate new wing angles
		float animationTime = m_Data.m_ActionDetails[(int)m_CurrentAction].m_Length;
		AnimationCurve animationCurve = m_Data.m_ActionDetails[(int)m_CurrentAction].m_Curve;
		AnimationCurve animationhCurve = m_Data.m_ActionDetails[(int)m_CurrentAction].m_HorzontalMovement;
		// Sampled before the time advances, so it gives this frame's wing pose and the start of
		// this frame's height step.
		float percent = Mathf.Clamp01( m_CurrentActionTime / animationTime );
		float currentVal = animationCurve.Evaluate( percent );
		// A curve value of 0 gives MAX and 1 gives MIN; with ±35 a value of 0.5 gives 0, and
		// targetAngle2 then adds (1-0.5)*15 = 7.5.
		float targetAngle = m_Data.MAX + (m_Data.MIN - m_Data.MAX) * currentVal;
		float targetAngle2 = targetAngle + (1-currentVal) * m_Data.WING2_NORMAL_OFFSET;
		leftwing.transform.localRotation = Quaternion.Euler( 0, 0, targetAngle );
		leftwing2.transform.localRotation = Quaternion.Euler( 0, 0, targetAngle2 );
		// The right wings mirror the left by negating the angles.
		rightwing.transform.localRotation = Quaternion.Euler( 0, 0, -targetAngle );
		rightwing2.transform.localRotation = Quaternion.Euler( 0, 0, -targetAngle2 );
		
		//Update action times
		m_CurrentActionTime += Time.deltaTime;
		
		//Calculate new height
		float nextPercent = Mathf.Clamp01( m_CurrentActionTime / animationTime );
		// Adds only this frame's slice of the curve; over a whole action the sum is
		// m_MovementForState*(curve(1)-curve(0)). With a linear 0→1 curve, movement 0.3, length 1
		// and deltaTime 0.1, each frame adds 0.03.
		float heightDiff = animationhCurve.Evaluate( nextPercent ) - animationhCurve.Evaluate( percent );
		m_CurrentHeight += m_MovementForState*heightDiff;
		
		//Calculate new height
		switch( m_CurrentAction )
		{
		// Flap rises, so it is capped at the cached target; Glide falls, so it is floored at it.
		case Action.Flap:
			if( m_CurrentHeight > m_CachedHeight )
			{
				m_CurrentHeight = m_CachedHeight;
			}
			break;
		case Action.Glide:
			if( m_CurrentHeight < m_CachedHeight )
			{
				m_CurrentHeight = m_CachedHeight;
			}
			break;
		}
	}
	
	public float GetPulse()
	{
		if( m_CurrentHeight >= m_FlappingHeight && m_DesiredHeight >= m_FlappingHeight )
		{
			// Time.time keeps growing, so whether the pulse repeats depends on the curve's wrap
			// mode.
			return m_Data.m_GlowPulse.Evaluate( Time.time / m_Data.m_GlowPulseLength );
		}
		return 1.0f;
	}
	
	bool bHidden = false;
	public void Hide( bool hide )
	{
		// Also zeroes the glow scale in Update until Hide(false) is called.
		bHidden = hide;
		if( hide )
		{
			glowTex.texture.hidden = true;
		}
	}
	
	void Update () 
	{
		if( m_CanUpdate == false )
		{
			return;
		}
		glowTex.texture.localScale = Vector3.one * (bHidden ? 0.0f : GetPulse());
		
		if( ShouldSwitchState() )
		{
			// Snapping lets the exact-equality branch below select Hidden instead of an endless
			// tiny Flap or Glide.
			if( Mathf.Abs( m_CurrentHeight-m_DesiredHeight ) < 0.001f )
			{
				m_CurrentHeight = m_DesiredHeight;
			}
			
			//First actions
			if( m_CurrentHeight >= m_FlappingHeight && m_DesiredHeight >= m_FlappingHeight )
			{
				glowTex.texture.hidden = false || bHidden;
				m_DesiredAction = Action.Flapping;
			}
			else
			{
				glowTex.texture.hidden = true;
				if( m_CurrentHeight < m_DesiredHeight )
				{
					m_DesiredAction = Action.Flap;
				}
				else if( m_CurrentHeight > m_DesiredHeight )
				{
					m_DesiredAction = Action.Glide;
				}
				else
				{
					m_DesiredAction = Action.Hidden;
				}
			}
			
			switch( m_CurrentAction )
			{
			// Leaving Hidden always passes through Show first.
			case Action.Hidden:
				switch( m_DesiredAction )
				{
				case Action.Hidden:
				case Action.Hide:
					m_DesiredAction = Action.Hidden;
					break;
				default:
					m_CurrentAction = Action.Show;
					break;
				}
				break;
			default:
				switch( m_DesiredAction )
				{
				case Action.Flapping:
					m_CurrentAction = m_DesiredAction;
					break;
				// Returning to rest goes through Hide, then Hidden on the next switch.
				case Action.Hidden:
					if( m_CurrentAction == Action.Hide )
					{
						m_CurrentAction = Action.Hidden;
					}
					else
					{
						m_CurrentAction = Action.Hide;
					}
					break;
				default:
					// The desired action is cleared, so Flap or Glide runs once before being
					// chosen again.
					m_CurrentAction = m_DesiredAction;
					m_DesiredAction = Action.Hidden;
					break;
				}
				break;
			}
			
			//Calculate height changes 
			m_MovementForState = Mathf.Abs( m_CurrentHeight-m_DesiredHeight );
			m_MovementForState = Mathf.Clamp( m_MovementForState, m_Data.m_ActionDetails[(int)m_CurrentAction].m_MinHorzontalMovement, m_Data.m_ActionDetails[(int)m_CurrentAction].m_MaxHorzontalMovement );
			m_CachedHeight = m_DesiredHeight;
			
			m_CurrentActionTime = 0.0f;
		}
		UpdateState();
	}
	
	/// <summary>
	/// One entry per Action: m_Curve maps normalised time to wing blend, and m_HorzontalMovement
	/// shapes the height change over m_Length seconds.
	/// </summary>
	[System.Serializable] 
	public class ActionDetails
	{
		public AnimationCurve m_Curve = new AnimationCurve();
		public AnimationCurve m_HorzontalMovement = new AnimationCurve();
		public float m_MinHorzontalMovement = 0.0f;
		public float m_Length = 1.0f;
		public float m_MaxHorzontalMovement = 1.0f;
	}
	
	/// <summary>
	/// Drops cached references when the object is destroyed.
	/// </summary>
	protected void OnDestroy()
	{
		m_Data = null;
		_leftwing = null;
		_rightwing = null;
		_leftwing2 = null;
		_rightwing2 = null;
		_glow = null;
		_glowTex = null;
	}
}
