/*
 * Runs a timed ball-shooting minigame as a state machine: level loading, an intro camera pan, an
 * optional tutorial, timed play, an outro pan and a summary screen, each entered through the base
 * class's SetState and handled by the matching Begin/Update/End override. A coroutine loads the
 * level and then calls RetryGame, which enters Intro; Intro reads the medal thresholds from the
 * level's stats asset. Playing creates the launcher and target spawner, and outside callers report
 * shots and hits back through the On*Hit methods. Hit reports bump per-game counters for
 * achievements and add points scaled by m_Multiplier, and their time bonuses lengthen
 * m_CurrentGameLength, which every timer check compares with the base class's stateTime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BalconyShot : RBStateBasedGame
{	
	public const string BUTTON_SHEET = "CommonFE";
	public const string NORMAL_FONT_SHEET = "TextToolkit";

	/// <summary>
	/// Award casts these values straight to PluginManager.eAchievement, so each number here is the
	/// value passed on; reordering or renumbering changes which achievement is reported.
	/// </summary>
	public enum Achievements
	{
		SkilledShooter = 0,
		MasterShooter = 1,
		HighShooter = 2,
		HighKickMaster = 3,			
		RoomForImprovement = 4,
		Doubleshot = 5,	
		BalloonPopper = 6,	
		BalloonEnemy = 7,	
		BalloonNemesis = 8,	
		ClockTimer = 9,	
		ClockMaster = 10,	
		ScareCrow = 11,
		BreakerofPots = 12,	
		BalconyViewCrew = 13,
		VistaCrew = 14,
		PenthouseCrew = 15,		
		SilverStandard = 16,
		GoldStandard = 17,		
	};
	
	public enum ControlType
	{
		Slingshot,
		PointAndSwipe,
		Drag,
		Count
	}
	
	/// <summary>
	/// OnPlayingBegin walks these values by integer from None to SplitShot and resets a stat named
	/// after each one, so a new reward added after SplitShot would be skipped by that loop.
	/// </summary>
	public enum Reward
	{
		None = 0,
		Multiplier,
		TimeBonus,	
		TripleShot,		
		FireShot,		
		RapidFire, 		
		SplitShot,		
	}
	
	/// <summary>
	/// MaxDrapingTypes shares Triple's value of 5, which equals the number of entries from
	/// TimeBonus through VeryHigh; None comes after Count, so it falls outside any range sized by
	/// Count.
	/// </summary>
	public enum DrapeType
	{			
		TimeBonus = 0,
		Low,
		Medium,
		High,
		VeryHigh,			
		Triple, 	
		Fire,
		RapidFire,
		Split,
		Count,	
		None,
		MaxDrapingTypes = Triple,
	}
	
	/// <summary>
	/// OnSpecialHit casts these to int to index tweak.m_SpecialReward and tweak.m_SpecialPoints, so
	/// both arrays need an entry for every value below Count.
	/// </summary>
	public enum SpecialType
	{
		Balloon,
		FlowerPot,
		Bird,
		Car,
		Clothing,
		BirdTree,
		Bottle,
		Trashcan,
		Shoes,
		Cactus,
		RealFlowerPot,
		Count,			
		None
	}

	public BalconyShot() : base() {}
	public const float m_BallTouchTolerance = 0.4f;
	public const string GameName = "Balcony Shot";

	/// <summary>
	/// LoadLevel picks the first of these names contained in the requested level name, and that
	/// position becomes m_CurrentLevel, which GetLevelName reads back.
	/// </summary>
	private static String[] m_LevelsInOrder = new String[]{ "Brazil", "Amsterdam", "Munich", "Sydney", "Tokyo" };
	private static String[] m_LevelCountryFlags = new String[] { "Country_Icons_Sao_Paulo.png", "Country_Icons_Taromino.png", "Country_Icons_Capetown.png", "Country_Icons_Porto.png", "Country_Icon_Tokyo.png" };
	/// <summary>
	/// Set by LoadLevel; OnLoadingUpdate does nothing until it is true, and it is cleared either
	/// there or at the end of loadLevelRoutine.
	/// </summary>
	private bool m_bWaitingForLevelLoad = false;
	public BalconyShotVariables m_BSTweak;
	public BalconyShotVariables tweak { get { return m_BSTweak; } }
	public BalconyShotSounds  m_BSSounds;	
	public BalconyShotSounds sound { get { return m_BSSounds; } }
	
	/// <summary>
	/// Text and background colors pair up by index; the popup methods step a separate counter for
	/// each popup kind through them.
	/// </summary>
	public Color[] m_PopUpTextColors = new Color[]{ 
		new Color(0f, 0.929411769f, 0.937254906f), 
		new Color(0f, 0.615686297f, 0.93333334f), 
		new Color(0.93333334f, 0.2f, 0f), 
		new Color(0.93333334f, 0.921568632f, 0f) 
	};
	
	public Color[] m_PopUpBckgndColors = new Color[]{ 
		new Color(0.874509811f, 0.09019608f, 0f, 0.7f), 
		new Color(0.937254906f, 0.580392182f, 0f, 0.7f), 
		new Color(0.286274523f, 0.329411775f, 0.96862745f, 0.7f), 
		new Color(0f, 0.8901961f, 0.937254906f, 0.7f)		
	};
	
	public Color[] m_MultiplierTextColors = new Color[]{ 
		new Color(0f, 0.929411769f, 0.937254906f), 
		new Color(0f, 0.615686297f, 0.93333334f), 
		new Color(0.93333334f, 0.2f, 0f), 
		new Color(0.93333334f, 0.921568632f, 0f) 
	};
	
	public Color[] m_MultiplierBckgndColors = new Color[]{ 
		new Color(0.874509811f, 0.09019608f, 0f, 0.7f), 
		new Color(0.937254906f, 0.580392182f, 0f, 0.7f), 
		new Color(0.203921569f, 0.937254906f, 0.407843143f, 0.7f), 
		new Color(0f, 0.8901961f, 0.937254906f, 0.7f)		
	};

	/// <summary>
	/// Point popups still on screen. A new popup that overlaps one of these is merged or dropped
	/// instead of added, and UpdatePointPopUps removes entries once they stop being visible.
	/// </summary>
	private List<BSPopUp> m_PopUps = new List<BSPopUp>();
	private BSPopUp m_MultiPopUp = null;

	private BSEnvironmentStatsAsset _stats;
	/// <summary>
	/// Cached on first use; OnIntroBegin nulls _stats so the asset is fetched again after a level
	/// change. This stays null while no environment with BSEnvironmentStats exists.
	/// </summary>
	public BSEnvironmentStatsAsset stats {
		get {
			if (_stats == null && envStats != null) {
				_stats = envStats.m_Asset;
			}
			return _stats;
		}
	}

	/// <summary>
	/// Dereferences stats directly, so this throws a NullReferenceException if it is called before
	/// a level's stats are available.
	/// </summary>
	public BSEnvironmentStatsAsset.BalconyStats GetBalconyStats(int floor, int column) {
		return stats.GetStatsFor(floor, column);
	}
	
	protected override UIToolKitLoader.ToolkitInfo[] AvailableUIAltases
	{
		get {
			// Three font sheets share one layer and the fourth entry is an alpha atlas on the 3D
			// layer.
			return new UIToolKitLoader.ToolkitInfo[] {
				new UIToolKitLoader.ToolkitInfo() { 
					m_FontName = "BalconyShotSmall", 
					m_Layer = "UIToolkitLayer+4",
				},
				new UIToolKitLoader.ToolkitInfo() { 
					m_FontName = "BalconyShotMedium", 
					m_Layer = "UIToolkitLayer+4",
				},
				new UIToolKitLoader.ToolkitInfo() { 
					m_FontName = "BalconyShotLarge", 
					m_Layer = "UIToolkitLayer+4",
				},
				new UIToolKitLoader.ToolkitInfo() { 
					m_Name = "FrontEndForeground3DpopupItems",		
					m_Filename = "fe",
					m_Alpha = true, 
					m_Layer = "UIToolkit3DLayer+5",
				},
			};
		}
    }
		
	public int GetPoints()
	{
		return scoreManager.GetPoints();
	}
	
	/// <summary>
	/// Color indexes for multiplier, point and streak popups, each advanced by its own Show method.
	/// </summary>
	private int _lastMultiplierColor;
	private int _lastColor;
	private int _lastStreakColor;	
	
/*********************************************State Machine****************************************************************/	
	[HideInInspector]
	public float m_ReloadingDelay = 1.0f;
	/// <summary>
	/// Score multiplier: 1 at intro, raised one step per Multiplier reward up to 5, applied to
	/// every point and streak award.
	/// </summary>
	private int m_Multiplier = 1;

	private BallLauncher m_Launcher;

	private TargetSpawner m_Spawner;
	private bool m_bTutorialOnTop = false;
	/// <summary>
	/// Positive infinity keeps the OnUpdate check false until a finite exit time is assigned.
	/// </summary>
	private float m_ExitGameTime = float.PositiveInfinity;

	/// <summary>
	/// Latches the moment time runs out, so IsGameOver starts the end music and snapshots the balls
	/// once.
	/// </summary>
	private bool m_bFinalShot;
	private bool m_bTenSecondWarning;
	/// <summary>
	/// Counts camera transitions completed during the outro; see OnOutroUpdate.
	/// </summary>
	private int m_iOutroState;
	
	public BallLauncher GetLauncher() { return m_Launcher; }

	protected override void OnStart()
	{
	   base.OnStart();
	}
	
	public override void OnGameStart()
	{
		base.OnGameStart();
		
	}
	
	public override void OnDestroy()
	{
		if(m_BSSounds != null) m_BSSounds.Unload();
		
		// Drops the references to the balls snapshotted by IsGameOver.
		if(m_LastBalls != null) {
			for(int i = m_LastBalls.Length-1; 0 <= i; i--) {
				m_LastBalls[i] = null;
			}
		}
        m_LastBalls = null;
		base.OnDestroy();
	}
	
	protected void Award(Achievements achievement)
	{
		scoreManager.AwardAchievement((PluginManager.eAchievement)achievement, false);
	}

	public override string GetGameName()
	{
		return GameName;
	}
	
	public override string GetLevelName()
	{
		// m_CurrentLevel is -1 until LoadLevel matches a name, and it stays -1 when no name
		// matches, so this throws an index error in that case.
		return Levels[ m_CurrentLevel ];
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		if(m_ExitGameTime < time) {
			ExitGame();
		}
	}
	
	protected override void OnPlayingUpdate()
	{		
		// True once under ten seconds remain. For example, with a 60 s game at stateTime 50.5, 60
		// < 60.5. The flag keeps the looped sound from restarting each frame, and OnPlayingEnd
		// stops that sound.
		if(m_bTenSecondWarning == false && (m_CurrentGameLength < (stateTime + 10.0f))) {
			sound.PlayLooped("TenSecondsLeft", 1.0f, 1.0f);
			m_bTenSecondWarning = true;
        	NotifyTenSecondsLeft();
		}

        // IsGameOver also waits for balls still in flight after the clock ends, so play continues
        // a little past zero.
        if( IsGameOver() ) {
            SetState( State.Outro );
        }
		else {				
			UpdatePlayingHUD();
		}
	}
	
	protected override void OnPause()
	{
		// Popups are hidden while paused and shown again in OnUnpause; the multiplier popup is
		// held separately from the list.
		foreach(BSPopUp popup in m_PopUps) { popup.SetVisible(false); }
		if(m_MultiPopUp != null) { m_MultiPopUp.SetVisible(false); }
		
		// Recording the pause here is how OnTutorialUpdate learns the tutorial screen has been
		// pushed on top.
		if(GetState() == State.Tutorial) {
			OnTutorialPause();
		}
	}
	
	protected override void OnUnpause()
	{
		foreach(BSPopUp popup in m_PopUps) { popup.SetVisible(true); }
		if(m_MultiPopUp != null) { m_MultiPopUp.SetVisible(true); }
	}
	
	protected override void OnResetBegin()
	{
		HideHUD();
		HideSummaryHUD();		
		DestroyBallLauncher();
		DestroyTargetSpawner();
	}

	protected override void onCameraLimited()
	{
		if(m_Launcher != null) {
			m_Launcher.onCameraLimited();
		}
	}
	
	/// <summary>
	/// Formats seconds as minutes:seconds with a leading space, dropping the minutes when they are
	/// zero. For example, 75 gives " 1:15", 9 gives " :09", and any negative value gives " :00".
	/// </summary>
	protected void SetTimerText(int currTime)
    {
        int seconds = currTime % 60;
        int	minutes = currTime / 60;

        if (currTime < 0)
        {
            seconds = 0;
            minutes = 0;
        }
        string s = " ";
        if (minutes > 0)
        {
            s += minutes;
        }
        s += ":";
        if (seconds < 10)
        {
            s += "0";
        }
        s += seconds;
		
		// The HUD may still be loading from ShowHUD's coroutine; until then the text write is
		// skipped.
		if(UIBalconyShotHUD.IsReady) {
			UIBalconyShotHUD.Instance.TimeTxt.text = s;
			UIBalconyShotHUD.Instance.TimeTxt.resetText();
		}
    }
	
	/// <summary>
	/// Writes to the HUD only when a value has changed since the last call; the _last fields start
	/// at -1 so the first call writes everything.
	/// </summary>
	void UpdatePlayingHUD()
	{
		int currPoints  = scoreManager.GetPoints();
		int currMulti   = m_Multiplier;
		// Both sides are truncated separately. For example, a length of 60 and a stateTime of 12.7
		// give 60 - 12 = 48.
		int currTime    = (int)m_CurrentGameLength - (int)stateTime;
		
		if(!IsPlayingState()) { currTime = 0; }
		
		
		if(currPoints != _lastPoints) {
			if(UIBalconyShotHUD.IsReady) {
				UIBalconyShotHUD.Instance.PointsTxt.text = currPoints + " " + Translate("POINTS");
				UIBalconyShotHUD.Instance.PointsTxt.resetText();
			}
			_lastPoints = currPoints; 
		}
		
		if(currTime != _lastTime) { 
			SetTimerText(currTime);
			_lastTime = currTime; 
		}
		
		if(currMulti != _lastMultiplier) {
			// A multiplier popup appears only for values above 1, so resetting to 1 updates the
			// cached value silently.
			if(currMulti > 1) ShowMultiplierPopUp(currMulti);
			_lastMultiplier = currMulti; 
		}

        UpdatePointPopUps();
	}

	protected override void OnLoadingBegin()
	{
        // The game object is switched back on if it is inactive before the level load starts.
        if( gameObject.active == false )
            gameObject.active = true;

        StartLoadLevel( GameBase.levelOverride);		
	}

	/// <summary>
	/// When waiting, this holds in Loading until the environment manager has finished and an
	/// environment exists, then moves to Intro.
	/// </summary>
	protected override void OnLoadingUpdate() {
        if (m_bWaitingForLevelLoad) {          
            if(gamestate.environmentManager.isLoading()) {
                return;
            }

            if(environment == null) {
                return;
            }

            m_bWaitingForLevelLoad = false;
            SetState(State.Intro);
        }
	}
	
	protected override void OnSettingsBegin() {
        SetCamera( "BalconyShotIntroCamStart" );
		// With a level override set, the level is loaded directly and the level select is skipped.
		if(GameBase.levelOverride == null)
			ShowLevelSelect();
	}

	protected override void OnSettingsEnd() {
        SetRenderSettings();
        SetCamera( "BalconyShotIntroCamStart" );
	}
    
    private void SetRenderSettings() {
        RenderSettings.fog = false;
		        
        RenderSettings.ambientLight     = new Color( 0.2f, 0.2f, 0.2f, 1f ); 
	}

	protected override void OnSettingsUpdate() {}
	
	/// <summary>
	/// Resets per-round values before the camera pan; ResetStreak is forced because its normal
	/// check only breaks a streak during Playing.
	/// </summary>
	protected override void OnIntroBegin() {
		base.OnIntroBegin();
		_stats = null;
		ResetStreak(true);
        m_BestStreak = 0;	
		// stats must resolve here; a null asset throws before the round begins.
		bronzeMinScore = stats.m_BronzePointThreshold;
        silverMinScore = stats.m_SilverPointThreshold;
        goldMinScore = stats.m_GoldPointThreshold;		
		m_Multiplier = 1;
		//Sets up the intro camera	
        SetCameraAndAnimate( "BalconyShotIntroCamStart", "BalconyShotCamera", "IntroPan" );
		//Resets the world and score
		ResetStaticObjects();
		// Targets from the previous round are unregistered before scoring starts anew.
		TargetUtility.UnregisterAll();
		scoreManager.StartGame(GameName, GetLevelName());
        sound.PlayAsMusic("Ambient", false);
	}
		
	protected override void OnIntroUpdate() {
		// Tutorials are shown only until HowToPlayState reports them seen; otherwise Playing is
		// entered and updated in the same frame.
		if( IsCameraTransitionFinished() ) {
			if( HowToPlayState.HasTutorialsBeenShown() == false ) {
				SetState( State.Tutorial );
			}
			else {
				SetStateAndUpdate( State.Playing );
			}
		}
	}

	protected override void OnTutorialBegin()
	{
		// Cleared before the push so that only the pause caused by the tutorial screen covering
		// this state sets it again.
		m_bTutorialOnTop = false;
		HowToPlayState.PushMe(null);		
	}
	
	protected void OnTutorialPause()
	{
		m_bTutorialOnTop = true;
	}
	
	protected override void OnTutorialUpdate()
	{
		// Leaves the tutorial only after it has been on top, has since been removed, and time
		// scale is back above 0.1.
		if(m_bTutorialOnTop && Time.timeScale > 0.1f && GameStateManager.Instance.isStateOnTop( HowToPlayState.Instance ) == false) {
			SetState(State.Playing);
		}		
	}
	
	protected override void OnPlayingBegin()
	{		
		base.OnPlayingBegin();
		
		ShowHUD();
		CreateBallLauncher();
		CreateTargetSpawner();
		// All counters used by achievements are per round and are zeroed here.
		m_ShotsTaken = 0;
		m_ShotsHit = 0;
		m_PenthouseHits = 0; 
		m_CrowsHit = 0; 
		m_BalloonsHit = 0;
		m_VasesHit = 0;	
		m_CarsHit  = 0;
		m_bFinalShot = false;
		m_bTenSecondWarning = false;
		// Without a tweak asset, the previous round's game length is kept.
		if(tweak != null) m_CurrentGameLength = tweak.m_GameLength;
		ScoreManager.Instance.SetStat("Multiplier", 1);
		// Sets every reward stat except None to 0 by enum name.
		for(int i = (int)Reward.None;  i <= (int)Reward.SplitShot; ++i) {
			string name = ((Reward)i).ToString();
			if(name != "None")
				ScoreManager.Instance.SetStat(name, 0);
		}
		ScoreManager.Instance.SetStat("Best Streak", 1);		
	}	
	
	protected override void OnPlayingEnd()
	{
		sound.Stop("TenSecondsLeft");
		// A value at or below zero means the clock ran out; a round ended early by reset or exit
		// goes to AbortGame instead.
		int currTime   = (int)m_CurrentGameLength - (int)stateTime;
		
		DestroyBallLauncher();
		DestroyTargetSpawner();

		if(currTime <= 0) {							
			if(m_ShotsTaken > 0) {
				// Example: 8 hits from 10 shots gives 0.8, which earns SkilledShooter.
				// MasterShooter needs every shot to hit across at least 10 shots.
				float accuracy = (float)m_ShotsHit/(float)m_ShotsTaken;
				if(accuracy >= .8f) Award(Achievements.SkilledShooter);
				if(m_ShotsHit == m_ShotsTaken && m_ShotsTaken > 9) Award(Achievements.MasterShooter);
				if(m_PenthouseHits == m_ShotsTaken && m_ShotsTaken > 9) Award(Achievements.HighKickMaster);
				if(m_ShotsHit == 0) Award(Achievements.RoomForImprovement);
			}
			if(scoreManager.GetPoints() >= (stats.m_BronzePointThreshold)) sound.Play("CheerLoud", 1f, 1f);
			else sound.Play("CheerQuiet", 1f, 1f);
			
						
			// The else-if chain grants only the highest tier reached; 12000 points gives VistaCrew
			// alone.
			if(this.GetPoints() >= 15000) Award(Achievements.PenthouseCrew);
			else if(this.GetPoints() >= 10000) Award(Achievements.VistaCrew);
			else if(this.GetPoints() >= 5000) Award(Achievements.BalconyViewCrew);
			
			float extraTime = 0;
			if(tweak != null) {
				// The bonus seconds earned from ShowPointPopUp time awards. For example, a 60 s
				// base stretched to 80 gives 20, which earns both clock achievements.
				extraTime = m_CurrentGameLength - tweak.m_GameLength;
			}
			if(extraTime >= 15f) Award(Achievements.ClockTimer);
			if(extraTime >= 20f) Award(Achievements.ClockMaster);
			
			// The medal is awarded before EndGame, and the medal totals are checked after it.
			scoreManager.AwardMedal(GetMedal());
			scoreManager.EndGame();
			if(scoreManager.GetMedalCount(GameName, MedalLevel.SILVER) >= 5) Award(Achievements.SilverStandard);
			if(scoreManager.GetMedalCount(GameName, MedalLevel.GOLD) >= 5) Award(Achievements.GoldStandard);
			
		} else {				
			scoreManager.AbortGame();
		}
	}
	
	protected override void OnOutroBegin()
	{	
		ShowNormalClock();
		// The outro first waits for this FOV change to finish.
		TransitionCameraFOVTo( "BalconyShotCamera", 40, 0.8f, Easing.Sinusoidal.easeInOut, true);
		m_iOutroState = 0;
	}
	
	protected override void OnOutroEnd()
	{	
		HideHUD();		
	}

	protected override void OnOutroUpdate()
	{	
		UpdatePlayingHUD();
		// Each finished transition advances the outro one step: the first finish starts the outro
		// pan, and the second moves to the summary screen.
		if( IsCameraTransitionFinished() ) 
		{
			//start new transition
			switch( m_iOutroState )
			{
				case 0: 
					SetCameraAndAnimate("BalconyShotCamera", "BalconyShotOutroCamEnd", "OutroPan");
					break;
				default:
		        	SetState( State.SummaryScreen );
					break;
			}
		
			m_iOutroState++;
		}			
	}
	
	protected override void OnSummaryScreenBegin() 
	{ 
		RemoveUIControl("Splat");
		RemoveUIControl("Multi");
		ShowSummaryHUD();
	}
	
	protected override void OnSummaryScreenEnd() 
	{ 
		HideSummaryHUD(); 
	}
	
	public void  OnShotTaken()
	{
		m_ShotsTaken++; // track accuracy
	}
		
	/// <summary>
	/// Awards fire on exact counts, so each fires at most once per round; ballId is not read.
	/// </summary>
	public void  OnBalloonHit(int ballId)
	{		
		m_BalloonsHit++;
		if(m_BalloonsHit == 4) Award(Achievements.BalloonPopper);
		else if(m_BalloonsHit == 6) Award(Achievements.BalloonEnemy);
		else if(m_BalloonsHit == 8) Award(Achievements.BalloonNemesis);
	}
	
	/// <summary>
	/// Returns a popup label for the four shot power-ups. Multiplier, TimeBonus and None return
	/// null, which leaves OnSpecialHit to build its own label.
	/// </summary>
	public string GetReward(Reward reward) 
	{
		switch(reward) {
			case Reward.Multiplier:		RaiseMultiplier();  break;
			case Reward.TripleShot:		GetLauncher().ActivateTripleShot(); return "MultiShot";
			case Reward.FireShot:		GetLauncher().ActivateFireShot();   return "FireShot";
			case Reward.RapidFire:		GetLauncher().ActivateRapidFire();  return "RapidFire";
			case Reward.SplitShot:		GetLauncher().ActivateSplitShot();  return "SplitShot";
		}
		return null;
	}
	
	public void ShowMultiplierPopUp(int multiplier)
	{
		sound.Play("GotMultiplier", 1f, 1f);
		if(m_MultiPopUp != null) {
			m_MultiPopUp.Hide();
			m_MultiPopUp = null;
		}
		
		// Unity's integer Range excludes its maximum, so Range(1, 2) is 1 and the index steps
		// 0→1→2→3→0. The first popup uses color 1.
		_lastMultiplierColor = (_lastMultiplierColor + UnityEngine.Random.Range(1, 2)) % Math.Min(m_PopUpTextColors.Length, m_PopUpBckgndColors.Length);
		m_MultiPopUp = new BSPopUp(this, multiplier, m_MultiplierTextColors[_lastMultiplierColor], m_MultiplierBckgndColors[_lastMultiplierColor]);
	}	
	
	public void ShowPointPopUp(int points, int time, string comment, Vector3 position)
	{
		// Example: 100 points at multiplier 3 adds 300; time is added as seconds to the round
		// length, which IsGameOver and the HUD timer read.
		points *= m_Multiplier;
		AddPoints(points);
		m_CurrentGameLength += time;
		
		_lastColor = (_lastColor + UnityEngine.Random.Range(1, 2)) % Math.Min(m_PopUpTextColors.Length, m_PopUpBckgndColors.Length);
		BSPopUp popupInst = new BSPopUp(this, points, time, comment, position, m_PopUpTextColors[_lastColor], m_PopUpBckgndColors[_lastColor]);
		// An overlapping popup takes over the new one's contents and the new one is hidden, so at
		// most one popup shows in that spot.
		foreach(BSPopUp popup in m_PopUps) {
			if(popup.Overlaps(popupInst)) {				
				popup.Absorb( popupInst );
				popupInst.Hide();
				return;
			}
		}
		m_PopUps.Add(popupInst);
	}
	
	public void ShowStreakPointPopUp(int points, int streak)
	{
		points *= m_Multiplier;
		AddPoints(points);
		
		_lastStreakColor = (_lastStreakColor + UnityEngine.Random.Range(1, 2)) % Math.Min(m_PopUpTextColors.Length, m_PopUpBckgndColors.Length);
		BSPopUp popupInst = new BSPopUp(this, points, streak, m_PopUpTextColors[_lastStreakColor], m_PopUpBckgndColors[_lastStreakColor]);
		// Unlike ShowPointPopUp, the overlapping popup absorbs nothing; the points were already
		// added, and only the display is dropped.
		foreach(BSPopUp popup in m_PopUps) {
			if(popup.Overlaps(popupInst)) {				
				popupInst.Hide();
				return;
			}
		}
		m_PopUps.Add(popupInst);
	}
	
	public void UpdatePointPopUps()
	{
		int i = 0;
		// The index advances only when nothing was removed, because RemoveAt shifts the next popup
		// into slot i.
		while(i < m_PopUps.Count) {
			BSPopUp popup = m_PopUps[i];
			popup.Update();
			if(popup.IsVisible() == false) {
				popup.Clear();
				m_PopUps.RemoveAt(i);
			} else {
				i++;
			}
		}
		
		if(m_MultiPopUp != null) {
			m_MultiPopUp.Update();
		}
	}
	
	public void HidePointPopUps()
	{
		for(int i = 0; i < m_PopUps.Count; i++) {
			m_PopUps[i].Hide();
		}
		m_PopUps.Clear();
		if(m_MultiPopUp != null) {
			m_MultiPopUp.Hide();
		}
		m_MultiPopUp = null;
	}
	
	public void OnSpecialHit(SpecialType type, SoccerBall ball, Vector3 position)
	{
		//award special reward
		string reward = GetReward(tweak.m_SpecialReward[(int)type]);
		if(reward == null) reward = "Got" + type.ToString();

        // TrackPoints receives the unscaled table value, while ShowPointPopUp applies the
        // multiplier.
        if (ball != null) ball.TrackPoints( tweak.m_SpecialPoints[(int)type] );		
		this.ShowPointPopUp(tweak.m_SpecialPoints[(int)type],0,reward, position);										
		// Only these types feed achievement counters; clothing, trashcans, shoes and the other
		// types only score.
		switch(type) {
			case SpecialType.Bird: OnCrowHit(); break;
			case SpecialType.FlowerPot: case SpecialType.Cactus: case SpecialType.RealFlowerPot: OnVaseHit(); break;
			case SpecialType.Bottle: OnBottleHit(); break;
			case SpecialType.Car: OnCarHit(); break;
			case SpecialType.Balloon: OnBalloonHit(ball != null ? ball.m_BallID : 0); break;
		}
		
	}
	
	public void OnCrowHit()
	{
		m_CrowsHit++;
		if(m_CrowsHit == 12) Award(Achievements.ScareCrow);
	}
	
	public void OnVaseHit()
	{
		m_VasesHit++;
		if(m_VasesHit == 10) Award(Achievements.BreakerofPots);
	}	
	public void OnBottleHit()
	{
		// Bottles count toward the same counter as pots, so ten of both combined earns
		// BreakerofPots.
		m_VasesHit++;
		if(m_VasesHit == 10) Award(Achievements.BreakerofPots);
	}	
	
	public void OnCarHit() 
	{ 
		m_CarsHit++;
		if(m_CarsHit == 2) Award(Achievements.Doubleshot);
	}

	public void OnShotHit(int floor, int ballId)
	{	
			m_ShotsHit++;
			// A hit counts as a penthouse hit only when a spawner exists and the floor equals its
			// HighestFloor.
			if(m_Spawner != null && floor == m_Spawner.HighestFloor) m_PenthouseHits++;
			if(m_PenthouseHits >= 8 && m_ShotsTaken > 9) Award(Achievements.HighShooter);
	}
	
	public bool CanTakeShot()
	{
		// Shots are allowed only during Playing and before stateTime passes the possibly extended
		// round length.
		if(IsPlayingState()) return (stateTime < m_CurrentGameLength);
		return false;
	}
	
	public float GetRemainingTime()
	{
		return Mathf.Max(0f, m_CurrentGameLength - stateTime);
	}
	
	public TargetSpawner GetSpawner() { return m_Spawner; }
	
	public void NotifyTenSecondsLeft()
	{
		ShowAngryClock();
	}
	
	SoccerBall[] m_LastBalls = new SoccerBall[0];
	private bool IsGameOver()
	{
		// On the first call after time runs out, this snapshots every SoccerBall in the scene;
		// balls created later are not tracked.
		if(!m_bFinalShot && m_CurrentGameLength < stateTime) {
			sound.PlayAsMusic("EndOfGame", true);			
			m_bFinalShot = true;
			m_LastBalls = FindObjectsOfType(typeof(SoccerBall)) as SoccerBall[];
		}
		if(CanTakeShot()) return false;

		// The round ends only when no snapshotted ball is still active.
		foreach(SoccerBall ball in m_LastBalls) {
			if(ball.gameObject.active == false) continue;

			return false;
		}
		
		return true;
	}
	
	//------------------------------------------------------------------------------------
	
	
	private void CreateTargetSpawner()
	{
		m_Spawner = spawnPool.Fetch("TargetSpawner") as TargetSpawner;
	}
	
	private void DestroyTargetSpawner()
	{
		if(m_Spawner != null) {
			m_Spawner.SendMessage("Despawn");
			m_Spawner = null;
		}
	}	
	
	private void CreateBallLauncher()
	{
		GameObject launchingSpot = locatorManager.GetLocator("BalconyShotPlayer");		
		// The launcher is fetched from the "Drag" pool entry at the BalconyShotPlayer locator.
		m_Launcher = spawnPool.Fetch( "Drag", launchingSpot.transform ) as BallLauncher;
	}
	
	private void DestroyBallLauncher()
	{
		if(m_Launcher != null) {
			m_Launcher.SendMessage("Despawn");
			m_Launcher = null;
		}
	}
	
	//************************************** Score Management **************************************/
	
	int m_Streak;
	int m_BestStreak;
	

	int m_ShotsTaken;
	int m_ShotsHit;
	int m_CrowsHit;
	int m_BalloonsHit;
	int m_VasesHit;
	int m_CarsHit;
		
	int m_PenthouseHits;	

	/// <summary>
	/// Starting at -1 makes the first UpdatePlayingHUD write every value.
	/// </summary>
	int _lastPoints = -1;
	int _lastMultiplier = -1;
	int _lastTime = -1;
	
	/// <summary>
	/// Round length in seconds, compared against stateTime; point awards can extend it mid-round.
	/// </summary>
	public float m_CurrentGameLength;
	
	public BSEnvironmentStats envStats {
		get {
			if(_envStats == null && environment != null) {
				_envStats = environment.GetComponent<BSEnvironmentStats>();
			}
			return _envStats;
		}
	}
	private BSEnvironmentStats _envStats;
	
	public void SetupHUD()
	{
		// Each text sheet is added only if missing, so loading a level again adds no duplicates.
		if(!texts.ContainsKey("text")) {
			AddUIText("text","BalconyShotMedium");
		}
		if(!texts.ContainsKey("BSFontSmall")) {
			AddUIText("BSFontSmall","BalconyShotMedium");
		}
		if(!texts.ContainsKey("BSFontLarge")) {
			AddUIText("BSFontLarge","BalconyShotLarge");
		}
	}
	
	public void RaiseMultiplier()
	{
		// Capped at 5; once at the cap, further Multiplier rewards change nothing.
		if(m_Multiplier < 5) {
			m_Multiplier++;
			ScoreManager.Instance.SetStat("Multiplier", m_Multiplier.ToString() );
			UpdatePlayingHUD();
		}
	}
	
	public void IncrementStreak(SoccerBall ball)
	{
		m_Streak++;
		if(m_Streak > m_BestStreak) m_BestStreak = m_Streak;
		// The meter is full at a streak of 10.
		UpdateMeter( Mathf.Clamp(m_Streak/10.0f, 0f, 1f ) );
		
		if(m_Streak < 2) return;	//don't score for streaks of 1
		if(m_Streak == 10) ShowMaxStreak();

		
		// Streak 2 uses the first entry, and streaks past the table's end reuse the last. With a
		// table of [10, 20, 30], streak 3 scores 20 and streak 7 scores 30.
		int streakLevel = m_Streak - 2;
		
		int streakScore;
		int[] streakBonus = tweak.m_StreakBonus;
		if(streakLevel < streakBonus.Length)
			streakScore = streakBonus[streakLevel];
		else
			streakScore = streakBonus[ streakBonus.Length-1 ];
	
		
		if(streakScore > 0) {
            // ball is dereferenced here, so a caller with a positive bonus must pass a real ball.
            ball.TrackPoints( streakScore );
			ShowStreakPointPopUp(streakScore, m_Streak);
		} 
	}
	
	public int GetStreak()
	{
		return m_Streak;
	}
	
	public bool ResetStreak(bool bForce = false)
	{
		//if the round is about to end, dont break streak.
		
		bool bBreakStreak = (m_CurrentGameLength > stateTime) && IsPlayingState(); 
		
		if(!(bBreakStreak || bForce)) {
			return false;
		}	
		
		bool showSplat = false;
		if(m_Streak > 1) scoreManager.SetStat("Best Streak", m_Streak);
		// Returns true only when a streak above 2 is broken while the game is still running;
		// IsGameOver may take its ball snapshot here.
		if(!IsGameOver() && m_Streak > 2) {	
			sound.Play("StreakFail", 1f, 1f);
			showSplat = true;
		}
		
		UpdateMeter(0f);		
		ShowNormalStreak();
		m_Streak = 0; //Lose all progress		
		return showSplat;
	}
	
	
	/// <summary>
	/// Restores the trashcans, clothes and shoes found in the scene to their reset state for a new
	/// round.
	/// </summary>
	void ResetStaticObjects()
	{
		foreach (Trashcan trashcan in FindObjectsOfType(typeof(Trashcan)) as Trashcan[])
		{
			if(trashcan != null) {
				trashcan.ResetObject();
			}
		}
		
		foreach (Clothes clothes in FindObjectsOfType(typeof(Clothes)) as Clothes[])
		{
			if(clothes != null) {
				clothes.ResetObject();
			}
		}
		
		foreach (Shoes shoes in FindObjectsOfType(typeof(Shoes)) as Shoes[])
		{
			if(shoes != null) {
				shoes.ResetObject();
			}
		}
	}
	
	public static String[] Levels
	{
		get {
			return m_LevelsInOrder;
		}
	}

	public static String[] CountryFlags
	{
		get {
			return m_LevelCountryFlags;
		}
		
	}


    public void ShowLevelSelect()
    {        
    	LvlSelectState.Instance.show();
    }
	
	/// <summary>
	/// Unity calls this on focus changes; losing focus while this game's state is on top pushes the
	/// pause screen.
	/// </summary>
	private void OnApplicationFocus(Boolean gettingFocus)
	{
		if (!gettingFocus && GameStateManager.Instance.isStateOnTop(BalconyShotState.Instance))
		{
			PauseState.PushMe(null);
		}

	}

    public override void StartLoadLevel(String lvl)
    {
        // The coroutine runs on LvlSelectState.Instance rather than on this component.
        LvlSelectState.Instance.StartCoroutine(loadLevelRoutine(lvl));

    }
	
	System.Collections.IEnumerator loadLevelRoutine( string levelName )
	{
		// Ends any round in progress first, so the launcher and spawner are not left in the old
		// level.
		ShiftToNeutral();
		float startTime = Time.realtimeSinceStartup;
		LoadingView.Instance.tip = PluginManager.GetNextHint( PluginManager.eGameType.BALCONY_SHOT );
		yield return LoadingView.Instance.showView();
		
		
		LoadLevel(levelName);
		
		//wait for the new level to finish loading
		while(gamestate == null || gamestate.environmentManager.isLoading()) {
			yield return new WaitForSeconds(0.25f);
		}
				
		//give it a bit to settle down
      	yield return new WaitForSeconds(0.5f);
		
        //Setup the UI
        SetupHUD();
		
		// The field of view saved here is restored by ExitGameRoutine.
		m_OldFOV = Camera.main.fieldOfView;
		Camera.main.fieldOfView = 40f;
		
		//Load the sound effects
		sound.Load();
		
		//Now start the game
        RetryGame();
        
        // Keeps the loading view up for at least one real-time second from the start.
        m_bWaitingForLevelLoad = false;
		while(Time.realtimeSinceStartup - startTime < 1f) yield return null;
		
		Resources.UnloadUnusedAssets();
		yield return LoadingView.Instance.hideView();
	}
	
	public void ShiftToNeutral()
	{
		SetState(State.Idle);
		HideHUD();
		HideSummaryHUD();		
		DestroyBallLauncher();
		DestroyTargetSpawner();		
	}
	
	public void ShowNormalClock()
	{
		if(UIBalconyShotHUD.IsReady) {
			UIBalconyShotHUD.Instance.TimeFace.texture.color = Color.white;
			UIBalconyShotHUD.Instance.TimeFace.texture.scale = new Vector3(1,1,1);
		}
	}
	
	public void ShowAngryClock()
	{
		if(UIBalconyShotHUD.IsReady) {
			UIBalconyShotHUD.Instance.TimeFace.texture.color = Color.red;
			UIBalconyShotHUD.Instance.TimeFace.texture.scale = new Vector3(1.2f,1.2f,1);
		}
	}
	
	public void ShowNormalStreak()
	{
	}
	
	public void ShowMaxStreak()
	{
	}
	
	public void ShowHUD()
	{
		// If the HUD is not ready, this timer write is skipped by SetTimerText.
		SetTimerText((int)m_CurrentGameLength);
		
		if(!UIBalconyShotHUD.IsReady) StartCoroutine(UIBalconyShotHUD.Load());
		else UIBalconyShotHUD.Instance.Hide(false);
		
		ShowNormalClock();
	}
	
	public void HideHUD()
	{
		if(UIBalconyShotHUD.IsReady) UIBalconyShotHUD.Instance.Hide(true);
		HidePointPopUps();
	}
	
	public void UpdateMeter(float amount)
	{
		amount = Mathf.Clamp01(amount);
		// Maps 0..1 to 0.07..0.93. For example, 0.5 gives 0.07 + 0.43 = 0.5, and 0 gives 0.07.
		amount = 0.07f + 0.86f * amount;
		if(UIBalconyShotHUD.IsReady) UIBalconyShotHUD.Instance.SetStreakBar(amount);
	}
	
	public void ShowSummaryHUD()
	{
		string[] labels = new String[] { "[BEST STREAK]", "[MULTIPLIER]",  "[TOTAL POINTS]" };
		float[] values  = new float[]  { m_BestStreak,    m_Multiplier,   this.GetPoints() };
		
		// The summary state reads this game back through LvlCompleteState.game.
		LvlCompleteState.game = this;
		ShowSummaryScreen(GetLevelName(), labels, values);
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
	/// Adds one because Unity's integer Range excludes its maximum, so RandomInt(1, 3) can return
	/// 1, 2 or 3.
	/// </summary>
	public static int RandomInt(int min, int max)
	{
		return UnityEngine.Random.Range(min, max+1);
	}

	private int m_CurrentLevel = -1;
	public void LoadLevel(String name)
	{
        m_bWaitingForLevelLoad = true;

		int levelIndex = -1;
		for(int i = 0; i < m_LevelsInOrder.Length; i++) {
			// Matches by substring, so decorated names such as an asset name with a prefix still
			// find their level.
			if(name.Contains(m_LevelsInOrder[i])) {
				levelIndex = i;
				break;
			}				
		}
        
        // Loading the same level again skips the load, but the waiting flag is already set, so
        // OnLoadingUpdate still moves on once the environment exists.
        if(m_CurrentLevel == levelIndex)
            return;
		
		m_CurrentLevel = levelIndex;

		// check to see if we should be loading the low or high-end assets
		name = AdjustAssetNameForGameAndDevice(name);

        gamestate.environmentManager.Load(name, name);
	}

	public override void RetryGame()
	{		
		SetState(State.Intro);
		Resources.UnloadUnusedAssets();
	}

	public override void GoToLevelSelect()
	{
	}
	
	public override void ExitGame()
	{
		m_BSSounds.PlayAsMusic("MainMenu", false);
        LoadingView.Instance.StartCoroutine(ExitGameRoutine());
	}

    System.Collections.IEnumerator ExitGameRoutine()
    {
    	yield return LoadingView.Instance.showView();
        UIBalconyShotHUD.Unload();    	
    	// Runs after the loading view is shown; pops this game's state and restores the FOV, which
    	// stays 60 if no level load saved another.
    	GameStateManager.Instance.popState(1);
    	ResetGame();
		RemoveAllUIControls();
		Camera.main.fieldOfView = m_OldFOV;
    }
	
	float m_OldFOV = 60;

	protected override string GetHowToPlayDesc()
	{
		return StringManager.Get("BALCONYSHOT_HOWTOPLAY_DESC");
	}
	
	protected override string GetHowToPlayTitle()
	{
		return StringManager.Get("BALCONYSHOT_HOWTOPLAY_TITLE");
	}
	
	/// <summary>
	/// Adds the prefix and the low-end suffix only when they are missing, so applying this twice
	/// changes nothing. For example, "Tokyo" becomes "BS_Tokyo", or "BS_Tokyo_low" on low-end
	/// devices.
	/// </summary>
	public static string AdjustAssetNameForGameAndDevice( String name )
	{
		if(name.StartsWith("BS_") == false)
		{
			name = "BS_" + name;
		}
		if(GameManager.UseLowEndAssets() && name.EndsWith("_low") == false) {
			name += "_low";
		}
		return name;
	}
}
