/*
 * Shows a talking-head screen that presents the new achievements, new high score and new rank from
 * the current game's score manager one at a time, and lets the player share each one on social
 * networks. Load builds the toolkit description for the current game type and must run before
 * OnAdd, which loads the toolkits again and initialises or refreshes the screen. Setting Game
 * caches that game's scoreManager, which EvaluateNextMsg, the button handlers and the post text
 * all read, so Game must be set first. The context field records which kind of message is showing
 * and drives both the share title and the share text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TalkingHeadState : GameState {
	private const string uiScreenName = "TalkingHeadMenu";
	private static UITalkingHeadScreen _uiScreen;
	private static GameObject _stateObj;
	private static GameObject _screenObj;
	/// <summary>
	/// Setting this casts the game to RBStateBasedGame and caches its scoreManager. A game of any
	/// other type makes the cast throw.
	/// </summary>
	public static GameBase Game {
		get {
			return game;
		}
		set {
			game = value;
			gameScoremanager = ((RBStateBasedGame)game).scoreManager;
		}
	}
	private static GameBase game;
	private static ScoreManager gameScoremanager;
	/// <summary>
	/// Set by EvaluateNextMsg to the kind of message now on screen, and read by GetContextString
	/// and GetSNPostString.
	/// </summary>
	private TalkingHeadState.Context context;
	/// <summary>
	/// Stays null until Load creates it, so Load must run before OnAdd calls LoadToolkits.
	/// </summary>
	private UIToolKitLoader m_StateUIToolkitLoader;

	private static TalkingHeadState instance = null;
	/// <summary>
	/// Finds or creates the host object named TalkingHeadState. It is parented under the
	/// GameStateManager only when the cache is first filled.
	/// </summary>
	public static GameObject Obj {
		get {
			string uiStateName = "TalkingHeadState";
			if (_stateObj == null) {
				_stateObj = GameObject.Find (uiStateName);
				if (_stateObj == null) {
					_stateObj = new GameObject (uiStateName);
				}
				_stateObj.transform.parent = GameStateManager.Instance.transform;
			}
			return _stateObj;
		}
	}
	public static TalkingHeadState Instance {
		get {
			if (instance == null) {
				instance = Obj.GetComponent<TalkingHeadState> ();
				if (instance == null) {
					instance = Obj.AddComponent<TalkingHeadState> ();
				}
			}
			return instance;
		}
	}

	public static GameObject UIScreenObj {
		get {
			
			if(_screenObj == null)
			{
				_screenObj = GameObject.Find(uiScreenName);
			}
			return _screenObj;
		}
	}
	/// <summary>
	/// Returns null until TalkingHeadMenu exists in the scene, and the search is repeated on each
	/// access until then.
	/// </summary>
	public static UITalkingHeadScreen UIScreen 
	{
		get
		{
			if( _uiScreen == null && UIScreenObj != null )
			{
				_uiScreen = UIScreenObj.GetComponent<UITalkingHeadScreen>();
			}
			return _uiScreen;
		}
	}

	/// <summary>
	/// Destroys the menu object and clears its cache, so UIScreenObj searches the scene again next
	/// time.
	/// </summary>
	public void Destroy()
	{
		if(_screenObj != null)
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
	public override void OnDestroy() {
		base.OnDestroy();
	}
	/// <summary>
	/// In test mode, keeps the screen from being disabled when its init completes. Toolkits are
	/// loaded and non-GameObject UI elements are hidden before the screen starts. On a first add,
	/// StartAnimation runs after InitCoroutine finishes; on a later add, EvaluateNextMsg refreshes
	/// the message and the animation starts at once.
	/// </summary>
	public override UnityEngine.YieldInstruction OnAdd() {
		if(isTestMode){
			UIScreen.disableOnInitDone = false;
		}
			
		LoadToolkits();
		Utility.HideNonGOUIElements ();


		if(!UIScreen.IsInited)
		{
			UIScreen.onInitDone += StartAnimation;
			UIScreen.InitCoroutine(false);

		}
		else
		{
			EvaluateNextMsg();
			StartAnimation(UIScreen);
		}
		return null;
	}


	/// <summary>
	/// Moves the head image and the social-network icons out and then back in. The text is only
	/// moved out here.
	/// </summary>
	void StartAnimation(UISubscreen subscreen){
		UIScreen.MoveOut_TalkingHeadImg ();
		UIScreen.MoveOut_Text ();
		UIScreen.MoveIn_TalkingHeadImg ();

		UIScreen.MoveOut_SNIcons ();
		UIScreen.MoveIn_SNIcons ();




	}
	void LoadToolkits() 
	{
		m_StateUIToolkitLoader.LoadToolkits();
	}



	/// <summary>
	/// Picks the toolkit name and file from LvlSelectState.gameType: STREET_STYLE gets the
	/// street-style pair and every other type gets the balcony-shot pair, both on the same alpha
	/// layer. A new loader replaces the old one on each call. The menu is then taken from the scene
	/// or requested by name.
	/// </summary>
	public IEnumerator Load() {
		UIToolKitLoader.ToolkitInfo tkInfo = new UIToolKitLoader.ToolkitInfo(); 
		tkInfo.m_Alpha = true;
		tkInfo.m_Layer = "UIToolkit3DLayer+2";
		
		if (LvlSelectState.gameType == PluginManager.eGameType.STREET_STYLE) 
		{
			tkInfo.m_Name = "StreetStyleTalkingHeadFE";
			tkInfo.m_Filename = "streetstylefe";
		}
		else
		{
			tkInfo.m_Name = "BalconyShotTalkingHeadFE";
			tkInfo.m_Filename = "balconyshotfe";
		}
		m_StateUIToolkitLoader = new UIToolKitLoader(tkInfo);
		
		LoadToolkits();
		if (UIScreenObj != null)
		{
			OnLoad(UIScreenObj);
		}
		else
		{
			yield return LoadFromScene.Request(uiScreenName, uiScreenName, OnLoad, false, true);
		}
	}

	public void OnLoad(GameObject obj)
	{
	}
	
	public override UnityEngine.YieldInstruction OnRemove() {
		return StartCoroutine(OnRemoveRoutine());
	}
	public IEnumerator OnRemoveRoutine()
	{
		if (m_StateUIToolkitLoader != null)
		{
			m_StateUIToolkitLoader.UnloadToolkits();
		}
		yield return null;
	}
	
	public override UnityEngine.YieldInstruction OnSuspend() {
		if(UIScreen==null) 
			return null;
		
		return UIScreen.RequestAnimateOut();
		
	}
	public override UnityEngine.YieldInstruction OnResume() {
		if(UIScreen==null) 
			return null;
		
		return UIScreen.RequestAnimateIn();	
	}

	/// <summary>
	/// Clears the new awards on ScoreManager.Instance, then hands control to the level-complete
	/// state.
	/// </summary>
	void OnClickBtn1(ITouchable sender)
	{
		ScoreManager.Instance.ClearNewAwards();
		hide();
		LvlCompleteState.Instance.show();
	}

	/// <summary>
	/// Shows the next message while any achievement, high score or rank is still pending. When none
	/// remain, it moves on to the level-complete state.
	/// </summary>
	void OnClickBtn2(ITouchable sender)
	{
		if (gameScoremanager.HasNewAchievements() || gameScoremanager.HasNewHighScore() || gameScoremanager.HasNewRank())
		{
			EvaluateNextMsg();
		}
		else
		{
			hide();
			LvlCompleteState.Instance.show();
		}
	}
	
	/// <summary>
	/// Evaluates the next text message on screen
	/// </summary>
	public void EvaluateNextMsg ()
	{
		// Checks in order: achievement, then high score, then rank. One achievement is consumed
		// per call, so several achievements show in turn before any high score or rank.
		if (gameScoremanager.HasNewAchievements())
		{
			context = Context.ACHIEVEMENT;
			
			string achievement = gameScoremanager.ConsumeNewAchievement();
			string title = gameScoremanager.GetAchievementName(achievement);
			string description = gameScoremanager.GetAchievementDescription(achievement);		

			UIScreen.setupInfo (title, description);
			
		}
		else if (gameScoremanager.HasNewHighScore())
		{
			context = Context.HIGHSCORE;
			
			string title = StringManager.Get("new highscore title");
			// With a new high score of 1200 and an old one of 1000, the format gets 1200 and the
			// gain of 200.
			string description = string.Format(StringManager.Get("new highscore desc"), gameScoremanager.GetNewHighScore (), (gameScoremanager.GetNewHighScore () - gameScoremanager.GetOldHighScore ()));
			
			UIScreen.setupInfo (title, description);
		}
		else if (gameScoremanager.HasNewRank())
		{
			context = Context.RANK;
			
			string title = StringManager.Get("new rank title");
			string description = string.Format(StringManager.Get("new rank desc"), gameScoremanager.GetNewRank().Translate(), gameScoremanager.GetXP());
			
			UIScreen.setupInfo (title, description);
		}
		else
		{
			context = Context.NONE;
			UIScreen.setupInfo (string.Empty, string.Empty);
		}
		
		// Checked after the branch above may have consumed an achievement. Btn1 is hidden and
		// disabled only when nothing is left pending.
		bool disable = !(gameScoremanager.HasNewAchievements() || gameScoremanager.HasNewHighScore() || gameScoremanager.HasNewRank());
		
		if( GameStateManager.Instance.isStateActive(this) )
		{
			Utility.DisableUIElementInChildren(UIScreen.Btn1.gameObject, disable);
			Utility.HideUIElementInChildren(UIScreen.Btn1.gameObject, disable);
		}
		else
		{
			Utility.WasDisableUIElementInChildren(UIScreen.Btn1.gameObject, disable);
			Utility.WasHideUIElementInChildren(UIScreen.Btn1.gameObject, disable);
		}
	}
	
	/// <summary>
	/// Returns a fixed English label for the current context. It is passed as the extra info of
	/// each post.
	/// </summary>
	public string GetContextString ()
	{
		switch (context)
		{
		case Context.ACHIEVEMENT:
			return "Unlocked Achievement";
		case Context.RANK:
			return "New Rank";
		case Context.HIGHSCORE:
			return "New Highscore";
			default:
			return "None";
		}
	}
	
	/// <summary>
	/// Builds the localized share text. An achievement uses the title shown on screen, a rank uses
	/// the translated rank title, and a high score uses the points plus the translated "game:
	/// level" names. NONE gives an empty string.
	/// </summary>
	public string GetSNPostString()
	{
		switch (context)
		{
		case Context.ACHIEVEMENT:
			return string.Format(StringManager.Get("SN Achievement Post"), UIScreen.Title.text);
		case Context.RANK:
			return string.Format(StringManager.Get("SN Rank Post"), gameScoremanager.GetRankTitle().Translate());
		case Context.HIGHSCORE:
			return string.Format(StringManager.Get("SN Score Post"), gameScoremanager.GetPoints(), game.GetGameName().Translate() + ": " + game.GetLevelName().Translate() );
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Posts to Facebook directly. TwitterLink, by contrast, checks the network first and shows a
	/// No Network notification if the check fails.
	/// </summary>
	public static void FacebookLink (ITouchable sender)
	{
		PluginManager.postToSN(PluginManager.eSNType.FACEBOOK, Instance.GetContextString(), Instance.GetSNPostString(), "https://games.example/images/Game_Icon.png");
	}

	public static void TwitterLink (ITouchable sender)
	{
		PluginManager.checkNetworkStatus(() =>
		{
			string post_text = Instance.GetSNPostString();
			string extraNFO = Instance.GetContextString();
			PluginManager.postToSN(PluginManager.eSNType.TWITTER, extraNFO, post_text, "https://games.example/images/Game_Icon.png");
		},
		() =>
		{
			PopupState.CreateAndPushNotification(" ","[No Network]", false);
		});
	}
	/// <summary>
	/// NONE is 0, so a new state reports NONE until EvaluateNextMsg runs.
	/// </summary>
	public enum Context 
	{
		NONE =0,
	    RANK,
		ACHIEVEMENT,
		HIGHSCORE
	}
	
}
