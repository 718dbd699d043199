/*
 * Shows one shared popup, either as a notification with a single OK button or as a yes/no dialog.
 * The singleton sits on a PopupState object under the state manager. The menu object and its
 * UIPopupScreen are cached in static fields after a name lookup or a scene load.
 * CreateAndPushNotification and CreateAndPushDialog load the menu when needed, clear earlier
 * handlers, set the texts, theme and button actions, then push the state. Text that does not fit
 * is kept in RemainingText and paged through each time the close button calls PopMe.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class PopupState : GameState
{
    #region Singleton

    private static PopupState instance;

    /// <summary>
    /// Attached to the screen's own init event only just before its first init; ClearEvents removes
    /// it.
    /// </summary>
    public event System.Action<UISubscreen> onInitDone;

    private static GameObject obj;

    public static GameObject Obj
    {
        get
        {
            if (obj == null)
            {
                obj = GameObject.Find("PopupState");
                if (obj == null)
                {
                    obj = new GameObject("PopupState");
                }
                obj.transform.parent = GameStateManager.Instance.transform;
            }
            return obj;
        }
    }

    public static PopupState Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Obj.GetComponent<PopupState>();
                if (instance == null)
                {
                    instance = Obj.AddComponent<PopupState>();
                }
            }
            return instance;
        }
    }

    #endregion

    private static UIPopupScreen _popupScreen;

    /// <summary>
    /// Goes through Instance.PopupMenu so the static cache fills from the singleton's menu.
    /// </summary>
    public UIPopupScreen PopupScreen
    {
        get
        {
            if (_popupScreen == null && Instance.PopupMenu != null)
            {
                _popupScreen = PopupMenu.GetComponent<UIPopupScreen>();
            }
            return _popupScreen;
        }
    }

    private static GameObject _PopupMenu;

    public GameObject PopupMenu
    {
        get
        {
            if (_PopupMenu == null)
            {
                _PopupMenu = GameObject.Find("PopupMenu");
            }
            return _PopupMenu;
        }
    }

    /// <summary>
    /// Handlers for the two buttons, replaced for every notification or dialog; while one is null
    /// its button does nothing.
    /// </summary>
    public System.Action<UIButton> onTouchBtn1;
    public System.Action<UIButton> onTouchBtn2;

    #region GameState

    public override void Awake()
    {
        base.Awake();
    }
    /// <summary>
    /// Destroys the menu and clears its cache, so a later load finds the menu again or loads it
    /// from its scene.
    /// </summary>
    public override void OnDestroy()
    {
        GameObject.Destroy(PopupMenu);
        _PopupMenu = null;
        base.OnDestroy();
    }

    public override YieldInstruction OnAdd()
    {
        // Slides the main menu news feed out before the popup loads.
        if (MainMenuState.Instance.NewsFeed != null)
        {
            MainMenuState.Instance.NewsFeed.SlideOut();
        }
        return StartCoroutine(LoadPopupMenu());
    }

    public IEnumerator LoadPopupMenu()
    {
        if (PopupMenu != null)
        {
            OnLoadPopupMenu(PopupMenu);
        }
        else
        {
            yield return LoadFromScene.Request("PopupMenu", "PopupMenu", OnLoadPopupMenu, false, true);
        }
    }

    /// <summary>
    /// Initialises the screen only once; handlers added to onInitDone after that first init are not
    /// attached to the screen.
    /// </summary>
    public void OnLoadPopupMenu(GameObject obj)
    {
        if (!PopupScreen.IsInited)
        {
            if (onInitDone != null)
            {
                PopupScreen.onInitDone += onInitDone;
            }

            PopupScreen.InitCoroutine(false);
        }
    }
    /// <summary>
    /// Drops the earlier caller's handlers so a new popup cannot run an old action.
    /// </summary>
    public void ClearEvents()
    {
        onTouchBtn1 = null;
        onTouchBtn2 = null;
        onInitDone = null;
    }

    public override YieldInstruction OnRemove()
    {
        return null;
    }
    public override YieldInstruction OnSuspend()
    {
        return PopupScreen == null ? null : PopupScreen.RequestAnimateOut();
    }

    public override YieldInstruction OnResume()
    {
        return PopupScreen == null ? null : PopupScreen.RequestAnimateIn();
    }
    #endregion

    #region Button Methods
    public virtual void onTouchButton1(UIButton sender)
    {
        if (onTouchBtn1 != null)
        {
            onTouchBtn1(sender);
        }
    }

    public virtual void onTouchButton2(UIButton sender)
    { 
        if (onTouchBtn2 != null)
        {
            onTouchBtn2(sender); 
        }
    }

    public static void PushMe(ITouchable sender)
    {
        Instance.show();
    }

    public static void PopMe(ITouchable sender)
    {
        // Any adjusted text is restored first. If RemainingText is not empty, its next page is
        // shown and the popup stays open; the popup is hidden only once nothing remains. Example:
        // a long notification leaves overflow in RemainingText, so the first OK shows that
        // overflow, and once UpdateDesc returns empty the next OK closes it.
        if (Instance.PopupScreen.isAdjusted)
        {
            Instance.PopupScreen.RestoreText();
        }
        

        if (RemainingText != string.Empty)
        {
            RemainingText = Instance.PopupScreen.UpdateDesc(RemainingText);
        }
        else
        {
            Instance.hide();
        }
    }
    #endregion

    /// <summary>
    /// Overflow text still waiting to be shown; string.Empty means nothing is left.
    /// </summary>
    public static string RemainingText = string.Empty;

    #region Notification Methods
    public static void CreateAndPushNotification(string title, string text, bool lightTheme = false)
    {
        Instance.StartCoroutine(Instance.CandPNotificationRoutine(title, text, lightTheme));
    }

    /// <summary>
    /// Waits for the menu to load when there is no screen, since SetTexts needs it. Button 2 (OK)
    /// is wired to PopMe so the overflow paging applies; button 1 gets no handler.
    /// </summary>
    IEnumerator CandPNotificationRoutine(string title, string text, bool lightTheme)
    {
        if (Instance.PopupScreen == null)
        {
            yield return StartCoroutine(Instance.LoadPopupMenu());
        }
        
        Instance.ClearEvents();
        Instance.onTouchBtn2 = PopMe;

        RemainingText = Instance.PopupScreen.SetTexts(title, text, string.Empty, "[OK]");
        Instance.PopupScreen.SetTheme(lightTheme);

        PushMe(null);

        yield return null;
    }
    #endregion

    #region Dialog Methods

    public static void CreateAndPushDialog(string title, string text, bool lightTheme, System.Action onYes = null, System.Action onNo = null)
    {
        Instance.StartCoroutine(Instance.CandPDialogRoutine(title, text, lightTheme, onYes, onNo));
    }

    /// <summary>
    /// The value SetTexts returns is not kept here. Each button only runs its optional action, and
    /// neither handler hides the popup itself.
    /// </summary>
    IEnumerator CandPDialogRoutine(string title, string text, bool lightTheme, System.Action onYes, System.Action onNo)
    {
        if (Instance.PopupScreen == null)
        {
            yield return StartCoroutine(Instance.LoadPopupMenu());
        }

        Instance.ClearEvents();
        Instance.PopupScreen.SetTexts(title, text, "[YES]", "[NO]");
        Instance.PopupScreen.SetTheme(lightTheme);
       
        Instance.onTouchBtn1 = delegate(UIButton btn) { if (onYes != null) onYes(); };
        Instance.onTouchBtn2 = delegate(UIButton btn) { if (onNo != null) onNo(); };

        PushMe(null);

        yield return null;
    }
    #endregion
}
