/*
 * Base for states that run a game scene. Subclasses give bundle, scene, environment and resource
 * names through the virtual properties, and this class loads, pauses and tears down the game from
 * them. On add it turns off touch, makes sure there is a main camera, loads the environment, any
 * resources and the game scene, waits for the game object, preloads the shared menu states, and
 * turns touch back on a few frames later. The loaded GameBase is linked back to this state and
 * gets pause, unpause and the RetryGame, ExitGame and GoToLevelSelect messages. Removal destroys
 * what was loaded, and the camera only if this state created it.
 */
using UnityEngine;
using System.Collections;


public class SceneBasedState : GameState {

    private EnvironmentManager _environmentManager;
    private GameObject m_GameInstance = null;
    private GameObject m_ResourceObject = null;

    private GameObject m_MainCamera = null;

    #region Protected properties

    /// <summary>
    /// Empty defaults. An empty ResourceName makes addScene skip both the resource load and the
    /// game scene load.
    /// </summary>
    protected virtual string GameSceneName
    {
        get { return string.Empty; }
    }

    protected virtual string GameBundleName
    {
        get { return string.Empty; }
    }

    protected virtual string EnvironmentBundle
    {
        get { return string.Empty; }
    }
    
    protected virtual string EnvironmentName
    {
        get { return string.Empty; }
    }
    
    protected virtual string ResourceName
    {
        get { return string.Empty; }
    }
    #endregion

    #region Public properties
    /// <summary>
    /// Adds an EnvironmentManager to this object on first access.
    /// </summary>
    public EnvironmentManager environmentManager
    {
        get
        {
            if (_environmentManager == null)
                _environmentManager = gameObject.AddComponent<EnvironmentManager>();

            return _environmentManager;
        }
    }
    #endregion

    /// <summary>
    /// Returns null until OnLoadComplete has stored the loaded game.
    /// </summary>
    public RBStateBasedGame GetGameInstance()
    {
        if (m_GameInstance != null)
            return m_GameInstance.GetComponent<RBStateBasedGame>();

        return null;
    }

    /// <summary>
    /// Callback for the game scene load. It stores and parents the object, and takes GameBase from
    /// it or else from anywhere in the scene. It then links the game to this state and tells the
    /// game that loading has finished.
    /// </summary>
    public void OnLoadComplete(GameObject obj)
    {
        m_GameInstance = obj;
        m_GameInstance.transform.parent = transform;
        GameBase game = m_GameInstance.GetComponent<GameBase>();

        if (game == null)
        {
            game = FindObjectOfType(typeof(GameBase)) as GameBase;
        }

        game.gamestate = this;
        game.OnLoadFinished();
    }
    
    /// <summary>
    /// Stores the resource object that addScene polls for, then registers its list.
    /// </summary>
    public void onResourceLoad(GameObject resourceObject)
    {
        m_ResourceObject = resourceObject;
        m_ResourceObject.GetComponent<ResourceList>().Register();
    }

    #region GameState

    public override YieldInstruction OnAdd()
    {
        return StartCoroutine(addScene());
    }

    /// <summary>
    /// Touch stays off for the whole load; OnAddRoutine turns it back on at the end.
    /// </summary>
    IEnumerator addScene()
    {
        InputManager.isTouchEnabled = false;

        // A camera is made only when none is tagged as main; OwnMainCamera then lets removal
        // destroy it.
        if (Camera.main == null)
        {
            CreateMainCamera();
        }

        if (Camera.main != null)
        {
            // the balcony shot game camera should exclude the uiCamera culling mask. 
            // (which the main camera maybe having with the Street Style game)
            Camera.main.cullingMask = Camera.main.cullingMask & ~UI.instance.uiCamera.cullingMask;
        }

        environmentManager.Load(EnvironmentBundle, EnvironmentName);
        ResourceManager resManager = ResourceManager.Instance;

        // Waits frame by frame until the environment finishes loading.
        while (environmentManager.isLoading())
        {
            yield return null;
        }

        // When bundles still need downloading, the resource assets are fetched first. For
        // BalconyShotState and StreetStyleState the level asset for GameBase.levelOverride is also
        // loaded; other subclasses load no level here.
        if (resManager.bundlesRequiringDownloadAndInstantiation.Count > 0 && ResourceName.Length > 0)
        {
            yield return ResourceList.LoadAssets(ResourceName);
            
            string levelName = null;
            
            if (this is BalconyShotState)
            {
                levelName = BalconyShot.AdjustAssetNameForGameAndDevice(GameBase.levelOverride);
            }
            else if (this is StreetStyleState)
            {
                levelName = StreetStyle.AdjustAssetNameForGameAndDevice(GameBase.levelOverride);
            }
            
            if (levelName != null)
            {
                yield return LoadFromScene.Request(levelName, levelName);
            }
        }

        // Loads resources with onResourceLoad as the callback and checks every 0.25 s until it has
        // run, then loads the game scene with OnLoadComplete.
        if (ResourceName.Length > 0)
        {
            ResourceList.LoadAssets(ResourceName, onResourceLoad, false, true);
            while (m_ResourceObject == null)
            {
                yield return new WaitForSeconds(0.25f);
            }

            yield return LoadFromScene.Request(GameBundleName, GameSceneName, OnLoadComplete, false, true);
        }
        
        // Checks every 0.25 s until OnLoadComplete has stored the game.
        while (m_GameInstance == null)
        {
            yield return new WaitForSeconds(0.25f);
        }

        //wait for the environment and cam for the Street style game to load first if ever  
        RBStateBasedGame g = GetGameInstance();
        // For a StreetStyle game it also waits until the game's state is linked and that state's
        // environment has finished loading.
        if (g != null && g is StreetStyle)
        {
            StreetStyle ssg = (StreetStyle)g;
            StreetStyleState sss = ssg != null ? (StreetStyleState)ssg.gamestate : null;
            while (sss == null || sss.environmentManager.isLoading())
            {
                yield return new WaitForSeconds(0.25f);
            }
        }
        
        yield return new WaitForSeconds(0.5F);

        // Preloads the shared states' menus one after another so they are ready during play;
        // OnRemoveRoutine destroys the same set.
        yield return StartCoroutine(LvlSelectState.Instance.Load());
        yield return StartCoroutine(LvlCompleteState.Instance.Load());
        yield return StartCoroutine(TalkingHeadState.Instance.Load());
        yield return StartCoroutine(PauseState.Instance.LoadPauseMenu());
        yield return StartCoroutine(HowToPlayState.Instance.LoadHowToPlayMenu());
        yield return StartCoroutine(LeaderboardState.Instance.LoadLeaderboard());
        LeaderboardState.Instance.LeaderboardScreen.InitCoroutine(false);

        // Started without waiting for it, so addScene finishes before touch is back on.
        StartCoroutine(OnAddRoutine());

        // Cleared at the end, so a later add skips the download branch unless new bundles are
        // queued.
        resManager.bundlesRequiringDownloadAndInstantiation.Clear();
    }

    IEnumerator OnAddRoutine()
    {
        //is needed to ensure all touches before the game status (pb, actionpanel etc) 
        //finishes loading is cleared. Coz the cueing flow is absolutely required at this point.
        int count = 0;
        // Waits exactly 10 frames before touch is turned back on.
        while (count < 10)
        {
            yield return null;
            count++;
        }

        InputManager.isTouchEnabled = true;
    }

    public override YieldInstruction OnRemove()
    {
       return StartCoroutine(OnRemoveRoutine());
    }

    /// <summary>
    /// Time is held at 0 during teardown and set back to 1 at the end. The game is destroyed before
    /// the environment and resources, and the shared menus are destroyed so the next add loads them
    /// again. UnloadUnusedAssets then frees whatever is no longer referenced.
    /// </summary>
    public IEnumerator OnRemoveRoutine()
    {
        Time.timeScale = 0;
        
        if (m_GameInstance != null)
        {
            GameObject.Destroy(m_GameInstance);
        }
        m_GameInstance = null;

        environmentManager.Unload();

        if (OwnMainCamera())
        {
            DestroyMainCamera();
        }

        if (m_ResourceObject != null)
        {
            GameObject.Destroy(m_ResourceObject);
            m_ResourceObject = null;
        }

        LvlSelectState.Instance.Destroy();
        LvlCompleteState.Instance.Destroy();
        TalkingHeadState.Instance.Destroy();
        PauseState.Instance.Destroy();
        HowToPlayState.Instance.Destroy();
        LeaderboardState.Instance.Destroy();

        Resources.UnloadUnusedAssets();
        Time.timeScale = 1;
        yield return null;
    }

    /// <summary>
    /// Pauses the game and deactivates its object; OnResume reactivates it and then unpauses.
    /// </summary>
    public override YieldInstruction OnSuspend()
    {
        if (m_GameInstance != null)
        {
            GameBase game = m_GameInstance.GetComponent<GameBase>();
            if (game != null)
            {
                game.Pause();
            }
            m_GameInstance.active = false;
        }

        return null;
    }

    public override YieldInstruction OnResume()
    {
        if (m_GameInstance != null)
        {
            m_GameInstance.active = true;
            GameBase game = m_GameInstance.GetComponent<GameBase>();
			if (game != null)
			{
				game.Unpause();
			}
        }

        return null;
    }

    /// <summary>
    /// These three messages use m_GameInstance, so the game must be loaded. RetryGame returns true
    /// as handled when a GameBase is found. ExitGame and GoToLevelSelect act and then, like every
    /// other message, pass on to the base handler.
    /// </summary>
    public override bool OnMessage(GameState sender, string message)
    {
        if (message == "RetryGame")
        {
            GameBase game = m_GameInstance.GetComponent<GameBase>();
            if (game != null)
            {
                game.ResetGame();
                return true;
            }
        }
        else if (message == "ExitGame")
        {
            GameBase game = m_GameInstance.GetComponent<GameBase>();
            if (game != null)
            {
                game.ExitGame();
            }
        }
        else if (message == "GoToLevelSelect")
        {
            GameBase game = m_GameInstance.GetComponent<GameBase>();
            if (game != null)
            {
                game.GoToLevelSelect();
            }
        }
        return base.OnMessage(sender, message);
    }

    /// <summary>
    /// Builds a main camera with a tag, audio listener and GUI layer, and keeps a reference to it
    /// so only a camera made by this state is destroyed.
    /// </summary>
    protected virtual void CreateMainCamera()
    {
        m_MainCamera = new GameObject("Main Camera");
        m_MainCamera.tag = "MainCamera";
        Camera cam = (Camera)m_MainCamera.AddComponent(typeof(Camera));
        // the balcony shot game camera should exclude the uiCamera culling mask. 
        // (which the main camera maybe having with other game states like the Street Style game).
        cam.cullingMask = Camera.main.cullingMask & ~UI.instance.uiCamera.cullingMask;
        m_MainCamera.AddComponent(typeof(AudioListener));
        m_MainCamera.AddComponent(typeof(GUILayer));
    }

    protected virtual void DestroyMainCamera()
    {
        if (m_MainCamera != null)
        {
            GameObject.Destroy(m_MainCamera);
            m_MainCamera = null;
        }
    }

    /// <summary>
    /// True only while the camera that this state created still exists.
    /// </summary>
    protected bool OwnMainCamera()
    {
        return (m_MainCamera != null);
    }
    #endregion

}
