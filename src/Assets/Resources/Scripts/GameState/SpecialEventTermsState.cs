using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;



/// <summary>
/// Terms acceptance screen shown before the event level starts. OK stays disabled until the accept
/// box is ticked, and the box is cleared each time the screen is shown.
/// </summary>
public class SpecialEventTermsState : GameState
{
	const string uiScreenName = "SpecialEventTermsMenu"; 
	
	static UISpecialEventTermsScreen _uiScreen;

	static SpecialEventTermsState instance = null;

	static GameObject _stateObj;
	static GameObject _screenObj;			// prefab object that holds ui screen

	/// <summary>
	/// Finds or creates the holder object named after the class and parents it under
	/// GameStateManager on first lookup.
	/// </summary>
	public static GameObject Obj
	{
		get
		{
			string className = "SpecialEventTermsState";
			if (_stateObj == null)
			{
				_stateObj = GameObject.Find( className );
				if (_stateObj == null)
				{
					_stateObj = new GameObject( className );
				}
				
				_stateObj.transform.parent = GameStateManager.Instance.transform;
			}
			return _stateObj;
		}
	}
	
	public static	SpecialEventTermsState	Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Obj.GetComponent<SpecialEventTermsState>();
				if (instance == null)
				{
					instance = Obj.AddComponent<SpecialEventTermsState>();
				}
			}
			return instance;
		}
	}
	
	public static GameObject UIScreenObj
	{
		get
		{
			if (_screenObj == null)
			{
				_screenObj = GameObject.Find(uiScreenName);
			}
			
			return _screenObj;
		}
	}
	
	public static UISpecialEventTermsScreen UIScreen
	{
		get
		{
			if (_uiScreen == null && UIScreenObj != null)
			{
				_uiScreen = UIScreenObj.GetComponent<UISpecialEventTermsScreen>();
			}
			return _uiScreen;
		}
	}
	
	/// <summary>
	/// UserAccepted is set before the DLC check, so it stays set even when the DLC popup path
	/// returns early.
	/// </summary>
	public static  void OnOKBtn(ITouchable sender)
	{
		// If user has not accepted the terms, do nothing.
		if (!UIScreen.AcceptTerms.selected)
		{
			return;
		}
		
		SpecialEventManager.Instance.UserAccepted = true;
		
		LoadingView.Instance.tip = StringManager.Get("Special Event Tip");
		
		// Now begin the game.
		
		string levelName = SpecialEventManager.Instance.levelName;

		string requiredAssetNameForGameMode = null;
		string requiredSceneNameForGameMode = null;
		SceneBasedState sceneBasedState = null;

		// Get level name and check if level name corresponds to a balcony shot. 
		// At this time, there are only balcony shots and streetstyles.
		if (levelName.Contains("Balcony Shot"))
		{
			LvlSelectState.gameType = PluginManager.eGameType.BALCONY_SHOT;
			
			// The prefix is cut by length: "Balcony Shot " is 13 characters and "StreetStyle " is
			// 12, so "StreetStyle 2" becomes "2".
			levelName = levelName.Substring("Balcony Shot ".Length);

			requiredAssetNameForGameMode = BalconyShot.AdjustAssetNameForGameAndDevice(levelName);
			requiredSceneNameForGameMode = GameManager.GetAssetName("balconyshot");
			sceneBasedState = BalconyShotState.Instance;
		}
		else
		{
			LvlSelectState.gameType = PluginManager.eGameType.STREET_STYLE;
			
			// Names without "Balcony Shot" land here. One shorter than 12 characters makes
			// Substring throw.
			levelName = levelName.Substring("StreetStyle ".Length);

			requiredAssetNameForGameMode = StreetStyle.AdjustAssetNameForGameAndDevice(levelName);
			requiredSceneNameForGameMode = GameManager.GetAssetName("streetstyle");
			sceneBasedState = StreetStyleState.Instance;
		}

		ResourceManager rm = ResourceManager.Instance;
		// Emptied first so entries from an earlier launch are not reused.
		rm.bundlesRequiringDownloadAndInstantiation.Clear();

		if (PluginManager.Instance.isDLCGameMode(requiredAssetNameForGameMode, requiredSceneNameForGameMode))
		{
			rm.allRequiredBundlesDownloaded = false; 
			rm.allRequiredBundlesInstantiated = false;	// Need to be downloaded and instantiated.

			if (rm.isDLCScene(requiredSceneNameForGameMode))
			{
				rm.bundlesRequiringDownloadAndInstantiation.Add(requiredSceneNameForGameMode);
			}

			if (rm.isDLCScene(requiredAssetNameForGameMode))
			{
				rm.bundlesRequiringDownloadAndInstantiation.Add(requiredAssetNameForGameMode);
			}
			
			// Bundle is not a scene and is not available.  Display DLC popup.
			if (requiredAssetNameForGameMode != null && !(PluginManager.Instance.isGameModeAvailable(requiredAssetNameForGameMode, requiredSceneNameForGameMode)))
			{	
				// The early return leaves this screen open and allRequiredBundlesDownloaded false.
				PluginManager.Instance.displayGameModeDLCPopup(levelName, sceneBasedState, requiredAssetNameForGameMode,	requiredSceneNameForGameMode);
				return;  // Do not do anything else if we will display the DLC popup.
			}

			// Otherwise must be scene that is installed or bundle that is already downloaded.
			rm.allRequiredBundlesDownloaded = true;
		}

		// Start the game
		PopMe(null);
		GameBase.specialEventMode = true;
		LvlSelectState.source = LvlSelectState.Source.MAIN_MENU;
		// Only reached when no DLC popup was needed. Unlike the status screen, this one closes and
		// sets special event mode only just before the game starts.
		LvlSelectState.Instance.startGame(sceneBasedState, levelName);
	}
	
	public static void OnCancelBtn(ITouchable sender)
	{
		PopMe(sender);
	}
	
	public static void OnReadTerms(ITouchable sender)
	{
		// Opens whatever terms URL the event manager holds.
		PluginManager.OpenURL(SpecialEventManager.Instance.termsAndConditionsURL);
	}
	
	/// <summary>
	/// Driven by the checkbox, and by resumeRoutine with false. The colour is set either way; which
	/// flag is written depends on whether this state is resuming.
	/// </summary>
	public static void OnAcceptTermsToggled(ITouchable sender, bool userAccepts)
	{
		// Only enable OK button if terms have been accepted.
		if (userAccepts)
		{
			UIScreen.OKBtn.btn.color = Color.white;
			// The game state is receiving the message here, so use the custom OnButtonClickEnable() or OnButtonClickDisable().
			if (Instance.gameStateStatus == eGameStateStatus.STATE_RESUMING)
			{
				UIScreen.OKBtn.GetComponent<UIElementGO>().wasDisabled = false;
			}
			else
			{
				// The game state is not receiving this message too, so directly activate the button.
				UIScreen.OKBtn.GetComponent<UIElementGO>().enabled = true;
			}
		}
		else
		{
			UIScreen.OKBtn.btn.color = Color.gray;

			// The game state is receiving the message here, so use the custom OnButtonClickEnable() or OnButtonClickDisable().
			if (Instance.gameStateStatus == eGameStateStatus.STATE_RESUMING)
			{
				UIScreen.OKBtn.GetComponent<UIElementGO>().wasDisabled = true; // We need it to be disabled so it can be re-enabled when receiving an OnButtonClickEnable message.
			}
			else
			{
				// The game state is not receiving this message too, so directly deactivate the button.
				UIScreen.OKBtn.GetComponent<UIElementGO>().enabled = false;
			}
		}
	}
	
	/// <summary>
	/// call to free memory associated with this ctrler
	/// </summary>
	public void Destroy()
	{
		// destroy what we instantiated
		if (_screenObj != null)
		{
			Destroy(_screenObj);
        }
		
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

	public override YieldInstruction OnAdd()
	{
		return StartCoroutine(Load());
	}

	public System.Collections.IEnumerator Load()
	{
		if (UIScreenObj != null)
		{
			OnLoad(UIScreenObj);
		}
		else
		{
			yield return LoadFromScene.Request(uiScreenName, uiScreenName, OnLoad);
		}
	}
	
	public void OnLoad(GameObject obj)
	{
		UIScreen.InitCoroutine();
	}
	
	/// <summary>
	/// Normal time scale is restored before the one-frame wait.
	/// </summary>
	public override YieldInstruction OnRemove()
	{
		return StartCoroutine(OnRemoveRoutine());
	}
	
	public System.Collections.IEnumerator OnRemoveRoutine()
	{
		Time.timeScale = 1.0f;
		yield return null;
	}
	
	public override YieldInstruction OnSuspend()
	{
		if (UIScreen == null)
		{
			return null;
		}

		return UIScreen.RequestAnimateOut();
	}

	public override YieldInstruction OnResume()
	{
		if (UIScreen == null)
		{
			return null;
		}

		return StartCoroutine(resumeRoutine());
	}
	
	System.Collections.IEnumerator resumeRoutine()
	{
		// Waits one frame at a time, with no timeout, until the event manager and the screen have
		// initialised.
		while (!SpecialEventManager.Instance.isInited || !UIScreen.IsInited)
		{
			yield return null;
		}
		
		UIScreen.Title.text = SpecialEventManager.Instance.eventName;
		UIScreen.Title.resetText();
		
		// The box is cleared on every showing, even when UserAccepted is already true.
		UIScreen.AcceptTerms.btn.selected = false;
		
		// Called directly so the OK button matches the cleared box without waiting for a toggle
		// event.
		OnAcceptTermsToggled(null, false);
		
		if (SpecialEventManager.Instance.SpecialEventOnNow)
		{
			if (SpecialEventManager.Instance.levelName.Contains("Balcony Shot"))
			{
				UIScreen.GameType.text = "[Balcony Shot]";
				UIScreen.LevelName.text = "[" + SpecialEventManager.Instance.levelName.Substring("Balcony Shot ".Length) + "]";
			}
			else
			{
				UIScreen.GameType.text = "[StreetStyle]";
				
				int levelIndex;
				for (levelIndex = 0; levelIndex < StreetStyle.Levels.Length; levelIndex++)
				{
					if (StreetStyle.Levels[levelIndex] == SpecialEventManager.Instance.levelName.Substring("StreetStyle ".Length)) 
					{
						break;
					}
				}
				
				// When the stripped name is not in StreetStyle.Levels, LevelName keeps its
				// previous text. Otherwise it shows the 1-based index.
				if (levelIndex < StreetStyle.Levels.Length)
				{
					UIScreen.LevelName.text = "[StreetStyle " + (levelIndex + 1).ToString() + "]";
				}
			}	
			
			UIScreen.GameType.resetText();
			UIScreen.LevelName.resetText();
			// Local-time start and end are formatted as "MMM d" in the "DateCulture" culture.
			UIScreen.Dates.text = SpecialEventManager.Instance.eventStartTime.ToLocalTime().ToString("MMM d", CultureInfo.CreateSpecificCulture(StringManager.Get("DateCulture"))) + 
				" - " + SpecialEventManager.Instance.eventEndTime.ToLocalTime().ToString("MMM d", CultureInfo.CreateSpecificCulture(StringManager.Get("DateCulture")));
			UIScreen.Dates.resetText();
		}

		yield return UIScreen.RequestAnimateIn();
	}
	
	public void Update()
	{
	}
}
