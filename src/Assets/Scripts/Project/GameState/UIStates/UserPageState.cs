/*
 * Shows the user account page as a state pushed onto the GameStateManager stack. Adding it finds
 * or loads the UserAccount scene object, makes its child UI elements transparent except for the
 * panel, and hooks the screen's RefreshInfo to PluginManager.userInfoUpdated. Removing it unhooks
 * RefreshInfo, so each add must be paired with a remove. It also runs popup flows through the
 * shared PopupState: a more-games prompt, an experience help note, and a Facebook login reminder
 * whose result leads to the leaderboard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserPageState : GameState 
{
	private static UserPageState _instance = null;
	/// <summary>
	/// On first access, creates a new UserPageState object under the GameStateManager without
	/// searching the scene first.
	/// </summary>
	public static UserPageState Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("UserPageState");
				_instance = obj.AddComponent<UserPageState>();
				obj.transform.parent = (GameStateManager.Instance.transform);
			}
			return _instance;
		}
	}
	
	private UIUserAccount _userScreen;
	
	/// <summary>
	/// Searches for UserAccount on each access until it is found, and adds UIUserAccount if the
	/// component is missing. It is therefore non-null as soon as the object exists.
	/// </summary>
	public UIUserAccount UserScreen
	{
		get
		{
			if (_userScreen == null)
			{
				GameObject obj = GameObject.Find("UserAccount");
				
				if (obj != null)
				{
					_userScreen = obj.GetComponent<UIUserAccount>();
					
					if (_userScreen == null)
						_userScreen = obj.AddComponent<UIUserAccount>();
				}
			}
				
			return _userScreen;
		}
	}
	
	public override YieldInstruction OnAdd()
	{
		return StartCoroutine(LoadUserPage());
	}
	
	/// <summary>
	/// When the object is missing, the load request is not yielded on. Instead the loop checks
	/// every frame until UserScreen resolves, and only then is RefreshInfo hooked up.
	/// </summary>
	private IEnumerator LoadUserPage()
	{
		if (UserScreen != null)
		{
			OnLoadUserPage(UserScreen.gameObject);
		}
		else
		{
			LoadFromScene.Request("UserAccount", "UserAccount", OnLoadUserPage, false, true);
			
			while (UserScreen == null)
			{
				yield return null;
			}
		}
		PluginManager.userInfoUpdated += UserScreen.RefreshInfo;
	}
	
	/// <summary>
	/// Events are cleared before new handlers are set, so earlier popup handlers do not fire.
	/// Button 1 is No and button 2 is Yes.
	/// </summary>
	public void ShowMoreGamesPopup (UISubscreen popupSubscreen)
	{
		PopupState.Instance.ClearEvents();
		string moreGamesText = StringManager.Get("MoreGamesPopupTextWeb");
		PopupState.Instance.PopupScreen.SetTexts("[MoreGamesPopupTitle]", moreGamesText, "[NO]", "[YES]");
		PopupState.Instance.PopupScreen.SetTheme(false);
		PopupState.Instance.onTouchBtn1 = onTouchNoMoreGames;
		PopupState.Instance.onTouchBtn2 = onTouchYesMoreGames;
		PopupState.PushMe(null);
	}
	
	public void ShowExpInfoPopup (UISubscreen popupSubscreen)
	{
		PopupState.Instance.PopupScreen.AdjustText();
		PopupState.CreateAndPushNotification("[Experience Help Title]", "[Experience Help Desc]", false);
	}
	
	public static void ShowLoginReminder ()
	{
		PopupState.Instance.ClearEvents();
		PopupState.Instance.PopupScreen.SetTexts("[Leaderboard FB Warning Title]", "[Leaderboard FB Warning Text]", "[Login]", "[Maybe Later]");
		PopupState.Instance.PopupScreen.SetTheme(false);
		PopupState.Instance.onTouchBtn1 = SignInFB;
		PopupState.Instance.onTouchBtn2 = CancelFB;
		PopupState.PushMe(null);
	}
	
	/// <summary>
	/// With network, replaces the popup text with a loading message and keeps the popup open while
	/// logging in. Without network, it closes the popup and shows a notification.
	/// </summary>
	private static void SignInFB (UIButton btn)
	{
		PopupState.Instance.ClearEvents();
		PluginManager.checkNetworkStatus(() =>
		{
			PopupState.Instance.PopupScreen.PopupText.text = "[Leaderboard FB Warning Loading]";
			PopupState.Instance.PopupScreen.PopupText.resetText();
			PluginManager.loginSN (PluginManager.eSNType.FACEBOOK, SignInFBResponse);
		},
		() =>
		{

			PopupState.PopMe(null);
			PopupState.CreateAndPushNotification(" ","[No Network]", false);	
		});   		
	}
	
	/// <summary>
	/// Acts only if the popup is still the top state. On success the leaderboard follows; on
	/// failure only the popup closes.
	/// </summary>
	private static void SignInFBResponse (bool success)
	{
		if (GameStateManager.Instance.isStateOnTop(PopupState.Instance))
		{
			PopupState.Instance.ClearEvents();
			PopupState.PopMe(null);
			if (success)
				LeaderboardState.PushMe(null);
		}
	}
	
	/// <summary>
	/// Choosing later still opens the leaderboard, just without logging in.
	/// </summary>
	private static void CancelFB (UIButton btn)
	{
		PopupState.Instance.ClearEvents();
		PopupState.PopMe(null);
		
		LeaderboardState.PushMe(null);
	}
	
	public void onTouchYesMoreGames(UIButton sender)
	{
		PopupState.PopMe(sender);
		PluginManager.checkNetworkStatus(() => {
			OpenMoreGames();

		},
		() =>
		{
			PopupState.CreateAndPushNotification(" ","[No Network]", false);
		});
	}
	
	public void onTouchNoMoreGames(UIButton sender)
	{
		PopupState.PopMe(sender);
	}
	
	public void OpenMoreGames()
	{
		PluginManager.OpenURL("http://www.games.example/game-gallery");
	}
	
	
	/// <summary>
	/// Subtracting a colour with alpha 1 lowers each element's alpha by 1, so a fully opaque
	/// element drops to 0. Everything except UserAccountPanel therefore starts invisible.
	/// </summary>
	public void OnLoadUserPage(GameObject obj)
	{
		UIElementGO[] _goList = UserScreen.GetComponentsInChildren<UIElementGO>();
		foreach (UIElementGO _go in _goList)
		{
			if (!_go.name.Equals("UserAccountPanel"))
			{
				if (_go.uiObject != null)
				{
					_go.uiObject.color -= new Color(0f, 0f, 0f, 1f);
				}
			}
		}
	}
	
	public override YieldInstruction OnRemove()
	{
		PluginManager.userInfoUpdated -= UserScreen.RefreshInfo;
		return null;
	}
	
	/// <summary>
	/// Starts the animation but returns null, so the manager does not wait for it.
	/// </summary>
	public override YieldInstruction OnSuspend()
	{
		if (UserScreen == null)
			return null;
		
		UserScreen.RequestAnimateOut();
		return null;
	}
	
	public override YieldInstruction OnResume()
	{
		if (UserScreen == null)
			return null;
		
		// A country code of "--" starts a location reload on this state's coroutine runner.
		if (PluginManager.myUserInfo.countryCode == "--")
			Instance.StartCoroutine(PluginManager.Instance.loadLocation());
		
		UserScreen.RequestAnimateIn();
		return null;
	}
	
	/// <summary>
	/// Pushes onto the manager's stack. PopMe pops one state, whichever is on top.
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
