/*
 * Runs a soccer trick-shot game mode on top of RBStateBasedGame. The base class drives the outer
 * flow (level select, settings, intro, playing, outro, summary) through the On…Begin/Update/End
 * overrides, and inside the playing state TSGamePlayState steps each shot through WARMUP, AIMING,
 * BALLFLYING, BALLSTOP and ENDOFSHOT. A level is loaded from the level-select screen and set up
 * once when select-level ends; each attempt then resets counters and objects in Settings, pans the
 * camera over the goal nets in the intro and hands control to the shot loop. While aiming, outside
 * force updates drive an arrow, a dotted trajectory prediction and a shadow kicker. Ball,
 * black-hole and extra-ball events decide when a shot ends, leaving AIMING spends one of the
 * level's shots, and points are multiplied and fed to the score manager until no shots remain and
 * the player taps. Each frame the camera eases its zoom, follows the ball and is held inside four
 * bound locators.
 */
#define PLAY_AUDIO

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class TrickShot : RBStateBasedGame
{		
	public const string BUTTON_SHEET = "CommonFE";
	public const string NORMAL_FONT_SHEET = "TextToolkit";
	public const string GameName = "Trick Shot";
	
	/// <summary>
	/// The values are cast by number to PluginManager.eAchievement in
	/// HandleAchievementConditionsMet, so OneKickGoal's 18 and the implicit increments after it
	/// (TwoKickGoal 19, Bounce100 20, and so on) must line up with that enum's numbering;
	/// reordering or inserting members shifts every later award.
	/// </summary>
	public enum Achievements
	{
		OneKickGoal = 18,
		TwoKickGoal,
		Bounce100,
		X2Multiplier,
		X4Multiplier,
		X5Multiplier,
		VisitAllCities,
		LoseBallsDownBlackHole,
		TouchBucket,
		TouchCannon,
		ActivateSplitter,
		Open10Boxes,
		MultiBall5,
		Score2K,
		Score5K,
		Score10K,
		Score12K,
		Score15K,
	}
	
	/// <summary>
	/// Per-shot phases inside the playing state. Only SetGamePlayState changes this after startup,
	/// apart from OnSettingsBegin resetting it to NONE, which makes the WARMUP set in
	/// OnPlayingBegin count as a real change so its entry actions run.
	/// </summary>
	public enum TSGamePlayState
	{
		WARMUP= 0,
		AIMING = 1,
		FIRING = 2,
		BALLFLYING = 3,
		BALLSTOP = 4,
		ENDOFSHOT = 5,
		REPLAY = 6,
		NONE = 7
	}
	
	protected enum TrickShotState
	{		
		SelectLevel = RBState.TrickShot_SelectLevel,
	}
	
	/// <summary>
	/// Level names exposed through Levels; HighestScoreNetHit reads a saved flag for each of these
	/// names before it awards VisitAllCities.
	/// </summary>
	private static string[] levelsInOrder = new string[]{"CapeTown","MexicoCity","London","NewYork","Vancouver"};
	public static string[] Levels { get { return levelsInOrder; } }
	
	private static string[] m_LevelCountryFlags = new string[]{
		"Country_Icons_Sao_Paulo.png",
		"Country_Icons_Taromino.png",
		"Country_Icons_Capetown.png",
		"Country_Icons_Porto.png",
		"Country_Icon_Tokyo.png"};
	public static string[] CountryFlags { get { return m_LevelCountryFlags; } }
		
	/// <summary>
	/// Singleton reference set by the constructor and filled by a name lookup in Instance when
	/// null; OnStop clears it along with the other cached statics, because static fields outlive
	/// the scene.
	/// </summary>
	private static TrickShot _TrickShot = null;	
	private static GameObject _ShootingLocation = null;
	
	private const int m_StartBallCount = 3;
	
	/// <summary>
	/// Name of the current level, replaced by StartLoadLevel; it feeds analytics events, score
	/// stats, the summary title and the saved net-hit key.
	/// </summary>
	public string m_TrickShotLevel = "TS_CapeTown";
	public PhysicMaterial StaticObstaclesPhysicsMaterial;
	public GameObject GraffitiTouchedParticle;
	
	public GameObject m_CoinPrefab;
	public GameObject m_DotPrefab;
	
	int retryCount;
	
	GameObject _soccerBallInstance;
	GameObject _SpawnedObjectParent;
	TSSoccerBall _SoccerBall;
	/// <summary>
	/// Level start position of the ball, taken in OncePerLevelSetUp; a successful shot sends the
	/// next shot back here.
	/// </summary>
	Vector3 m_BallStartPoint = new Vector3();
	/// <summary>
	/// Position the next shot starts from. GoToNextBall updates it from the resting ball, a black
	/// hole with a white hole moves it to the white hole, and Settings resets it to the start
	/// point.
	/// </summary>
	Vector3 m_BallLastLegitimatePoint;
	/// <summary>
	/// Extra balls handed out by SpawnSoccerBall and removed by DespawnSoccerBall; while this list
	/// is non-empty OnBallSuccess and OnBallFail hold back the end of the shot.
	/// </summary>
	List<TSSoccerBall> m_ExtraBalls  = new List<TSSoccerBall>();
	/// <summary>
	/// Shots used so far; it grows by one each time the state leaves AIMING.
	/// </summary>
	int m_BallCount;
	/// <summary>
	/// Shots allowed this attempt: 3 at Settings plus one per GiveBonusBall, so one bonus gives 4
	/// and RemainingShots returns 4 minus the shots used.
	/// </summary>
	int m_LevelBallCount = m_StartBallCount;
	/// <summary>
	/// End multiplier applied to every point earned; IncreaseEndMultiplier raises it by one up to
	/// 5, and Settings resets it to 1.
	/// </summary>
	int m_Multiplier = 1;
	SoccerPlayer m_player;
	GameObject m_playerProjection;
	Vector3 m_LeftBound;
	Vector3 m_RightBound;
	Vector3 m_BottomBound;
	Vector3 m_TopBound;
	bool m_BallInBlackHole;
	bool m_Success;
	bool m_bWaitingForLevelLoad = false;
	
	TSGamePlayState m_GamePlayState = TSGamePlayState.NONE;
	bool _SkipIntro = false;
	
	/// <summary>
	/// Cursor for the intro camera tour over the goal nets: -1 before the first net, and
	/// _waitingAnim marks that the camera has arrived at a net and still has to do its short
	/// sparkle move.
	/// </summary>
	int _iSoccerNetLocator = -1;
	bool _waitingAnim = false;
	
	bool _lastLeft;
	float _lastForceMag;
	int _lastForceAngle;
	
	/// <summary>
	/// Markers for the predicted path. The prediction runs m_nDots steps of _dt seconds (200 × 0.01
	/// = 2 s of flight) and draws one marker every _DotDrawingFreq steps, so 200/5+1 = 41 markers
	/// are created and step i uses marker i/5.
	/// </summary>
	GameObject[] trajectoryPoints;
	float _dt = 0.01f;
	int m_nDots = 200;
	int _DotDrawingFreq = 5;
	
	int numBlackHoles;
	
	public float tiltFactor = .1f;
	
	/// <summary>
	/// Time of the last SetGamePlayState change; BALLSTOP measures its wait from here.
	/// </summary>
	float m_GamePlayStateStartTime = -1f;
	
	/// <summary>
	/// Last values written to the HUD labels, so UpdatePlayingHUD rewrites text only when a value
	/// changes.
	/// </summary>
	int _lastLevelBallCount = -1;
	int _lastBallCount = -1;
	int _lastPoints = -1;
	float zoomInc = 1;
	int _lastMultiplier = 1;
	
	public float camZoomMin = 4;
	/// <summary>
	/// Current camera z. It is negative, eased each frame toward the negated zoom target of the
	/// active phase and clamped to between -camZoomMax and -camZoomMin, which is -50 to -4 with the
	/// defaults.
	/// </summary>
	float camZoomCur = -20;
	public float camZoomMax = 50;
	public float flyingZoom = 25;
	public float flyingZoomSpd = 0.2f;
	public float aimingZoom = 30;
	public float aimingZoomSpd = 0.2f;
	public float introZoom = 20;
	public float introZoomSpd = 0.15f;
	public float deadZoom = 10;
	public float deadZoomSpd = 0.2f;
	
	public event EventHandler OnBallShotEvent;
	
	int _NumberOfAchievementTxts = 0;
	float m_arrowWidth, m_arrowHeight;
	
	int summaryLine;
	int summaryY;

	int m_ShotPoints = 0;
	
	/// <summary>
	/// Set through StartFromLastLocation and cleared by GoToNextBall; while set, the next shot
	/// keeps the previous start point instead of taking the ball's resting spot.
	/// </summary>
	bool _StartFromLastRestingLocation ;
	/// <summary>
	/// Set when a shot succeeds; GoToNextBall then returns the ball to the level start and clears
	/// the flag.
	/// </summary>
	bool m_MoveBallToStartPos = false;
	
	Vector3 _scoreAnimTxtOrigScale;
	int _ScoreAnimCounter = 0;
	
	/// <summary>
	/// Records the singleton as soon as the component is constructed; Instance searches for a
	/// "TrickShot" object only when this field is null, such as after OnStop.
	/// </summary>
	public TrickShot() {
		_TrickShot = this;
	}
	
	public override string GetGameName (){
	  return GameName;
	}
	
	protected string TrickShotAtlas{ get{ return "balconyshotsheet";} }
	
	/// <summary>
	/// Builds a new array on every read: the level atlas plus two fonts placed on the same UI
	/// layer, which SetupHUD later registers as the TSFontSmall styles.
	/// </summary>
	protected override UIToolKitLoader.ToolkitInfo[] AvailableUIAltases {
		get{ return new UIToolKitLoader.ToolkitInfo[] {
			new UIToolKitLoader.ToolkitInfo() {
				m_Name = TrickShotAtlas, 
				m_Filename = TrickShotAtlas, 
				m_Alpha = true
			},
			new UIToolKitLoader.ToolkitInfo() {
				m_FontName = "CaptureIt_18pt",
				m_Layer = "UIToolkitLayer+4"
			},
			new UIToolKitLoader.ToolkitInfo() {
				m_FontName = "CaptureIt2_18pt",
				m_Layer = "UIToolkitLayer+4"
			}
		};}		
	}	
	
	public static TrickShot Instance{
		get{
			if(_TrickShot==null){
				GameObject g=GameObject.Find("TrickShot");
				if(g){
					_TrickShot=g.GetComponent<TrickShot>();
				}
			}
			return _TrickShot;
		}
	}
	
	/// <summary>
	/// Cached lookup by name. GameObject.Find only sees active objects, so EnableShootingLocation
	/// activates this object by walking the environment's children before anything reads it.
	/// </summary>
	public static GameObject ShootingLocation{
		get{
			if(_ShootingLocation == null){
				_ShootingLocation = GameObject.Find("ShootingLocation");
			}
			return _ShootingLocation;
		}
	}
	
	/// <summary>
	/// Looks up the object named "Ball"; IsBallTouchable relies on that same name when it checks
	/// what a ray hits.
	/// </summary>
	public GameObject SoccerBallObject{
		get{
			if(_soccerBallInstance==null){
				_soccerBallInstance = GameObject.Find("Ball");
			}
			return _soccerBallInstance;
		}
	}
	
	/// <summary>
	/// Creates, on first use, an empty child of this object at the world origin. Coins, trajectory
	/// markers, graffiti and extra balls are parented here, and CleanUpSpawnedObjects empties it
	/// between attempts.
	/// </summary>
	public GameObject SpawnedObjectParent{
		get{
			if(_SpawnedObjectParent == null){
				GameObject g = new GameObject();
				g.transform.parent = this.gameObject.transform;
				_SpawnedObjectParent = g;
				_SpawnedObjectParent.transform.position = new Vector3(0,0,0);
			}
			return _SpawnedObjectParent;
		}
	}
	
	/// <summary>
	/// Returns null while no "Ball" object exists; callers in this class use the result without
	/// checking it.
	/// </summary>
	public TSSoccerBall SoccerBall{
		get{
			if(_SoccerBall==null){
				if(SoccerBallObject==null) return null;
				_SoccerBall = SoccerBallObject.GetComponent<TSSoccerBall>();
			}
			return _SoccerBall;
		}
	}

	public Vector3 GetBallFiringPosition() {
		return m_BallLastLegitimatePoint;
	}
	
	/// <summary>
	/// Drops every cached scene reference so the next session finds fresh objects instead of
	/// destroyed ones.
	/// </summary>
	protected override void OnStop()
	{
		base.OnStop();
		
		_soccerBallInstance = null;
		_SpawnedObjectParent = null;
		
		_TrickShot = null;
		_SoccerBall = null;
		_ShootingLocation = null;
	}
	
	
	protected override void OnLoadingBegin()
	{
		base.OnLoadingBegin();
		
		AudioManager.LoadSFX("Bounce");
		AudioManager.LoadSFX("Kick");
		
		SetupHUD();
		// special for trick shot
		ShowButton("FailButton", string.Empty, 0);
	}
	
	protected override void OnLoadingEnd()
	{
		RemoveUIControl("FailButton");	
	}
	
	/// <summary>
	/// Runs on each loading update. It fixes physics at 0.02 s per step (50 steps per second;
	/// ExitGame restores about 30) and builds the trajectory markers only while the array is null,
	/// so they are created once per instance.
	/// </summary>
	protected override void OnLoadingUpdate(){
		base.OnLoadingUpdate();
		
		Time.fixedDeltaTime = 0.02f;
		
		SetState(RBState.TrickShot_SelectLevel);
		
		if(trajectoryPoints==null){
			
		    trajectoryPoints = new GameObject[m_nDots];
		    for(int i = 0; i<(m_nDots/_DotDrawingFreq)+1; i++) {
			    trajectoryPoints[i] = CreateNewGraffiti(m_DotPrefab, new Vector3(0,0,-2.7f));
		    }
		}
		
	}
	
	/// <summary>
	/// Switches to the firing camera and pushes the shared level-select screen; picking a level
	/// there comes back through StartLoadLevel.
	/// </summary>
	protected void OnSelectLevelBegin() {
		SetCamera("TrickShotFiringCamera");
		
		ShowLevelSelect();
        PluginManager.logEvent("EnteredGame", "GameType", "TrickShot");
	}
	
	/// <summary>
	/// Leaving select-level means the environment has finished loading, so the per-level setup runs
	/// here rather than when the level is picked.
	/// </summary>
	protected void OnSelectLevelEnd() {
		OncePerLevelSetUp();
	}
	
	/// <summary>
	/// Binds the game to the freshly loaded level: it activates the shooting area, initializes the
	/// ball and records its start, subscribes to ball events, reads the camera bounds, adds intro
	/// locators for the nets, finds the kicker and wakes graffiti objects.
	/// </summary>
	private void OncePerLevelSetUp() {
        Dictionary<string, string> eventParameter = new Dictionary<string, string>();
        eventParameter.Add("GameType", "TrickShot");
        eventParameter.Add("Level", m_TrickShotLevel);
        PluginManager.logEvent("EnteredLevel", eventParameter);
		
		retryCount = 0;
		
		EnableShootingLocation();
                
        SoccerBall.Initialize();

		// Drops the cached ball references after Initialize so the next SoccerBall access finds
		// the "Ball" object again; the start point below comes from that fresh lookup. Clearing
		// OnBallShotEvent removes every subscriber left from earlier levels.
		_soccerBallInstance = null;
		_SoccerBall = null;
		OnBallShotEvent = null;
		
		m_BallStartPoint = SoccerBall.transform.position;
		m_BallLastLegitimatePoint = m_BallStartPoint;
		
		BallEvents ballEvents = SoccerBallObject.GetComponent<BallEvents>();
		ballEvents.BallStopEvent += OnBallFail;
		ballEvents.BallSuccessEvent += OnBallSuccess;
		
		// The bounds must be read before AddSoccerNetIntroLocators, because that method clamps
		// each locator through KeepCameraInBound, which measures against these points.
		m_LeftBound = locatorManager.GetLocator("LeftBound").transform.position;
		m_RightBound = locatorManager.GetLocator("RightBound").transform.position;
		m_TopBound = locatorManager.GetLocator("TopBound").transform.position;
		m_BottomBound = locatorManager.GetLocator("BottomBound").transform.position;
				
		AddSoccerNetIntroLocators ();

		m_player = FindObjectOfType(typeof(SoccerPlayer)) as SoccerPlayer;
		// The flat kicker figure starts hidden; AnimateShadowGuy shows it during aiming and
		// HideShadowGuy fades it out after the kick.
		m_playerProjection = GameObject.Find("guy"); //look for the 2.5D guy that sits at the start
		m_playerProjection.renderer.enabled = false;
		
		CallAllGraffitiObjects();
	}
	
	/// <summary>
	/// Adds one locator per goal net, named with index i in discovery order, so the intro can visit
	/// SoccerNet0, SoccerNet1 and so on until Exists fails. Each locator sits at the ballcam depth,
	/// clamped into the bounds, and is parented to its net so OnIntroUpdate can reach the net
	/// through transform.parent.
	/// </summary>
	private void AddSoccerNetIntroLocators(){
		UnityEngine.Object[] nets = FindObjectsOfType(typeof(SoccerNet));
		
		for(int i = 0; i< nets.Length; i++){
			SoccerNet n = nets[i] as SoccerNet;
			GameObject newLoc = new GameObject("Locator_SoccerNet" + i);
			Vector3 pos = n.transform.position;
			pos.z = locatorManager.GetLocator("ballcam").transform.position.z;
			newLoc.transform.position = KeepCameraInBound(pos);
			locatorManager.AddLocator(newLoc);
			newLoc.transform.parent = n.transform;
		}
	}
	
	/// <summary>
	/// Notifies each TSGraffitiObject in the scene that the game is now running.
	/// </summary>
	private void CallAllGraffitiObjects(){
		UnityEngine.Object[] objs = FindObjectsOfType(typeof(TSGraffitiObject));
		for(int i=0; i<objs.Length; i++){
			TSGraffitiObject go = objs[i] as TSGraffitiObject;
			go.TrickShotComesAlive();
		}
	}
	
	/// <summary>
	/// Walks the environment's direct children because GameObject.Find cannot see the shooting
	/// location while it is inactive; only the first child named "ShootingLocation" is activated.
	/// </summary>
	private void EnableShootingLocation(){
			for(int i=0; i<environment.transform.childCount;i++){
				GameObject go = environment.transform.GetChild(i).gameObject;
				if(go.name == "ShootingLocation"){
					go.SetActiveRecursively(true);
					return;
				}
			}
	}
	
	/// <summary>
	/// Polls every frame after a load has started. Once the environment manager is idle and an
	/// environment exists, it moves on to Settings and clears the flag that LoadLevelRoutine is
	/// waiting on.
	/// </summary>
	protected void OnSelectLevelUpdate()
	{
		if (m_bWaitingForLevelLoad && !gamestate.environmentManager.isLoading())
		{
                        if(environment == null)
                        {
                            return;
                        }
			SetState(RBState.Settings);
			m_bWaitingForLevelLoad = false;
		}
	}
	
	void ShowLevelSelect()
	{	
		LvlSelectState.gameType = PluginManager.eGameType.TRICK_SHOT;
		LvlSelectState.PushMe(null);
	}
	
	/// <summary>
	/// Called by the level-select screen; the coroutine runs on LvlSelectState.Instance.
	/// </summary>
	public override void StartLoadLevel(string name){
		levelOverride = m_TrickShotLevel = name;
		LvlSelectState.Instance.StartCoroutine(LoadLevelRoutine(name));
	}
	
	/// <summary>
	/// Shows the loading view, starts the environment load and raises m_bWaitingForLevelLoad. The
	/// ball-follow camera is switched off during the load, and EnableSoccerBall turns it back on.
	/// The routine yields each frame until OnSelectLevelUpdate clears the flag, then hides the
	/// view.
	/// </summary>
	IEnumerator LoadLevelRoutine(string name) {
		yield return LoadingView.Instance.showView();

		gamestate.environmentManager.Load(name, name);
		m_bWaitingForLevelLoad = true;
		
        GameObject ballcam = GameObject.Find("Locator_ballcam");
        if (ballcam != null)
        {
            BallFollowingCamera ballcamscript = ballcam.GetComponent<BallFollowingCamera>();
            if (ballcamscript != null)
            {
                ballcamscript.enabled = false;
            }
        }
        
		while(m_bWaitingForLevelLoad) {
			yield return null;
		}
		
		yield return LoadingView.Instance.hideView();
	}
	
	/// <summary>
	/// A full reset forgets the black-hole tally, which Settings keeps across retries, and sends
	/// the player back to level select.
	/// </summary>
	protected override void OnResetBegin()
	{
		base.OnResetBegin();
		
		HideAllTrickShotHuds();
		
		numBlackHoles = 0;
		
		ResetObjects();
		
        SetState(RBState.TrickShot_SelectLevel);
	}
	
	protected override string GetHowToPlayDesc(){
		return StringManager.Get("TRICKSHOT_HOWTOPLAY"); 
	}
	protected override string GetHowToPlayTitle(){
		return StringManager.Get("TRICKSHOT_HOWTOPLAY");
	}
	
	/// <summary>
	/// Prepares one attempt: it removes spawned objects, reactivates and resets the shooting-area
	/// objects, restores three shots and multiplier 1, puts the ball at the level start, and drains
	/// pending achievements so they are not shown during the first shot.
	/// </summary>
	protected override void OnSettingsBegin()
	{
		base.OnSettingsBegin();
		
		CleanUpSpawnedObjects();
		
		ResetObjects();
		
		m_BallCount = 0;
		
		m_LevelBallCount = m_StartBallCount;
		
		m_Multiplier = 1;
		
		m_GamePlayState = TSGamePlayState.NONE;
		
		m_BallLastLegitimatePoint = m_BallStartPoint;
		m_Success = false;
		ResetBall();
		
		scoreManager.ConsumeNewAchievements();

        Dictionary<string, string> eventParameters = new Dictionary<string, string>();
        eventParameters.Add("GameType", "TrickShot");
        eventParameters.Add("Level", m_TrickShotLevel);
        eventParameters.Add("RetryCount", retryCount.ToString());
        PluginManager.logEvent("StartedPlaying", eventParameters);
	}
	
	/// <summary>
	/// Keeps any child whose name contains "Dot", because the trajectory markers are built once and
	/// never rebuilt while the array exists. Destruction is deferred to the end of the frame, so
	/// the transform's children do not shift during the loop.
	/// </summary>
	void CleanUpSpawnedObjects()
	{
		foreach(Transform t in SpawnedObjectParent.transform)
		{
			if(!t.name.Contains("Dot"))
			{
				DestroyObject(t.gameObject);
			}	
		}
	}
	
	/// <summary>
	/// Reactivates every direct child of the shooting location, because objects may have been
	/// switched off during play, and calls Reset on those that carry a TSObject.
	/// </summary>
	void ResetObjects()
	{
		for(int i = 0; i < ShootingLocation.transform.childCount; i++)
		{
			if(!ShootingLocation.transform.GetChild(i).gameObject.active)
			{
				ShootingLocation.transform.GetChild(i).gameObject.SetActiveRecursively(true);
			}
			TSObject o = ShootingLocation.transform.GetChild(i).gameObject.GetComponent<TSObject>();
			if(o)
			{
				o.Reset();	
			}
		}
	}
	
	/// <summary>
	/// Settings has no waiting step; the next update goes straight to the intro.
	/// </summary>
	protected override void OnSettingsUpdate()
	{
		base.OnSettingsUpdate();
		
		SetState(RBStateBasedGame.State.Intro);	
	}
	
	/// <summary>
	/// Starts a 3-second camera move to the ballcam locator, opens the score session and shows the
	/// shot count with a skip button.
	/// </summary>
	protected override void OnIntroBegin()
	{		
		base.OnIntroBegin();
				
		TransitionCameraFOVTo("ballcam", Camera.mainCamera.fov, 3, Easing.Sinusoidal.easeInOut, true);
		
		scoreManager.StartGame(GameName, m_TrickShotLevel);
		
		ShowStartHUD();
		ShowSkipIntroButton();		
	}
	
	/// <summary>
	/// Drives the net tour one camera move at a time. When a move ends and no sparkle is pending,
	/// the cursor advances and a 1.5 s move to that net starts. When the next move ends, a sparkle
	/// appears at the net and a short 0.4 s move follows. If no locator has the next index, the
	/// tour ends and play begins.
	/// </summary>
	protected override void OnIntroUpdate(){
		base.OnIntroUpdate();
		
		// Skipping resets the tour cursor so a later intro starts from the first net again.
		if(_SkipIntro){
			_SkipIntro = false;
			_waitingAnim = false;
			_iSoccerNetLocator = -1;
			HideStartHUD();
			StopCameraTransition();
			SetStateAndUpdate(RBStateBasedGame.State.RunGame);
			return;
		}
		
		if(IsCameraTransitionFinished()){
			if(_waitingAnim){
				
				Spawnable s = spawnPool.Fetch("SoccerNetSparkle");
				if(s){	
					// The locator's parent is the net itself, and the sparkle takes the ball's
					// depth so it appears in the play plane.
					Vector3 pos = locatorManager.GetLocator("SoccerNet"+_iSoccerNetLocator).transform.parent.position;
					pos.z = SoccerBall.transform.position.z;
					s.transform.position = pos;
					s.gameObject.SetActiveRecursively(true);
				}
				
				TransitionCameraTo("SoccerNet"+_iSoccerNetLocator, .4f, Easing.Sinusoidal.easeInOut, true);
				_waitingAnim = false;
			}else{
				_iSoccerNetLocator ++;
				if(locatorManager.Exists("SoccerNet"+_iSoccerNetLocator)){
					TransitionCameraTo("SoccerNet"+_iSoccerNetLocator, 1.5f, Easing.Sinusoidal.easeInOut, true);
					_waitingAnim = true;
				}else{
					_waitingAnim = false;
					_iSoccerNetLocator = -1;
					HideStartHUD();
					SetStateAndUpdate(RBStateBasedGame.State.RunGame);
				}		
			}
		}
		
		// Moves a fixed fraction of the remaining gap each frame. With introZoom 20 and speed
		// 0.15, a camera at -30 goes to -30 + 0.15 × (-20 + 30) = -28.5, then -27.25, and so on.
		camZoomCur += introZoomSpd*(-introZoom - camZoomCur);
		if(camZoomCur > -camZoomMin){
			camZoomCur = -camZoomMin;
		}	
		else if(camZoomCur < -camZoomMax){
			camZoomCur = -camZoomMax;
		}
		
		Vector3 pos2 = Camera.mainCamera.transform.position;
		pos2.z = camZoomCur;
		Camera.mainCamera.transform.position = pos2;
	}
	
	protected override void OnIntroEnd()
	{
		base.OnIntroEnd();
		
		HideSkipIntroButton();
	}
	
	/// <summary>
	/// Shows the ball and turns the ball-follow camera back on; WARMUP then waits for the intro
	/// camera move to finish before aiming starts.
	/// </summary>
	protected override void OnPlayingBegin()
	{
		base.OnPlayingBegin();
		
		EnableSoccerBall();
		
		SetGamePlayState(TSGamePlayState.WARMUP);
	}
	
	protected override void OnPlayingUpdate()
	{
		base.OnPlayingUpdate();
		
		// run game stuff
		OnGamePlayUpdate();
		
		// Each phase eases the zoom toward its own target; with aimingZoom 30 and speed 0.2, a
		// camera at -20 steps to -22 and then -23.6.
		if(m_GamePlayState==TSGamePlayState.FIRING){
			camZoomCur += aimingZoomSpd*(-aimingZoom - camZoomCur);
		}else if(m_GamePlayState==TSGamePlayState.BALLFLYING){
			camZoomCur += flyingZoomSpd*(-flyingZoom - camZoomCur);
		}else if(m_GamePlayState==TSGamePlayState.BALLSTOP || m_GamePlayState==TSGamePlayState.ENDOFSHOT){
			camZoomCur += deadZoomSpd*(-deadZoom - camZoomCur);
		}
		
		// In phases outside aiming, firing and flying, the camera is placed directly over the ball
		// at the current depth, clamped into the bounds, and turned toward the ball.
		if(!(m_GamePlayState == TSGamePlayState.BALLFLYING || 
			 m_GamePlayState == TSGamePlayState.AIMING ||
			 m_GamePlayState == TSGamePlayState.FIRING)){
			
			if(camZoomCur > -camZoomMin){
				camZoomCur = -camZoomMin;
			}	
			else if(camZoomCur < -camZoomMax){
				camZoomCur = -camZoomMax;
			}
			Vector3 pos3 = SoccerBall.transform.position;
			pos3.z = camZoomCur;
			SetCameraPosition(pos3);
			SetCameraRotation();
		}
		
		// BALLSTOP passes both this block and the one above, so the follow step runs after the
		// direct placement in that phase.
		if((m_GamePlayState == TSGamePlayState.AIMING || 
			 m_GamePlayState == TSGamePlayState.BALLFLYING ||
			m_GamePlayState == TSGamePlayState.FIRING ||
			 m_GamePlayState == TSGamePlayState.BALLSTOP) 
			&& SoccerBallObject!=null){
			UpdateBallFollowingCamera(SoccerBallObject);
		}
		
	}
	
	
	/// <summary>
	/// Keeps the ball inside the middle 30% of the view in each direction. When the ball leaves
	/// that band, the camera moves 10% of the overshoot times the visible world size: at viewport x
	/// 0.75 with 40 units visible, it moves 40 × 0.10 × 0.1 = 0.4 units right. It also eases toward
	/// flyingZoom, so FIRING, BALLFLYING and BALLSTOP take two zoom steps per frame.
	/// </summary>
	void UpdateBallFollowingCamera(GameObject ball)
	{
		Vector2 ballScreen = Camera.mainCamera.WorldToViewportPoint(ball.transform.position);
		// World width and height of the view at the ball's depth, measured between the viewport
		// corners.
		Vector3 screenSize = Camera.mainCamera.ViewportToWorldPoint(new Vector3(1,1,ball.transform.position.z - Camera.mainCamera.transform.position.z)) - Camera.mainCamera.ViewportToWorldPoint(new Vector3(0,0,ball.transform.position.z - Camera.mainCamera.transform.position.z));
		Vector3 newPos = Camera.mainCamera.transform.position;
		if(ballScreen.x < .35){
			newPos.x += screenSize.x*(ballScreen.x - .35f)*.1f;
		}else if(ballScreen.x > .65){
			newPos.x += screenSize.x*(ballScreen.x - .65f)*.1f;
		}
		if(ballScreen.y < .35){
			newPos.y += screenSize.y*(ballScreen.y - .35f)*.1f;
		}else if(ballScreen.y > .65){
			newPos.y += screenSize.y*(ballScreen.y - .65f)*.1f;	
		}
		
		camZoomCur += flyingZoomSpd*(-flyingZoom - camZoomCur);
		if(camZoomCur > -camZoomMin){
			camZoomCur = -camZoomMin;
		}	
		else if(camZoomCur < -camZoomMax){
			camZoomCur = -camZoomMax;
		}
		newPos.z = camZoomCur;
		SetCameraPosition(newPos);
		SetCameraRotation();
	}
	
	/// <summary>
	/// Every camera placement in the playing state goes through the bounds clamp.
	/// </summary>
	void SetCameraPosition(Vector3 newPos)
	{
		Camera c = Camera.mainCamera;
		Vector3 p = KeepCameraInBound(newPos);
		c.transform.position = p;
	}
	
	/// <summary>
	/// Aims the camera mostly along +z with a small tilt toward the ball. Scaling x and y by
	/// tiltFactor (0.1) keeps the sideways part small against the depth gap. The clamp caps the
	/// vector at length 3, and for a positive tiltFactor the final multiply changes only its
	/// length, not the direction assigned to forward.
	/// </summary>
	void SetCameraRotation()
	{
		Camera c = Camera.mainCamera;
		
		Vector3 nextRot = SoccerBall.transform.position - c.transform.position;
		nextRot.x*=tiltFactor;
		nextRot.y*=tiltFactor;
		if(nextRot.sqrMagnitude > 9)
		nextRot = nextRot.normalized*3;
		c.transform.forward = tiltFactor*nextRot;
	}
	
	/// <summary>
	/// Returns the candidate position shifted so that no bound locator lies inside the view. Each
	/// bound still visible pushes the camera by the visible fraction beyond it: the left bound at
	/// viewport x 0.1 with 40 units visible moves the camera 4 units right. If the view is wider
	/// than the bounds, the opposite shifts can cancel out.
	/// </summary>
	public Vector3 KeepCameraInBound(Vector3 newCamPos)
	{
		Vector3 oldCamPos = Camera.mainCamera.transform.position;
		
		//allow me to use the calculations
		Vector3 tempNextCamPos = newCamPos;
		// Viewport conversions use the camera's current transform, so the camera is moved to the
		// candidate position here and restored before returning.
		Camera.mainCamera.transform.position = newCamPos;
		
		//get the real world size of the screen at this camera's position
		Vector3 screenSize = Camera.mainCamera.ViewportToWorldPoint(new Vector3(1,1,m_RightBound.z - newCamPos.z)) - Camera.mainCamera.ViewportToWorldPoint(new Vector3(0,0,m_RightBound.z - newCamPos.z));
		
		//get the edges of the camera        
        Vector2 leftScreen = Camera.mainCamera.WorldToViewportPoint(m_LeftBound);
		Vector2 rightScreen = Camera.mainCamera.WorldToViewportPoint(m_RightBound);
		Vector2 topScreen = Camera.mainCamera.WorldToViewportPoint(m_TopBound);
		Vector2 bottomScreen = Camera.mainCamera.WorldToViewportPoint(m_BottomBound);
		
		if(leftScreen.x > 0){//if the world left bound is not off of the screen shift the camera so it is at its edge
	  	  	tempNextCamPos.x += screenSize.x*(leftScreen.x);
		}
	  	if(rightScreen.x < 1){//if the world right bound is not off of the screen shift the camera so it is at its edge
			tempNextCamPos.x -= screenSize.x*(1-rightScreen.x);
	  	}
		if(topScreen.y < 1){//if the world top bound is not off of the screen shift the camera so it is at its edge
			tempNextCamPos.y -= screenSize.y*(1-topScreen.y);
	  	}
		if(bottomScreen.y > 0){//if the world bottom bound is not off of the screen shift the camera so it is at its edge
	  	  	tempNextCamPos.y += screenSize.y*(bottomScreen.y);
		}
		
		Camera.mainCamera.transform.position = oldCamPos;
		return tempNextCamPos;
	}
	
	/// <summary>
	/// Called while the ball flies and when that phase ends; the labels it writes exist only
	/// between ShowPointsHUD and HidePointsHUD.
	/// </summary>
	void UpdatePlayingHUD()
	{
		int levelBallCount = m_LevelBallCount;
		int ballCount = m_BallCount;
		int points = GetPoints();
		
		if(ballCount != _lastBallCount || levelBallCount != _lastLevelBallCount)
		{
			AsTextInstance("BallCountLabel").text = ballCount + "/" + m_LevelBallCount;
			_lastBallCount = ballCount;
		}
		
		if(points != _lastPoints)
		{
			AsTextInstance("PointsLabel").text = ""+points;
			_lastPoints = points;
		}
	}
	
	/// <summary>
	/// Called with the drag end point as the player aims; outside AIMING it does nothing. When the
	/// horizontal force changes sign, the kicker is moved to the other side of the ball and reset
	/// to its first frame.
	/// </summary>
	public void OnShootingForceChanged(Vector2 endPoint)
	{
		if(IsGamePlayState(TSGamePlayState.AIMING)){
			UpdateAimingWidget(endPoint);
			PredictBallPos();
			
			if(!_lastLeft){
				if(SoccerBall.GetForce().x < 0f){
					_lastLeft = true;
					AnimateShadowGuy(SoccerBall.GetForce(), false);
				}
			}else if(_lastLeft){
				if(SoccerBall.GetForce().x > 0f){
					_lastLeft = false;
					AnimateShadowGuy(SoccerBall.GetForce(), false);
				}
			}
		}
	}
	
	/// <summary>
	/// Redraws the arrow only after the force magnitude moves more than 20 or the angle more than 2
	/// from the last drawn values, which limits texture updates while dragging. The arrow always
	/// has a 50-pixel length in the drag direction.
	/// </summary>
	void UpdateAimingWidget(Vector2 endPoint)
	{
		if(!IsGamePlayState(TSGamePlayState.AIMING)){
			return;
		}
		
		bool bNeedUpdate = false;
		
		if(System.Math.Abs(_lastForceMag - SoccerBall.GetForce().magnitude) > 20){
			bNeedUpdate = true;
			_lastForceMag = SoccerBall.GetForce().magnitude;
		}
		
		if(System.Math.Abs(_lastForceAngle - SoccerBall.GetForceAngle()) > 2){
			bNeedUpdate = true;
			_lastForceAngle = SoccerBall.GetForceAngle();
		}
				
		if(bNeedUpdate){
			
			Vector2 startPoint = Camera.mainCamera.WorldToScreenPoint(SoccerBall.transform.position);
			
			ShowArrow(startPoint, startPoint + ((endPoint - startPoint).normalized*50f));
		}
	}
	
	/// <summary>
	/// Goes to zero or below once every allowed shot has left AIMING; IsGameOver tests exactly
	/// that.
	/// </summary>
	public int RemainingShots()
	{
		return m_LevelBallCount - m_BallCount;
	}
	
	public int GetShotsCount()
	{
		return m_BallCount;
	}
	
	/// <summary>
	/// Adds the select-level callbacks to the base list of state callbacks.
	/// </summary>
	protected override void PopulateStates()
	{
		base.PopulateStates();
		
		m_States.Add(new StateCallbacks()
		{
			OnBegin=OnSelectLevelBegin,
			OnEnd = OnSelectLevelEnd,
			OnUpdate = OnSelectLevelUpdate
		});	
	}

    /// <summary>
    /// Fetches from the pool and returns null when the pool has nothing to give.
    /// </summary>
    public GameObject CreateParticle(string particlePrefabName, Vector3 pos)
    {     
        Spawnable particleGo = spawnPool.Fetch(particlePrefabName);
        if (particleGo != null)
        {
			particleGo.gameObject.SetActiveRecursively(true);
            particleGo.transform.position = pos;
            return particleGo.gameObject;
        }

		return null;
    }

	/// <summary>
	/// Pooled extra ball, registered in m_ExtraBalls so the end of the shot waits for it and
	/// parented under the spawn root so it is cleaned up with the attempt.
	/// </summary>
	public TSSoccerBall SpawnSoccerBall(Vector3 pos)
	{
		Spawnable ballGo = spawnPool.Fetch("Ball");
		if(ballGo!=null)
		{
			ballGo.gameObject.SetActiveRecursively(true);
			ballGo.transform.position = pos;
			TSSoccerBall b = ballGo.gameObject.GetComponent<TSSoccerBall>();
            m_ExtraBalls.Add(b);
			
			b.transform.parent = SpawnedObjectParent.transform;
			
			return b;
		}
		
        return null;
	}
	
	/// <summary>
	/// Only stops tracking the ball; the object itself is left alone.
	/// </summary>
	public void DespawnSoccerBall(TSSoccerBall soccerBall)
	{
		m_ExtraBalls.Remove(soccerBall);
	}
	
    /// <summary>
    /// Hides the markers for every step from startDot on; HideBallTrajectory(0) hides all 40
    /// markers that the step loop uses (indices 0–39).
    /// </summary>
    void HideBallTrajectory(int startDot)
    {    
        if (trajectoryPoints == null)
        {
            return;
        }
	
	    for(int i = startDot; i < m_nDots; i++)
	    {
			if(i%_DotDrawingFreq == 0){
	        	trajectoryPoints[i/_DotDrawingFreq].renderer.enabled = false;
			}
	    }
	}
	
	/// <summary>
	/// Predicts the flight as a plain projectile and draws it with markers. Step i uses t = (i+1) ×
	/// 0.01 s, x = x0 + vx·t and y = y0 + vy·t + ½·g·t². When a sphere cast along a step hits
	/// scenery, the path is mirrored off the surface for up to nine more steps, and the ball is
	/// told to use that same bounce direction.
	/// </summary>
	public void PredictBallPos()
	{
	    if(trajectoryPoints==null){
			
		    trajectoryPoints = new GameObject[m_nDots];
		    for(int i = 0; i<(m_nDots/_DotDrawingFreq)+1; i++) {
			    trajectoryPoints[i] = CreateNewGraffiti(m_DotPrefab, new Vector3(0,0,-2.7f));
		    }
		}
	    
		
		// calculate the velocity vector
        // collect ray cast hit *data* for the update loop
		float mass = 10000000;
		// Launch velocity is the force times the ball's shooting factor, capped at MaxVelocity
		// like the real shot.
		Vector3 velocityVector = (SoccerBall.GetForce()*SoccerBall.ShootingFactor);
		
		if(velocityVector.sqrMagnitude > SoccerBall.MaxVelocity*SoccerBall.MaxVelocity){
			velocityVector = velocityVector.normalized*SoccerBall.MaxVelocity;
		}
		// Vertical acceleration matches the ball's scaled gravity, so with vy 10, g -9.81 and t
		// 1.0 s the point sits 10 − 4.905 ≈ 5.1 units above the start.
		float g0 = (Physics.gravity.y)*SoccerBall.gravityMultiplier;
		float t0 = 0;
		Vector3 pos0 = SoccerBall.transform.position;
		
		float a0 = -(velocityVector.x / mass);
		float vz0 = velocityVector.x;
		float at = g0 - (velocityVector.y / mass);
		float vzt = velocityVector.y;
		
		bool hitSomething = false;
		Vector3 _lastPos = pos0;
		float segLength = 0f;
		float ballRadius = SoccerBall.collider.bounds.extents.x;
		// Any earlier bounce override is cleared first, so the ball only keeps one when this pass
		// finds a hit.
		SoccerBall.SetOverrideCollisionResponse(false, null);
		for (int i = 0; i<m_nDots; i++) 
		{
			if(hitSomething){
				if(i%_DotDrawingFreq == 0)
					trajectoryPoints[i/_DotDrawingFreq].renderer.enabled = false;
			}else{
				if(i%_DotDrawingFreq == 0)
					trajectoryPoints[i/_DotDrawingFreq].renderer.enabled = true;
				
				
		        t0 += _dt;
				
				at = g0;
				vzt = at*t0 + velocityVector.y;
				a0 = -(vz0/mass);   // Assuming that there are no air-resistance forces
		        vz0 = a0*t0 + velocityVector.x;
				
				if(new Vector3(vz0,vzt,0).sqrMagnitude > SoccerBall.MaxVelocity*SoccerBall.MaxVelocity){
					Vector3 temp = new Vector3(vz0,vzt,0);
					temp = temp.normalized*SoccerBall.MaxVelocity;
					vz0 = temp.x;
					vzt = temp.y;
				}
				
				// The horizontal position below uses the launch x velocity, so the predicted path
				// is a parabola.
				vz0 = velocityVector.x;
		        
				float pos0x = (vz0*t0) + pos0.x;
		        float pos0y = (0.5f*(g0)*t0*t0) + (velocityVector.y*t0) + pos0.y;
				
				Vector3 newPos;
				newPos = new Vector3();
				newPos.z = SoccerBall.transform.position.z;
				newPos.y = pos0y;
				newPos.x = pos0x;
				// Only every fifth step moves a marker, but every step is tested for collisions.
				if(i%_DotDrawingFreq == 0){
					trajectoryPoints[i/_DotDrawingFreq].transform.position = newPos;
				}
	            // The cast covers exactly the distance travelled since the previous step, so
	            // consecutive casts join into a continuous swept path.
	            segLength = (newPos - _lastPos).magnitude;
				_lastPos = newPos;
				
		        
		        // The ball's own layer is excluded so the prediction does not hit the ball it
		        // starts from.
		        int layerMask = 1 << LayerMask.NameToLayer("TSSoccerBall");
		        layerMask = ~layerMask;
		        RaycastHit hit;
		        if (Physics.SphereCast (newPos, ballRadius, new Vector3(vz0, vzt), out hit, 
		            segLength, layerMask))
		        {
					TSGraffitiObject go = hit.collider.gameObject.GetComponent<TSGraffitiObject>();
					// Graffiti objects can opt out of shaping the prediction, and colliders whose
					// names start with "BALL" are skipped too; either way the loop moves on to the
					// next step.
					if(go != null && !go.m_InfluenceBallTrajectoryPrediction){
						continue;
					}
					
					if(hit.collider.name.ToUpper().StartsWith("BALL")){
						continue;
					}

					//first I find the vector that exactly connects a and b. Is the vector obtained by subtracting the b point position from the a point position.
					Vector3 aB = -hit.normal;
					//Secondly I'll project the Ball's position on the ray. Dot product helps me to achieve it
					Vector3 aP = newPos - hit.point;	
					aP.z = 0;
					Vector3 proj_AP_onto_AB = aB * (aP.x*aB.x + aP.y*aB.y);
					//Third we calculate V and add it to the Ball position
					Vector3 V = proj_AP_onto_AB - aP;
					// V runs from aP to its projection on the normal, so newPos + 2V is newPos
					// mirrored across the line through the hit point along the normal. A ball cast
					// from (-1,1) hitting a floor at the origin with normal (0,1) gives V (1,0)
					// and mirror point (1,1), so the bounce leaves along (1,1) normalized.
					Vector3 newPoint = newPos + 2*V;
					Vector3 direc = (newPoint-hit.point).normalized;

					Vector3 raycastShot = direc;
		        	// Places at most the nine steps after the hit along the bounce line, spaced by
		        	// the last step length, then hides every marker after them.
		        	for(int j=i+1; j<Math.Min(m_nDots, i+10); j++){
						Vector3 delta = hit.point + direc*(j-i)*segLength;
						delta.z = -2.3f;
						if(j%_DotDrawingFreq == 0)
		        		trajectoryPoints[j/_DotDrawingFreq].transform.Translate(delta - trajectoryPoints[j/_DotDrawingFreq].transform.position, Space.World);
		        	}	
					HideBallTrajectory(Math.Min(m_nDots, i+10));
					
					// The ball receives the collider and direction that were hit, so its real
					// bounce can follow the drawn one.
					SoccerBall.SetOverrideCollisionResponse(true, hit.collider.gameObject);
					SoccerBall.SetCollisionResponseDir(raycastShot);
					
					hitSomething = true;
		        	break;
		        }
				
			}
		}
	}
	
	/// <summary>
	/// Coins go through the same instantiation as graffiti and end up under the spawn root.
	/// </summary>
	public GameObject CreateCoin(Vector3 pos)
	{
		return CreateNewGraffiti(m_CoinPrefab, pos);
	}
	
	/// <summary>
	/// Instantiates with the prefab's own rotation and parents the copy under the spawn root; a
	/// null prefab returns null.
	/// </summary>
	public GameObject CreateNewGraffiti(GameObject prefab, Vector3 pos)
	{
		if(prefab!=null)
		{
			GameObject g = Instantiate(prefab, pos, prefab.transform.rotation) as GameObject;
			g.transform.parent = SpawnedObjectParent.transform;
			return g;
		}
		return null;
	}
	
	/// <summary>
	/// Touch input is taken only while unpaused and while aiming, firing or flying.
	/// </summary>
	public bool HandleGamePlayTouchEvents()
	{
		return !m_bPaused && (m_GamePlayState == TSGamePlayState.AIMING || m_GamePlayState == TSGamePlayState.BALLFLYING || m_GamePlayState == TSGamePlayState.FIRING);
	}
	
	/// <summary>
	/// Records the level, total score, bonus balls earned (shots allowed minus the starting three)
	/// and the multiplier before closing the score session.
	/// </summary>
	protected override void OnPlayingEnd()
	{
		base.OnPlayingEnd();
		
		DisableSoccerBall();
		
		scoreManager.SetStat("Level", m_TrickShotLevel);
		scoreManager.SetStat("TotalScore", GetPoints());
		scoreManager.SetStat("ExtraBalls", m_LevelBallCount - m_StartBallCount);
		scoreManager.SetStat("EndMultiplier", m_Multiplier);
		scoreManager.EndGame();
	}
	
	protected override void OnOutroBegin()
	{
		base.OnOutroBegin();
		
		HidePointsHUD();
		
	}
	
	/// <summary>
	/// The outro holds for two seconds before the summary.
	/// </summary>
	protected override void OnOutroUpdate()
	{
		if(stateTime>2)
			SetState(RBStateBasedGame.State.SummaryScreen);
	}
	
	/// <summary>
	/// The cheer volume depends on the total: above 5000 points plays the loud cheer.
	/// </summary>
	protected override void OnSummaryScreenBegin() 
	{
		HideOptionsButton();		
		
		ShowSummaryHUD();
		
		if(scoreManager.GetPoints() > 5000)
		{
			AudioManager.PlaySFX("CheerLoud", 0.8f);
		}
		else
		{
			AudioManager.PlaySFX("CheerQuiet", 0.8f);
		}
	}
	
	protected override void OnSummaryScreenEnd() 
	{
		HideSummaryHUD();
	}
	
	/// <summary>
	/// Called when the state leaves AIMING, so a shot is spent as soon as aiming ends, whatever
	/// happens next.
	/// </summary>
	void UseUpBall()
	{
		m_BallCount++;
	}
		
	/// <summary>
	/// Setting the current phase again does nothing; otherwise the exit and entry actions run
	/// before the new phase and its start time are recorded.
	/// </summary>
	void SetGamePlayState(TSGamePlayState _state)
	{
		if(_state==m_GamePlayState)
			return;
		OnGamePlayStateChanged(m_GamePlayState, _state);
		
		m_GamePlayState = _state;
		m_GamePlayStateStartTime = Time.time;
	}
	
	/// <summary>
	/// First runs the exit actions of the old phase, then the entry actions of the new one.
	/// </summary>
	void OnGamePlayStateChanged(TSGamePlayState oldState, TSGamePlayState newState)
	{
		switch (oldState)
		{
			case TSGamePlayState.BALLFLYING:
				HideNextShotButton();
				HideZoomButtons();
				UpdatePlayingHUD();
				break;
			// When the game is over, the result texts stay on screen until the player taps in
			// ENDOFSHOT.
			case TSGamePlayState.BALLSTOP:
				if(!IsGameOver()){
					HideSuccessHUD();
					HideFailureHUD();
					HideAchievementHUD();
				}
				break;
			case TSGamePlayState.ENDOFSHOT:
				HidePleaseTouchText();
				break;
			// Leaving AIMING is where the shot is counted.
			case TSGamePlayState.AIMING:
				UseUpBall();
				HideReplayButton();
				HideIndicatorArrow();
				break;
			default:
				break;
		}
		
		// onEnter
		switch (newState)
		{
			// Puts the ball back at the current start point and hides the play HUD while the
			// camera settles.
			case TSGamePlayState.WARMUP:
				ResetBall();
				HideOptionsButton();
				HidePointsHUD();
				ShowZoomButtons();
				break;
			// GoToNextBall picks the start point and clears the last shot's points and result; the
			// ballcam locator is moved to the aiming depth before the camera eases onto it.
			case TSGamePlayState.AIMING:
				ShowOptionsButton();
				ShowPointsHUD();
				GoToNextBall();
				AnimateShadowGuy(new Vector3(1,0,0), false);
				
				GameObject ballcam = locatorManager.GetLocator("ballcam");
				Vector3 ballcamPos = ballcam.transform.position;
				ballcamPos.z = -aimingZoom;
				ballcam.transform.position = ballcamPos;
				
				TransitionCameraFOVTo("ballcam", Camera.mainCamera.fov, 1.5f, Easing.Sinusoidal.easeInOut, true);
				
				break;
			case TSGamePlayState.BALLFLYING:
				ShowNextShotButton();
				
				break;
			// Ends a shot: it scores shot-count and black-hole achievements, shows any new
			// achievement names and the success or failure text, and prompts for a tap when no
			// shots remain.
			case TSGamePlayState.BALLSTOP:
			
				if(m_Success){
					m_MoveBallToStartPos = true;
				
					// m_BallCount already includes this shot, because leaving AIMING counted it,
					// so 1 means the first shot of the attempt scored.
					if(m_BallCount == 1){
						HandleAchievementConditionsMet(Achievements.OneKickGoal);
					}
					
					if(m_BallCount == 2){
						HandleAchievementConditionsMet(Achievements.TwoKickGoal);
					}
				}
							
				// The black-hole tally is only reset in OnResetBegin, so balls lost across retries
				// of a level add up toward the award at exactly 5.
				if(m_BallInBlackHole){
						numBlackHoles++;
						if(numBlackHoles == 5){
							HandleAchievementConditionsMet(Achievements.LoseBallsDownBlackHole);
						}
					}
				m_BallInBlackHole = false;
				
				List<string> achList = scoreManager.ConsumeNewAchievements();
				if(achList.Count > 0)
				{
					ShowAchievementHUD(achList);
				}
				
				if(m_Success){
					ShowSuccessHUD();
				}else{
					ShowFailureHUD();
				}
				
				if(IsGameOver()){
					ShowPleaseTouchText();
				}
				
				scoreManager.ConsumeNewAchievements();
				
				HideOptionsButton();
				HidePointsHUD();
				break;
				
			case TSGamePlayState.ENDOFSHOT:
				break;
			
			default:
				break;
		}
		
		
		
	}
	
	void OnGamePlayUpdate(){
		switch (m_GamePlayState)
		{
			case TSGamePlayState.WARMUP:
				if(IsCameraTransitionFinished()){
					SetGamePlayState(TSGamePlayState.AIMING);
				}
				break;
			case TSGamePlayState.AIMING:
				break;
			case TSGamePlayState.BALLSTOP:
				// A success waits 2.5 s before ENDOFSHOT, a failure 1 s.
				float delay = (m_Success ? 2.5f : 1f);
				if((Time.time - m_GamePlayStateStartTime) > delay)
					SetGamePlayState(TSGamePlayState.ENDOFSHOT);
				break;
			case TSGamePlayState.ENDOFSHOT:
				// With shots left, aiming resumes once the camera move has finished; with none
				// left, the code waits for a tap and then goes to the outro.
				if(IsCameraTransitionFinished() && !IsGameOver()){
					SetGamePlayState(TSGamePlayState.AIMING);
				}
				
				if(IsGameOver() && m_screenTapped){
					HideFailureHUD();
					HideSuccessHUD();
					HideAchievementHUD();
					HidePleaseTouchText();
					m_screenTapped = false;
					SetState(RBStateBasedGame.State.Outro);
				}
				break;
			case TSGamePlayState.BALLFLYING:
				UpdatePlayingHUD();
				break;
		}
	}

    bool m_screenTapped = false;
    /// <summary>
    /// Sets a flag that ENDOFSHOT reads; ShowPleaseTouchText clears it so taps made before the
    /// prompt do not count.
    /// </summary>
    public void OnScreenTapped()
    {
        m_screenTapped = true;
    }
	
	void ShowPleaseTouchText(){
		AddUITextInstance("PleaseTouchTxt", "text", StringManager.Get("PLEASETOUCH"), 0, 0);
		UITextInstance txt = AsTextInstance("PleaseTouchTxt");
		txt.textScale = .7f;
		txt.alignMode = UITextAlignMode.Center;
		txt.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt.pixelsFromCenter(100, 0);
		m_screenTapped = false;
	}
	
	void HidePleaseTouchText(){
		RemoveUIControl("PleaseTouchTxt");
	}
	
	/// <summary>
	/// Pops the new multiplier in the middle of the screen, doubling its scale over one second,
	/// then removes it.
	/// </summary>
	void ShowMultiplierIncrementMessage(int multiplier)
	{
		AddUITextInstance("MultiplierIncrementTxt", "text", multiplier+"X " + StringManager.Get("Multiplier") + "!", 0, 0);
		UITextInstance txt = AsTextInstance("MultiplierIncrementTxt");
		txt.textScale = .7f;
		txt.alignMode = UITextAlignMode.Center;
		txt.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt.pixelsFromCenter(100, 0);
		
		UIAnimation easeIn = txt.scaleTo(1, 2*txt.scale, Easing.Sinusoidal.easeInOut);
		easeIn.onComplete = HideMultiplierIncrementMessage;
	}
	
	void HideMultiplierIncrementMessage()
	{
		RemoveUIControl("MultiplierIncrementTxt");
	}
	
	/// <summary>
	/// Adds a shot to this attempt; the message is skipped while one is already showing, but the
	/// shot is still added.
	/// </summary>
	public void GiveBonusBall()
	{
		m_LevelBallCount++;
		ShowBonusBallMessage();
	}	
	
	void ShowBonusBallMessage()
	{
		if(controls.ContainsKey("ExtraBallTxt"))
		{
			
			return;
		}
		
		AddUITextInstance("ExtraBallTxt", "text", StringManager.Get("EXTRABALL"), 0, 0);
		UITextInstance txt = AsTextInstance("ExtraBallTxt");
		txt.textScale = .7f;
		txt.alignMode = UITextAlignMode.Center;
		txt.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt.pixelsFromCenter(75, 0);
		
		UIAnimation easeIn = txt.scaleTo(.75f, 2*txt.scale, Easing.Sinusoidal.easeInOut);
		easeIn.onComplete = HideBonusBallMessage;
	}
	
	void HideBonusBallMessage()
	{
		RemoveUIControl("ExtraBallTxt");	
	}
	
	/// <summary>
	/// Each text is drawn twice, once with a black copy offset by (2,-2) pixels to act as a drop
	/// shadow; the points line sits 10% of the screen height from centre.
	/// </summary>
	void ShowSuccessHUD()
	{
		AddUITextInstance("GoodShotTxtShadow", "text", StringManager.Get("TS_Description1"), 0, 0);
		AddUITextInstance("GoodShotTxt", "text", StringManager.Get("TS_Description1"), 0, 0);
		
		
		
		UITextInstance txtA = AsTextInstance("GoodShotTxt");
		txtA.textScale = .7f;
		txtA.alignMode = UITextAlignMode.Center;
		txtA.verticalAlignMode = UITextVerticalAlignMode.Center;
		txtA.pixelsFromCenter(0, 0);
		
		UITextInstance txt = AsTextInstance("GoodShotTxtShadow");
		txt.textScale = .7f;
		txt.alignMode = UITextAlignMode.Center;
		txt.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt.pixelsFromCenter(2, -2);
		txt.color = Color.black;
		
		
		
		AddUITextInstance("SuccessPointsTxtShadow", "text", string.Empty + m_ShotPoints + " " + StringManager.Get("POINTS") + ".", 0, 0);
		AddUITextInstance("SuccessPointsTxt", "text", string.Empty + m_ShotPoints + " " + StringManager.Get("POINTS") + ".", 0, 0);
		
		
		
		
		txtA = AsTextInstance("SuccessPointsTxt");
		txtA.alignMode = UITextAlignMode.Center;
		txtA.verticalAlignMode = UITextVerticalAlignMode.Center;
		txtA.pixelsFromCenter((int)(Screen.height*.1f), 0);
		
		txt = AsTextInstance("SuccessPointsTxtShadow");
		txt.alignMode = UITextAlignMode.Center;
		txt.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt.pixelsFromCenter((int)(Screen.height*.1f + 2), -2);
		txt.color = Color.black;
	}
	
	void HideSuccessHUD()
	{
		RemoveUIControl( "GoodShotTxt");
		RemoveUIControl( "SuccessPointsTxt");
		RemoveUIControl( "GoodShotTxtShadow");
		RemoveUIControl( "SuccessPointsTxtShadow");
	}
	
	/// <summary>
	/// Picks a message from the shot's points: below 99 a blank, from 99 to 498 TS_Description2,
	/// and 499 or more TS_Description1; so 250 points shows TS_Description2.
	/// </summary>
	void ShowFailureHUD()
	{
		string message = string.Empty;
		if(m_ShotPoints<99)
		{
			message = " ";
		}
		else if(m_ShotPoints<499)
		{
			message = StringManager.Get("TS_Description2");
		}
		else
		{
			message = StringManager.Get("TS_Description1");
		}
		
		UITextInstance txt = null;
		UITextInstance txt2 = null;
		if(message != string.Empty) {
			AddUITextInstance("FailureTxtShadow", "text", message, 0, 0);
			AddUITextInstance("FailureTxt", "text", message, 0, 0);
						
			txt = AsTextInstance("FailureTxt");
			txt.textScale = .7f;
			txt.alignMode = UITextAlignMode.Center;
			txt.pixelsFromCenter(0, 0);
			
			txt2 = AsTextInstance("FailureTxtShadow");
			txt2.textScale = .7f;
			txt2.alignMode = UITextAlignMode.Center;
			txt2.pixelsFromCenter(2, -2);
			txt2.color = Color.black;
		}		
		
		
		
		
		
		AddUITextInstance("FailurePointsTxtShadow", "text", string.Empty + m_ShotPoints + " " + StringManager.Get("POINTS") + ".", 0, 0);
		AddUITextInstance("FailurePointsTxt", "text", string.Empty + m_ShotPoints + " " + StringManager.Get("POINTS") + ".", 0, 0);
		
		
		txt = AsTextInstance("FailurePointsTxt");
		txt.alignMode = UITextAlignMode.Center;
		txt.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt.pixelsFromCenter((int)(Screen.height*.1f), 0);
		
		txt2 = AsTextInstance("FailurePointsTxtShadow");
		txt2.alignMode = UITextAlignMode.Center;
		txt2.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt2.pixelsFromCenter((int)(Screen.height*.1f + 2), -2);
		txt2.color = Color.black;
		
		
	}	
	
	/// <summary>
	/// Stores the row count so HideAchievementHUD removes exactly the rows made here. Rows start 30
	/// pixels below the title at -20% of the screen height and are 40 pixels apart, so with two
	/// achievements rows 0 and 1 sit at +30 and +70.
	/// </summary>
	void ShowAchievementHUD(List<string> achievements)
	{
		_NumberOfAchievementTxts = achievements.Count;
		
		AddUITextInstance("AchievementTitleShadow", "text", "Achievements:", 0, 0);
		AddUITextInstance("AchievementTitleTxt", "text", "Achievements:", 0, 0);
		
		
		string achievementName;
		
		UITextInstance txt = AsTextInstance("AchievementTitleTxt");
		txt.textScale = .7f;
		txt.alignMode = UITextAlignMode.Center;
		txt.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt.pixelsFromCenter((int)(-Screen.height*.2f), 0);
		txt.color = Color.yellow;
		
		UITextInstance txt2 = AsTextInstance("AchievementTitleShadow");
		txt2.textScale = .7f;
		txt2.alignMode = UITextAlignMode.Center;
		txt2.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt2.pixelsFromCenter((int)(-Screen.height*.2f - 3), -2);
		txt2.color = Color.black;
		
		
		for(int i = 0; i < achievements.Count; i++)
		{
			achievementName = scoreManager.GetAchievementName(achievements[i]);
			
			AddUITextInstance("AchievementTxt" + i + "Shadow", "text", achievementName, 0, 0);
			AddUITextInstance("AchievementTxt" + i, "text", achievementName, 0, 0);
						
			txt = AsTextInstance("AchievementTxt" + i);
			txt.textScale = .5f;
			txt.alignMode = UITextAlignMode.Center;
			txt.verticalAlignMode = UITextVerticalAlignMode.Center;
			txt.pixelsFromCenter((int)(-Screen.height*.2f + 30 + 40*i), 0);
			txt.color = Color.yellow;
			
			txt2 = AsTextInstance("AchievementTxt" + i + "Shadow");
			txt2.textScale = .5f;
			txt2.alignMode = UITextAlignMode.Center;
			txt2.verticalAlignMode = UITextVerticalAlignMode.Center;
			txt2.pixelsFromCenter((int)(-Screen.height*.2f + 33 + 40*i), -2);
			txt2.color = Color.black;
		}
	}
	
	/// <summary>
	/// Relies on the count recorded by ShowAchievementHUD; it then resets the count so a second
	/// call removes nothing more.
	/// </summary>
	void HideAchievementHUD()
	{
		// remove the title
		RemoveUIControl("AchievementTitleTxt");
		RemoveUIControl("AchievementTitleShadow");
		
		// remove the achievements
		for(int i=0; i< _NumberOfAchievementTxts; i++){
			RemoveUIControl("AchievementTxt" + i);
			RemoveUIControl("AchievementTxt" + i + "Shadow");
		}
		
		_NumberOfAchievementTxts = 0;
	}
	
	/// <summary>
	/// The handler sets a flag that OnIntroUpdate reads on its next frame.
	/// </summary>
	void ShowSkipIntroButton()
	{
		ShowButton("SkipIntro", StringManager.Get("SKIP"), .9f);
		AsButton("SkipIntro").pixelsFromCenter(150, 0);
		AsButton("SkipIntro").onTouchUpInside += onButton(SkipIntro);
	}
	
	void SkipIntro()
	{
		_SkipIntro = true;
		HideSkipIntroButton();
	}
	
	void HideSkipIntroButton()
	{
		RemoveUIControl("SkipIntro");
	}
	
	void ShowNextShotButton()
	{

		ShowButton("NextShot", StringManager.Get("NEXTSHOT"),.75f);
		SetButtonTextScale("NextShot", .75f);
		AsButton("NextShot").pixelsFromBottomLeft(0, 0);
		AsButton("NextShot").onTouchUpInside += onButton(NextShotButton);
	}
	
	void ShowReplayButton()
	{
		ShowButton("REPLAY", StringManager.Get("REPLAY"), 1f);
		AsButton("REPLAY").pixelsFromBottomLeft(0, 0);
		AsButton("REPLAY").onTouchUpInside += onButton(OnReplayButton);
	}
	
	void OnReplayButton()
	{
	}
	
	void HideReplayButton()
	{
		RemoveUIControl("REPLAY");
	}

	/// <summary>
	/// Ends the flight by hand, even while balls are still moving.
	/// </summary>
	void NextShotButton()
	{
		SetGamePlayState(TSGamePlayState.BALLSTOP);
	}
	
	void HideNextShotButton()
	{
		RemoveUIControl("NextShot");
	}
	
	void HideFailureHUD()
	{
		RemoveUIControl( "FailureTxt");
		RemoveUIControl( "FailurePointsTxt");
		RemoveUIControl( "FailureTxtShadow");
		RemoveUIControl( "FailurePointsTxtShadow");	
	}
	
	void ShowZoomButtons()
	{
	}
	
	void HideZoomButtons()
	{
	}
	
	void ZoomOut()
	{
		float next = Math.Max(Camera.mainCamera.transform.position.z - zoomInc, -camZoomMax);
		if(m_GamePlayState==TSGamePlayState.AIMING || m_GamePlayState == TSGamePlayState.FIRING){
			aimingZoom = next;
		}else if(m_GamePlayState==TSGamePlayState.BALLFLYING){
			flyingZoom = next;
		}else if(m_GamePlayState==TSGamePlayState.BALLSTOP || m_GamePlayState==TSGamePlayState.ENDOFSHOT){
			deadZoom = next;
		}else if(m_GamePlayState==TSGamePlayState.WARMUP){
			introZoom = next;
		}
	}
	
	void ZoomIn()
	{
		float next = Math.Min(Camera.mainCamera.transform.position.z + zoomInc, -camZoomMin);
		if(m_GamePlayState==TSGamePlayState.AIMING || m_GamePlayState == TSGamePlayState.FIRING){
			aimingZoom = next;
		}else if(m_GamePlayState==TSGamePlayState.BALLFLYING){
			flyingZoom = next;
		}else if(m_GamePlayState==TSGamePlayState.BALLSTOP || m_GamePlayState==TSGamePlayState.ENDOFSHOT){
			deadZoom = next;
		}else if(m_GamePlayState==TSGamePlayState.WARMUP){
			introZoom = next;
		}
	}
	
	void DisableSoccerBall()
	{
        SoccerBall.Dissappear();
	}
	
	/// <summary>
	/// Re-enables the ball-follow camera that LoadLevelRoutine switched off; each missing piece
	/// stops the method quietly.
	/// </summary>
	void EnableSoccerBall()
	{
        SoccerBall.Appear();

        GameObject g = GameObject.Find("Locator_ballcam");
        if (g == null)
        {
            return;
        }
        BallFollowingCamera bfc = g.GetComponent<BallFollowingCamera>();
        if (bfc == null)
        {
            return;
        }
        bfc.enabled = true;
    }
	
	/// <summary>
	/// Registers the text styles that the HUD code refers to by name: the two CaptureIt fonts and
	/// "text".
	/// </summary>
	void SetupHUD() {	
		AddUIText("TSFontSmall", "CaptureIt_18pt");
		AddUIText("TSFontSmallInverse", "CaptureIt2_18pt");
		AddUIText("text", "prototype");
    }
	
	/// <summary>
	/// The starting shot count comes from the constant, not from m_LevelBallCount.
	/// </summary>
	void ShowStartHUD(){
		AddUITextInstance("StartHUDTextShadow", "text", m_StartBallCount + " " + StringManager.Get("SHOT") + "S", 0, 0);
		AddUITextInstance("StartHUDText", "text", m_StartBallCount + " " + StringManager.Get("SHOT") + "S", 0, 0);
		
		UITextInstance txt2 = AsTextInstance("StartHUDTextShadow");
		txt2.alignMode = UITextAlignMode.Center;
		txt2.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt2.pixelsFromCenter(2, -2);
		txt2.color = Color.black;
		
		UITextInstance txt = AsTextInstance("StartHUDText");
		txt.alignMode = UITextAlignMode.Center;
		txt.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt.pixelsFromCenter(0, 0);
	}
	
	void HideStartHUD(){
		RemoveUIControl("StartHUDText");
		RemoveUIControl("StartHUDTextShadow");
	}
	
	public void ShowOptionsButton()
	{
		ShowButton("Pause", StringManager.Get("PAUSE"), 1f);
		AsButton("Pause").pixelsFromBottomRight(0, 0);
		AsButton("Pause").onTouchUpInside += onButtonFast(ShowPauseScreen);  
	}

    /// <summary>
    /// The retry count is sent with the next StartedPlaying event logged in OnSettingsBegin.
    /// </summary>
    public override void RetryGame()
    {
    	retryCount++;
        HideAllTrickShotHuds();
       	gotoSettings();
    	base.RetryGame();
    }

    public override void GoToLevelSelect()
    {
        SetState(RBState.TrickShot_SelectLevel);
	}
	
	/// <summary>
	/// Ends any flight still in progress by reporting a main-ball failure; OnBallFail ignores this
	/// outside BALLFLYING. It then removes every score popup made so far and restores the physics
	/// step before the base exit.
	/// </summary>
	public override void ExitGame()
	{
		OnBallFail(SoccerBall, null);
		HideOptionsButton();
		HideAllTrickShotHuds();
        for (int i = 0; i < _ScoreAnimCounter; i++)
            RemoveUIControl("scoreAnim" + i);
		Time.fixedDeltaTime = .03333333f;
		base.ExitGame();
	}
	
	public void HideOptionsButton()
	{
		RemoveUIControl("Pause");
	}
	
	/// <summary>
	/// HD screens report doubled sizes, so they are halved before the labels are laid out by screen
	/// fractions.
	/// </summary>
	void ShowPointsHUD(){
		int screenHeight = UI.instance.Screen_height;
		int screenWidth = UI.instance.Screen_width;
		if(UI.instance.isHD){
			screenWidth/=2;
			screenHeight/=2;
		}
		AddUITextInstance("BallCountText", "TSFontSmallInverse", StringManager.Get("TRIES") + ":", 0, 0);
		AsTextInstance("BallCountText").alignMode = UITextAlignMode.Left;
		AsTextInstance("BallCountText").verticalAlignMode = UITextVerticalAlignMode.Top;
		AsTextInstance("BallCountText").pixelsFromBottomRight((int)(.01f*screenHeight), (int)(.5f*screenWidth));
		
		AddUITextInstance("BallCountLabel", "TSFontSmall", m_BallCount + "/" + m_LevelBallCount, 0, 0);
		AsTextInstance("BallCountLabel").alignMode = UITextAlignMode.Left;
		AsTextInstance("BallCountLabel").verticalAlignMode = UITextVerticalAlignMode.Top;
		AsTextInstance("BallCountLabel").pixelsFromBottomRight((int)(.011f*screenHeight), (int)(.42f*screenWidth));
		
		AddUITextInstance("PointsText", "TSFontSmallInverse", StringManager.Get("SCORE") + ":", 0, 0);
		AsTextInstance("PointsText").alignMode = UITextAlignMode.Left;
		AsTextInstance("PointsText").verticalAlignMode = UITextVerticalAlignMode.Top;
		AsTextInstance("PointsText").pixelsFromTopLeft((int)(.01f*screenHeight), (int)(.01f*screenWidth));
		
		AddUITextInstance("PointsLabel", "TSFontSmall", ""+GetPoints(), 0, 0);
		AsTextInstance("PointsLabel").alignMode = UITextAlignMode.Left;
		AsTextInstance("PointsLabel").verticalAlignMode = UITextVerticalAlignMode.Top;
		AsTextInstance("PointsLabel").pixelsFromTopLeft((int)(.01f*screenHeight), (int)(.18f*screenWidth));
		
		UpdateMultiplier(m_Multiplier);
	}
	
	/// <summary>
	/// Draws the splat and the multiplier badge for values 2 to 5 and removes both otherwise.
	/// _lastMultiplier starts at 1, so a multiplier of 1 draws nothing.
	/// </summary>
	void UpdateMultiplier(int m)
	{
		if(m != _lastMultiplier){
		if(m>1 && m<6){
		
			int screenHeight = UI.instance.Screen_height;
			int screenWidth = UI.instance.Screen_width;
			if(UI.instance.isHD){
				screenWidth/=2;
				screenHeight/=2;
			}
			
			if(!controls.ContainsKey("splat")){
				AddUITexture("splat", "splat1.png", 0, 0);
				UITexture t2 = AsUITexture("splat");
				t2.setSize(.9f*t2.width, .9f*t2.height);
				t2.pixelsFromTopRight((int)(0f*screenHeight), (int)(0f*screenWidth));
			}
			
			RemoveUIControl("multiplier");
			
			// The badge texture name follows the value, e.g. "multi3.png" for ×3; it is tilted 35
			// degrees and scaled up 1.5× over 0.4 s, then MultiplierScaleBackAnimation shrinks it
			// back.
			AddUITexture("multiplier", "multi" + m+ ".png", 0, 0);
			UITexture t = AsUITexture("multiplier");
			t.setSize(.9f*t.width, .9f*t.height);
			t.pixelsFromTopRight((int)(0f*UI.instance.Screen_height), (int)(-.01f*UI.instance.Screen_width));
			
			Vector3 rotation = t.eulerAngles;
			rotation.z += -35;
			t.eulerAngles = rotation;
			
			UIAnimation easeIn = t.scaleTo(0.4f, t.scale*1.5f, Easing.Sinusoidal.easeInOut);
			easeIn.onComplete = MultiplierScaleBackAnimation;
		}
		else
		{
			RemoveUIControl("multiplier");
			RemoveUIControl("splat");
		}
		}
	}
	
	/// <summary>
	/// Returns quietly if the badge was removed before the first animation ended.
	/// </summary>
	private void MultiplierScaleBackAnimation()
	{
		UITexture t = AsTextureOrNull("multiplier");
		if(t==null) return;
		t.scaleTo(.3f, t.scale/1.5f, Easing.Sinusoidal.easeInOut);
	}
	
	public void setArrowStartPoint(Vector2 start){
	}
	
	/// <summary>
	/// Creates the arrow texture once at 30% of its size and reuses it afterwards. On HD screens
	/// all inputs are halved to match the UI's coordinates.
	/// </summary>
	public void ShowArrow(Vector2 screenPos1, Vector2 screenPos2)
	{
		UITexture t = AsTextureOrNull("Arrow");
		if(t==null){
			AddUITexture("Arrow", "arrow.png", 0, 0);
			t = AsTexture("Arrow");
			m_arrowWidth = t.width;
			m_arrowHeight = t.height;
			
			float scale = .300f;
			t.setSize(scale*m_arrowWidth, scale*m_arrowHeight);
		}
		
		float screenHeight = UI.instance.Screen_height;
		float screenWidth = UI.instance.Screen_width;
		float w = t.width;
		float h = t.height;
		if(UI.instance.isHD){
			screenHeight*=.5f;
			screenWidth*=.5f;
			screenPos1*=.5f;
			screenPos2*=.5f;
			w*=.5f;
			h*=.5f;
		}
		
		// Screen y grows upward while UI placement measures from the top, hence the negated y
		// difference; dragging straight right gives atan2 = 0 and an angle of -45.
		float angle = -(float)(Math.Atan2(-1f*(screenPos2.y-screenPos1.y), screenPos2.x-screenPos1.x) * 57.29578) - 45; //radians to degrees
		
		// Places the arrow by its distance from the top-left corner and turns it around a point a
		// quarter of its width across and 80% of its height down.
		t.pixelsFromTopLeftRotatedAroundAnchor((int)(screenHeight - screenPos1.y), (int)screenPos1.x, angle, (int)(w*.25), (int)(h*.8));
	}
	
	/// <summary>
	/// Standard 2D rotation by -theta radians, so a positive theta turns clockwise: (1,0) rotated
	/// by π/2 gives about (0,-1).
	/// </summary>
	public Vector2 RotateVector2(Vector2 v, float theta)
	{
		float sin = Mathf.Sin( - theta );
    	float cos = Mathf.Cos( - theta );

    	return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
	}
	
	/// <summary>
	/// Sets the sprite's z rotation directly to the given angle.
	/// </summary>
	public void RotateAroundPoint(UISprite o, float angle, Vector2 point){

	   Vector3 rotation = new Vector3(0,0,angle);
       o.eulerAngles = rotation;
	}
	
	public void HideIndicatorArrow()
	{
		RemoveUIControl("Arrow");
	}
	
	void HidePointsHUD(){
		RemoveUIControl( "BallCountText");
		RemoveUIControl( "BallCountLabel");
		RemoveUIControl( "PointsText");
		RemoveUIControl( "PointsLabel");
		
		RemoveUIControl( "splat");
		RemoveUIControl( "multiplier");
	}
	
	/// <summary>
	/// The summary lists the end multiplier and the score manager's total.
	/// </summary>
	void ShowSummaryHUD()
	{	
		string[] displayNames = new string[] {"[MULTIPLIER]", "[TOTAL POINTS]"};
		float[] values = new float[] { m_Multiplier, scoreManager.GetPoints() };
		ShowSummaryScreen(GetLevelName(), displayNames, values);
	}
	
	/// <summary>
	/// Removes every HUD piece this class may have added; removing one that is absent is part of
	/// the normal call pattern here.
	/// </summary>
	void HideAllTrickShotHuds()
	{
		HideFailureHUD();
		HideSuccessHUD();
		HideSummaryHUD();
		
		HideStartHUD();
		
		HidePointsSummary();
		HidePointsHUD();
		
		HideOptionsButton();
		HideNextShotButton();
		HideZoomButtons();
		
		HideSkipIntroButton();
		
		HideTapForMorePower();
		
		HideBonusBallMessage();
	}

    private void HideSummaryHUD()
    {
        HidePointsSummary();
		
		RemoveUIControl("Retry");
		RemoveUIControl("Exit");
    }
	
	/// <summary>
	/// Works on labels created by the text form of ShowButton, which are named after the button
	/// plus "Text".
	/// </summary>
	public void SetButtonTextScale(string name, float scale)
	{
		UITextInstance label = AsTextInstance(name + "Text");
		if(label!=null){
			label.textScale = scale;
		}
	}
	
	/// <summary>
	/// Creates the button, and for non-null text a centred label parented to it; the button is then
	/// resized to the label plus 35 by 25 pixels of padding.
	/// </summary>
	public void ShowButton(string name, string text, float scale)
	{
		ShowButton(name, "emptyUp.png", "emptyDown.png", scale);
		if(text!=null)
		{
			AddUITextInstance(name + "Text", "text", text, 0, 0);
			UITextInstance label = AsTextInstance(name+"Text");
			label.parentUIObject = AsButton(name);
			AsButton(name).setSize(label.width + 35, label.height + 25);
			label.alignMode = UITextAlignMode.Center;
			label.verticalAlignMode = UITextVerticalAlignMode.Center;
			label.pixelsFromCenter(0, 0);
			label.depth = -1;
		}
	}
	
	/// <summary>
	/// The button's scale is set on x and y only, then it is centred on screen.
	/// </summary>
	public void ShowButton(string name, string upPic, string downPic, float scale)
	{
		AddUIButton(name, upPic, downPic, 0, 0);
		UIButton o = AsButton(name);
		o.scale = new Vector3(scale, scale, 1.0f);
		o.centerize();
	}
	
	
	/// <summary>
	/// Lays out one line at summaryY and advances it by 1.2 line heights; lines are named with a
	/// running index so HidePointsSummary can remove them in order.
	/// </summary>
	void AddSummaryTitle(string text)
	{
		string myName = "SummaryLine" + summaryLine;
	
		AddUITextInstance(myName + "Shadow", "text", text, 0, 0);
		AddUITextInstance(myName, "text", text, 0, 0);
		
		UITextInstance txt = AsTextInstance(myName);
		UITextInstance txt2 = AsTextInstance(myName + "Shadow");
		txt.alignMode = UITextAlignMode.Center;
		txt.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt.pixelsFromTop(summaryY);
		txt2.alignMode = UITextAlignMode.Center;
		txt2.verticalAlignMode = UITextVerticalAlignMode.Center;
		// The shadow sits 4% of the line height lower and 2 pixels to the left.
		txt2.pixelsFromTop(summaryY + (int)(txt.height*.04f));
		txt2.xPos = txt.xPos - 2;
		txt2.color = Color.black;
		
		summaryY += (int)(txt.height*1.2f);
		
		summaryLine ++;
	}
	
	/// <summary>
	/// Same layout as AddSummaryTitle, but with a tighter 0.95 line-height advance.
	/// </summary>
	void AddSummaryLine(string text)
	{
	
		string myName = "SummaryLine" + summaryLine;
	
		AddUITextInstance(myName + "Shadow", "text", text, 0, 0);
		AddUITextInstance(myName, "text", text, 0, 0);
		
		UITextInstance txt = AsTextInstance(myName);
		UITextInstance txt2 = AsTextInstance(myName + "Shadow");
		txt.alignMode = UITextAlignMode.Center;
		txt.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt.pixelsFromTop(summaryY);
		txt2.alignMode = UITextAlignMode.Center;
		txt2.verticalAlignMode = UITextVerticalAlignMode.Center;
		txt2.pixelsFromTop(summaryY + (int)(txt.height*.04));
		txt2.xPos = txt.xPos - 2;
		txt2.color = Color.black;
		
		summaryY += (int)(txt.height*.95f);
		
		summaryLine ++;
	}
	
	/// <summary>
	/// Restarts the layout 16 pixels from the top with line index 0.
	/// </summary>
	public void ShowPointsSummary()
	{
		summaryY = 16;
		summaryLine = 0;
		
		AddSummaryTitle(StringManager.Get("TRICKSHOT") + ": " + m_TrickShotLevel);
		AddSummaryLine(StringManager.Get("TS_Summary") + ": " + GetPoints());
	}
	
	/// <summary>
	/// Removes the lines counted by summaryLine since the last ShowPointsSummary.
	/// </summary>
	public void HidePointsSummary()
	{
		for(int i = 0; i < summaryLine; i++)
		{
			RemoveUIControl("SummaryLine" + i);
			RemoveUIControl("SummaryLine" + i + "Shadow");		
		}
	}
	
	/// <summary>
	/// Shows the hint only if it is not already on screen.
	/// </summary>
	public void ShowTapForMorePower(){
		
		if(!controls.ContainsKey("TapForPowerTxt"))
		{
			AddUITextInstance("TapForPowerTxt", "text", StringManager.Get("TAPFORPOWER"), 0, 0);
			UITextInstance txt = AsTextInstance("TapForPowerTxt");
			txt.textScale = .7f;
			txt.alignMode = UITextAlignMode.Center;
			txt.verticalAlignMode = UITextVerticalAlignMode.Center;
			txt.pixelsFromCenter(100, 0);
		}
	}
	
	public void HideTapForMorePower(){
		RemoveUIControl("TapForPowerTxt");
	}
	public void DisableHud(bool bDisabled) {
		DisableAllUIControls(bDisabled);
	}

	public void gotoSettings() {
	    SetState(RBStateBasedGame.State.Settings);
	}
	
	/// <summary>
	/// Hides the prediction, starts the flight phase, plays the kick, fades the kicker and then
	/// notifies the OnBallShotEvent subscribers.
	/// </summary>
	public void OnBallShot()
	{
		HideBallTrajectory(0);
		
		SetGamePlayState(TSGamePlayState.BALLFLYING);
		
		AudioManager.PlaySFX("Kick", false, 1f, 1f);
		
		
		
		StartCoroutine(HideShadowGuy());
		
		if (OnBallShotEvent != null)
			OnBallShotEvent(this, new EventArgs());
	}
	
	/// <summary>
	/// Puts the kicker 1.1 units behind the ball, on the side opposite the shot, and 2 units up.
	/// The sign of the x scale mirrors the figure to face the ball.
	/// </summary>
	void UpdateShadowGuyPosition(Vector3 dir)
	{
		if(dir.x>0){
			m_playerProjection.transform.position = m_BallLastLegitimatePoint + new Vector3(-1.1f, 2, 0f);
			Vector3 s = m_playerProjection.transform.localScale;
			s.x = -Mathf.Abs(s.x);
			m_playerProjection.transform.localScale = s;
		}else{
			m_playerProjection.transform.position = m_BallLastLegitimatePoint + new Vector3(1.1f, 2, 0f);
			Vector3 s = m_playerProjection.transform.localScale;
			s.x = Mathf.Abs(s.x);
			m_playerProjection.transform.localScale = s;
		}
	}

	/// <summary>
	/// With play false the kicker is shown at its first frame and held; with play true the kick
	/// animation runs.
	/// </summary>
	public void AnimateShadowGuy(Vector3 dir, bool play){
		UpdateShadowGuyPosition(dir);
		m_playerProjection.renderer.enabled = true;
		if(play)
			m_player.Kick();	
		else {
			m_player.Rewind();
			m_player.Stop();
		}
	}

	/// <summary>
	/// Waits 0.2 s, then lowers the material alpha by 0.05 per frame until it reaches 0.1, roughly
	/// 18 frames from full. It finally restores full alpha on the hidden renderer so the next
	/// showing starts opaque. The shared material is changed, so every renderer using it fades too.
	/// </summary>
	IEnumerator HideShadowGuy()
	{
		yield return new WaitForSeconds(.2f);
		
		Color c;
		while((c = m_playerProjection.renderer.sharedMaterial.color).a > .1f)
	    {
	        c.a -= .05f;
	        m_playerProjection.renderer.sharedMaterial.color = c;
	        yield return null;
	    }

	    c.a = 1.0f;
	    m_playerProjection.renderer.sharedMaterial.color = c;
	    m_playerProjection.renderer.enabled = false;
	}
	
	/// <summary>
	/// Caps at ×5; each step shows a message, and reaching 2, 4 or 5 awards the matching
	/// achievement.
	/// </summary>
	public void IncreaseEndMultiplier()
	{
		if(m_Multiplier < 5)
		{
			m_Multiplier ++;
			ShowMultiplierIncrementMessage(m_Multiplier);
			if(m_Multiplier == 2){
				HandleAchievementConditionsMet(Achievements.X2Multiplier);
			}
			if(m_Multiplier == 4){
				HandleAchievementConditionsMet(Achievements.X4Multiplier);
			}
			if(m_Multiplier == 5){
				HandleAchievementConditionsMet(Achievements.X5Multiplier);
			}
		}
	}
	
	public bool IsGamePlayState(TSGamePlayState gpState)
	{
		return m_GamePlayState==gpState;
	}
	
	/// <summary>
	/// True while the ball flies or has just stopped.
	/// </summary>
	public bool BallGravityGamePlayStates(){
		if(m_GamePlayState == TSGamePlayState.BALLSTOP || m_GamePlayState == TSGamePlayState.BALLFLYING){
			return true;
		}
		return false;
	}
	
	public bool IsBallFlying(){
		return m_GamePlayState == TSGamePlayState.BALLFLYING;
	}
	
	bool IsGameOver()
	{
		return RemainingShots()<=0;
	}
	
	/// <summary>
	/// Places the ball at the current start point and makes it visible.
	/// </summary>
	public void ResetBall(){
		SoccerBall.SetBallPosition(m_BallLastLegitimatePoint);
		SoccerBall.Appear();
	}
	
	public void StartFromLastLocation(bool val){
		_StartFromLastRestingLocation = val;
	}
	
	/// <summary>
	/// Casts from the camera through the ball's screen point and is true only when the first thing
	/// hit is named "Ball", so a ball hidden behind scenery counts as not touchable.
	/// </summary>
	bool IsBallTouchable(){
		Vector2 ballScreenPos = Camera.mainCamera.WorldToScreenPoint(SoccerBall.transform.position);
		Ray ballScreenRay = Camera.mainCamera.ScreenPointToRay(ballScreenPos);
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(ballScreenRay, out hit)){
			if(hit.collider.gameObject.name == "Ball"){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Chooses where the next shot starts, in order: after a success, the level start; if the ball
	/// is blocked from view or the keep flag is set, the previous start point; if the ball is
	/// nearly still (below 1 unit/s), its current spot. In any other case the old point stays. The
	/// ball is then moved there and the shot's score and result are cleared.
	/// </summary>
	void GoToNextBall()
	{
		//mark the position as a good place to have started the last shot, most likely the ball is at rest
		if(m_MoveBallToStartPos){
			m_BallLastLegitimatePoint = m_BallStartPoint;
			m_MoveBallToStartPos = false;
		}else if(!IsBallTouchable() || _StartFromLastRestingLocation){
			_StartFromLastRestingLocation = false;
		}else if(SoccerBall.rigidbody.velocity.magnitude < 1f){
			m_BallLastLegitimatePoint = SoccerBall.transform.position;
		}
		_StartFromLastRestingLocation = false;
		ResetBall();
		m_ShotPoints = 0;
		m_Success = false;
	}
	
	/// <summary>
	/// Acts only while the ball flies. A success from the main ball marks the shot successful and
	/// the main ball dead.
	/// </summary>
	public void OnBallSuccess(object sender, EventArgs e)
	{
		if(m_GamePlayState == TSGamePlayState.BALLFLYING)
		{
			//we don't know if the ball we're looking for is the first ball that got hit
			if(sender.GetType() == typeof(TSSoccerBall)){
				TSSoccerBall s = (TSSoccerBall)sender;
				if(s.IsMainBall()){
					m_Success = true;
					s.m_Dead = true;
				}
				
				// The shot is held open only when the main ball is dead and extra balls remain;
				// every other case falls through to BALLSTOP.
				if(SoccerBall.m_Dead && m_ExtraBalls.Count>0){
					return;
				}				
			}
			
						
			SetGamePlayState(TSGamePlayState.BALLSTOP);
		}
	}
	
	
	/// <summary>
	/// Points are multiplied before they are stored, shown and totalled: 50 points at ×3 adds 150.
	/// The popup appears at the given world position.
	/// </summary>
	public void AddToShotPoint(int points, Vector3 pos)
	{
		m_ShotPoints += points * m_Multiplier;
		
		EarnPoints(points*m_Multiplier);
		
		ScoreAnimation(points*m_Multiplier, pos);
	}
	
	public void AddToShotPoint(int points)
	{
		m_ShotPoints += points * m_Multiplier;
		
		EarnPoints(points*m_Multiplier);
		
		ScoreAnimation(points*m_Multiplier);
	}
	
	/// <summary>
	/// Without a position, the popup goes to a random viewport spot between 10% and 90% across and
	/// 10% and 80% up.
	/// </summary>
	void ScoreAnimation(int dScore)
	{
		ScoreAnimation(dScore, new Vector2(UnityEngine.Random.Range(.1f, .9f), UnityEngine.Random.Range(.1f, .8f)));
	}
	
	/// <summary>
	/// Converts the world point to viewport fractions for the popup.
	/// </summary>
	void ScoreAnimation(int dScore, Vector3 worldPos)
	{
		Vector3 pos = Camera.mainCamera.WorldToViewportPoint(worldPos);
		ScoreAnimation(dScore, new Vector2(pos.x, pos.y));
	}
	
	/// <summary>
	/// Each popup gets a new id from the counter, so ExitGame can remove all of them by index.
	/// </summary>
	void ScoreAnimation(int dScore, Vector2 screenPos)
	{
		string txtID = "scoreAnim" + _ScoreAnimCounter++;
		
		// Larger awards pop bigger: 100 at ×1 gives 100/70 + 1 ≈ 2.43, while 400 at ×2 gives
		// 400/170 + 1 ≈ 3.35, which is capped at 3.
		float ratio = dScore/((100) * (m_Multiplier-0.3f)) + 1f;
		if(ratio > 3f) ratio = 3f;
		
		UITextInstance txt = null;
		if(!controls.ContainsKey(txtID)){
			AddUITextInstance(txtID, "text", "+" + dScore, 0, 0);
			txt = AsTextInstance(txtID);
			txt.scale *= ratio; 
			_scoreAnimTxtOrigScale = txt.scale;
			
			txt.verticalAlignMode = UITextVerticalAlignMode.Center;
			txt.alignMode = UITextAlignMode.Center;
			txt.positionFromBottomLeft(screenPos.y, screenPos.x);
		}else{
			txt = AsTextInstance(txtID);
			txt.scale = _scoreAnimTxtOrigScale;
			txt.hidden = false;
		}
		txt.color = Color.white;
		txt.text = "+" + dScore;
		
		// Larger popups shrink away over a longer time, which is also randomized between 0.8× and
		// 1.4×; the control is removed when the animation ends.
		float t = (0.4f + ratio/2f) * UnityEngine.Random.Range(0.8f, 1.4f);
		UIAnimation easeIn = txt.scaleTo(t, Vector3.zero , Easing.Sinusoidal.easeInOut);
		easeIn.onComplete = () => { OnScoreAnimCompleted(txtID); };
	}
	void OnScoreAnimCompleted(string txtId){
		RemoveUIControl(txtId);
	}

	/// <summary>
	/// Acts only while the ball flies. A main-ball stop marks it dead and waits while extras
	/// remain.
	/// </summary>
	public void OnBallFail(object sender, EventArgs e)
	{
		if(m_GamePlayState == TSGamePlayState.BALLFLYING)
		{
			
			if(sender.GetType() == typeof(TSSoccerBall)){
				if((TSSoccerBall)sender == SoccerBall){
					SoccerBall.m_Dead = true;
					if(m_ExtraBalls.Count>0){
						return;
					}
				}else{
					// A stopped extra ball counts only after the main ball is dead; while the main
					// ball is alive the event is ignored.
					if(SoccerBall.m_Dead)
					{
						if(m_ExtraBalls.Count>0){
							return;
						}
					}else{
						return;
					}
				}
			}else if(sender.GetType() == typeof(BlackHole)){
				// A black hole with a white hole moves the next start point to the white hole at
				// the play-plane depth, and the loss is counted for the black-hole achievement at
				// BALLSTOP.
				BlackHole bh = sender as BlackHole;
				if(bh.HasWhiteHole()){
					m_BallLastLegitimatePoint = bh.GetWhiteHolePosition();
					m_BallLastLegitimatePoint.z = m_BallStartPoint.z;
				}
				m_BallInBlackHole = true;
				SoccerBall.m_Dead = true;
				if(m_ExtraBalls.Count>0){
					return;
				}
			}
			
			SetGamePlayState(TSGamePlayState.BALLSTOP);
		}
	}
	
	/// <summary>
	/// After each award the running total is checked against every threshold. Each check is strict,
	/// so exactly 2000 points does not qualify, and every award above a threshold repeats the call.
	/// </summary>
	public void EarnPoints(int iAmount)
	{
		AddPoints(iAmount);
		int currentP = scoreManager.GetPoints();
        if (currentP > 2000)
        {
			HandleAchievementConditionsMet(Achievements.Score2K);
		}
        if (currentP > 5000)
        {
			HandleAchievementConditionsMet(Achievements.Score5K);
		}
        if (currentP > 10000)
        {
			HandleAchievementConditionsMet(Achievements.Score10K);
        }
        if (currentP > 12000)
        {
			HandleAchievementConditionsMet(Achievements.Score12K);
		}
        if (currentP > 15000)
        {
			HandleAchievementConditionsMet(Achievements.Score15K);
		}
	}

    /// <summary>
    /// Waits, then loads the scene at build index 0.
    /// </summary>
    IEnumerator ReloadLevel(float delay)
    {
        yield return new WaitForSeconds(delay);
        Application.LoadLevel(0);
    }

    /// <summary>
    /// An object whose name starts with "COLLISION", in any case, is destroyed with all its
    /// children; any other object loses only its own collider, and the method then recurses into
    /// its children.
    /// </summary>
    void RemoveColliders(GameObject parentObj)
    {
        if (!parentObj) { return; } // No object 

        if (parentObj.name.ToUpper().StartsWith("COLLISION"))
        {
            Destroy(parentObj);
            return;
        }

        // Remove the collider of the parent
        Destroy(parentObj.GetComponent<Collider>());

        // Process all the children as well
        for (int childCnt = 0; childCnt < parentObj.transform.childCount; childCnt++)
        {
            RemoveColliders(parentObj.transform.GetChild(childCnt).gameObject);
        }
    }
    
    /// <summary>
    /// Removes each mesh renderer in the hierarchy so the collision geometry becomes invisible, and
    /// gives each collider the static obstacle physics material.
    /// </summary>
    void Hide3DColliders(GameObject obs)
    {
        if (!obs) { return; } // No object 
        Destroy(obs.GetComponent<MeshRenderer>());

        Collider c = obs.GetComponent<Collider>();
        if (c)
        {
            c.sharedMaterial = StaticObstaclesPhysicsMaterial;
        }

        // Process all the children as well
        for (int childCnt = 0; childCnt < obs.transform.childCount; childCnt++)
        {
            Hide3DColliders(obs.transform.GetChild(childCnt).gameObject);
        }
    }
	
	/// <summary>
	/// Converts by numeric value, which is why the Achievements enum's numbers matter.
	/// </summary>
	public void HandleAchievementConditionsMet(Achievements ach){
		AwardAchievement((PluginManager.eAchievement)ach);
	}
	
	/// <summary>
	/// Stores "T" under a key for the current level, then checks every level in levelsInOrder. A
	/// missing or different value for any of them blocks the VisitAllCities award, so the award
	/// comes once each listed level has a stored "T".
	/// </summary>
	public void HighestScoreNetHit(SoccerNet net)
	{
		StringExtensions.Save("T", "TRICKSHOT_HIGHNETHIT_" + TrickShot.Instance.m_TrickShotLevel);
		bool levelNotHit = false;
		foreach(string s in levelsInOrder)
		{
			string read = StringExtensions.Load("TRICKSHOT_HIGHNETHIT_" + s);
			if(read == null || !read.Equals("T")){
				levelNotHit = true;
			}
		}
		if(!levelNotHit){
			HandleAchievementConditionsMet(Achievements.VisitAllCities);
		}
	}
}
