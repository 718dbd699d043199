/*
 * Runs one Street Style session as a state-based game, moving through the Loading, Intro,
 * Tutorial, CountDown, Playing, Outro and SummaryScreen states by overriding the base class's
 * On...Begin, Update and End hooks. StartLoadLevel tears down gestures, UI and the gesture
 * manager, then enters Loading, where a coroutine loads the environment, rebuilds the HUD and
 * shadows, and moves on to Intro. While Playing, each frame adds to the time spent in the current
 * progression tier, refreshes the HUD and both popup lists, and switches to Outro once the track
 * control reports it is done. Combo, juggle and point callbacks add to per-game counters, which
 * OnPlayingEnd turns into achievements, a medal and stats. The current level index, the track
 * control, the popup lists and the saved camera field of view are shared across these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StreetStyle : RBStateBasedGame
{
    public const string NORMAL_FONT_SHEET = "TextToolkit";
    public const string BUTTON_SHEET = "CommonFE";
	/// <summary>
	/// Set when the looped ten-second sound starts, so OnPlayingUpdate starts that loop once per
	/// game. OnIntroBegin clears it for the next run.
	/// </summary>
	private bool m_bTenSecondWarning = false;
    public GameObject[] transitionMsgPrefabs;
    [HideInInspector]
    public GameObject[] transitionMsgs;
	
    /// <summary>
    /// Supplies the per-level bronze, silver and gold point thresholds, which are read by
    /// m_CurrentLevel.
    /// </summary>
    public StreetStyleVariables      m_SSTweak = null;
    public BalconyShotSounds        m_BSSounds = null;
    public SSAnimation                    m_Animation = null;
    public SSMasterColor               m_Colors = null;
	
    /// <summary>
    /// Award casts these values straight to PluginManager.eAchievement, so each number selects that
    /// enum's entry. Changing a number changes which achievement is reported.
    /// </summary>
    public enum Achievements
    {
        TryThatAgain          = 36,
        SkilledJuggler        = 37,
        MasterJuggler         = 38,
        SkilledStreak         = 39,
        MasterStreak          = 40,
        InTheZone             = 41,
        OldTrickNewCrowd      = 42,
        GroundTrickNewCrowd   = 43,
        AllTricksAllCrowds    = 44,
        StreetClockTimer      = 45,
        StreetClockMaster     = 46,
        WorldTraveler         = 47,
        Consistent            = 48,
        StreetCrew            = 49,
        HoodCrew              = 50,
        CityCrew              = 51,
        SilverStyle           = 52,
        GoldStyle             = 53
    }
    
    public StreetStyleVariables tweak { get { return m_SSTweak; } }
    public BalconyShotSounds sound { get { return m_BSSounds; } }
	private static BalconyShotSounds _sound = null;
	/// <summary>
	/// The first read searches the scene for a StreetStyle and caches its sound object. If none is
	/// found, it returns null and searches again on the next read. OnDestroy clears the cache so a
	/// later game is looked up afresh.
	/// </summary>
	public static BalconyShotSounds ssound
	{
		get
		{
            if (_sound == null)
			{
				StreetStyle streetStyle = Object.FindObjectOfType(typeof(StreetStyle)) as StreetStyle;
				if (streetStyle != null)
				{
					_sound = streetStyle.sound;
				}
			}
			
			return _sound;
		}
	}
	
	/// <summary>
	/// A new array is built on every read. It lists three font atlases on one layer and a front-end
	/// popup atlas, with alpha, on a 3D layer.
	/// </summary>
	protected override UIToolKitLoader.ToolkitInfo[] AvailableUIAltases {
		get { return new UIToolKitLoader.ToolkitInfo[] {				
			new UIToolKitLoader.ToolkitInfo() {
				m_FontName = "BalconyShotSmall",
				m_Layer = "UIToolkitLayer+4"
			},
			new UIToolKitLoader.ToolkitInfo() {
				m_FontName = "BalconyShotMedium",
				m_Layer = "UIToolkitLayer+4"
			},
			new UIToolKitLoader.ToolkitInfo() {
				m_FontName = "BalconyShotLarge",
				m_Layer = "UIToolkitLayer+4"
			},
			new UIToolKitLoader.ToolkitInfo() {
				m_Name = "FrontEndForeground3DpopupItems",
				m_Filename = "fe",
				m_Alpha = true,
				m_Layer = "UIToolkit3DLayer+5"
			},
		}
		; }
	}
	
	private static StreetStyle instance = null;
	/// <summary>
	/// OnStart normally sets the backing field. Before that, the getter looks for a child named
	/// "StreetStyleGame" under the StreetStyleState object. It stays null if either object is
	/// missing, and it retries on the next read.
	/// </summary>
	public static StreetStyle Instance
	{
		get
		{
			if(instance == null)
			{
				var gameState = StreetStyleState.Instance;
				if(gameState != null)
				{
					var obj = gameState.gameObject.FindChildByName("StreetStyleGame");
					if(obj != null)
						instance = obj.GetComponent<StreetStyle>();
				}
			}
			
			return instance;
		}
	}
	
    /// <summary>
    /// The instance is assigned before base.OnStart, so Instance already returns this object while
    /// the base start runs.
    /// </summary>
    protected override void OnStart() 
    {
        instance = this;

        base.OnStart();

        m_BSSounds.Load();
		
		//make sure the main camera has a CameraShake component
		CameraShake shake = Camera.main.GetComponent<CameraShake>();
		// The component is added only when missing, so repeated starts keep a single CameraShake.
		// OnDestroy removes it again.
		if ( null == shake )
		{
			Camera.main.gameObject.AddComponent<CameraShake>();
		}
    }
	
	/// <summary>
	/// Releases references and the static caches. Sounds are unloaded before the field is nulled,
	/// and _sound and instance are cleared so the static accessors don't return this object's data
	/// after it is gone. The base teardown runs last.
	/// </summary>
	public override void OnDestroy()
	{
		m_PopUpTextColors = null;
		m_PopUpBckgndColors = null;
		
		//delete camera shake component from camera
		CameraShake shake = Camera.main.GetComponent<CameraShake>();
		if ( null != shake )
		{
			Object.Destroy( shake );
		}
		
        transitionMsgPrefabs = null;
        transitionMsgs = null;
        m_SSTweak = null;
        m_PopUps.Clear();
        m_PopUps = null;
        m_Animation = null;
        m_Colors = null;
        m_TrackControl = null;
        _sound = null;

        m_BSSounds.Unload();
        m_BSSounds = null;

        instance = null;

        base.OnDestroy();
    }
	

    public override void OnGameStart()
    {
        base.OnGameStart();
    }

    /// <summary>
    /// Static so it can be attached as a touch handler. It pushes the pause state with the touching
    /// control as sender.
    /// </summary>
    public static void OnPauseBtn(ITouchable sender)
    {
        PauseState.PushMe(sender);
    }
    
	//------------------------------------------------->

	private StreetStyleTrackControl m_TrackControl = null;

	/// <summary>
	/// The second argument to AwardAchievement is passed as false for every award made here.
	/// </summary>
	public void Award(Achievements achievement)
	{
		scoreManager.AwardAchievement((PluginManager.eAchievement)achievement, false);
	}

	public override string GetGameName()
	{
		return ("Street Style");
	}
	
	public override string GetLevelName()
	{
		// Indexes Levels with m_CurrentLevel, which stays -1 until LoadLevel or StartGame matches
		// a level name. It is only meaningful after such a match.
		return Levels[m_CurrentLevel];
	}


    protected override void OnUpdate()
    {
        base.OnUpdate();
        // m_ExitGameTime starts at positive infinity, so this exit only fires once some code sets
        // a finite time that the base clock passes.
        if ( m_ExitGameTime < time )
        {
            ExitGame();
        }
    }
	
    private void SpeedUpCheat()
    {
        string[] cutThisStuff = { "HowToPlayMenu", "LeaderBoard", "LvlCompleteMenu", "LvlSelectMenu", "PauseMenu",
			"PopupMenu", "StorePurchaseMenu", "TalkingHeadMenu" };
        foreach (string txt in cutThisStuff)
        {
            GameObject go = GameObject.Find(txt);
            Object.Destroy(go);
        }
    }

    /// <summary>
    /// Resets the score and sets the HUD caches to -1, so UpdatePlayingHUD redraws points and clock
    /// from scratch. It then finds the level from levelOverride, loads the matching track, replaces
    /// any previous track control with a new one parented under this transform, starts the anthem,
    /// and counts the combos that can be unlocked.
    /// </summary>
    private void StartGame()
    {
        SSTrack track = null;
        m_CurrPoints = 0;
        _lastPoints = -1;
        _lastClock = -1;

		SSGestureManager.Instance.resetProgression();  //important to know what state the gesturemanager is in at beginning of the game

        if (!string.IsNullOrEmpty(GameBase.levelOverride))
        {
			m_CurrentLevel = 0;
			
            // Uses a substring match in list order. For example, an override containing "USA"
            // stops at index 1. With no match, the index ends at Levels.Length and no track is
            // loaded.
            while (m_CurrentLevel < Levels.Length)
            {
                if (GameBase.levelOverride.Contains(Levels[m_CurrentLevel]))
				{
                    break;
                }
                m_CurrentLevel++;
            }
            if ( m_CurrentLevel < Levels.Length )
			{
				track = ResourceManager.load(m_TracksInOrder[m_CurrentLevel], typeof(SSTrack)) as SSTrack;
			}
        }

        if (m_TrackControl != null)
        {
            Destroy(m_TrackControl.gameObject);
        }

        m_TrackControl = StreetStyleTrackControl.Create(track, m_Animation, m_Colors, transform);
        sound.PlayAsMusicForReal("StreetStyleAnthem");
		CountCombosThatStartLocked(track.m_ComboSequences);
    }

    private bool ShouldStopGame()
    {
        if (m_TrackControl != null && m_TrackControl.isDone())
        {
            return true;
        }

        return false;
    }
	
	public bool IsJuggling()
	{
		// Both queries return false when no track control exists yet.
		return m_TrackControl != null && m_TrackControl.IsJuggling();
	}
	
	public bool IsLaunching(bool launchSequenceMustBePlaying)
	{
		return m_TrackControl != null && m_TrackControl.IsLaunching(launchSequenceMustBePlaying);
	}

    /// <summary>
    /// The warning reads _lastClock, which UpdatePlayingHUD refreshes at the end of the frame, so
    /// it sees last frame's clock. The initial -1 keeps it from firing before the first clock
    /// update.
    /// </summary>
    protected override void OnPlayingUpdate()
    {
        // if we are running low on time, play the sfx
        if ( false == m_bTenSecondWarning && _lastClock <= 10 && 0 < _lastClock )
        {
            sound.PlayLooped("TenSecondsLeft");
            m_bTenSecondWarning = true;
        }

        // timeInTiers has five slots, allocated in OnPlayingBegin. OnPlayingEnd reports them as
        // Danger, Easy, Medium, Hard and Overflow, so the tier enum's integer values must fall in
        // 0 to 4 in that order.
        timeInTiers[(int)SSGestureManager.Instance.currentProgressionTier] += Time.deltaTime;
		
        if (IsGameOver())
        {
            SetState(RBStateBasedGame.State.Outro);
        }
        else
        {
            UpdatePlayingHUD();
        }
    }

    /// <summary>
    /// Only point popups are hidden during pause. Message popups are left as they are.
    /// </summary>
    protected override void OnPause()
    {
        if (m_PopUps != null)
        {
            foreach (SSPopUp popUp in m_PopUps)
            {
                popUp.SetVisible(false);
            }
        }
    }

    protected override void OnUnpause()
    {
        if (m_PopUps != null)
        {
            foreach (SSPopUp popUp in m_PopUps)
            {
                popUp.SetVisible(true);
            }
        }
    }

    /// <summary>
    /// Hides the HUD and popups, then reloads the current level through RetryGame.
    /// </summary>
    protected override void OnResetBegin()
    {
        HideHUD();
        RetryGame();
    }

    /// <summary>
    /// Stops the three looped sounds by name. It does nothing when no sound object is set.
    /// </summary>
    public void stopLoopingSFX()
    {
        if (sound != null)
        {
            sound.Stop("TenSecondsLeft");
            sound.Stop("CurveLoop");
            sound.Stop("HoldLoop");
        }
    }
	
	/// <summary>
	/// Compares element by element using exact float equality. Two null arrays are equal, and a
	/// single null makes them unequal.
	/// </summary>
	bool areEqual(float[] a, float[] b)
	{
		if (a == null && b == null) return true;
		if (a == null || b == null) return false;
		if (a.Length != b.Length) return false;
		for (int i = 0; i < a.Length; ++i)
		{
			if (a[i] != b[i])
				return false;
		}
		return true;
	}


	/// <summary>
	/// These cache the last values drawn on the HUD. The value -1 means nothing has been drawn yet.
	/// </summary>
	public int _lastPoints = -1;
	int _lastClock = -1;
    private void UpdatePlayingHUD()
    {
        float currPointBar = SSGestureManager.Instance.GetTrickConditionFulfillment();
        // Without a track control the clock reads 0.
        int ssClock = (m_TrackControl != null) ? m_TrackControl.GetTimeRemaining() : 0;

        if (UIStreetStyleHUD.IsReady)
        {
            UIStreetStyleHUD hud = UIStreetStyleHUD.Instance;
			
            // On the first draw, the text is set to zero at once and the current score becomes the
            // baseline for later count-ups.
            if ( _lastPoints < 0 )
			{
				hud.PointsTxt.text = "0 " + Translate("POINTS");
				hud.PointsTxt.resetText();
				_lastPoints = m_CurrPoints;
			}
			else if (m_CurrPoints != _lastPoints)
			{
				string msg = "{0} " + Translate("POINTS");
				// The third CountUpParams value grows with the change in score. For example, going
				// from 0 to 1500 points gives 1500 / 500 = 3.0. The "F0" format shows whole
				// numbers.
				Utility.CountUpText(hud.PointsTxt, 
					msg, 
					this, 
					new Utility.CountUpParams(_lastPoints, m_CurrPoints, Mathf.Abs( (m_CurrPoints - _lastPoints) / 500.0f ), "F0", Easing.Exponential.easeInOut));
				_lastPoints = m_CurrPoints;
			}
        }
        if (currPointBar != _lastPointBar)
        {
            _lastPointBar = currPointBar;
        }

        // The clock is pushed only when it changes and the HUD is ready. While the HUD is loading,
        // _lastClock stays stale, so the next frame tries again.
        if (ssClock != _lastClock && UIStreetStyleHUD.IsReady)
        {
            UIStreetStyleHUD.Instance.SetClockTime(ssClock);
            _lastClock = ssClock;
        }

        UpdateMsgPopUps();
        UpdatePointPopUps();
    }

    /// <summary>
    /// Unity can't start a coroutine on an inactive GameObject, so the object is reactivated before
    /// the load routine starts.
    /// </summary>
    protected override void OnLoadingBegin()
    {
        if (!gameObject.active)
        {
            gameObject.active = true;
        }
        StartCoroutine(loadLevelRoutine(GameBase.levelOverride));
    }
	
    /// <summary>
    /// LoadLevel starts the environment load, or returns early when the level index is unchanged.
    /// The routine then polls every 0.25 seconds until a game state exists and its environment
    /// manager has finished loading.
    /// </summary>
    IEnumerator loadLevelRoutine(string levelName)
    {
        LoadLevel(levelName);
		
		while( null == gamestate || gamestate.environmentManager.isLoading() ) yield return new WaitForSeconds(0.25f);

        //start the SSHUD load
        SetupHUD();

        sound.Load();
		
        // Calls ResetComponents on every component in the parent's hierarchy, which includes this
        // object and its siblings.
        transform.parent.BroadcastMessage("ResetComponents");
		
		//remember the old FOV.
		m_OldFOV = Camera.main.fieldOfView;
		// Camera.fov is Unity's older alias for fieldOfView. The value saved above is restored by
		// StartLoadLevelRoutine and ExitGameRoutine.
		Camera.main.fov = 40f;
		
		//set the camera to the start pos so we get correct size for centering "loading" text.
		SetCamera("GameStartCamFrom");
		
		//must delete the shadows belonging to the culled scene or they will never be cleaned up
        GameObject oldShadow = GameObject.Find("BrireRo_Guy shadow");
        if (oldShadow != null) Destroy(oldShadow);
        oldShadow = GameObject.Find("Ball shadow");
        if (oldShadow != null) Destroy(oldShadow);
		
        // The guy's shadow is bound to the main camera, the shadow plane and the light source. The
        // ball, found as a "Ball" child of the guy's parent, reuses the same plane and source.
        PlaneShadows guyShadow = GameObject.Find("BrireRo_Guy").GetComponent<PlaneShadows>();
        guyShadow.cam = Camera.main;
        guyShadow.plane = GameObject.Find("SS_ShadowPlane").transform;
        guyShadow.source = GameObject.Find("SS_ShadowSource").transform;
        guyShadow.SetUp();

        PlaneShadows ballShadow = (guyShadow.gameObject.Parent()).FindChildByName("Ball").GetComponent<PlaneShadows>();
        ballShadow.cam = Camera.main;
        ballShadow.plane = guyShadow.plane;
        ballShadow.source = guyShadow.source;
        ballShadow.SetUp();
        
        // The loading view shown by StartLoadLevelRoutine is hidden only after the HUD, camera and
        // shadows are set up.
        LoadingView.Instance.hideView();
		
		// LoadLevel sets this flag, and it is cleared only here.
		m_bWaitingForLevelLoad = false;
		SetState(RBStateBasedGame.State.Intro);
    }

    protected override void OnLoadingUpdate()
    {
    }


    protected override void OnIntroBegin()
    {
        base.OnIntroBegin();

        sound.PlayLooped("Ambient_City_Downtown", 0.8f);

        // The intro camera move lasts 4 seconds, and the foot animation queue below is sized to
        // fit inside it.
        float introCameraTransTime = 4.0f;

        Time.timeScale = 1.0f; //enable clocks, particle systems, and any other time-based stuff
        SetCamera("GameStartCamFrom");
        TransitionCameraFOVTo("Cam1", Camera.main.fov, introCameraTransTime, Easing.Sinusoidal.easeOut);

            AnimationClip footDangling = GameObject.Find("BrireRo_Guy").Parent().animation.GetClip("Rt_Foot_Idle");
            float durationDangle = footDangling.length;

            AnimationClip footPlanting = GameObject.Find("BrireRo_Guy").Parent().animation.GetClip("Rt_Foot_2_Floor");
            float durationPlanting = footPlanting.length;

            // Queues idle loops while one more idle plus the planting clip still fits in the
            // camera move. For example, with a 1.0 s idle and a 0.5 s plant, idles are queued at
            // times 0, 1 and 2 (2 + 1 < 3.5), and the plant then ends at 3.5 s, before the 4 s
            // move ends.
            for (float time = 0.0f; time + durationDangle < introCameraTransTime - durationPlanting; time += durationDangle)
            {
                GameObject.Find("BrireRo_Guy").Parent().animation.PlayQueued("Rt_Foot_Idle"); //This is to wait until the intro camera sequence is over
            }
            GameObject.Find("BrireRo_Guy").Parent().animation.PlayQueued("Rt_Foot_2_Floor");

        // The three threshold arrays need one entry for each level index.
        bronzeMinScore = tweak.m_BronzePointThresholds[m_CurrentLevel];
        silverMinScore = tweak.m_SilverPointThresholds[m_CurrentLevel];
        goldMinScore = tweak.m_GoldPointThresholds[m_CurrentLevel];

	m_bTenSecondWarning = false;
        TargetUtility.UnregisterAll();
        // Starts score tracking under the game name and the current level name.
        scoreManager.StartGame(GetGameName(), GetLevelName());
    }

    /// <summary>
    /// After the camera move, the tutorial runs if it hasn't been shown. Otherwise the intro holds
    /// until 2 seconds into the state before the countdown begins.
    /// </summary>
    protected override void OnIntroUpdate()
    {
        if (IsCameraTransitionFinished())
        {
            if (!HowToPlayState.HasTutorialsBeenShown())
            {
                SetState(RBStateBasedGame.State.Tutorial);
            }
            else if (stateTime > 2.0f)
            {
                SetStateAndUpdate(RBStateBasedGame.State.CountDown);
            }
        }
    }

    private float _lastPointBar;
    public int m_CurrPoints;

    int _tutorialWaitFrames;  //Tutorial wait a couple frames thingy
    protected override void OnTutorialBegin()
    {
        // Waits three frames after pushing the how-to-play state. HowToPlayState.PushMe gets null
        // as its sender.
        _tutorialWaitFrames = 3;
        HowToPlayState.PushMe(null);
    }
    /// <summary>
    /// Moves to Playing only after the frame count reaches zero and Time.timeScale is above 0.1.
    /// While the time scale stays at or below that, it keeps waiting.
    /// </summary>
    protected override void OnTutorialUpdate()
    {
        if (_tutorialWaitFrames > 0) _tutorialWaitFrames--;
        else if (Time.timeScale > 0.1f)
        {
            SetState(RBStateBasedGame.State.Playing);
        }
    }

    /// <summary>
    /// The juggle, flub, maxed-combo and unlock counters are reset in OnPlayingBegin.
    /// numCombosThatCanBeUnlocked is instead recomputed by StartGame through
    /// CountCombosThatStartLocked.
    /// </summary>
    private float[] timeInTiers;
    private int jugglesHit;
    private int jugglesShown;
    private int numFlubs;
    private int numCombosSuccessfulWhileMaxed;
    private int numCombosThatCanBeUnlocked;
    private int numCombosUnlockedThisGame;
    private bool canCamTrans;

    /// <summary>
    /// StartGame runs before ShowHUD, so the HUD caches are already reset when the HUD first draws.
    /// </summary>
    protected override void OnPlayingBegin()
    {        
        base.OnPlayingBegin();
        StartGame();
        ShowHUD();

        jugglesHit = 0;
        jugglesShown = 0;
        numFlubs = 0;
        numCombosSuccessfulWhileMaxed = 0;
		numCombosUnlockedThisGame = 0;

        canCamTrans = false;

        timeInTiers = new float[5];

        // With integer arguments, Random.Range excludes the maximum, so the first delay is 10 to
        // 19 seconds. Car noise plays on every level, horns on levels 1 and 3 (USA, Germany), and
        // crows on levels 0 and 2 (Argentina, Turkey).
        StartCoroutine(
            Utility.delay(Random.Range(10, 20), delegate { StartCoroutine(PlayNoiseSporadically("CarGoesBy_No_Impact", 10, 20)); }));
        if (m_CurrentLevel == 1 || m_CurrentLevel == 3)
        {
            StartCoroutine(
                Utility.delay(Random.Range(10, 20), delegate { StartCoroutine(PlayNoiseSporadically("TwoHornsHonks_GettingLouder", 10, 20)); }));
        }
        if (m_CurrentLevel == 0 || m_CurrentLevel == 2)
        {
            StartCoroutine(
                Utility.delay(Random.Range(10, 30), delegate { StartCoroutine(PlayNoiseSporadically("Caw", 10, 30)); }));
        }
    }

    public void OnJuggle(bool hit)
    {
        // Every juggle shown is counted, and hits separately, for the juggler achievements.
        jugglesShown++;
        if (hit) jugglesHit++;
    }

    public void OnFlub()
    {
        numFlubs++;
    }
	
	/// <summary>
	/// Counts distinct combo names that are unlockable in at least one level, skipping null
	/// entries. For example, combo A unlockable in Turkey, a second copy of A, and a combo B never
	/// unlockable give a count of 1. Levels are mapped to gesture-editor scene indices before
	/// lookup.
	/// </summary>
	void CountCombosThatStartLocked(SSComboSequence[] allCombos)
	{
		List<string> combosThatCanBeUnlocked = new List<string>();
		
		for (int i=0; i < allCombos.Length; ++i)
		{
			if (allCombos[i] == null)
				continue;
			string comboName = allCombos[i].name;
			if (combosThatCanBeUnlocked.Contains(comboName))
				continue;
			
			for (int s=0; s < Levels.Length; ++s)
			{
				if (allCombos[i].m_ComboLocationInclusion[SSTrackPlayer.GAME_SCENE_INDEX_TO_GESTURE_EDITOR_SCENE_INDEX[s]] == SSComboSequence.LocationComboInclusion.YesUnlockable)
				{
					combosThatCanBeUnlocked.Add(comboName);
					break;
				}
			}
		}
		
		numCombosThatCanBeUnlocked = combosThatCanBeUnlocked.Count;
	}
	
	public bool CanCamTrans()
	{
		// True during the short window after a combo success, or while juggling.
		return canCamTrans || IsJuggling();
	}

    public void OnComboSuccess(SSComboSequence combo)
    {
		//How many tricks in this combo? Figure out how to get streak bonus for this combo...
		int comboTrickCount = 0;
		// Adds the gesture, hold and tap timings across all of the combo's animations. For
		// example, animations with 2, 1, 0 and 1, 0, 3 give 7, so a tap streak of at least 7
		// triggers a cheer in the overflow or medium tier.
		for (int i=0; i < combo.m_Animations.Length; ++i)
		{
			comboTrickCount += combo.m_Animations[i].m_GestureTiming.Length;
			comboTrickCount += combo.m_Animations[i].m_HoldTiming.Length;
			comboTrickCount += combo.m_Animations[i].m_TapTiming.Length;
		}

		if (SSGestureManager.Instance.GetTapStreak() >= comboTrickCount)
		{
			if (SSGestureManager.Instance.currentProgressionTier == SSGestureManager.ProgressionTier.HardTrickOverflow)
			{
				sound.Play("CheerLoud");
			}
			else if (SSGestureManager.Instance.currentProgressionTier == SSGestureManager.ProgressionTier.MediumTrick)
			{
				sound.Play("CheerQuiet");
			}
		}
		
        //This is a hack to stall for a few frames to let animation input get accepted and points get updated:
		//This otherwise messes up scoring at the end of a combo when it's a combo with a few gestures in it and you are at the end of the level in a billion point modifier
		//in that case then touchstrike or touchendstrike or whatnot happens AFTER you've already calculated that you are at the end of the level, so None of the points are added
		//Furthermore, USER bonus WILL NOT BE AWARDED.
        canCamTrans = true;
        // Five fixed timesteps is 0.1 s at Unity's default 0.02 s fixed step.
        StartCoroutine(Utility.delay(Time.fixedDeltaTime * 5, delegate { canCamTrans = false; }));

        string comboName = combo.name;
        // Unnamed combos stop here, after the cheer and camera window but before any achievement
        // or unlock handling.
        if ( null == combo.name || 0 == combo.name.Length ) return;

        // Looks up how this combo is included in the current level, through the scene index
        // mapping.
        SSComboSequence.LocationComboInclusion locationIncl = 
            combo.m_ComboLocationInclusion[SSTrackPlayer.GAME_SCENE_INDEX_TO_GESTURE_EDITOR_SCENE_INDEX[this.m_CurrentLevel]];

        if (SSGestureManager.Instance.currentProgressionTier == SSGestureManager.ProgressionTier.HardTrickOverflow)
        {
            // The counter is per game. The award is made again for every maxed combo from the
            // fifth onward.
            numCombosSuccessfulWhileMaxed++;
            if (numCombosSuccessfulWhileMaxed >= 5)
            {
                Award(Achievements.InTheZone);
            }
        }

        if (locationIncl == SSComboSequence.LocationComboInclusion.YesUnlockable)
        {
            Award(Achievements.OldTrickNewCrowd);
            if (combo.m_Posture == SSComboSequence.ComboPosture.Ground)
            {
                Award(Achievements.GroundTrickNewCrowd);
            }
        }

        // For a combo present from the start here, it checks whether any copy with the same name
        // is unlockable in some level. The first time such a combo is completed, it is stored as
        // unlocked, counted, announced, and added to the saved total.
        if (locationIncl == SSComboSequence.LocationComboInclusion.YesIncludedFromStart)
        {
            //Clean up any PlayerPrefs to handle the special case where a playerprefs was saved unlocked:
            SSComboSequence[] comboSequences = m_TrackControl.AllComboSequences;
            bool isUnlockableCombo = false;
            for (int i = 0; i < comboSequences.Length && (false == isUnlockableCombo); ++i)
            {
                if (comboSequences[i] == null || comboSequences[i].name != comboName)
                    continue;

                for (int j = 0; j < Levels.Length && (false == isUnlockableCombo); ++j)
                {
                    if (comboSequences[i].m_ComboLocationInclusion[SSTrackPlayer.GAME_SCENE_INDEX_TO_GESTURE_EDITOR_SCENE_INDEX[j]]
                        == SSComboSequence.LocationComboInclusion.YesUnlockable)
                    {
                        //We've already checked that this trick was not unlockable in the current travel, but it is for a future travel
                        //Therefore if we have a player pref saved for it, it will be awarded out of sequence
                        //Therefore let's just get rid of that saveed playerpref here:
                        isUnlockableCombo = true;
                    }
                }
            }

            if (isUnlockableCombo && !PlayerPrefs.HasKey("SS_Combo_Unlocked_" + comboName))
            {
                PlayerPrefs.SetString("SS_Combo_Unlocked_" + comboName, "Got");
                numCombosUnlockedThisGame++;

                // A new colour is chosen only when no message popup is on screen, so messages
                // shown together share a colour.
                bool startNewPopup = msgPopups == null || msgPopups.Count <= 0;
                // Viewport (0.25, 0.15) at depth 5 places the message in the lower-left area of
                // the screen.
                Vector3 cornerBottomLeft = Camera.main.ViewportToWorldPoint(new Vector3(0.25f, 0.15f, 5));
                ShowMessagePopUp(cornerBottomLeft, "Combo Unlocked!", startNewPopup);
                
                int numCombosUnlocked = 0;
                if (PlayerPrefs.HasKey("SS_Num_Combos_Unlocked"))
                {
                    numCombosUnlocked = PlayerPrefs.GetInt("SS_Num_Combos_Unlocked");
                }
                numCombosUnlocked++;
                PlayerPrefs.SetInt("SS_Num_Combos_Unlocked", numCombosUnlocked);

                // Equality means the award fires when the saved total reaches the unlockable
                // count. For example, with 6 unlockable combos it fires on the sixth unlock.
                if (numCombosThatCanBeUnlocked == numCombosUnlocked)
                {
					Award(Achievements.AllTricksAllCrowds);
                }
            }
        }
    }
	
	protected override void OnPlayingEnd()
	{
        sound.Stop("TenSecondsLeft");

        int ssClock = (m_TrackControl != null) ? m_TrackControl.GetTimeRemaining() : 0;  //If the track is null, something bad happened.  Let's delete things as quickly as possible to get out of here no matter where we were.

        DestroyGestures(false);

        // A clock at or below zero means the time ran out, so the game is scored. Leaving with
        // time remaining aborts the score instead.
        if (ssClock <= 0)
        {
            if (scoreManager.GetPoints() >= tweak.m_BronzePointThresholds[m_CurrentLevel])
            {
                sound.Play("CheerLoud");
            }
            else
            {
                sound.Play("CheerQuiet");
            }

            // Only the highest tier reached is awarded. For example, 18000 points gives HoodCrew
            // only.
            if (GetPoints() >= 25000)
            {
                Award(Achievements.CityCrew);
            }
            else if (GetPoints() >= 17500)
            {
                Award(Achievements.HoodCrew);
            }
            else if (GetPoints() >= 10000)
            {
                Award(Achievements.StreetCrew);
            }

            // Needs strictly more than 75% hits, so 7 of 9 qualifies and 3 of 4 doesn't. With no
            // juggles shown, 0/0 is NaN and the test is false.
            if ((float)jugglesHit / (float)jugglesShown > 0.75f)
            {
                Award(Achievements.SkilledJuggler);
            }
            if (jugglesShown > 0 && jugglesHit == jugglesShown)
            {
                Award(Achievements.MasterJuggler);
            }
            if (numFlubs == 0)
            {
                Award(Achievements.Consistent);
            }

            // The medal and stats are recorded before EndGame, and the silver and gold medal
            // counts are read after it.
            scoreManager.AwardMedal(GetMedal());
            scoreManager.SetStat("Best Streak", SSGestureManager.Instance.m_BestInputStreak);
            scoreManager.SetStat("Time in Danger", timeInTiers[0].ToString("F1"));
            scoreManager.SetStat("Time in Easy", timeInTiers[1].ToString("F1"));
            scoreManager.SetStat("Time in Medium", timeInTiers[2].ToString("F1"));
            scoreManager.SetStat("Time in Hard", timeInTiers[3].ToString("F1"));
            scoreManager.SetStat("Time in Overflow", timeInTiers[4].ToString("F1"));
            scoreManager.EndGame();
            
            if (scoreManager.GetMedalCount("Street Style", GameBase.MedalLevel.SILVER) >= 5)
            {
                Award(StreetStyle.Achievements.SilverStyle);
            }
            if (scoreManager.GetMedalCount("Street Style", GameBase.MedalLevel.GOLD) >= 5)
            {
                Award(StreetStyle.Achievements.GoldStyle);
            }
        }
        else
        {
            scoreManager.AbortGame();
        }
	}	
	

	
	
	protected override void OnOutroBegin()
	{
        //hide HUD and Messages:
        HideHUD();
	}
	
	protected override void OnOutroEnd()
	{
	}
	
	/// <summary>
	/// Outro lasts one update. It refreshes the HUD once, then moves straight to the summary
	/// screen.
	/// </summary>
	protected override void OnOutroUpdate()
	{
        UpdatePlayingHUD();
		
        SetState(RBStateBasedGame.State.SummaryScreen);
	}
    protected override void OnSummaryScreenBegin()
    {
		// remove splat visual progress bar
		RemoveUIControl( "Splat" );
		RemoveUIControl( "Multi" );
        ShowSummaryHUD();
    }

    protected override void OnSummaryScreenEnd()
    {
        HideSummaryHUD();
    }

    /// <summary>
    /// Only positive amounts are passed on. The score itself is added in ShowPointPopUp through
    /// base.AddPoints, so zero or negative points are never added through this override. The popup
    /// starts at a random viewport point at depth 5.
    /// </summary>
    public override void AddPoints(int points)
    {
        if (points > 0)
        {
            Vector3 randomViewportPos = Camera.main.ViewportToWorldPoint(new Vector3(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), 5));
            ShowPointPopUp(points, randomViewportPos);
        }
    }

    public void ShowMessagePopUp(Vector3 position, string caption,bool useDifferentColorsFromPrevious)
    {
        Color textColour = Color.white;
        Color backColour = Color.black;

        if ( null == msgPopups) msgPopups = new List<BSPopUp>();

        if (useDifferentColorsFromPrevious)
        {
            // With integer arguments, Random.Range(1, 2) always returns 1, so the colour index
            // steps by one and wraps over the shorter palette. With four colours it goes 0, 1, 2,
            // 3, 0, and the first new message uses index 1.
            _lastMessageColor = (_lastMessageColor + Random.Range(1, 2)) % Mathf.Min(m_PopUpTextColors.Length, m_PopUpBckgndColors.Length);
        }

        textColour = m_PopUpTextColors[_lastMessageColor];
        backColour = m_PopUpBckgndColors[_lastMessageColor];

        BSPopUp newPop = new BSPopUp(this, 0, 0, caption, position, textColour, backColour);

        msgPopups.Add(newPop);
    }

    private int _lastMessageColor;

    /// <summary>
    /// Points are added to the score before any merging, so merging only affects what is drawn. A
    /// positive time bonus extends the track clock, which needs a track control.
    /// </summary>
    public override void ShowPointPopUp(int points, Vector3 position, string caption = null, int timeBonus = 0)
    {

        base.AddPoints(points);
        if (timeBonus > 0)
        {
            m_TrackControl.AddTime(timeBonus);
        }

        Color textColour = Color.magenta;
        Color backColour = Color.black;
        _lastColor = (_lastColor + Random.Range(1, 2)) % Mathf.Min(m_PopUpTextColors.Length, m_PopUpBckgndColors.Length);
        textColour = m_PopUpTextColors[_lastColor];
        backColour = m_PopUpBckgndColors[_lastColor];

        //Let's just write it to the bottom right corner of the score:
        float pointsTextScreenRight = UIStreetStyleHUD.Instance.PointsTxt.uitextI.xPos;
        pointsTextScreenRight -= UIStreetStyleHUD.Instance.PointsTxt.uitextI.width / 4;

        Vector3 positionInWorld = new Vector3(pointsTextScreenRight, -UIStreetStyleHUD.Instance.PointsTxt.uitextI.yPos, 5);


        SSPopUp newPop = new SSPopUp(this, points, timeBonus, caption, position, positionInWorld, textColour, backColour);
        //Check against other popups near this one to see if they should be aggregated:
        foreach (SSPopUp pop in m_PopUps)
        {
            if (pop.Overlaps(newPop))
            {
                pop.Absorb(newPop);
                newPop.Hide();
                return;
            }
        }
        m_PopUps.Add(newPop);
    }
    
    /// <summary>
    /// Updates each message popup and drops the ones no longer visible. The index advances only
    /// when a popup is kept, so a removal doesn't skip the next one.
    /// </summary>
    public void UpdateMsgPopUps()
    {
        if (null == msgPopups) return;

        int i = 0;
        while (i < msgPopups.Count)
        {
            BSPopUp popUp = msgPopups[i];
            popUp.Update();
            if (!popUp.IsVisible())
            {
                msgPopups.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }
    /// <summary>
    /// Same update-and-remove pass as for message popups, applied to point popups.
    /// </summary>
    public void UpdatePointPopUps()
    {
        int i = 0;
        while(i < m_PopUps.Count)
        {
            SSPopUp popUp = m_PopUps[i];
            popUp.Update();
            if (!popUp.IsVisible())
            {
               m_PopUps.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }
    /// <summary>
    /// Hides every message popup, then empties the list.
    /// </summary>
    public void HideMsgPopUps()
    {
        if (null == msgPopups) return;

        for (int i = 0; i < msgPopups.Count; ++i )
        {
            msgPopups[i].Hide();
        }
        msgPopups.Clear();
    }
    public void HidePointPopUps()
    {
        for (int i = 0; i < m_PopUps.Count; ++i)
        {
            m_PopUps[i].Hide();
        }
        m_PopUps.Clear();
    }
    /// <summary>
    /// Plays the sound, waits a random float time within the given range (both ends inclusive),
    /// then starts a new copy of itself. The sound repeats for as long as that coroutine chain on
    /// this component keeps running.
    /// </summary>
    private IEnumerator PlayNoiseSporadically(string soundName, float minPeriod, float maxPeriod)
    {
        sound.Play(soundName);
        yield return Utility.delay(Random.Range(minPeriod, maxPeriod),
            delegate { StartCoroutine(PlayNoiseSporadically(soundName, minPeriod, maxPeriod)); });
    }

    /// <summary>
    /// Removes every object carrying a curve, ring-assist, ring or tap gesture component. For
    /// spline renderers, the parent object is removed.
    /// </summary>
    public void DestroyGestures(bool resetAnimPlayer = true)
    {
        if (resetAnimPlayer) { SSAnimationPlayer.Instance.Set(null); }

        SSCurveGesture[] curveGesture = FindObjectsOfType(typeof(SSCurveGesture)) as SSCurveGesture[];
        foreach (SSCurveGesture gesture in curveGesture)
        {
            Destroy(gesture.gameObject);
        }

        SSRingAssist[] ringAssist = FindObjectsOfType(typeof(SSRingAssist)) as SSRingAssist[];
        foreach (SSRingAssist assist in ringAssist)
        {
            Destroy(assist.gameObject);
        }

        SSRingGesture[] ringGesture = FindObjectsOfType(typeof(SSRingGesture)) as SSRingGesture[];
        foreach (SSRingGesture gesture in ringGesture)
        {
            Destroy(gesture.gameObject);
        }

        SSTapGesture[] tapGesture = FindObjectsOfType(typeof(SSTapGesture)) as SSTapGesture[];
        foreach (SSTapGesture gesture in tapGesture)
        {
            Destroy(gesture.gameObject);
        }

        SplineRenderer[] splineRenderer = FindObjectsOfType(typeof(SplineRenderer)) as SplineRenderer[];
        foreach (SplineRenderer r in splineRenderer)
        {
            Destroy(r.transform.parent.gameObject);
        }

        // workaround: the ball shotgun animations aren't getting cancelled even after the gestures are destroyed.
        // this only happens when the player restarts the game. we forcefully destroy the leftover shotguns here
        GameObject shotGun = null;
        // DestroyImmediate is needed because GameObject.Find still returns objects that Destroy
        // has only marked, so these loops would never end with Destroy.
        while ( null != ( shotGun = GameObject.Find( "HoldBall(Clone)" ) ) ) 
        {
            DestroyImmediate( shotGun );
        }
        while ( null != (shotGun = GameObject.Find("TapBall(Clone)"))) 
        {
            DestroyImmediate( shotGun );
        }
        while ( null != (shotGun = GameObject.Find("SideRing(Clone)"))) 
        {
            DestroyImmediate( shotGun );
        }

    }

    //------------------ Level Select and utility methods ---------------
    private bool IsGameOver()
    {
		if ( false == ShouldStopGame() ) return false;

        return true;
    }
    /// <summary>
    /// Adds each text entry only when missing, so repeated loads don't create duplicates.
    /// </summary>
    public void SetupHUD()
    {
        if (texts.ContainsKey("text") == false)
        {
            AddUIText("text", "BalconyShotMedium");
        }
        if (texts.ContainsKey("BSFontSmall") == false)
        {
            AddUIText("BSFontSmall", "BalconyShotMedium");
        }
        if (texts.ContainsKey("BSFontLarge") == false)
        {
            AddUIText("BSFontLarge", "BalconyShotLarge");
        }
    }

    /// <summary>
    /// This order defines the level index used for tracks, flags, medal thresholds and ambient
    /// sounds. The parallel arrays must keep the same order and length.
    /// </summary>
    public static string[] Levels
    {
        get { return m_LevelsInOrder; }
    }

	/// <summary>
	/// Indexed in parallel with m_LevelsInOrder. Each level currently loads the same track.
	/// </summary>
	static string[] m_TracksInOrder = {
		"2HComboTestTrack",
		"2HComboTestTrack",
		"2HComboTestTrack",
		"2HComboTestTrack",
		"2HComboTestTrack"
	};
	
	static string[] m_LevelsInOrder = {
		"Argentina",
		"USA",
		"Turkey",
		"Germany",
		"China"
	};
	
    static string[] m_LevelCountryFlags = {
        "Country_Icons_Argentina.png",
        "Country_Icons_Usa.png",
        "Country_Icons_Turkey.png",
        "Country_Icons_Germany.png",
        "Country_Icons_China.png"
};

	public static string[] CountryFlags
	{
		get { return m_LevelCountryFlags; } 
	}

    public void ShowLevelSelect()
    {
        HideMsgPopUps();
        HidePointPopUps();
        LvlSelectState.Instance.show();
    }

    /// <summary>
    /// On resume, while the Street Style state is on top of the state stack, the anthem and city
    /// ambience are restarted.
    /// </summary>
    private void OnApplicationPause(bool pausing)
    {
        //This is for when you hit the home button, and then hit a push notification or whatever to go back into the game:
        if (!pausing && GameStateManager.Instance.isStateOnTop(StreetStyleState.Instance))
        {
            sound.PlayAsMusic("StreetStyleAnthem", false);
            sound.PlayLooped("Ambient_City_Downtown", 0.8f);
        }
    }

	/// <summary>
	/// Both coroutines run on the loading view, so their lifetime follows that object rather than
	/// this one. The SFX stop waits half a second after the menu music starts.
	/// </summary>
	public override void StartLoadLevel(string lvl)
	{
        m_BSSounds.PlayAsMusic( "MainMenu", false );
        LoadingView.Instance.StartCoroutine(StopAllSfx());
		LoadingView.Instance.StartCoroutine( StartLoadLevelRoutine(lvl) );
	}
    public IEnumerator StopAllSfx()
    {
        yield return new WaitForSeconds(0.5f);

        AudioManager.StopAllSFX();
    }

	//
	// Loads the specified level, blocking input, and displaying loading progress the entire time.
	//
    private IEnumerator StartLoadLevelRoutine( string lvl )
    {
		// Teardown begins only after the loading view is fully shown.
		yield return LoadingView.Instance.showView();
		
        SSGestureManager.Instance.m_progression = 0;

        if ( lvl == GameBase.levelOverride )
        {
            GameObject guy = SSAnimationPlayer.Instance.GetGuy();
            if (guy != null)
            {
                guy.transform.parent = this.transform;
            }
        }

        // The colour manager's camera change is undone before its object is destroyed.
        SSColorManager.Instance.ModifyCamera(false);
        DestroyImmediate(SSColorManager.Obj);

        DestroyGestures(false);
        if (SSGestureManager.GestureCam != null)
        {
            Destroy(SSGestureManager.GestureCam.gameObject);
        }
        Destroy(SSGestureManager.Instance.gameObject);
        // Removing the "TrackControl" child leaves StartGame to build a fresh track control for
        // the reloaded level.
        Destroy(FindChildByName(this.gameObject, "TrackControl"));

		RemoveAllUIControls();

        HideHUD();

        Camera.main.fieldOfView = m_OldFOV;
        // OnLoadingBegin and StartGame both read levelOverride to pick the level.
        GameBase.levelOverride = lvl;

		SetState(RBStateBasedGame.State.Loading);
    }

    public void ShiftToNeutral()
    {
        SetState(RBStateBasedGame.State.Idle);
        HideHUD();
        HideSummaryHUD();
    }

    /// <summary>
    /// The first show loads the HUD in a coroutine. Until it is ready, UpdatePlayingHUD skips
    /// drawing points and clock.
    /// </summary>
    public void ShowHUD()
    {
        if (!UIStreetStyleHUD.IsReady) StartCoroutine(UIStreetStyleHUD.Load());
        else UIStreetStyleHUD.Instance.Hide(false);
    }

    /// <summary>
    /// Hides and destroys the HUD object, then clears both popup lists.
    /// </summary>
    public void HideHUD()
    {
        if (UIStreetStyleHUD.IsReady)
        {
            UIStreetStyleHUD.Instance.Hide(true);
            Destroy(UIStreetStyleHUD.Instance.gameObject);
        }
        HideMsgPopUps();
        HidePointPopUps();
    }
    public void ShowSummaryHUD()
    {
		string[] allLabels;
		float[] allValues;
		
		// The unlock row appears only when combos were unlocked this game. The title uses a
		// 1-based level number, so index 2 gives "StreetStyle 3".
		if (numCombosUnlockedThisGame == 0)
		{
			allLabels = new string[] { "[BEST STREAK]", "[TOTAL POINTS]" };
			allValues = new float[] { SSGestureManager.Instance.m_BestInputStreak, scoreManager.GetPoints() };			
		}
		else
		{
			allLabels = new string[] { "[BEST STREAK]", "[TOTAL POINTS]", "[NUM COMBOS UNLOCKED]" };
			allValues = new float[] { SSGestureManager.Instance.m_BestInputStreak, scoreManager.GetPoints(), numCombosUnlockedThisGame };
		}

        LvlCompleteState.game = this;
        ShowSummaryScreen("StreetStyle " + (m_CurrentLevel + 1), allLabels, allValues);

        m_BSSounds.PlayAsMusic("MainMenu", false);
    }
	

    public void HideSummaryHUD()
    {
		RemoveAllUIControls();
    }
    public void ReloadingComplete()
    {
    }
    /// <summary>
    /// The +1 makes the maximum inclusive, because integer Random.Range excludes it. For example,
    /// RandomInt(1, 3) returns 1, 2 or 3.
    /// </summary>
    public static int RandomInt(int min, int max)
    {
        return Random.Range(min, max + 1);
    }

	public int m_CurrentLevel = -1;

    /// <summary>
    /// Sets the waiting flag, then finds the first level name contained in the given name. An
    /// unchanged index returns early without reloading the environment. Otherwise it stores the
    /// index and loads the adjusted asset name. For example, "Germany" gives index 3 and asset
    /// "SS_Germany", or "SS_Germany_low" on low-end devices. With no match the index becomes -1.
    /// </summary>
    public void LoadLevel(string name)
    {
        int acceptableLevelIndex = -1;
        m_bWaitingForLevelLoad = true;

		for (int i=0; i < m_LevelsInOrder.Length; ++i)
		{
			if (name.Contains(m_LevelsInOrder[i]))
			{
                acceptableLevelIndex = i;
				break;
			}
		}
		
        if ( m_CurrentLevel == acceptableLevelIndex )
		{
			return;
		}
		
		m_CurrentLevel = acceptableLevelIndex;

        name = AdjustAssetNameForGameAndDevice(name);

        gamestate.environmentManager.Load(name, name);

    }

    public override void RetryGame()
    {
        HideMsgPopUps();
        HidePointPopUps();
        // Reloads whatever level levelOverride currently names.
        StartLoadLevel(GameBase.levelOverride);
    }
    public override void GoToLevelSelect()
    {
        HideMsgPopUps();
        HidePointPopUps();
    }
    public override void ExitGame()
    {
        m_BSSounds.PlayAsMusic("MainMenu", false);
        LoadingView.Instance.StartCoroutine(ExitGameRoutine());
    }
    /// <summary>
    /// Leaves the playing states first, waits for the loading view to show, then pops one state
    /// before tearing down gestures, the gesture manager and the UI, and restoring the field of
    /// view.
    /// </summary>
    private IEnumerator ExitGameRoutine()
    {
	    ShiftToNeutral();

	    yield return LoadingView.Instance.showView();

        GameStateManager.Instance.popState(1);
        
        SSColorManager.Instance.ModifyCamera(false);
        DestroyImmediate(SSColorManager.Obj);

        DestroyGestures(false);
        Destroy(SSGestureManager.GestureCam.gameObject);
        Destroy(SSGestureManager.Instance.gameObject);
        RemoveAllUIControls();

        //Reset FOV:
        Camera.main.fieldOfView = m_OldFOV;
    }
	
	protected override string GetHowToPlayDesc()
	{
		return (StringManager.Get("STREETSTYLE_HOWTOPLAY_DESC"));
	}
	
	protected override string GetHowToPlayTitle()
	{
		return (StringManager.Get("STREETSTYLE_HOWTOPLAY_TITLE"));
	}
	
	/// <summary>
	/// Adds the "SS_" prefix and, on low-end devices, the "_low" suffix, each only when missing.
	/// For example, "USA" becomes "SS_USA" or "SS_USA_low", and an already adjusted name is
	/// returned unchanged.
	/// </summary>
	public static string AdjustAssetNameForGameAndDevice(string name)
	{
		if ( false == name.StartsWith("SS_") )
			name = "SS_" + name;
		
		if ( GameManager.UseLowEndAssets() )
		{
			if ( false == name.EndsWith("_low") )
				name += "_low";
		}
		return name;
	}
	
	//------------------------------------------------------------------------
	// Combo Stuff ^_^
	//------------------------------------------------------------------------
	public bool isFinishedComboSequenceLastGesture()
	{
		return m_TrackControl != null && m_TrackControl.isFinishedComboSequenceLastGesture();
	}


    /// <summary>
    /// Point popups live here and message popups in msgPopups. The message list is created on first
    /// use, so code that reads it checks for null.
    /// </summary>
    private System.Collections.Generic.List<SSPopUp> m_PopUps = new System.Collections.Generic.List<SSPopUp>();
    private List<BSPopUp> msgPopups;
	private bool m_bWaitingForLevelLoad = false;

    private float m_ExitGameTime = float.PositiveInfinity;

    /// <summary>
    /// The text and background palettes are indexed together, modulo the shorter length, so entry i
    /// of each belongs to the same popup style.
    /// </summary>
    public Color[] m_PopUpTextColors = new Color[] { new Color(0.0f,0.92941177f,0.9372549f), new Color(0.0f,0.6156863f,0.93333334f), new Color(0.93333334f,0.2f,0.0f), new Color(0.93333334f,0.92156863f,0.0f) };
    public Color[] m_PopUpBckgndColors = new Color[] { new Color(0.8745098f,0.09019608f,0.0f,0.7f), new Color(0.9372549f,0.5803922f,0.0f,0.7f), new Color(0.28627452f,0.32941177f,0.96862745f,0.7f), new Color(0.0f,0.8901961f,0.9372549f,0.7f) };
    private int _lastColor;
	private float m_OldFOV = 60f; //remember the in-game FOV to reset it after the camera is set to the loading FOV
}
