/*
 * Runs the street style game as a scene-based state on the game state stack. A lazily created
 * singleton supplies the scene, resource and bundle names, and PushMe puts that instance on the
 * stack. Removing the state pushes the main menu (and, in special event mode, the event status
 * screen) before starting its own removal routine. Suspend and resume hide and disable the HUD,
 * then restore it.
 */
using UnityEngine;

public class StreetStyleState : SceneBasedState
{
	private static	StreetStyleState _instance	= null;

	public	static	StreetStyleState Instance
	{
		get
		{
			// On first access a new GameObject carrying the component is created, and later
			// accesses reuse it.
			if ( _instance == null )
			{
				GameObject gameObject	= new GameObject( "StreetStyleState" );
				_instance				= gameObject.AddComponent<StreetStyleState>();
			}
			
			return _instance;
		}
	}
	
	protected	override	string	GameSceneName		{ get { return "StreetStyleGame"; } }
	protected	override	string	ResourceName		{ get { return "streetstyle"; } }
	protected	override	string	GameBundleName		{ get { return "StreetStyleGame"; } }
	protected	override	string	EnvironmentBundle	{ get { return string.Empty; } }
	protected	override	string	EnvironmentName		{ get { return string.Empty; } }
		
	/// <summary>
	/// The sender is not used; the parameter only lets this match touch callbacks that pass an
	/// ITouchable.
	/// </summary>
	public	static	void	PushMe( ITouchable	sender )
	{
		GameStateManager.Instance.pushState( Instance );
	}
	
	public	override	void	OnDestroy()
	{
		base.OnDestroy();
	}
	
	public	static	bool	IsStateActive()
	{
		// With no instance yet this reports true, so StreetStyleTrackControl.Update keeps
		// advancing its track instead of pausing.
		if ( _instance == null )
		{
			return true;
		}
		
		return _instance.IsThisStateActive();
	}
	
	public	override	YieldInstruction	OnAdd()
	{
		return base.OnAdd();
	}
	
	public	override	YieldInstruction	OnRemove()
	{
		// OnRemove is called directly on the help and talking head states, then the menu is
		// pushed, and finally this state's removal routine runs as a coroutine whose handle is
		// returned.
		HowToPlayState.Instance.OnRemove();
		TalkingHeadState.Instance.OnRemove();
		
		MainMenuState.PushMe( null );

		if ( GameBase.specialEventMode )
		{
		    SpecialEventStatusState.PushMe( null );
		}
		
		return StartCoroutine( OnRemoveRoutine() );
	}
	
	public	override	YieldInstruction	OnSuspend()
	{
		// The HUD is changed only when ready; hiding and disabling here pair with the restore
		// calls in OnResume.
		if ( UIStreetStyleHUD.IsReady )
		{
			Utility.HideUIElementInChildren( UIStreetStyleHUD.Instance.gameObject, true, true );
			Utility.DisableUIElementInChildren( UIStreetStyleHUD.Instance.gameObject, true, true );	
		}
		
		return base.OnSuspend();
	}
	
	public	override	YieldInstruction	OnResume()
	{
		if ( UIStreetStyleHUD.IsReady )
		{
			Utility.RestoreHiddenUIElementInChildren( UIStreetStyleHUD.Instance.gameObject );
			Utility.RestoreDisabledUIElementInChildren( UIStreetStyleHUD.Instance.gameObject );			
		}
		
		return base.OnResume();
	}
}
