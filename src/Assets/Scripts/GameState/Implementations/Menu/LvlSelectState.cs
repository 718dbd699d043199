/*
 * Runs the level-select menu as a game state, using the same lazy host-object, component and
 * screen accessors as the other menu states. Callers set the static source and gameType fields
 * before showing it. gameType picks the level table that GetLevelCount reads, and source decides
 * in startGame which state is hidden and how the level starts. On add, the state subscribes
 * UpdateRanks to the network-online event, which OnRemove undoes, and then polls until the screen
 * exists before initialising or refreshing it. On resume it refreshes the lock states, triggers a
 * network check and clears any pending forced level-select flag.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class LvlSelectState : GameState
{
    private const string uiScreenName = "LvlSelectMenu";
	public static Source source;
	public static PluginManager.eGameType gameType;
	
	private static LvlSelectState instance = null;
	private static UILvlSelectScreen _uiScreen;
	private static GameObject _stateObj;
	private static GameObject _screenObj;
	
	public static GameObject Obj
	{
		get
		{
			string goName = "LvlSelectState";

            // The parent is assigned only on the first resolution; after that the cached object is
            // returned.
            if (_stateObj == null)
            {
                _stateObj = GameObject.Find(goName);
                if (_stateObj == null)
                {
                    _stateObj = new GameObject(goName);
                }

                _stateObj.transform.parent = GameStateManager.Instance.transform;
            }
			
			return _stateObj;
		}
	}	

	public static LvlSelectState Instance
	{
		get
		{
			if ( instance == null )
			{
				// Find on go var
				instance = Obj.GetComponent<LvlSelectState>();
				if ( instance == null )
				{
					// was initial create, add the controller script
					instance = Obj.AddComponent<LvlSelectState>();
				}
			}
			
			return instance;
		}
	}			
		
	/// <summary>
	/// A lookup only; this stays null until Load has placed the screen in the scene.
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
	
	public static UILvlSelectScreen UIScreen
	{
		get
		{ 
		if (_uiScreen == null)
		{
				if (UIScreenObj != null)
					_uiScreen = UIScreenObj.GetComponent<UILvlSelectScreen>();
		}
		
		return _uiScreen;		  
		}
	}
	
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
	
	public override YieldInstruction OnAdd()
    {
        // Between this call and OnRemove, every network-online event refreshes the level ranks.
        PluginManager.networkConnectionIsOnline += UpdateRanks;
        return StartCoroutine(CheckUIScreenLoadAndInitial());
    }

    public IEnumerator CheckUIScreenLoadAndInitial()
    {
        // Polls every 0.25 s so that the state can be added before the screen load has finished.
        while (GameObject.Find(uiScreenName) == null)
        {
            yield return new WaitForSeconds(0.25f);
        }

        if (!UIScreen.IsInited)
            UIScreen.InitCoroutine(false);
        else
            UIScreen.SetupLevels();

        yield break;
    }

    public IEnumerator Load()
    {
		// The popup menu load is started but not awaited, and it is skipped in test mode.
		if(PopupState.Instance.PopupScreen == null && !isTestMode)
		{
			StartCoroutine(PopupState.Instance.LoadPopupMenu());
		}
		
		if(UIScreenObj != null)
			OnLoad(UIScreenObj);
		else
			yield return LoadFromScene.Request(uiScreenName, uiScreenName, new LoadFromScene.OnLoad(OnLoad), false, true);
    }

    public void OnLoad(GameObject obj)
    { 
    }

    public override YieldInstruction OnRemove()
    {
        PluginManager.networkConnectionIsOnline -= UpdateRanks;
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

        UpdateLocks();
		
		PluginManager.checkNetworkStatus(null, null);
		
		// The flag is set by LvlCompleteState.OnLevelSelectBtn. Resetting it here makes it
		// one-shot, and the loading view is hidden only on that pass.
		if(MainMenuState.m_forceLevelSelectOnLoad != MainMenuState.NO_LEVEL_SELECT_FORCE_ON_LOAD)
		{
			MainMenuState.m_forceLevelSelectOnLoad = MainMenuState.NO_LEVEL_SELECT_FORCE_ON_LOAD;
			LoadingView.Instance.hideView();
		}
		
        return UIScreen.RequestAnimateIn();
    }
	
	/// <summary>
	/// Needs UIScreen to be non-null. UpdateRanks has the same need and can also run from the
	/// network event.
	/// </summary>
	public static void UpdateLocks()
	{
		for (int i = 0; i < UIScreen.Level_list.itemCount; i++)
		{
			UIScreen.Level_list.items[i].GetComponent<UILvlSelectItem>().UpdateLock();
		}
	}
	
	public static void UpdateRanks()
	{
		for (int i = 0; i < UIScreen.Level_list.itemCount; i++)
		{
			UIScreen.Level_list.items[i].GetComponent<UILvlSelectItem>().UpdateRank();
		}
	}
    
    public static void OnTouchBack(ITouchable sender)
    {
        Instance.hide();
    }

	/// <summary>
	/// Any game type not listed gives 0 levels.
	/// </summary>
	public static int GetLevelCount()
	{
		switch(gameType)
		{
		case PluginManager.eGameType.BALCONY_SHOT:
				return BalconyShot.Levels.Length;
		case PluginManager.eGameType.TRICK_SHOT:
				return TrickShot.Levels.Length;
		case PluginManager.eGameType.STREET_STYLE:
			return StreetStyle.Levels.Length;
		default:
			return 0;
		}
	}
    
    /// <summary>
    /// This state is hidden only when it is on the stack. The pause and level-complete sources hide
    /// their own state and let the running game load the level.
    /// </summary>
    public void startGame(SceneBasedState gameState, string levelName)
    {
		if( GameStateManager.Instance.doesStateExistOnStack(Instance) )
			Instance.hide();
		GameBase game = gameState.GetGameInstance();
		switch(source)
		{
		case Source.PAUSE_MENU:
			PauseState.Instance.hide();
			game.StartLoadLevel(levelName);
			break;
		case Source.LVL_COMPLETE:
			LvlCompleteState.Instance.hide();
			game.StartLoadLevel(levelName);
			break;
			
		case Source.MAIN_MENU:
			if (game != null)
			{
				// the running game's own level select (Trick Shot's): the game loads the level, as from pause or level complete
				game.StartLoadLevel(levelName);
				break;
			}
			MainMenuState.Instance.hide();
			// Clearing the flag makes the next CheckUIScreenLoadAndInitial run InitCoroutine
			// instead of SetupLevels.
			UIScreen._IsInited = false;
			LoadingView.Instance.tip = PluginManager.GetNextHint(gameType);
			// The chosen level is stored in GameBase.levelOverride before the game's own state is
			// shown.
			GameBase.levelOverride = levelName;
			gameState.show();
			break;
		}
		
		
    }
	
	#region ICONTROLLER FUNCTION
	
	public void Update()
	{
	}
	
	#endregion

    /// <summary>
    /// These are the values startGame switches on. A value that is not listed falls through without
    /// starting anything.
    /// </summary>
    public enum Source
    {
        MAIN_MENU,
        LVL_COMPLETE,
        PAUSE_MENU
    }
}
