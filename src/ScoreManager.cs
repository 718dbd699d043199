/*
 * Tracks the score and stats of the game in progress, and keeps high scores, medals, achievements
 * and XP in persistent storage through the string Save/Load extension calls. StartGame resets the
 * per-game tables and grants 1 XP. During play, AddPoints and SetStat/AddToStat fill those tables.
 * EndGame sends analytics, commits points, updates the play count and high score, and submits the
 * score to PluginManager. Every XP change goes through GrantXP, which compares the rank title
 * before and after and notifies registered watchers on a change. New-high-score, new-rank and
 * new-achievement results stay pending until the Get/Consume methods clear them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour {
	/// <summary>
	/// Set by EndGame when a nonzero score beats a nonzero stored one; cleared by GetNewHighScore
	/// and ClearNewAwards.
	/// </summary>
	private bool m_bNewHighScore = false;
	private int m_iOldScore = 0;
	private int m_iNewScore = 0;
	private bool m_bNewRank = false;

	/// <summary>
	/// Maps the "GameType Level" key built in EndGame to a score mode. GetGameID and GetGameName
	/// scan entries in order, and the first match wins for both lookups.
	/// </summary>
	private NameGameIDMapping[] m_NameIDMapping = new NameGameIDMapping[] {
		new NameGameIDMapping() { Name = "Balcony Shot Amsterdam", Mode = PluginManager.eScoreMode.BALCONY_SHOT_STAGE_2 },
		new NameGameIDMapping() { Name = "Balcony Shot Brazil" },
		new NameGameIDMapping() { Name = "Balcony Shot Munich", Mode = PluginManager.eScoreMode.BALCONY_SHOT_STAGE_3 },
		new NameGameIDMapping() { Name = "Balcony Shot Tokyo", Mode = PluginManager.eScoreMode.BALCONY_SHOT_STAGE_5 },
		new NameGameIDMapping() { Name = "Balcony Shot Sydney", Mode = PluginManager.eScoreMode.BALCONY_SHOT_STAGE_4 },
		new NameGameIDMapping() { Name = "Trick Shot CapeTown", Mode = PluginManager.eScoreMode.TRICK_SHOT_1 },
		new NameGameIDMapping() { Name = "Trick Shot MexicoCity", Mode = PluginManager.eScoreMode.TRICK_SHOT_2 },
		new NameGameIDMapping() { Name = "Trick Shot NewYork", Mode = PluginManager.eScoreMode.TRICK_SHOT_4 },
		new NameGameIDMapping() { Name = "Trick Shot London", Mode = PluginManager.eScoreMode.TRICK_SHOT_3 },
		new NameGameIDMapping() { Name = "Trick Shot Vancouver", Mode = PluginManager.eScoreMode.TRICK_SHOT_5 },
		new NameGameIDMapping() { Name = "Street Style Argentina", Mode = PluginManager.eScoreMode.STREET_STYLE_1 },
		new NameGameIDMapping() { Name = "Street Style USA", Mode = PluginManager.eScoreMode.STREET_STYLE_2 },
		new NameGameIDMapping() { Name = "Street Style Turkey", Mode = PluginManager.eScoreMode.STREET_STYLE_3 },
		new NameGameIDMapping() { Name = "Street Style Germany", Mode = PluginManager.eScoreMode.STREET_STYLE_4 },
		new NameGameIDMapping() { Name = "Street Style China", Mode = PluginManager.eScoreMode.STREET_STYLE_5 }
	};

	/// <summary>
	/// Chooses which 18-entry achievement block GetAchievements builds; None matches no case and
	/// gives an empty list.
	/// </summary>
	public enum GameType
	{
		None			= 0,
		BalconyShot		= 1,
		TrickShot		= 2,
		StreetStyle		= 3
	}

	private static ScoreManager _scoreManager = null;
	/// <summary>
	/// Lazily finds a root-level object named ScoreManager and takes its component; if there is
	/// none, it creates a new object with the component. The result is cached in the static field.
	/// </summary>
	public static ScoreManager Instance
	{
		get 
		{
			if( _scoreManager == null )
			{
				GameObject go = GameObject.Find( "/ScoreManager" );
				if( go != null )
				{
					_scoreManager = go.GetComponent<ScoreManager>();
				}
				
				if( _scoreManager == null )
				{					
					GameObject newObj = new GameObject( "ScoreManager" );
					_scoreManager = newObj.AddComponent<ScoreManager>();
				}
			}
	
			return _scoreManager;
		}
	}

	/// <summary>
	/// m_CurrentGame holds GameType, Level, Score and PendingScore for the running game.
	/// m_GameStats holds the stats sent as analytics and is cleared after each send.
	/// </summary>
	private Hashtable m_CurrentGame = new Hashtable();
	private Hashtable m_GameStats = new Hashtable();

	private List<IScoreWatcher> m_ScoreWatchers = new List<IScoreWatcher>();
	
	private List<string> m_NewAchievements = new List<string>();
	/// <summary>
	/// Start seeds this list with modes 0-4, 50-54 and 100-104, and EndGame appends each submitted
	/// mode without checking, so entries can repeat.
	/// </summary>
	private List<PluginManager.eScoreMode> m_ModesNeedingNewRanks = new List<PluginManager.eScoreMode>();

	/// <summary>
	/// Each array has 18 entries, indexed by achievement id minus its block base (0, 18 or 36). For
	/// example, achievement 20 reads m_TrickShotXP[2], which is 10.
	/// </summary>
	private int[] m_BalconyShotXP = new int[] { 5, 15, 10, 15, 5, 15, 10, 15, 25, 10, 25, 10, 10, 5, 15, 25, 10, 25 };
	private int[] m_TrickShotXP = new int[] { 25, 5, 10, 10, 20, 25, 5, 5, 25, 10, 10, 10, 10, 5, 10, 15, 20, 25 };
	private int[] m_StreetStyleXP = new int[] { 5, 5, 15, 10, 15, 15, 10, 15, 25, 10, 25, 10, 10, 5, 15, 25, 10, 25 };
	
	private struct RankInfo
	{
		public int XP;
		public string Name;
	};

	/// <summary>
	/// Thresholds must stay in ascending order, because every rank lookup scans from the top down.
	/// The first entry's XP is the default 0.
	/// </summary>
	private RankInfo[] m_Ranks = new RankInfo[] {
		new RankInfo(){ Name = "RANK_COUCHPOTATO" },
		new RankInfo(){ XP = 25, Name = "RANK_STRETCHING" },
		new RankInfo(){ XP = 75, Name = "RANK_WALKER" },
		new RankInfo(){ XP = 150, Name = "RANK_BIKER" },
		new RankInfo(){ XP = 250, Name = "RANK_DANCER" },
		new RankInfo(){ XP = 400, Name = "RANK_JOGGER" },
		new RankInfo(){ XP = 600, Name = "RANK_SKIER" },
		new RankInfo(){ XP = 850, Name = "RANK_FOOTBALLER" },
		new RankInfo(){ XP = 1000, Name = "RANK_ATHLETE" },
		new RankInfo(){ XP = 1500, Name = "RANK_BRIREROATHLETE" },
	};

	/// <summary>
	/// Casts plain integers to score modes, so these ranges depend on the enum's numeric values.
	/// </summary>
	void Start()
	{
		for (int i = 0; i < 5; i++) {
			m_ModesNeedingNewRanks.Add ((PluginManager.eScoreMode)i);
		}
		for (int i = 50; i < 55; i++) {
			m_ModesNeedingNewRanks.Add ((PluginManager.eScoreMode)i);
		}
		for(int i = 100; i < 105; i++) {
			m_ModesNeedingNewRanks.Add ((PluginManager.eScoreMode)i);
		}
	}

	// Update is called once per frame
	void Update () {
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// These two type strings mark a level switch inside a running game, so the early return keeps
	/// the current score and stats intact.
	/// </summary>
	public void StartGame( string gameType, string levelName )
	{
		if ((gameType == "BalconyShotGame") || (gameType == "StreetStyleGame"))
		{
			return; //We just switched levels due to skipping the level in Balcony Shot or misses in Street Style. Do not re-set up game
		}

		// A "--" country code starts the location load as a coroutine on the singleton.
		if( PluginManager.myUserInfo.countryCode == "--" ) {
			Instance.StartCoroutine( PluginManager.Instance.loadLocation() );
		}

		Dictionary <String, String> parameters = new Dictionary<String, String>();
		parameters.Add("Timestamp", System.DateTime.Now.ToString());
		parameters.Add("Level", levelName);
		PluginManager.logEvent(gameType + " Start", parameters);


		// GameType and Level go into both tables: analytics reads them from m_GameStats, and medal
		// and score keys use m_CurrentGame.
		m_GameStats.Clear();
		m_GameStats.SmartSet( "GameType", gameType );
		m_GameStats.SmartSet( "Level", levelName );

		// A fresh table drops the previous game's Score and PendingScore.
		m_CurrentGame = new Hashtable();
		m_CurrentGame.SmartSet( "GameType", gameType );
		m_CurrentGame.SmartSet( "Level", levelName );

		GrantXP( 1, "started " + gameType + " on " + levelName );
	}

	public void SetStat( string name, int amount )
	{
		m_GameStats.SmartSet( name, amount );
	}

	public void SetStat( string name, float val )
	{
		m_GameStats.SmartSet( name, val );
	}

	public void SetStat( string name, string val )
	{
		m_GameStats.SmartSet( name, val );
	}

	/// <summary>
	/// Read-modify-write through the typed getters, so a stat stored as another type is read
	/// through AsInt before the sum is written back.
	/// </summary>
	public void AddToStat( string name, int amount )
	{
		int curAmount = GetStatInt( name );

		SetStat( name, amount + curAmount );
	}

	public void AddToStat( string name, float amount )
	{
		float curAmount = GetStatFloat( name );

		SetStat( name, amount + curAmount );
	}

	public int GetStatInt( string name )
	{
		return m_GameStats.AsInt( name );
	}

	public float GetStatFloat( string name )
	{
		return m_GameStats.AsFloat( name );
	}

	public string GetStatString( string name )
	{
		return m_GameStats.AsString( name );
	}

	public struct NameGameIDMapping {
		public string Name;
		public PluginManager.eScoreMode Mode;
	}

	/// <summary>
	/// Returns -1 when no entry matches, and EndGame uses that to skip plugin submission.
	/// </summary>
	private int GetGameID(string name) {
		foreach (NameGameIDMapping mapping in m_NameIDMapping) {
			if (mapping.Name == name) {
				return (int)mapping.Mode;
			}
		}
		return -1;
	}

	private string GetGameName(PluginManager.eScoreMode mode) {
		foreach (NameGameIDMapping mapping in m_NameIDMapping) {
			if (mapping.Mode == mode) {
				return mapping.Name;
			}
		}
		return "Unknown";
	}

	public class AchievementInfo
	{
		public PluginManager.eAchievement id;
		public int points;
		public bool achieved;
	}

	private struct AchievementRecord
	{
		public string name;
		public int id;
		public int points;
	}

	public List<AchievementInfo> GetAchievements( GameType type, bool bOnlyAchieved = false )
	{
		return GetAchievements( type, bOnlyAchieved, true ); //sorted by default
	}

	/// <summary>
	/// Ids 0-17 belong to Balcony Shot, 18-35 to Trick Shot and 36-53 to Street Style. Each
	/// achievement counts as achieved when its persistent "Achievement N" value is above 0, as
	/// written by AwardAchievement.
	/// </summary>
	private List<AchievementInfo> GetAchievements( GameType type, bool bOnlyAchieved, bool bSortedByAchieved )
	{
		List<AchievementInfo> achievements = new List<AchievementInfo>();
		int i;
		switch (type)
		{
		case GameType.BalconyShot:
			for( i = 0; i <= 17; i ++ )
			{
				AchievementInfo info = new AchievementInfo();
				info.id = (PluginManager.eAchievement)i;
				info.achieved = HighScoresAsInt( "Achievement " + i ) > 0;
				info.points = m_BalconyShotXP[i];

				achievements.Add( info );
			}
			break;

		case GameType.TrickShot:
			for( i = 18; i <= 35; i ++ )
			{
				AchievementInfo info = new AchievementInfo();
				info.id = (PluginManager.eAchievement)i;
				info.achieved = HighScoresAsInt( "Achievement " + i ) > 0;
				info.points = m_TrickShotXP[i - 18];

				achievements.Add( info );
			}
			break;

		case GameType.StreetStyle:
			for( i = 36; i <= 53; i ++ )
			{
				AchievementInfo info = new AchievementInfo();
				info.id = (PluginManager.eAchievement)i;
				info.achieved = HighScoresAsInt( "Achievement " + i ) > 0; 
				info.points = m_StreetStyleXP[i - 36];

				achievements.Add( info );
			}
			break;
		}

		// RemoveAt shifts later items down, so the index advances only when an item is kept.
		if( bOnlyAchieved )
		{
			i = 0;
			while( i < achievements.Count )
			{
				if( !achievements[i].achieved )
				{
					achievements.RemoveAt( i );
				}
				else
				{
					i ++;
				}
			}
		}
		else if( bSortedByAchieved )
		{
			List<AchievementInfo> notAchieved = new List<AchievementInfo>();
			i = 0;
			while( i < achievements.Count )
			{
				if( !achievements[i].achieved )
				{
					notAchieved.Add( achievements[i] );
					achievements.RemoveAt( i );
				}
				else
				{
					i ++;
				}
			}
			
			achievements.AddRange( notAchieved );
		}

		return achievements;
	}

	/// <summary>
	/// Chooses the report by the stored GameType: the exact "Balcony Shot" or any type containing
	/// "Street" gets its own event. Any other type sends every stat plus XP, under an event named
	/// from m_CurrentGame. Stats are cleared afterwards in every branch.
	/// </summary>
	public void SendAnalytics()
	{
		//Send off different analytics for each game. All games are separated because they end very differently
		//Easiest way to do this is to convert our user info into a normal data dictionary, since we can't just pass Hashtable information
		if (m_GameStats [ "GameType" ].ToString () == "Balcony Shot") {
			SendBSAnalytics ();
		}

		else if (m_GameStats.AsString("GameType").Contains ("Street")) {
			SendSSAnalytics ();
		}

		else {
			Dictionary <String, String> parameters = new Dictionary<String, String> ();
			foreach (string key in m_GameStats.Keys) {
				parameters.Add (key, "" + m_GameStats [key]);
			}
			parameters.Add ("XP", GetXP ().ToString ());
			PluginManager.logEvent (m_CurrentGame.AsString ("GameType") + " End", parameters);
		}

		m_GameStats.Clear();
	}

	public void SendBSAnalytics()
	{
		// A date-only timestamp from DateTime.Today, shared by both events.
		string timestamp = System.DateTime.Today.ToString ();
		Dictionary <String, String> parameters = new Dictionary<String, String>();
  		parameters["Score"] = GetPoints().ToString();
		parameters["Level"] = m_GameStats["Level"].ToString();
		parameters["Timestamp"] = timestamp;
		parameters["Best Streak"] = m_GameStats["Best Streak"].ToString();
		parameters["Multiplier"] = m_GameStats["Multiplier"].ToString();
		PluginManager.logEvent( "BalconyShot End ", parameters );
		// The dictionary is reused, so it is cleared before the second event gets only the
		// timestamp and banner counts.
		parameters.Clear( );

		//Now we'll do the extra stuff, which are banner hits on interactions
		parameters ["Timestamp"] = timestamp;
		// Walks Reward values 0 to 5 and reads a stat named after each one, except the value whose
		// name is "None".
		for(int i = 0; i < 6; i++) {
			string banner = ((BalconyShot.Reward)i).ToString();
			if (banner != "None") {
				parameters[banner] = m_GameStats[banner].ToString();
			}

		}
		PluginManager.logEvent ("BalconyShot BannerHits", parameters);
	}

	public void SendSSAnalytics() 
	{
		string timestamp = System.DateTime.Today.ToString ();
		Dictionary <String, String> parameters = new Dictionary<String, String>();
		parameters["Score"] = GetPoints().ToString();
		parameters["Level"] = m_GameStats["Level"].ToString();
		parameters ["XP"] = GetXP ().ToString ();
		parameters["Timestamp"] = timestamp;
		parameters["Best Streak"] = m_GameStats["Best Streak"].ToString();

		// The five time-in-range stats are renamed to numbered difficulty slots in a fixed order.
		parameters["Difficulty Time 1"] = m_GameStats["Time in Danger"].ToString();
		parameters["Difficulty Time 2"] = m_GameStats["Time in Easy"].ToString();
		parameters["Difficulty Time 3"] = m_GameStats["Time in Medium"].ToString();
		parameters["Difficulty Time 4"] = m_GameStats["Time in Hard"].ToString();
		parameters["Difficulty Time 5"] = m_GameStats["Time in Overflow"].ToString();
		PluginManager.logEvent ("Street Style End", parameters);

	}


	public void AbortGame()
	{
	}

	/// <summary>
	/// XP is granted before the NONE check; NONE matches no case, so it grants nothing and stores
	/// nothing.
	/// </summary>
	public void AwardMedal( GameBase.MedalLevel medal )
	{
		switch( medal )
		{
		case GameBase.MedalLevel.BRONZE:
			GrantXP(2, "got Bronze Medal");
			break;
		case GameBase.MedalLevel.SILVER:
			GrantXP(3, "got Silver Medal");
			break;
		case GameBase.MedalLevel.GOLD:
			GrantXP(5, "got Gold Medal");
			break;
		}

		if( medal == GameBase.MedalLevel.NONE )
			return;

		// Builds keys such as "<GameType> <Level> GOLD". GetMedalFor rebuilds the same format, so
		// the two must stay in step.
		string gameKey = m_CurrentGame.AsString( "GameType" ) + " " + m_CurrentGame.AsString( "Level" );

		string medalKey = gameKey + " " + medal.ToString();

		//only store that we got a medal if we haven't already... No need to
		//store more
		if( HighScoresAsString( medalKey ) != "Got" )
		{
			// The once-only "Got" marker means the per-type count below rises at most once per
			// level and medal.
			HighScoresSmartSet( medalKey, "Got" );
			
			//increment the count for the number of medals we have of this type
			HighScoresSmartAdd( m_CurrentGame.AsString( "GameType" ) + " " + medal.ToString(), 1 );
		}
	}

	/// <summary>
	/// Checks Gold, then Silver, then Bronze, so the best medal stored for the level is returned.
	/// </summary>
	public GameBase.MedalLevel GetMedalFor( PluginManager.eScoreMode mode )
	{
		string medalKey = string.Empty;
		string gameType = string.Empty;
		string levelName = string.Empty;

		switch (mode)
		{
		case PluginManager.eScoreMode.BALCONY_SHOT_STAGE_1:
		case PluginManager.eScoreMode.BALCONY_SHOT_STAGE_2:
		case PluginManager.eScoreMode.BALCONY_SHOT_STAGE_3:
		case PluginManager.eScoreMode.BALCONY_SHOT_STAGE_4:
		case PluginManager.eScoreMode.BALCONY_SHOT_STAGE_5:
			gameType = "Balcony Shot";
			// Balcony Shot modes index Levels by their raw value, while the other two types
			// subtract their _0 member to get the level index.
			levelName = BalconyShot.Levels[(int)mode];
			break;

		case PluginManager.eScoreMode.TRICK_SHOT_1:
		case PluginManager.eScoreMode.TRICK_SHOT_2:
		case PluginManager.eScoreMode.TRICK_SHOT_3:
		case PluginManager.eScoreMode.TRICK_SHOT_4:
		case PluginManager.eScoreMode.TRICK_SHOT_5:
			gameType = "Trick Shot";
			levelName = TrickShot.Levels[mode - PluginManager.eScoreMode.TRICK_SHOT_0];
			break;

		case PluginManager.eScoreMode.STREET_STYLE_1:
		case PluginManager.eScoreMode.STREET_STYLE_2:
		case PluginManager.eScoreMode.STREET_STYLE_3:
		case PluginManager.eScoreMode.STREET_STYLE_4:
		case PluginManager.eScoreMode.STREET_STYLE_5:			
			gameType = "Street Style";
			levelName = StreetStyle.Levels[mode - PluginManager.eScoreMode.STREET_STYLE_0];
			break;
		// Any other mode builds a key with an empty level name.
		default:
			gameType = "Extra Gametype";
			levelName = string.Empty;
			break;
		}

		medalKey = gameType + " " + levelName + " ";

		if( HighScoresAsString( medalKey + GameBase.MedalLevel.GOLD.ToString() ) == "Got" )
			return GameBase.MedalLevel.GOLD;

		if( HighScoresAsString( medalKey + GameBase.MedalLevel.SILVER.ToString() ) == "Got" )
			return GameBase.MedalLevel.SILVER;

		if( HighScoresAsString( medalKey + GameBase.MedalLevel.BRONZE.ToString() ) == "Got" )
			return GameBase.MedalLevel.BRONZE;

		return GameBase.MedalLevel.NONE;
	}

	/// <summary>
	/// Reads the per-type count that AwardMedal raises on the first medal of each level.
	/// </summary>
	public int GetMedalCount( string gameName, GameBase.MedalLevel medal )
	{
		return HighScoresAsInt( gameName + " " + medal.ToString() );
	}

	/// <summary>
	/// Analytics go out before CommitPoints; GetPoints sums Score and PendingScore, so the reported
	/// total is the same either way.
	/// </summary>
	public void EndGame()
	{
		SendAnalytics ();
		CommitPoints();

		string gameKey = m_CurrentGame.AsString( "GameType" ) + " " + m_CurrentGame.AsString( "Level" );

		int newScore = GetPoints();

		// The play count is raised before it is read, so the first finished game counts as 1.
		HighScoresSmartAdd( gameKey + "_Played", 1 );

		int playCount = HighScoresAsInt( gameKey + "_Played" );
		
		string scoreKey = gameKey + "_Score";

		// The stored score is written when it is absent or lower. The new-high-score flag needs
		// both values to be nonzero, so a first score is not flagged. For example, old 500, new
		// 800 and playCount 12 set the flag and grant 10 XP.
		if( !HighScoresContainsKey( scoreKey ) || HighScoresAsInt( scoreKey ) < newScore )
		{
			if( newScore != 0 && HighScoresAsInt( scoreKey ) != 0 )
			{
				m_bNewHighScore = true;
				m_iOldScore = HighScoresAsInt(scoreKey);
				m_iNewScore = newScore;
				if( playCount >= 10 )
				{
					GrantXP( 10, "new high score after playing " + playCount + " times on level " + gameKey );
				}
			}

			HighScoresSmartSet( scoreKey, newScore );
		}

		//submit to plugin		
		int gameID = GetGameID(gameKey);
		// Only keys found in m_NameIDMapping are submitted. The special-event branch saves the
		// last entry and keeps the best entry when none exists or the new score is higher.
		if (gameID >= 0) {
			PluginManager.Instance.submitScore (GetPoints(), gameID, PluginManager.eScoreNameType.FACEBOOK_ID);
			m_ModesNeedingNewRanks.Add ((PluginManager.eScoreMode)gameID);
			if (SpecialEventManager.Instance.SpecialEventOnNow == true && SpecialEventManager.Instance.UserAccepted == true && GameBase.specialEventMode == true) {
				StringExtensions.Save (GetPoints().ToString(), "SE-LastEntry-" + SpecialEventManager.Instance.eventName);
				string bestEntry = StringExtensions.Load ("SE-BestEntry-" + SpecialEventManager.Instance.eventName);
				if (bestEntry == null || float.Parse (bestEntry) < GetPoints ()) {
					StringExtensions.Save (GetPoints().ToString(), "SE-BestEntry-" + SpecialEventManager.Instance.eventName);
				}
					
				if (SpecialEventManager.Instance.UserRegistered == true) {
					SubmitForSpecialEvent();
				}
			}
		}
	}

	/// <summary>
	/// Reads the best entry that EndGame saved, so int.Parse needs that entry to exist and hold an
	/// integer.
	/// </summary>
	public void SubmitForSpecialEvent() {
		string bestEntry = StringExtensions.Load ("SE-BestEntry-" + SpecialEventManager.Instance.eventName);
		PluginManager.Instance.submitScore (int.Parse(bestEntry), (int)SpecialEventManager.Instance.eventID, PluginManager.eScoreNameType.EMAIL);
	}

	/// <summary>
	/// Moves pending points into Score without changing GetPoints. For example, Score 100 and
	/// Pending 40 become Score 140 and Pending 0.
	/// </summary>
	public void CommitPoints()
	{
		m_CurrentGame.SmartSet( "Score", GetPoints() );
		m_CurrentGame.SmartSet( "PendingScore", 0 );
	}

	public void AddPoints( int points )
	{
		m_CurrentGame.SmartSet( "PendingScore", m_CurrentGame.AsInt( "PendingScore" ) + points );
	}

	public int GetPoints()
	{
		return m_CurrentGame.AsInt( "PendingScore" ) + m_CurrentGame.AsInt( "Score" );
	}

	/// <summary>
	/// Checks novelty before the flag is stored. Repeat or silent awards skip the notification, log
	/// and XP, but still store the flag and call setAchieved.
	/// </summary>
	public void AwardAchievement( PluginManager.eAchievement achievement, bool silent = false )
	{
		bool isNewAchievement = !IsAchievementUnlocked( achievement );
		
		if( isNewAchievement && !silent )
		{
			NotifyAchievement( achievement.ToString() );

			m_NewAchievements.Add( achievement.ToString() );

			Dictionary <String, String> parameters = new Dictionary<String, String>();
			parameters.Add("Timestamp", System.DateTime.Now.ToString());
			parameters.Add("XP", GetXP().ToString());
			parameters.Add("AchievementName", achievement.ToString());
			PluginManager.logEvent("Achievement Earned", parameters);

			int xp = 0;

			// The XP amount comes from the achievement's block; an id outside 0-53 grants 0 XP.
			if( 0 <= (int)achievement 
			   && (int)achievement <= 17 )
			{
				xp = m_BalconyShotXP[ (int)achievement ];
			}
			else if( 18 <= (int)achievement 
			   && (int)achievement <= 35 )
			{
				xp = m_TrickShotXP[ (int)achievement - 18 ];
			}
			else if( 36 <= (int)achievement 
			   && (int)achievement <= 53 )
			{
				xp = m_StreetStyleXP[ (int)achievement - 36 ];
			}

			GrantXP( xp, "got achievement " + achievement.ToString() );	
		}

		HighScoresSmartSet( "Achievement " + (int)achievement, 1 );
		PluginManager.setAchieved (achievement);
	}

	/// <summary>
	/// The title taken before the add is compared with the title after it. For example, 70 XP plus
	/// 10 crosses 75, so the rank becomes RANK_WALKER and watchers are notified.
	/// </summary>
	public void GrantXP( int XP, string reason )
	{
		string prevTitle = GetRankTitle();

		HighScoresSmartAdd( "XP", XP );
		
		PluginManager.NotifyUserChange();
		PluginManager.Instance.UpdateUserOnDB();

		if( prevTitle != GetRankTitle() )
		{	
			NotifyRank();
			m_bNewRank = true;
			Dictionary <String, String> parameters = new Dictionary<String, String>();
			parameters.Add("Timestamp", System.DateTime.Now.ToString());
			parameters.Add("XP", GetXP().ToString());
			parameters.Add("RankName", GetRankTitle());
			PluginManager.logEvent("Level Up", parameters);
		}
	}

	public int GetXP()
	{
		return HighScoresAsInt( "XP" );
	}

	/// <summary>
	/// Finds the bracket holding xp and returns its upper bound; for example, 80 XP gives 150. It
	/// returns -1 at 1500 XP or more, and for negative XP.
	/// </summary>
	public int GetNextXPThreshold()
	{
		int xp = GetXP();

		for( int i = m_Ranks.Length - 1; i > 0; i -- )
		{
			if( m_Ranks[i-1].XP <= xp && xp < m_Ranks[i].XP )
			{
				return m_Ranks[i].XP;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the highest threshold at or below xp; for example, 80 XP gives 75. It returns -1
	/// only for negative XP.
	/// </summary>
	public int GetLastXPThreshold()
	{
		int xp = GetXP();
		
		for( int i = m_Ranks.Length; i > 0; i -- )
		{
			if( m_Ranks[i-1].XP <= xp )
			{
				return m_Ranks[i-1].XP;
			}
		}
		return -1;
	}

	/// <summary>
	/// The loop stops before index 0, so the first rank is the fallback for XP below 25, including
	/// negative values.
	/// </summary>
	public string GetRankTitle(int xp)
	{
		//Returns the name of the title you SHOULD have [based on input]
		for (int i = m_Ranks.Length-1; i > 0; i--)
		{
			RankInfo currentRank = m_Ranks[i];
			if (currentRank.XP <= xp)
			{
				return currentRank.Name;
			}
		}
		return m_Ranks[0].Name;
	}

	/// <summary>
	/// Reads the stored XP, so the result follows every GrantXP call.
	/// </summary>
	public string GetRankTitle()
	{
		//Returns the name of the title you CURRENTLY have [based on stored XP]
		return GetRankTitle(GetXP());
	}

	public bool IsAchievementUnlocked( PluginManager.eAchievement achievement )
	{
		return HighScoresAsInt( "Achievement " + (int)achievement ) > 0;
	}

	public string GetAchievementName( string achievement )
	{
		return StringManager.Get( achievement + "_Title" );
	}

	public string GetAchievementDescription( string achievement )
	{
		return StringManager.Get( achievement + "_Description" );
	}

	/// <summary>
	/// Sums the points of achieved entries only.
	/// </summary>
	public int GetScore( GameType type ) //Unique achievement score
	{
		int score = 0;
		List<AchievementInfo> achievements = GetAchievements( type, true );
		foreach( AchievementInfo info in achievements )
		{
			score += info.points;
		}
		return score;
	}

	/// <summary>
	/// Sums all 18 entries of the block: 250 for Balcony Shot, 245 for Trick Shot and 250 for
	/// Street Style.
	/// </summary>
	public int GetTotalScore( GameType type ) //Total possible achievement score
	{
		int score = 0;
		List<AchievementInfo> achievements = GetAchievements( type );
		foreach( AchievementInfo info in achievements )
		{
			score += info.points;
		}
		return score;
	}

	//Notification system begins --------------------NOTIFIER BEGINS HERE -----------------------------------

	public void Register( IScoreWatcher watcher )
	{
		// The Contains check keeps a watcher from being registered twice, so it gets each
		// notification once.
		if (!m_ScoreWatchers.Contains(watcher))
		{
			m_ScoreWatchers.Add(watcher);
		}
	}

	public void Unregister( IScoreWatcher watcher )
	{
		if (m_ScoreWatchers.Contains(watcher))
		{
			m_ScoreWatchers.Remove(watcher);
		}
	}

	/// <summary>
	/// Watchers must not Register or Unregister from inside a callback, because List enumeration
	/// throws when the list changes.
	/// </summary>
	private void NotifyAchievement( string achievement )
	{
		foreach (IScoreWatcher watcher in m_ScoreWatchers)
		{
			watcher.NewAchievement(achievement);
		}
	}

	/// <summary>
	/// Called after the XP is saved, so watchers get the new XP and title.
	/// </summary>
	private void NotifyRank()
	{
		foreach( IScoreWatcher watcher in m_ScoreWatchers )
		{
			watcher.NewRank( GetXP(), GetRankTitle() );
		}
	}

	
	public bool HasNewAchievements()
	{
		return m_NewAchievements.Count > 0;
	}
	
	/// <summary>
	/// Hands the whole pending list to the caller and starts a fresh one, so later awards don't
	/// change the returned list.
	/// </summary>
	public List<string> ConsumeNewAchievements()
	{
		List<string> saved = m_NewAchievements;        
		m_NewAchievements = new List<string>();

		return saved;
	}

	/// <summary>
	/// Removes pending names first-in, first-out, and returns an empty string when none are left.
	/// </summary>
	public string ConsumeNewAchievement()
	{
		if( m_NewAchievements.Count == 0 )
			return string.Empty;

		string saved = m_NewAchievements[0];        
	       m_NewAchievements.RemoveAt( 0 );
	
		return saved;
	}

	public bool HasNewHighScore()
	{
		return m_bNewHighScore;
	}

	public int GetOldHighScore()
	{
		return m_iOldScore;
	}
	
	/// <summary>
	/// Reading the new score clears the flag; GetOldHighScore leaves it set.
	/// </summary>
	public int GetNewHighScore()
	{
		m_bNewHighScore = false;
		return m_iNewScore;
	}

	public bool HasNewRank()
	{
		return m_bNewRank;
	}

	/// <summary>
	/// Returns the current title, which can be higher than the one first reached if XP kept rising.
	/// </summary>
	public string GetNewRank()
	{
		m_bNewRank = false;
		return GetRankTitle();
	}
	
	public void ClearNewAwards()
	{
		m_bNewRank = false;
		m_bNewHighScore = false;
		m_NewAchievements.Clear();
	}

	/// <summary>
	/// Returns true for every mode.
	/// </summary>
	public bool ShouldUpdateRank( PluginManager.eScoreMode mode )
	{
		return true;
	}

	/// <summary>
	/// Overwrites the stored score even when it is lower; an unmapped mode writes under
	/// "Unknown_Score".
	/// </summary>
	public void UpdateHighScore( PluginManager.eScoreMode mode, int score )
	{
		string gameName = GetGameName(mode);
		string scoreKey = gameName + "_Score";
				
		HighScoresSmartSet( scoreKey, score );
	}

	/// <summary>
	/// Returns -1 when no score is stored, which is different from a stored 0.
	/// </summary>
	public int GetHighScore(PluginManager.eScoreMode mode) {
		string gameName = GetGameName(mode);
		string scoreKey = gameName + "_Score";

		if (HighScoresContainsKey (scoreKey)) {
			return HighScoresAsInt (scoreKey);
		}
		else {
			return -1;
		}
	}


	//Can't store hashtables, so I'm using these external wrappers instead - should help that problem

	public int HighScoresAsInt( string key )
	{
		// A stored value that int.TryParse rejects, including a missing one, counts as 0; the int
		// SmartAdd and EndGame depend on this.
		int resultInt = 0;
		if (!int.TryParse (key.Load (), out resultInt)) {
			return 0;
		}
		return resultInt;
	}

	public void HighScoresSmartSet( string key, int number )
	{
		number.ToString ().Save (key);
	}
	
	public void HighScoresSmartAdd( string key, int number )
	{
		int val = HighScoresAsInt( key ) + number;
		HighScoresSmartSet( key, val );
	}

	public string HighScoresAsString( string key )
	{
		return key.Load();
	}

	public void HighScoresSmartSet( string key, string str )
	{
		str.Save( key );
	}
	
	/// <summary>
	/// Appends text to the stored string rather than adding numbers.
	/// </summary>
	public void HighScoresSmartAdd( string key, string str )
	{
		string val = HighScoresAsString( key ) + str;
		HighScoresSmartSet( key, val );
	}

	/// <summary>
	/// EndGame uses this to tell an absent high score from one stored as 0.
	/// </summary>
	public bool HighScoresContainsKey( string key ) 
	{
		return key.SaveExists ();
	}
}
