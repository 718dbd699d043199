/*
 * Runs the level-complete menu as a game state. Static lazy accessors find or create a host object
 * under GameStateManager, attach this component to it, and locate the "LvlCompleteMenu" screen
 * once that screen is loaded. The results of a finished level arrive through the public static
 * fields; the level-select and leaderboard handlers read gameName and levelName. When the state is
 * added, the screen is initialised if needed or refreshed, and then its intro animation runs. The
 * button handlers hide the state and send "ExitGame" or "RetryGame" down, routing through
 * special-event registration when it is required, or push the leaderboard after an optional
 * Facebook login prompt.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Collections.Generic;

public class LvlCompleteState : GameState
{
	private const string uiScreenName = "LvlCompleteMenu";
	
	private static LvlCompleteState instance = null;
	private static UILvlCompleteScreen _uiScreen;
	private static GameObject _stateObj;
	private static GameObject _screenObj;

	
	public static string gameName;
	public static string levelName;
	public static GameBase.MedalLevel medal;
	public static string[] statKeys;
	public static float[] statVals;
	public static int score = -1;
	public static GameBase game;

    /// <summary>
    /// The host object is looked up by name, and created only if that lookup fails. It is parented
    /// under GameStateManager only on that first resolution, and after that it is returned from the
    /// cache.
    /// </summary>
    public static GameObject Obj
	{
		get
		{
			string goName = "LvlCompleteState";
			if ( _stateObj == null )
			{
				_stateObj = GameObject.Find(goName);
				if ( _stateObj == null )
				{
					// initial create
					_stateObj = new GameObject(goName);
				}

				// Set parent
				_stateObj.transform.parent = GameStateManager.Instance.transform;
			}
			
			return _stateObj;
		}
	}	

	/// <summary>
	/// An existing component on the host object is reused before a new one is added, so repeated
	/// calls return the same component.
	/// </summary>
	public static LvlCompleteState Instance
	{
		get
		{
			if ( instance == null )
			{
				// Find on go var
				instance = Obj.GetComponent<LvlCompleteState>();
				if ( instance == null )
				{
					// was initial create, add the controller script
					instance = Obj.AddComponent<LvlCompleteState>();
				}
			}
			
			return instance;
		}
	}			
		
	/// <summary>
	/// Only looks up an already loaded screen and never creates one, so it is null until Load has
	/// brought the screen into the scene.
	/// </summary>
	public static GameObject UIScreenObj
	{
		get
		{
			if(_screenObj == null)
			{
				_screenObj = GameObject.Find(uiScreenName);
			}			
			return _screenObj;
		}
	}	
	
	/// <summary>
	/// Null while the screen object is absent. OnSuspend and OnResume check for that, but OnAdd
	/// dereferences it directly, so the screen must be loaded before the state is added.
	/// </summary>
	public static UILvlCompleteScreen UIScreen
	{
		get
		{ 
		if (_uiScreen == null)
		{
				if (UIScreenObj != null)
					_uiScreen = UIScreenObj.GetComponent<UILvlCompleteScreen>();
		}
		
		return _uiScreen;		  
		}
	}
	
	/// <summary>
	/// Releases only the screen object; the state object and the component instance stay cached.
	/// </summary>
	public void Destroy()
    {
        if (_screenObj != null)
            GameObject.Destroy(_screenObj);
		
		_screenObj = null;
    }	
    
    public static void PushMe(ITouchable sender)
    {
        Instance.show();
    }
	
	public static void PopMe(ITouchable sender)
    {
		Instance.hide();
    }
	
	public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
	
	/// <summary>
	/// Returns false when no instance has been resolved yet, and does this without creating one
	/// through Instance.
	/// </summary>
	public static bool IsStateActive()
	{
		if ( instance == null )
			return false;
			
		return instance.IsThisStateActive();
	}	
	
	public override YieldInstruction OnAdd()
    {
				// hide stuff lol
        Utility.HideNonGOUIElements();

        // On first use, initialisation runs asynchronously and StartAnimation is hooked to
        // onInitDone so it fires when the init finishes. Otherwise SetUpInfo refreshes the
        // displayed results and the animation starts at once.
        if(!UIScreen.IsInited)
        {
            UIScreen.onInitDone += StartAnimation;
            UIScreen.InitCoroutine(false);
        }
        else
        {
            UIScreen.SetUpInfo();
            StartAnimation(UIScreen);
        }

        return null;
    }
	
	
	/// <summary>
	/// The order matters: the frame elements move out, the score values reset, and only then does
	/// the level name move in.
	/// </summary>
	private void StartAnimation(UISubscreen subscreen)
	{
		// move out unneeded stuff ( frame lines etc )
		UIScreen.MoveOut_Stuff();
		
		
		// reset ui score screen
		UIScreen.Reset_ScoreValues();
		
		UIScreen.MoveIn_LevelName();		
	}

    /// <summary>
    /// If the screen is already in the scene, OnLoad is called immediately. Otherwise the coroutine
    /// waits on a scene load request for uiScreenName.
    /// </summary>
    public IEnumerator Load()
    {
        if (UIScreenObj != null)
            OnLoad(UIScreenObj);
        else
            yield return LoadFromScene.Request(uiScreenName, uiScreenName, new LoadFromScene.OnLoad(OnLoad), false, true);

    }

    public void OnLoad(GameObject obj)
    {
    }

    public override YieldInstruction OnRemove()
    {
        return StartCoroutine(OnRemoveRoutine());
    }

    public IEnumerator OnRemoveRoutine()
    {
        yield return null;
    }

    public override YieldInstruction OnSuspend()
    {
        if (UIScreen == null)
            return null;

        return UIScreen.RequestAnimateOut();
    }

    public override YieldInstruction OnResume()
    {
        if (UIScreen == null)
            return null;

        return UIScreen.RequestAnimateIn();
    }
	
	/// <summary>
	/// With special-event mode on and the user unregistered, the exit is deferred. "ExitGame" is
	/// stored as the continue action and the registration state is pushed instead.
	/// </summary>
	public static void OnExitBtn(ITouchable sender)
    {
		Instance.hide();
		if(GameBase.specialEventMode && !SpecialEventManager.Instance.UserRegistered)
		{
			SpecialEventRegisterState.continueAction = "ExitGame";
			SpecialEventRegisterState.PushMe(sender);
		}
		else
			Instance.sendGameMessageDown("ExitGame");
    }
	
	public static void OnRetryBtn(ITouchable sender)
	{
		Instance.StartCoroutine(Instance.onRetryRoutine());
	}
	
	/// <summary>
	/// The loading view is shown before "RetryGame" is sent and hidden after it, so the restart
	/// happens behind that view. In special-event mode a tip string is set first, and unregistered
	/// users are sent to registration instead.
	/// </summary>
	private IEnumerator onRetryRoutine()
	{
		this.hide();
		if(GameBase.specialEventMode)
		{
			if(!SpecialEventManager.Instance.UserRegistered)
			{
				SpecialEventRegisterState.continueAction = "RetryGame";
				SpecialEventRegisterState.PushMe(null);
			}
			else
			{
				LoadingView.Instance.tip = StringManager.Get("Special Event Tip");
				yield return LoadingView.Instance.showView();
				this.sendGameMessageDown("RetryGame");
				yield return LoadingView.Instance.hideView();
			}
		}
		else
		{
			yield return LoadingView.Instance.showView();
			this.sendGameMessageDown("RetryGame");
			yield return LoadingView.Instance.hideView();
		}
	}
    
    public static void OnLevelSelectBtn(ITouchable sender)
    {
        LvlCompleteState lvlCompleteState = LvlCompleteState.Instance;
		// Any game name other than "Balcony Shot" selects the Street Style flag.
		// LvlSelectState.OnResume clears the flag again.
		MainMenuState.m_forceLevelSelectOnLoad = ( gameName.Equals("Balcony Shot") ) ? MainMenuState.FORCE_BALCONYSHOT_LEVEL_SELECT_ON_LOAD : MainMenuState.FORCE_STREETSTYLE_LEVEL_SELECT_ON_LOAD;
		lvlCompleteState.hide();
		lvlCompleteState.sendGameMessageDown("ExitGame");
    }

    /// <summary>
    /// Without a Facebook login, a reminder popup is shown. "Maybe Later" opens the leaderboard
    /// directly, while "Login" opens it only after a successful login.
    /// </summary>
    public static void OnLeaderboardBtn(ITouchable sender)
    {
		if(PluginManager.isLoggedInSN(PluginManager.eSNType.FACEBOOK))
		{
			ShowLeaderboard();
		}
		else
		{
			ShowLoginReminder();
		}
    }
	
	public static void ShowLoginReminder()
	{
		PopupState.Instance.ClearEvents();
		
		PopupState.Instance.PopupScreen.SetTexts("[Leaderboard FB Warning Title]",
												"[Leaderboard FB Warning Text]",
												"[Login]",
												"[Maybe Later]");
		
		PopupState.Instance.PopupScreen.SetTheme(false);
		
		PopupState.Instance.onTouchBtn1 = SignInFB;
		PopupState.Instance.onTouchBtn2 = CancelFB;
		
		PopupState.PushMe(null);
	}
	
	private static void SignInFB(UIButton btn)
	{
		PopupState.Instance.ClearEvents();
		// The first callback runs when the network is available: it switches the popup text to
		// loading and starts the login. The second closes the popup and shows a no-network
		// notification.
		PluginManager.checkNetworkStatus( ()=>{
			PopupState.Instance.PopupScreen.PopupText.text = "[Leaderboard FB Warning Loading]";
			PopupState.Instance.PopupScreen.PopupText.resetText();
			PluginManager.loginSN(PluginManager.eSNType.FACEBOOK, SignInFBResponse);
		},
		()=>{
			PopupState.PopMe(null);
			PopupState.CreateAndPushNotification(" ", "[No Network]", false);
		});
	}
	
	private static void SignInFBResponse(bool success)
	{
		// The response is acted on only if the popup is still on top of the stack. A failed login
		// closes the popup without opening the leaderboard.
		if( GameStateManager.Instance.isStateOnTop(PopupState.Instance) )
		{
			PopupState.Instance.ClearEvents();
			PopupState.PopMe(null);
			if(success)
			{
				ShowLeaderboard();
			}
		}
	}
	
	private static void CancelFB(UIButton btn)
	{
		PopupState.Instance.ClearEvents();
		PopupState.PopMe(null);
		ShowLeaderboard();
	}
	
	private static void ShowLeaderboard()
	{
		
		LeaderboardState.source = LeaderboardState.Source.SUMMARY_SCREEN;
		int index = 0;
		int modeIndex = -1;
		string[] leaderboards = null;
		
		// For Balcony Shot, index is the position of levelName in BalconyShot.Levels; a name that
		// is not found resets modeIndex to -1, so nothing is preselected. Any other game name also
		// leaves modeIndex at -1.
		switch(gameName)
		{
		case "Balcony Shot":
			modeIndex = 0;
			leaderboards = BalconyShot.Levels;
			index = 0;
			for(; index<leaderboards.Length ; index++)
			{
				if(leaderboards[index] == levelName)
				{
					break;
				}
			}
			
			if(index >= leaderboards.Length)
			{
				modeIndex = -1;
			}
			break;
		case "Street Style":
			modeIndex = 1;
			// The level number is parsed from the name and made zero-based, so "StreetStyle 3"
			// gives index 2. int.Parse throws if what remains is not an integer.
			index = int.Parse(levelName.Replace("StreetStyle ", string.Empty))-1;
			break;
		}
		
		if(modeIndex >= 0)
		{
			LeaderboardState.Instance.LeaderboardScreen.GameModes.GetComponent<UIRadioPanel>().ChangeCurrentRadioBtn(modeIndex, false);
			LeaderboardState.Instance.LeaderboardScreen.LeaderboardSelectionRadioPanel.ChangeCurrentRadioBtn(index, false);
		}
		
		LeaderboardState.PushMe(null);
	}
}
