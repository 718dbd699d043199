/*
 * Runs a tweet-writing screen as a game state. Callers put the text in the static tweetText before
 * pushing; adding the state finds or loads the TweetMenu object, fills the screen with that text
 * and initialises it. Each frame, Update shows the current length against a 140 limit. onTouchSend
 * either starts a Twitter login or, when already logged in, posts the edited text and hides the
 * state.
 */
using UnityEngine;
using System.Collections;

public class TweetState : GameState {
	private static TweetState instance;
    
    private static UITweetScreen _tweetScreen;
    private static GameObject obj;
    private static GameObject _TweetMenu;
	/// <summary>
	/// Copied into the screen by OnLoadPopupMenu each time the state is added.
	/// </summary>
	public static string tweetText = "";
    public static string context = "";
    public static GameObject Obj
    {
        get
		{
            if (obj == null) 
            {
                obj = GameObject.Find("TweetState");
                if (obj == null) 
                {
                    obj = new GameObject("TweetState");
                }
                obj.transform.parent = GameStateManager.Instance.transform;
			}
			return obj;
		}
	}

	public static TweetState Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Obj.GetComponent<TweetState>();
				if (instance == null)
				{
					instance = Obj.AddComponent<TweetState>();
				}
			}
			return instance;
		}
		
	}
	
	/// <summary>
	/// Resolved through the shared Instance's menu, and stays null while TweetMenu is missing from
	/// the scene.
	/// </summary>
	public UITweetScreen TweetScreen 
    {
		get
		{
            if( _tweetScreen == null && Instance.TweetMenu  )
				_tweetScreen = TweetMenu.GetComponent<UITweetScreen>();
			return _tweetScreen;
		}
	}
    public GameObject TweetMenu
	{
		get
		{
			if(_TweetMenu == null)
                _TweetMenu = GameObject.Find("TweetMenu");
				return _TweetMenu;
		}
	}
    public override void Awake()
	{
		base.Awake();
	}
	
	/// <summary>
	/// Destroys the menu and clears its cache before the base cleanup, so a later add searches for
	/// or loads it again.
	/// </summary>
	public override void OnDestroy()
	{
		Destroy(TweetMenu);
        _TweetMenu = null;
		base.OnDestroy();
	}
	
	public override YieldInstruction OnAdd()
	{
		return StartCoroutine(LoadTweetMenu());
	}

	public IEnumerator LoadTweetMenu()
	{
		if (TweetMenu != null)
		{
			OnLoadPopupMenu(TweetMenu);
		}
		else
		{
            yield return LoadFromScene.Request("TweetMenu", "TweetMenu", OnLoadPopupMenu, false, true);
		}
	}
	
	/// <summary>
	/// The text is set before initialisation. InitCoroutine runs only the first time, so later adds
	/// just replace the text.
	/// </summary>
	public void OnLoadPopupMenu(GameObject obj)
	{
        TweetScreen.SetupText(tweetText);
        if(!TweetScreen.IsInited)
			TweetScreen.InitCoroutine(false);
	}
	
	public override YieldInstruction OnRemove()
	{
		return null;
	}
	
	public override YieldInstruction OnSuspend()
	{
		if (TweetScreen == null)
			return null;
		
		return TweetScreen.RequestAnimateOut();
	}
	public override YieldInstruction OnResume()
	{
		return StartCoroutine(ResumeCoroutine());
	}
	
	/// <summary>
	/// Checks once per frame, because the menu may still be loading when the state resumes. The
	/// animate-in starts only once the text field exists.
	/// </summary>
	IEnumerator ResumeCoroutine()
	{
		while (TweetScreen == null || TweetScreen.TweetText.uitext == null)
			yield return null;
		
		yield return TweetScreen.RequestAnimateIn();
	}

	public static void PushMe(ITouchable sender)
	{
		Instance.show();
	}


	public static void PopMe(ITouchable sender)
	{
		Instance.hide();
	}

    /// <summary>
    /// When not logged in, only the login starts: nothing is posted and the state stays open, so
    /// the player presses send again afterwards.
    /// </summary>
    public static void onTouchSend(ITouchable sender)
    {
       if(!PluginManager.isLoggedInSN(PluginManager.eSNType.TWITTER))    
       {
	        PluginManager.loginSN(PluginManager.eSNType.TWITTER,null);
	   }
	   else
       {
	        PluginManager.postToSN(PluginManager.eSNType.TWITTER, "TweetState", Instance.TweetScreen.TweetText.text, "https://games.example/images/Game_Icon.png");
	        PopMe(sender);
	   }
    }
    public void Update(){
        if(TweetScreen!=null && TweetScreen.IsInited){
            // For example, a 37-character text shows "37/140"; resetText then refreshes the label.
            TweetScreen.CharCount.text = TweetScreen.TweetText.text.Length+"/140";
            TweetScreen.CharCount.resetText();
        }
    }
}
