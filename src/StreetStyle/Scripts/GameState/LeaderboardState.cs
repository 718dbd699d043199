/*
 * Shows the leaderboard screen as a game state, and records whether it was opened from the main
 * menu or the summary screen. Adding the state logs an analytics event with the player's rank,
 * then reuses the "LeaderBoard" object or loads its scene. Either way, the screen's child elements
 * are made transparent. Suspend unsubscribes the screen from user-info updates, shuts it down and
 * animates it out. Resume may start a location lookup and sets the hidden flag from the source
 * before animating in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public  class LeaderboardState : GameState
{
	//***** FIELDS
	
	private UILeaderboard      _leaderboardScreen;
	private static LeaderboardState _instance;
	public enum Source
	{
		MAIN_MENU,
		SUMMARY_SCREEN,
	};
	
	/// <summary>
	/// Static, so the caller sets it before pushing the state. OnResume reads it to decide the
	/// screen's wasHidden flag.
	/// </summary>
	public static Source source = Source.MAIN_MENU;
	
	public static LeaderboardState Instance
	{
        get{
		    // Always creates a fresh object under the state manager when no instance is cached,
		    // without searching the scene.
		    if (_instance == null)
		    {
		    	GameObject objState = new GameObject("LeaderboardState");
                _instance = objState.AddComponent<LeaderboardState>();
			    objState.transform.parent = GameStateManager.Instance.transform;
		    }
			
            return _instance;
        }
	}
	
	public UILeaderboard LeaderboardScreen
	{
		get 
		{
			if (_leaderboardScreen == null)
			{
				GameObject obj = GameObject.Find("LeaderBoard");
				if (obj != null)
					_leaderboardScreen = obj.GetComponent<UILeaderboard>();
			}	
			return _leaderboardScreen;
		}
	}

    //***** METHODS

    // Main - load the scene
    public IEnumerator LoadLeaderboard()
    {	
		if (LeaderboardScreen != null)
		{
			OnLoadLeaderboard(LeaderboardScreen.gameObject);
		}
		else
		{
			yield return LoadFromScene.Request("LeaderBoard", "LeaderBoard", OnLoadLeaderboard, false);
		}
    }
	
	public void OnLoadLeaderboard(GameObject obj)
	{
		foreach (UIElementGO go in LeaderboardScreen.GetComponentsInChildren<UIElementGO>())
		{
			// The root "LeaderBoard" and its panel keep their alpha. Every other element loses 1
			// from alpha, so opaque ones become fully transparent.
			if (!go.name.Equals("LeaderBoard") && !go.name.Equals("LeaderBoardPanel") && go.uiObject != null)
			{
				go.uiObject.color -= new Color(0,0,0,1);
			}
		}
	}

	public void Destroy()
	{
		if (_leaderboardScreen != null)
		{
			Object.Destroy(_leaderboardScreen.gameObject);	
		}
		_leaderboardScreen = null;
	}

    /// <summary>
    /// Init the leaderboard info
    /// </summary>
    public override YieldInstruction OnAdd()
    {
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("Timestamp", System.DateTime.Today.ToString());
        eventParams.Add("Rank", ScoreManager.Instance.GetRankTitle());
        PluginManager.logEvent("Leaderboards Accessed", eventParams);
		return StartCoroutine(LoadLeaderboard());
    }

    public override YieldInstruction OnRemove()
    {
		return null;
    }

    public override YieldInstruction OnSuspend()
    {
		if (LeaderboardScreen == null)
			return null;
		
		// Unsubscribing before Shutdown stops user-info updates from reloading a screen that is
		// leaving.
		PluginManager.userInfoUpdated -= LeaderboardScreen.loadLeaderboard;
		LeaderboardScreen.Shutdown();
		return LeaderboardScreen.RequestAnimateOut();
    }

    public override YieldInstruction OnResume()
    {
		if (LeaderboardScreen == null)
			return null;
			
		// The country code "--" triggers a location load. The coroutine runs on the state
		// instance, and resuming does not wait for it.
		if (PluginManager.myUserInfo.countryCode == "--")
			Instance.StartCoroutine(PluginManager.Instance.loadLocation());

		UIElementGO elementGO = LeaderboardScreen.GetComponent<UIElementGO>();
		// Coming from the main menu marks the screen as already hidden, while the summary-screen
		// source leaves it marked visible.
		elementGO.wasHidden = (source == Source.MAIN_MENU);
		
		return LeaderboardScreen.RequestAnimateIn();
    }
	
	public static  void PushMe(ITouchable sender)
	{
		GameStateManager.Instance.pushState(Instance);	
	}

	public static  void PopMe(ITouchable sender)
	{
		GameStateManager.Instance.popState(1);
	}
	
	public static void OnRefreshBtn(ITouchable sender)
	{
		// Clears the cache for the screen's current score mode first, so the reload that follows
		// fetches fresh data for that mode.
		PluginManager.ClearCache(Instance.LeaderboardScreen.GetScoreMode());
		Instance.LeaderboardScreen.loadLeaderboard();
	}
	
	public void Update()
	{
	}
}
