/*
 * Shows the achievements screen as a game state on the GameStateManager stack. The state object is
 * created on first use, and the screen component is found by name and cached. When the state is
 * added, it logs an analytics event and starts a coroutine. That coroutine reuses the screen if it
 * is already in the scene, or loads the "UserAccount" scene. Either way, the screen's elements are
 * made transparent before the screen animates in. Suspend animates the screen out, and resume
 * refreshes the page and animates it back in.
 */
using UnityEngine;
using System.Collections;

public class AchievementPageState : GameState
{
	private static AchievementPageState _instance = null;
	public static AchievementPageState Instance
	{
        // Each first access after the instance is gone builds a new GameObject, parented under the
        // state manager, instead of searching for an existing one.
        get{
            if (_instance == null)
            {
		    	GameObject obj = new GameObject("AchievementPageState");
                _instance = obj.AddComponent<AchievementPageState>();
			    obj.transform.parent = GameStateManager.Instance.transform;
            }
			
            return _instance;
        }
	}
	
	private UIAchievements _achievementScreen;
	public UIAchievements AchievementScreen
	{
		get 
		{
			// The lookup by name runs only while nothing is cached, so it repeats on every access
			// until an "Achievements" object exists.
			if (_achievementScreen == null)
			{
				GameObject obj = GameObject.Find("Achievements");
				if (obj != null)
					_achievementScreen = obj.GetComponent<UIAchievements>();
			}	
			return _achievementScreen;
		}
	}
	
   public override YieldInstruction OnAdd()
   {
	PluginManager.logEvent("Achievements accessed", "Timestamp", System.DateTime.Today.ToString());		
	// The coroutine runs on its own and null is returned, so whoever pushes this state does not
	// wait for the page to load.
	StartCoroutine(LoadAchievementPage());
    return null;
   }
		
	
	IEnumerator LoadAchievementPage()
	{
		if (AchievementScreen != null)
		{
			OnLoadAchievementPage(AchievementScreen.gameObject);
		}
		else
		{
			LoadFromScene.Request("UserAccount", "UserAccount", OnLoadAchievementPage, false);
	        // Polls once per frame until the requested scene has put an "Achievements" object in
	        // the scene.
	        while (AchievementScreen == null)
	        {
	            yield return null;
	        }
		}
	}
	
	public void OnLoadAchievementPage(GameObject obj)
	{
		foreach (UIElementGO go in AchievementScreen.GetComponentsInChildren<UIElementGO>())
		{
			if (!go.name.Equals("AchievementsPanel") && go.uiObject != null)
			{
				// Subtracts 1 from alpha only. An element with alpha 1 becomes fully transparent
				// before RequestAnimateIn runs, while the panel itself stays visible.
				go.uiObject.color -= new Color(0,0,0,1);
			}
		}
		AchievementScreen.RequestAnimateIn();
	}
   public override YieldInstruction OnRemove()
   {
	return null;
   }

   public override YieldInstruction OnSuspend()
   {
	if (AchievementScreen == null) return null;
		
	AchievementScreen.RequestAnimateOut();
	return null;
   }

   public override YieldInstruction OnResume()
   {
	if (AchievementScreen == null) return null;
	
	AchievementScreen._cachedGameType = ScoreManager.GameType.None;
	AchievementScreen.UpdatePage();
	AchievementScreen.RequestAnimateIn();
	return null;
   }	
	

	/// <summary>
	/// The sender argument is unused; the signature just matches the touch callbacks.
	/// </summary>
	public static void PushMe(ITouchable sender)
	{
		GameStateManager.Instance.pushState(Instance);	
	}

	public static void PopMe(ITouchable sender)
	{
		GameStateManager.Instance.popState(1);
	}
	
	public void Update()
	{
	}
	
}
