using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/** Generic game mechanics.  All games should derive from this class. *

    This class also handles the UI boilerplate (toolkits, named controls and texts, achievement popups)
 * so we don't have to clutter up our main logic with it. */
/** This class has helper functions for chaining button presses and simple animations.  *
    
    - onButton - this takes in a function to execute when the button is just clicked
 
    - Wait, Pulse, Fade, Move - these chain the next action onto the animations' onComplete */
/// Remember to call the base implementation in the methods that you override.



public abstract class GameBase : MonoBehaviour, IScoreWatcher
{
    protected delegate void OnButtonPressDelegate();



    public enum MedalLevel
    {
        NONE,
        BRONZE,
        SILVER,
        GOLD
    };

    public abstract string GetGameName();

    public abstract string GetLevelName();

    public int bronzeMinScore = 1000;

    public int silverMinScore = 2000;

    public int goldMinScore = 3000;

    public bool m_bPaused = false;

    public static bool specialEventMode = false;

    public static string levelOverride = null;

    [HideInInspector]
    public SceneBasedState gamestate;

    private GameObject _environment;

    private LocatorManager _locatorManager;

    private SpawnManager _spawnPool;

    private SpawnManager _environmentSpawnPool;

    private ScoreManager _scoreManager;

    private UIToolKitLoader _loader;

    private Dictionary< string, UIText > _texts;

    private Dictionary< string, UIObject > _controls;
    
    public GameObject environment
    {
        get
        {
            if ( _environment == null && gamestate != null )
            {
                _environment = gamestate.environmentManager.GetCurrentEnvironment();
            }

            return _environment;
        }
    }

    public LocatorManager locatorManager
    {
        get
        {
            if ( _locatorManager == null )
            {
                _locatorManager = FindObjectOfType( typeof( LocatorManager ) ) as LocatorManager;

                if ( _locatorManager == null ) _locatorManager = gameObject.AddComponent<LocatorManager>();
            }

            return _locatorManager;
        }
    }

    public SpawnManager spawnPool
    {
        get
        {

            if ( _spawnPool == null )
            {
                _spawnPool = GetComponent<SpawnManager>();

                if ( _spawnPool == null )
                {
                    _spawnPool = FindObjectOfType( typeof( SpawnManager ) ) as SpawnManager;
                }

            }
            return _spawnPool;
        }
    }

    public SpawnManager environmentSpawnPool
    {
        get
        {
            if ( _environmentSpawnPool == null && environment != null )
            {
                _environmentSpawnPool = environment.GetComponent<SpawnManager>();
            }

            return _environmentSpawnPool;
        }
    }

    public ScoreManager scoreManager
    {
        get
        {
            if ( _scoreManager == null )
            {
                _scoreManager = ScoreManager.Instance;
            }

            return _scoreManager;
        }
    }


    public List< UIToolkit > toolkits
    {
        get {
            if ( _loader == null )
            {
                _loader = new UIToolKitLoader( AvailableUIAltases );
                _loader.LoadToolkits();
            }
            return _loader.GetToolkits();
        }

        set
        {
            // request the unload
            if ( _loader != null ) _loader.UnloadToolkits();

            // and free this class instance
            _loader = null;


        }

    }
            
            private void ForceToolkitCreation()
            {
                List< UIToolkit > kits = toolkits;
            }
     
    
    public Dictionary< string, UIText > texts
    {
        get
        {   
            if ( _texts == null ) _texts = new Dictionary< string, UIText >();
            return _texts;
        }
    }

    public Dictionary< string, UIObject > controls
    {
        get
        {
            if ( _controls == null ) _controls = new Dictionary< string, UIObject >();
            return _controls;
        }
    }

    protected virtual UIToolKitLoader.ToolkitInfo[] AvailableUIAltases
    {
        get
        {

#if UNITY_EDITOR
            Debug.LogError( "Programming Error: override for <GameBase.AvailableUIAltases> is required. Attempted to read <GameBase.UIAltases> but this derivative has a null implementation." );
#endif

            return new UIToolKitLoader.ToolkitInfo[ 0 ];
        }
    }
 
   
    
    public virtual void OnLoadFinished()
    {
        Init();
    }

    public virtual void OnDestroy()
    {

        // make sure we unregister
        if ( _scoreManager != null ) _scoreManager.Unregister( this );

        RemoveAllUIControls();
        RemoveAllUITexts();
        OnStop();
        Unpause();
        toolkits = null;
  
        // throw away this stuff too
        gamestate       = null;
        _environment    = null;
        _locatorManager = null;
        _spawnPool      = null;
        _environmentSpawnPool = null;
        _scoreManager   = null;
        _loader         = null;
        _texts          = null;
        _controls       = null;
    }
    
    int curVisAchID, nextAchID;
    
    public void ShowAchievementPopup( string text )
    {
        if ( this.gameObject != null && this.gameObject.active )
        {
            StartCoroutine( ControlAchievementPopup( nextAchID++, text ) );
        }
    }

    IEnumerator ControlAchievementPopup( int id, string text )
    {
        while ( curVisAchID != id ) yield return null;

        AddAchievementElements();

        string textID = "achPopupTxt";

        // add achievement title text
        UITextInstance scoreTxt = AsTextInstance( textID );
        scoreTxt.text = text;
        scoreTxt.alignMode = UITextAlignMode.Center;
        scoreTxt.verticalAlignMode = UITextVerticalAlignMode.Center;
        scoreTxt.pixelsFromCenter( (int)( -UI.instance.Screen_height * .2f ), 0 );

        string imgID = "achPopupImg";

        // add star splat
        UITexture achImg = AsUITexture( imgID );

        achImg.setSize( scoreTxt.width * 2.3f, scoreTxt.height * 2.7f );

        achImg.color = new Color( 254f/255f, 194f/255f, 46f/255f, 0.65f );

        achImg.autoRefreshPositionOnScaling = true;

        // move
        achImg.pixelsFromCenter( (int)( -UI.instance.Screen_height * .2f ), 0 );

        // center, so that when resized it will result in proper placement
        achImg.centerize();

        // set zIndex so text shows up on top
        float swap = scoreTxt.zIndex;
        scoreTxt.zIndex = achImg.zIndex;
        achImg.zIndex = swap;


        // move in
        AnimationUtil.scaleFromTo( achImg, 0.7f, Vector3.zero, Vector3.one, Easing.Quintic.easeOut );
        AnimationUtil.scaleFromTo( scoreTxt, 0.7f, Vector3.zero, Vector3.one, Easing.Quintic.easeOut );

        // wait
        float nextMove = Time.realtimeSinceStartup + 0.700f + 0.800f; // in-out?(seconds) + wait?(not considering the up to 0.2 runover) 
        while ( Time.realtimeSinceStartup < nextMove ) yield return null;

        // move out
        AnimationUtil.scaleTo( achImg, 0.7f, Vector3.zero, Easing.Quintic.easeIn );
        AnimationUtil.scaleTo( scoreTxt, 0.7f, Vector3.zero, Easing.Quintic.easeIn );

        // wait
        nextMove = Time.realtimeSinceStartup + 0.710f; // in-out(seconds) + bump 
        while ( Time.realtimeSinceStartup < nextMove ) yield return null;

        RemoveUIControl( textID );

        RemoveUIControl( imgID );

        curVisAchID++;
    }
    
    
    public MedalLevel GetMedal()
    {

        int score = scoreManager.GetPoints();
       
        if ( score >= goldMinScore ) return MedalLevel.GOLD;
        if ( score >= silverMinScore ) return MedalLevel.SILVER;
        if ( score >= bronzeMinScore ) return MedalLevel.BRONZE;
        return MedalLevel.NONE;
    }
    
    public void ShowSummaryScreen( string levelKey, string[] statKeys, float[] statVals )
    {
        LvlCompleteState.gameName = GetGameName();
        LvlCompleteState.levelName = levelKey;
        LvlCompleteState.score = scoreManager.GetPoints();
        LvlCompleteState.statKeys = statKeys;
        LvlCompleteState.statVals = statVals;
        LvlCompleteState.medal = GetMedal();

        if ( scoreManager.HasNewAchievements() || scoreManager.HasNewHighScore() || scoreManager.HasNewRank() )
        {
            TalkingHeadState.Game = this;
            TalkingHeadState.Instance.show();
        } else {
            LvlCompleteState.Instance.show();
        }
    }

    public void ShowPauseScreen()
    {
        PauseState.PushMe( null );
    }

    public virtual void OnGameStart()
    {
        PluginManager.FlushCache();
    }

    public void AddAchievementElements()
    {
        if ( !controls.ContainsKey( "achPopupTxt" ) ) 
        {
            // add achievement title text blank
            AddUITextInstance( "achPopupTxt", "text", " ", 0, 0 );
            AsTextInstance( "achPopupTxt" ).scale = Vector3.zero;
        }

        if ( !controls.ContainsKey( "achPopupImg" ) ) 
        {
            // star splat
            AddUITexture( "achPopupImg", "longSplat.png", 0, 0 );
            AsUITexture( "achPopupImg" ).scale = Vector3.zero;
        }
    }

    public virtual void OnGameEnd()
    {
        scoreManager.EndGame();
    }

    public virtual void AddPoints( int points )
    {
        scoreManager.AddPoints( points );
    }

    public virtual void ShowPointPopUp( int points, Vector3 position, string caption = null, int timeBonus = 0 )
    { }

    public int GetPoints()
    {
        return scoreManager.GetPoints();
    }

    public string Translate( string text )
    {
        if ( text == null || text == string.Empty )
        {
            return " ";
        }
        
        return StringManager.Get( text );
    }

    public void AwardAchievement( PluginManager.eAchievement achievement )
    {
        scoreManager.AwardAchievement( achievement, false );
    }

    
    
    private void Awake()
    {
        
    }

    private void Start()
    {
        Init();
    }

    bool m_bInit = false;
    private void Init()
    {
        if ( !m_bInit )
        {
            scoreManager.Register( this );
            OnStart();
            m_bInit = true;
	    }
    }

    public virtual void StartLoadLevel( string lvl )
    {
    }

    void Update()
    {
        if ( Debug.isDebugBuild )
        {
            if ( Input.GetKeyDown( KeyCode.R ) )
            {
                ResetGame();
            }
        }
        
        OnUpdate();
    }

    public virtual void ExitGame()
    {
        GameStateManager.Instance.popState( 1 );
    }

    public void Pause()
    {
        if ( !m_bPaused )
        {
            OnPause();
            m_bPaused = true;
        }
    }

    public void Unpause()
    {
        if ( m_bPaused )
        {
            OnUnpause();
            m_bPaused = false;
        }
    }

    public void ResetGame()
    {
        OnResetGame();
    }

    public virtual void GoToLevelSelect()
    { }

    protected virtual void OnStart()
    { }

    protected virtual void OnUpdate()
    { }

    protected virtual void OnStop()
    { }

    protected virtual void OnPause()
    { }

    protected virtual void OnUnpause()
    { }

    protected virtual void OnResetGame()
    { }
    
    public float time
    {
        get { return Time.time; }
    }


    public virtual void AddToStat( string name, int amount )
    {
        scoreManager.AddToStat( name, amount );
    }

    public void NewAchievement( string achievement )
    {
        string achTitle = scoreManager.GetAchievementName( achievement );
        ShowAchievementPopup( string.Format( "EarnedX".Translate(), achTitle ) );
    }
    
    public void NewRank( int xp, string newRankTitle )
    {
        ShowAchievementPopup( string.Format( "RankUpX".Translate(), newRankTitle.Translate() ) );
    }

    public UIToolkit GetToolkitByTextureName( string name )
    {
        ForceToolkitCreation();

        return UI.instance.getToolkit( name, UI.DefaultLayer );
    }

    // this method is overly basic and initializes the toolkits if needed
    //! \deprecated UIText should be replaced by UITextInstance and no toolkit reference is needed.
    public void AddUIText( string controlName, string fontName )
    {
        string sTextureFileName = FontManager.Instance.GetTextureFileName( fontName );
        fontName = FontManager.Instance.GetFontFileName( fontName );

        UIText uiText = new UIText( GetToolkitByTextureName( sTextureFileName ), fontName, sTextureFileName );
        texts[ controlName ] = uiText;
    }

    // this method is overly basic and initializes the toolkits if needed
    public void AddUITextInstance( string controlName, string textName, string text, int x, int y )
    {
        controls[ controlName ] = AsText( textName ).addTextInstance( text, x, y );
        AsTextInstance( controlName ).buttonHack = true;
    }

    // this method is overly basic and initializes the toolkits if needed
    public void AddUIButton( string controlName, string upTexture, string downTexture, int x, int y )
    {
        UIButton sampleButton = UIButton.create( GetToolkitByTextureName( upTexture ), upTexture, downTexture, x, y );
        controls[ controlName ] = sampleButton;
    }

    // this method is overly basic and initializes the toolkits if needed
    public void AddUITexture( string controlName, string textureName, int x, int y )
    {
        UITexture sampleTexture = UITexture.create( GetToolkitByTextureName( textureName ), textureName, x, y, 0 );
        controls[ controlName ] = sampleTexture;
    }

    // this method is overly basic and initializes the toolkits if needed
    public void AddUIStateButton( string controlName, string upTexture, string downTexture, int x, int y )
    {
        UIStateButton sampleButton = UIStateButton.create( GetToolkitByTextureName( upTexture ), upTexture, downTexture, x, y );
        controls[ controlName ] = sampleButton;
    }

    // this method is overly basic and initializes the toolkits if needed
    public void AddUIProgressBar( string controlName, string textureName, int x, int y )
    {
        UIProgressBar sampleProgressBar = UIProgressBar.create( GetToolkitByTextureName( textureName ), textureName, x, y, false, 0 );
        controls[ controlName ] = sampleProgressBar;
    }

    public UITexture AsUITexture( string name )
    {
        return controls[ name ] as UITexture;
    }

    public UIText AsText( string name )
    {
        return texts[ name ];
    }

    public UITextInstance AsTextInstance( string name )
    {
        return controls[ name ] as UITextInstance;
    }
    
    public UITextInstance AsTextInstanceOrNull( string name )
    {
        if (controls.ContainsKey(name))
        {
            return controls[ name ] as UITextInstance;
        }
        return null;
    }

    public UIButton AsButton( string name )
    {
        return controls[ name ] as UIButton;
    }

    public UIStateButton AsStateButton( string name )
    {
        return controls[ name ] as UIStateButton;
    }

    public UIProgressBar AsProgressBar( string name )
    {
        return controls[ name ] as UIProgressBar;
    }
    
    public UITexture AsTexture( string name )
    {
        return controls[ name ] as UITexture;
    }
    
    public UITexture AsTextureOrNull( string name )
    {
        if (controls.ContainsKey(name))
        {
            return controls[ name ] as UITexture;
        }
        return null;
    }

    // destroy the control(s)
    public void RemoveUIControl( string name )
    {
        if ( !controls.ContainsKey( name ) )
        {
            return;
        }

        UIObject obj = controls[ name ];
        
        if ( obj == null )
        {
            // remove the unused slot altogether
            controls.Remove( name );
            return;
        }
        
        List< string > ownedObjects = new List<string>();

        // collect all the objects that need removal first and kill their association so
        // this method doesn't get confused
        foreach ( KeyValuePair< string, UIObject > child in controls )
        {
            if ( child.Value != null )
            {
                if ( child.Value.parentUIObject == obj )
                {
                    ownedObjects.Add( child.Key );
                }
            }
        }

        obj.destroy();
        controls.Remove( name );

        // throw all the children through the removal process since you can't remove an item in alist you're iteratingd over.
        // continue until there are no more children
        foreach ( string child in ownedObjects )
        {
            RemoveUIControl( child );
        }
    }

    public void DisableAllUIControls( bool bDisabled )
    {
        foreach ( KeyValuePair< string, UIObject > obj in controls )
        {
            if ( obj.Value != null )
            {
                if ( obj.Value is UISprite )
                {
                    ( obj.Value as UISprite ).hidden = bDisabled;
                }

                if ( obj.Value is UITextInstance )
                {
                    ( obj.Value as UITextInstance ).hidden = bDisabled;
                }
            }
        }
    }

    // destroy all ui controls
    public void RemoveAllUIControls()
    {
        foreach ( KeyValuePair< string, UIObject > obj in controls )
        {
            if ( obj.Value != null )
            {
                obj.Value.destroy();
            }
        }

        controls.Clear();
    }

    public void RemoveAllUITexts()
    {
        texts.Clear();
    }

    // this executes the animation as the button is clicked then the function passed to was to execute after it finished, which is very handy
    protected Action< UIButton > onButton( OnButtonPressDelegate final )
    {
        return onButton( new OnButtonPressDelegate( doNothing ), final );
    }

    protected Action<UIButton> onButtonFast( OnButtonPressDelegate final ) {
        return (UIButton sender) => {  final(); };
    }

    protected Action<UIButton> onButtonFast( OnButtonPressDelegate initial, OnButtonPressDelegate final ) {
       return (UIButton sender) => { initial(); final(); };
    }

    // Used to just destroy an item
    protected Action KillControl( string name )
    {
        return () => { RemoveUIControl( name ); };
    }

    // Used for simple down then back up scaling animations
    protected Action Wait( UIObject obj, float time, Action next )
    {
        return () =>
        {
            UIAnimation timer = AnimationUtil.scaleFromTo( obj, time, obj.scale, obj.scale, Easing.Sinusoidal.easeOut );
            timer.autoreverse = true;
            timer.onComplete += next;
        };
    }

    // Used for simple scaling animations
    protected Action Pulse( UIObject obj, float time, float degree, Action next )
    {
        return () =>
        {
            UIAnimation pulse = AnimationUtil.scaleFromTo( obj, time, obj.scale, new Vector3( obj.scale.x * degree, obj.scale.y * degree, 1 ), Easing.Sinusoidal.easeOut );
            pulse.autoreverse = true;
            pulse.onComplete += next;
        };
    }

    // Used for simple fade animations
    protected Action Fade( UIObject obj, float time, Action next )
    {
        return () =>
        {
            UIAnimation alpha = AnimationUtil.alphaTo( obj, time, 0.0f, Easing.Linear.easeInOut );
            alpha.autoreverse = false;
            alpha.onComplete += next;
        };
    }

    // Used for simple position animations
    protected Action Move( UIObject obj, float time, Vector3 endPoint, Action next )
    {
        return () => 
        {
            UIAnimation position = AnimationUtil.positionTo( obj, time, endPoint, Easing.Sinusoidal.easeOut );
            position.onComplete += next;
        };
    }
    
    // this just calls onButtonFast
    protected Action< UIButton > onButton( OnButtonPressDelegate initial, OnButtonPressDelegate final ) {
        return onButtonFast( initial, final );
    }

    // Joins two methods together that are of same kind
    protected OnButtonPressDelegate join( OnButtonPressDelegate func1, OnButtonPressDelegate func2 )
    {
        return () => { func1(); func2(); };
    }

    // Placeholder used when no action is needed
    public void doNothing() {}
}
