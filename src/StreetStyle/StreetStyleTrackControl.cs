/*
 * Plays one street style track. Create builds an inactive TrackControl object, assigns the track,
 * animation and colors, then activates it. Start then spawns an animation player child, applies
 * the colors and builds the SSTrackPlayer. Update advances that player each frame while the street
 * style or level complete state is active, and latches done once the player's Update returns
 * false. Before Start, the queries other than AddTime return false, zero or null.
 */
using UnityEngine;

public class StreetStyleTrackControl : MonoBehaviour
{
	public	SSTrack			m_Track							= null;
	public	SSAnimation		m_Animation						= null;
	public	SSMasterColor	m_Colors						= null;
	public	string 			m_SceneNameToLoad				= "SS_Level1";
   	
	private	SSTrackPlayer	m_Player						= null;
	
	public	bool			m_Looping						= false;

	private	bool			m_Done							= false;
	
	public	SSComboSequence[] AllComboSequences
	{
		get
		{
			if(m_Player == null)
				return null;
			return m_Player.AllSequences;
		}
	}
	
	public	void	AddTime(int time)
	{
		// Needs Start to have run, since m_Player is only set there.
		m_Player.AddTime(time);
	}
	
	public	static	StreetStyleTrackControl	Create( SSTrack	track, SSAnimation animation, SSMasterColor color, Transform parent )
	{
		GameObject	gameObject				= new GameObject( "TrackControl" );
		gameObject.active 					= false;
		
		gameObject.transform.parent			= parent;
		
		StreetStyleTrackControl	trackControl	= gameObject.AddComponent<StreetStyleTrackControl>();

		trackControl.m_Track		= track;
		trackControl.m_Animation	= animation;
		trackControl.m_Colors		= color;

   		// Activating only after the fields are assigned means Start, which reads them, finds them
   		// filled.
   		gameObject.active 					= true;

		return	trackControl;
	}
 
	public	int	GetTimeRemaining()
	{
		if ( m_Player != null )
		{
			return m_Player.GetTimeRemaining();
		}
		
		return 0;
	}
	
	void	Start()
	{
		GameObject	gameObject				= new GameObject( "SSAnimationPlayer" );
		gameObject.transform.parent			= transform;
	
		SSAnimationPlayer	animationPlayer	= gameObject.AddComponent<SSAnimationPlayer>();
		animationPlayer.Set( m_Animation );
		
		SSColorManager.Set( m_Colors, false );
		
		m_Player							= new SSTrackPlayer( m_Track );
		
	}
	
	void	Update()
	{
		// Play pauses whenever neither the street style state nor the level complete state reports
		// itself active.
		if(!StreetStyleState.IsStateActive() && !LvlCompleteState.IsStateActive())
			return;				 
		
		if ( m_Player != null )
		{
			if ( m_Player.Update() == false )
			{
				// m_Done is never cleared, so once the player reports the end the control stays
				// done.
				m_Done	= true;
			}
		}
	}
	
	
	public	bool	isDone()
	{
		return m_Done;
	}

	public	bool	IsJuggling()
	{
		return	m_Player != null && m_Player.IsJuggling();
	}
	
	public	bool	IsLaunching( bool launchSequenceMustBePlaying )
	{
		return	m_Player != null && m_Player.IsLaunching( launchSequenceMustBePlaying );
	}

	public	bool	isFinishedComboSequenceLastGesture()
	{
		return	m_Player != null && m_Player.isFinishedComboSequenceLastGesture();
	}

	protected	void	OnDestroy()
	{
		m_SceneNameToLoad						= null;
		
		m_Track									= null;
		m_Animation								= null;
		m_Colors								= null;
		
		// Queued gestures are destroyed through the player before its reference is dropped.
		if ( m_Player != null )
			m_Player.m_ComboSequencePlayer.destroyQueuedGestures();
		m_Player								= null;
	}
}
