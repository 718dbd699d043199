/*
 * Runs the paged tutorial screen. The text is split into one page per line, and touch handlers
 * step through the pages or close the screen. While the state is on the stack, game time is
 * frozen, and the 3D UI toolkit matching the current game type is loaded. The toolkit is unloaded
 * on remove. Whether the tutorials have been seen is stored per game type. Until then, the first
 * button offers a skip popup instead of going back. On removal the flag is written, so later
 * visits go straight back.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// HowToPlay State Template.
/// </summary>

public  class HowToPlayState : GameState
{
	private static  HowToPlayState instance = null;
	private static UIHowToPlayScreen _howToPlayScreen = null;
	private static GameObject obj = null;

	public static   GameObject Obj
	{
		get {
			if( obj == null ) {
				obj = GameObject.Find ("HowToPlayState");
				if ( obj == null ) {
					obj = new GameObject( "HowToPlayState" );
				}
				// Reparenting runs only when the cached object is null, so a found object is moved
				// under the manager once per lookup.
				obj.transform.parent = GameStateManager.Instance.transform;
			}
			return obj;	
		}
	}

	public static HowToPlayState Instance      
	{
		get {
			if (instance==null) {
				instance = Obj.GetComponent<HowToPlayState>();
				if (instance==null) {
					instance = Obj.AddComponent<HowToPlayState>();
				}		
			}
			return instance;
		}
	}

	public static UIHowToPlayScreen HowToPlayScreen 
	{
		get { 
			// Without the "HowToPlayMenu" object this stays null. UpdateUIScreen and
			// OnLoadHowToPlayMenu dereference it without a check.
			if( _howToPlayScreen == null && HowToPlayMenu != null ) {
				_howToPlayScreen = HowToPlayMenu.GetComponent<UIHowToPlayScreen>();
			}
			return _howToPlayScreen;
		}
	}
	
	private string[] _ParagraphList;
	private int m_ParIndex;
	private string[] _TitleList;
	private UIToolKitLoader m_StateUIToolkitLoader;


	public static  GameObject HowToPlayMenu
	{
		get {
			if (_howToPlayMenu == null) {
				_howToPlayMenu = GameObject.Find ("HowToPlayMenu");
			}	
			return _howToPlayMenu;
		}
	}

    private static GameObject _howToPlayMenu = null;

    public void Destroy()
    {
        if (_howToPlayMenu != null)
        {
            Object.Destroy(_howToPlayMenu);
        }
        _howToPlayMenu = null;
    }

    public override void Awake()
    {
        base.Awake(); 
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
    private float oldTimeScale = 1;
    public override YieldInstruction OnAdd()
    {
        // The previous scale is saved so OnRemove can restore it. A scale of 0 stops scaled time
        // while the tutorial is shown.
        oldTimeScale = Time.timeScale;
        Time.timeScale = 0;

        return StartCoroutine(LoadHowToPlayMenu());
    }

    public IEnumerator LoadHowToPlayMenu()
    {
        // The loader is rebuilt when none exists, or when its first toolkit name does not match
        // the current game type. Switching game types therefore swaps toolkits, while a matching
        // loader is reused.
        if (m_StateUIToolkitLoader == null||
            (LvlSelectState.gameType == PluginManager.eGameType.BALCONY_SHOT && m_StateUIToolkitLoader.getNameOfToolkitToLoad(0)!="BalconyShotFE3D")||
            (LvlSelectState.gameType == PluginManager.eGameType.STREET_STYLE && m_StateUIToolkitLoader.getNameOfToolkitToLoad(0)!="StreetStyleFE3D"))
        {
            UIToolKitLoader.ToolkitInfo tkInfo = new UIToolKitLoader.ToolkitInfo();
            tkInfo.m_Alpha = true;
            tkInfo.m_Layer = "UIToolkit3DLayer+4";
            // Any game type other than BALCONY_SHOT gets the street style toolkit.
            if (LvlSelectState.gameType == PluginManager.eGameType.BALCONY_SHOT)
            {
                tkInfo.m_Name = "BalconyShotFE3D";
                tkInfo.m_Filename = "balconyshotfe";
            }
            else
            {
                tkInfo.m_Name = "StreetStyleFE3D";
                tkInfo.m_Filename = "streetstylefe";
            }
            m_StateUIToolkitLoader = new UIToolKitLoader(new UIToolKitLoader.ToolkitInfo[]{tkInfo});
        }
        m_StateUIToolkitLoader.LoadToolkits();

        // Loads the popup screen in advance so the skip popup is ready when the first button is
        // touched. This is skipped in test mode.
        if( PopupState.Instance.PopupScreen == null && !isTestMode)
        {
            StartCoroutine(PopupState.Instance.LoadPopupMenu());
        }
        
        if( HowToPlayMenu != null ) {
            OnLoadHowToPlayMenu( HowToPlayMenu );
        } else {
            yield return LoadFromScene.Request( "HowToPlayMenu", "HowToPlayMenu", OnLoadHowToPlayMenu, false );
        }
    }

    /// <summary>
    /// These suffixes are indexed by the numeric game type, so index 1 gives the key
    /// "TUTORIALS_ALREADY_SHOWN_TS". The array needs one entry per game type value.
    /// </summary>
    private static string[] TUTS_SHOWN_KEY_PER_GAME_SUFFIXES = {"", "_TS", "_SS"};
    private const string TUTS_SHOWN_KEY_BASE = "TUTORIALS_ALREADY_SHOWN";
    private const string TUTS_SHOWN_VALUE = "YES";

    private void ShowSkipPopup(UISubscreen popupSubscreen)
    {
        // Clears earlier handlers first, so the popup's two buttons only trigger this screen's No
        // and Yes actions.
        PopupState.Instance.ClearEvents();
        PopupState.Instance.onTouchBtn1 += new System.Action<UIButton>(onTouchNoSkip);
        PopupState.Instance.onTouchBtn2 += new System.Action<UIButton>(onTouchYesSkip);
        string title = StringManager.Get("SKIP TUTORIALS");
        string description = StringManager.Get("SKIP TUTS TEXT");
        string btn1Txt = StringManager.Get("NO");
        string btn2Txt = StringManager.Get("YES");
        PopupState.Instance.PopupScreen.SetTexts(title, description, btn1Txt, btn2Txt);
        PopupState.Instance.PopupScreen.SetTheme(false);
        PopupState.PushMe(null);
    }

    public void OnLoadHowToPlayMenu( GameObject obj )
    {
        // When the screen is not yet initialised, afterInit is deferred to its onInitDone event.
        // Otherwise it runs at once. Either way the screen opens on page 0.
        if( !HowToPlayScreen.IsInited ) {
            HowToPlayScreen.onInitDone += afterInit;
            HowToPlayScreen.InitCoroutine(false);
        } else {
            this.afterInit(HowToPlayScreen);
        }
    }

    public void afterInit(UISubscreen subscreen)
    {
        m_ParIndex = 0;
        UpdateUIScreen();
    }

	public static bool HasTutorialsBeenShown()
	{ // true == The player has see the tutorials.  false == The player has not see the tutorials
        // Only whether a stored value exists matters: a null result from Load counts as not shown,
        // and any stored string counts as shown.
        string strKey = TUTS_SHOWN_KEY_BASE + TUTS_SHOWN_KEY_PER_GAME_SUFFIXES[(int)LvlSelectState.gameType];
		string playerPref = strKey.Load();
		
		if (playerPref==null) { 
			return false;
		}
		return true;	
	}
	
	static void TutorialHasBeenShown()
	{
        string key = TUTS_SHOWN_KEY_BASE + TUTS_SHOWN_KEY_PER_GAME_SUFFIXES[(int)LvlSelectState.gameType];
        TUTS_SHOWN_VALUE.Save( key );
	}
	
	public override YieldInstruction OnRemove()
	{
		// Restores the time scale saved in OnAdd before anything else, so the game resumes even if
		// the later steps yield.
		Time.timeScale = oldTimeScale;
        if (!HasTutorialsBeenShown())
        {
            TutorialHasBeenShown();
        }
		
        return StartCoroutine(OnRemoveRoutine());
	}
	
	public IEnumerator OnRemoveRoutine()
	{
		if (m_StateUIToolkitLoader!=null)
		{
			m_StateUIToolkitLoader.UnloadToolkits();
		}
		
		yield return null;
	}
	
	public override YieldInstruction OnSuspend()
	{
		if (HowToPlayScreen == null) return null;
		
		return HowToPlayScreen.RequestAnimateOut();
	}


    public override YieldInstruction OnResume()
    {
        if (HowToPlayScreen == null) return null;
		
		return HowToPlayScreen.RequestAnimateIn();
    }
	
	
	public void onTouchButton1(ITouchable sender)
	{
		// After the tutorials have been seen, this button acts as back. Before that, it asks
		// whether to skip, waiting for the popup to initialise if needed.
		if (HasTutorialsBeenShown())
        { // Back Triangle
            PopMe(sender);
        }
        else
        { // Skip Popup
            if (PopupState.Instance.PopupScreen.IsInited)
            {
                ShowSkipPopup(PopupState.Instance.PopupScreen);
            }
            else
            {
                PopupState.Instance.onInitDone += new System.Action<UISubscreen>(ShowSkipPopup);
            }
        }
	}
    public void onTouchYesSkip(UIButton sender)
    {
        // Pops two states at once, while the No button pops only the popup.
        GameStateManager.Instance.popState(2);
    }

    public void onTouchNoSkip(UIButton sender)
    {
        PopupState.PopMe(sender);
    }
	
	public void onTouchButton2(ITouchable sender)
	{
		//Based on how many pages, update it. If it is the last page, close it.
		if (m_ParIndex >= _ParagraphList.Length-1)
		{
			hide ();
		}else if (HasNext())
		{
			NextParagraph(sender);	
		}
	
	}
	
	public static  void PushMe(ITouchable sender)
	{
        Instance.show();
	}

	public static  void PopMe(ITouchable sender)
	{
		Instance.hide();
	}
	
	public void SetHowToPlayText(string howToPlayTitle, string howToPlayDesc)
	{
		//Start from beginning
		m_ParIndex = 0;
		
		//Seperate howToPlayDesc by newline
		//Parse with a new line, build a array of strings based on the paragraph
		
		_ParagraphList = howToPlayDesc.Split('\n');
		_TitleList = howToPlayTitle.Split('\n');
		
	}
	
	
	private bool HasNext()
	{
		if (_ParagraphList == null)
		{
			return false;
		}
		
		if (m_ParIndex < _ParagraphList.Length -1)
		{
			return true;
		}
		return false;
	}
	
	private bool HasPrevious()
	{
		if (_ParagraphList == null)
		{
			return false;
		}
		
		if (m_ParIndex > 0)
		{
			return true;
		}
		return false;
	}
	
	private void NextParagraph(ITouchable sender)
	{
		if (HasNext())
		{
			m_ParIndex++;
		}
		UpdateUIScreen ();
	}
	
	private void PreviousParagraph(ITouchable sender)
	{
		if (HasPrevious())
		{
			m_ParIndex--;
		}
		UpdateUIScreen ();
	}
	
	public void UpdateUIScreen()
	{
        HowToPlayScreen.UpdateDesc( GetCurrentParagraph() );
        HowToPlayScreen.UpdatePageCount( GetCurrentPageCount() );
        HowToPlayScreen.UpdateTitle( GetCurrentTitle() );
        HowToPlayScreen.UpdateImg( GetCurrentImg() );
		
        //Was put here to fix the showing special button whenever you leave the page
        Utility.HideNDisableUIElementInChildren(instance, HowToPlayScreen.BackBtn.gameObject, !HasPrevious());

        bool isSpecialShown = GetCurrentTuts() == eTUTS.SPECIALS;

        // While the state is active, the specials text is hidden or shown at once. Otherwise only
        // wasHidden is recorded, for the screen to apply later.
        if (GameStateManager.Instance.isStateActive(this))
            HowToPlayScreen.SpecialDesc.Hide( !isSpecialShown );
        else
            HowToPlayScreen.SpecialDesc.wasHidden = !isSpecialShown;
        HowToPlayScreen.UpdateSpecial(isSpecialShown);
    }
	public enum eTUTS
	{
		GAME_RULES,
		BONUS_SCORING,
		BASIC_CONTROLS,
		ADVANCED_CTRLS,
		SPECIALS	
	};
	
	public eTUTS GetCurrentTuts()
	{
		// The page index maps straight onto the enum, so page index 4 is SPECIALS. Indexes beyond
		// the enum produce values with no name.
		return (eTUTS)m_ParIndex;	
	}
	
	public string GetCurrentParagraph()
	{
		return GetParagraph(m_ParIndex);
	}
	public string GetCurrentPageCount ()
	{
        if (_ParagraphList == null)
        {
            return string.Empty;
        }
        // Shows a one-based position: index 2 of five pages gives "3/5".
        return (m_ParIndex + 1).ToString()+ "/" +_ParagraphList.Length.ToString();
	}
	public string GetCurrentTitle()
	{
		return GetTitle (m_ParIndex);	
	}
	public string GetCurrentImg()
	{
		// Image names are one-based, so page index 0 uses "Tut1.png".
		return "Tut" + (m_ParIndex+1).ToString() + ".png";
	}
	private string GetTitle(int parIndex)
	{
		// An index past the end of the title list returns an empty title, so there can be fewer
		// titles than paragraphs.
		if (_TitleList != null && _TitleList.Length > 0 && parIndex < _TitleList.Length)
		{
			return _TitleList[parIndex];
		}else
		{
			return string.Empty;	
		}
	}
	
	private string GetParagraph(int parIndex)
	{
		if (_ParagraphList != null && _ParagraphList.Length > 0 && parIndex < _ParagraphList.Length)
		{
			return _ParagraphList[parIndex];
		}else
		{
			return string.Empty;	
		}
	}
	
	public void Update()
	{
	}
}
