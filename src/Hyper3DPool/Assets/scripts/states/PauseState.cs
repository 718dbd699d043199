/*
 * Pauses play as a stack state: adding it stops game time and loads or reuses the pause menu, and
 * removing it restores time. The singleton sits on a PauseState object under the state manager.
 * The menu and its UIPauseScreen are found by name and cached in static fields, and Destroy clears
 * the menu reference so the next load searches again. Buttons hide the state and send RetryGame or
 * ExitGame down the stack for the game state to handle; the sliders set volumes on AudioManager.
 */
using UnityEngine;
using System.Collections;


public class PauseState : GameState
{
	#region Vars
	private static PauseState instance = null;
    private static UIPauseScreen _pauseScreen;

    private static GameObject obj;

    /// <summary>
    /// Reuses a scene object named PauseState or creates one, and parents it under the state
    /// manager whenever the lookup runs again.
    /// </summary>
    public static GameObject Obj
    {
        get
        {
            if (obj == null)
            {
                obj = GameObject.Find("PauseState");
                if (obj == null)
                {
                    obj = new GameObject("PauseState");
                }

                obj.transform.parent = GameStateManager.Instance.transform;
            }
            return obj;
        }
    }

    /// <summary>
    /// An existing component on Obj is preferred before a new one is added.
    /// </summary>
    public static PauseState Instance 
    {
        get 
        {
            if (instance == null) 
            {
                instance = Obj.GetComponent<PauseState>();
                if (instance == null)
                {
                    instance = Obj.AddComponent<PauseState>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Stays null until PauseMenu is in the scene, then keeps the screen found on it.
    /// </summary>
    public static UIPauseScreen PauseScreen
    {
        get
        {
            if (_pauseScreen == null && PauseMenu != null)
            {
                _pauseScreen = PauseMenu.GetComponent<UIPauseScreen>();
            }
            return _pauseScreen;
        }
    }

    private static GameObject _PauseMenu;
    public static GameObject PauseMenu
    {
        get
        {
            if (_PauseMenu == null)
            {
                _PauseMenu = GameObject.Find("PauseMenu");    
            }
            return _PauseMenu;
        }
    }
	#endregion
	
    /// <summary>
    /// SceneBasedState calls this on removal; it destroys the menu and clears the cache so
    /// LoadPauseMenu loads the menu again.
    /// </summary>
    public void Destroy()
    {
        if (_PauseMenu != null)
        {
            GameObject.Destroy(_PauseMenu);
        }
        _PauseMenu = null;
    }
    #region Button Callbacks

    public static void PushMe(ITouchable sender)
    {
        Instance.show();
    }
    public static void PopMe(ITouchable sender)
    {
        Instance.hide();
    }
    #endregion

    #region GameState

    public override void Awake()
    {
        base.Awake();
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// With timeScale at 0, time-scaled updates stop while paused. The shade is detached from the
    /// pause screen before the menu is loaded or initialised.
    /// </summary>
    public override YieldInstruction OnAdd()
    {
        Time.timeScale = 0;
        detachFullscreenShade();

        return StartCoroutine(LoadPauseMenu());
    }

    /// <summary>
    /// A menu already in the scene is initialised directly. Otherwise it is requested from its
    /// scene, with OnLoadPauseMenu as the callback. SceneBasedState also calls this to preload the
    /// menu.
    /// </summary>
    public IEnumerator LoadPauseMenu()
    {
        if (PauseMenu != null)
        {
            OnLoadPauseMenu(PauseMenu);
        }
        else
        {
            yield return LoadFromScene.Request("PauseMenu", "PauseMenu", OnLoadPauseMenu, false, true);
        }
    }

    /// <summary>
    /// The passed object is not used; the screen is reached by name through PauseScreen.
    /// </summary>
    public void OnLoadPauseMenu(GameObject obj)
    {
        PauseScreen.InitCoroutine(false);
    }

    /// <summary>
    /// Reverses OnAdd: normal time comes back and the shade returns under the pause screen.
    /// </summary>
    public override YieldInstruction OnRemove()
    {
        Time.timeScale = 1;
        attachFullscreenShade();
        return StartCoroutine(OnRemoveRoutine());
    }

    public IEnumerator OnRemoveRoutine()
    {
        yield return null;
    }

    /// <summary>
    /// Suspend and resume animate the screen out and in, and return null when no screen is loaded.
    /// </summary>
    public override YieldInstruction OnSuspend()
    {
        return PauseScreen == null ? null : PauseScreen.RequestAnimateOut();
    }

    public override YieldInstruction OnResume()
    {
        return PauseScreen == null ? null : PauseScreen.RequestAnimateIn();
    }
    #endregion

    public void attachFullscreenShade()
    {
        if (UIPauseScreen.FullscreenShade != null && PauseScreen != null)
            UIPauseScreen.FullscreenShade.transform.parent = PauseScreen.transform;
    }

    public void detachFullscreenShade()
    {
        if (UIPauseScreen.FullscreenShade != null)
            UIPauseScreen.FullscreenShade.transform.parent = null;
    }


    
    public void onTouchReset(ITouchable sender)
    {
        StartCoroutine(onTouchResetRoutine());
    }

    /// <summary>
    /// The loading view is shown first. The state is then hidden and RetryGame is sent down, so the
    /// game resets behind the view, and only then is the view hidden.
    /// </summary>
    IEnumerator onTouchResetRoutine()
    {
        yield return LoadingView.Instance.showView();
        hide();
        sendGameMessageDown("RetryGame");
        yield return LoadingView.Instance.hideView();

        yield break;
    }

    public void onTouchCancel(ITouchable sender)
    {
        hide();    
    }

    public void OnTouchLvlSelect(ITouchable sender)
    {
        // Picks which level select the main menu opens from whether BalconyShotState is anywhere
        // on the stack, then exits as the menu button does.
        MainMenuState.m_forceLevelSelectOnLoad = GameStateManager.Instance.doesStateExistOnStack(BalconyShotState.Instance) ? MainMenuState.FORCE_BALCONYSHOT_LEVEL_SELECT_ON_LOAD : MainMenuState.FORCE_STREETSTYLE_LEVEL_SELECT_ON_LOAD;
        onTouchMenu(sender);

        return;
    }

    public void onTouchHowToPlay(ITouchable sender)
    {
        GameStateManager.Instance.pushState(HowToPlayState.Instance);
    }

    public void onTouchMenu(ITouchable sender)
    {
        hide();
        // Sound effects are stopped half a second after this, while ExitGame is sent at once.
        StartCoroutine(StopAllSfx());
        sendGameMessageDown("ExitGame");
    }

    public IEnumerator StopAllSfx()
    {
        yield return new WaitForSeconds(0.5f);
        
        AudioManager.StopAllSFX();
    }

    public static void OnMusicSliderChanged(UISlider sender, float sliderValue)
    {
        // The slider value is passed straight to the volume property; the sender is not used.
        AudioManager.Instance.BGMVolume = sliderValue;
    }

    public static void OnSFXSliderChanged(UISlider sender, float sliderValue)
    {
        AudioManager.Instance.SFXVolume = sliderValue;
    }

    //--- internal methods---//
    private void show(string msg)
    {
        if (GameStateManager.Instance.isStateOnTop(BalconyShotState.Instance) ||
            GameStateManager.Instance.isStateOnTop(TrickShotState.Instance) ||
            GameStateManager.Instance.isStateOnTop(StreetStyleState.Instance))
        {
            show();
        }
    }

    public void Update()
    {
        return;
    }
}
