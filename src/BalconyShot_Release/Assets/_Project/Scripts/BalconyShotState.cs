using UnityEngine;

/// <summary>
/// BalconyShotState
/// - manages balcony shot game state ( main menu, levels select, and game )
/// </summary>
public class BalconyShotState : SceneBasedState
{
	//////////////////////////////////////////////////////////////////////////
	// Singleton

	/// <summary>
	/// Instance - holds current instance of BalconyShotState or makes a new one
	/// </summary>
	static BalconyShotState _instance = null;
	/// <summary>
	/// Created lazily on a new GameObject the first time it is read.
	/// </summary>
	public static BalconyShotState Instance
	{
		get
		{
			if (_instance == null)
			{
				// Create a new game object to stick it to
				// and attach its componenets so we can at
				// least use it.
				GameObject go   = new GameObject("BalconyShotState");
				_instance = go.AddComponent<BalconyShotState>();
			}
			
			return _instance;
		}
	}

	protected override string GameSceneName         { get { return "BalconyShotGame";     } }
	protected override string ResourceName          { get { return "balconyshot";         } }
	protected override string GameBundleName        { get { return "BalconyShotGame";     } }
	/// <summary>
	/// Empty strings: this state names no environment bundle.
	/// </summary>
	protected override string EnvironmentBundle     { get { return string.Empty;                 } }
	protected override string EnvironmentName       { get { return string.Empty;                 } }

	//
	// Static functions
	//

	public static void PushMe(ITouchable sender) { GameStateManager.Instance.pushState( new GameState[] { Instance }); }

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override YieldInstruction OnAdd()
	{
		return base.OnAdd();
	}

	public override YieldInstruction OnRemove()
	{
		// Before removal, the overlay states are removed and the main menu is pushed. The special
		// event status is pushed too in special event mode. The caller then waits on the returned
		// coroutine.
		HowToPlayState.Instance.OnRemove();
		TalkingHeadState.Instance.OnRemove();
		MainMenuState.PushMe(null);
		if (GameBase.specialEventMode) SpecialEventStatusState.PushMe(null);

		return StartCoroutine(OnRemoveRoutine());
	}

	public override YieldInstruction OnSuspend()
	{
		// The HUD may not exist yet. Anything hidden or disabled here is restored in OnResume.
		if (UIBalconyShotHUD.IsReady)
		{
			Utility.HideUIElementInChildren(UIBalconyShotHUD.Instance.gameObject, true, true);
			Utility.DisableUIElementInChildren(UIBalconyShotHUD.Instance.gameObject, true, true);
		}

		return base.OnSuspend();
	}

	public override YieldInstruction OnResume()
	{
		if (UIBalconyShotHUD.IsReady)
		{
			Utility.RestoreHiddenUIElementInChildren(UIBalconyShotHUD.Instance.gameObject);
			Utility.RestoreDisabledUIElementInChildren(UIBalconyShotHUD.Instance.gameObject);
		}

		return base.OnResume();
	}
}
