using System;
using System.Collections.Generic;
using UnityEngine;

// The game's bridge to the device's services (analytics, ads, sign-in, leaderboards, store).
public class PluginManager : MonoBehaviour
{
	public enum eGameType
	{
		BALCONY_SHOT,
		TRICK_SHOT,
		STREET_STYLE
	}

	// A leaderboard per level: Balcony Shot's at 0-4, Trick Shot's at 50-54, Street Style's at 100-104; a game's "_0" is its first level, to add a level index to.
	public enum eScoreMode
	{
		BALCONY_SHOT_STAGE_1 = 0,
		BALCONY_SHOT_STAGE_2,
		BALCONY_SHOT_STAGE_3,
		BALCONY_SHOT_STAGE_4,
		BALCONY_SHOT_STAGE_5,
		TRICK_SHOT_1 = 50,
		TRICK_SHOT_2,
		TRICK_SHOT_3,
		TRICK_SHOT_4,
		TRICK_SHOT_5,
		STREET_STYLE_1 = 100,
		STREET_STYLE_2,
		STREET_STYLE_3,
		STREET_STYLE_4,
		STREET_STYLE_5,
		BALCONY_SHOT_0 = BALCONY_SHOT_STAGE_1,
		TRICK_SHOT_0 = TRICK_SHOT_1,
		STREET_STYLE_0 = STREET_STYLE_1
	}

	// The games' achievements, under the names of BalconyShot.Achievements (0-17), TrickShot.Achievements (18-35) and StreetStyle.Achievements (36-53).
	public enum eAchievement
	{
		SkilledShooter,
		MasterShooter,
		HighShooter,
		HighKickMaster,
		RoomForImprovement,
		Doubleshot,
		BalloonPopper,
		BalloonEnemy,
		BalloonNemesis,
		ClockTimer,
		ClockMaster,
		ScareCrow,
		BreakerofPots,
		BalconyViewCrew,
		VistaCrew,
		PenthouseCrew,
		SilverStandard,
		GoldStandard,
		OneKickGoal,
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
		TryThatAgain,
		SkilledJuggler,
		MasterJuggler,
		SkilledStreak,
		MasterStreak,
		InTheZone,
		OldTrickNewCrowd,
		GroundTrickNewCrowd,
		AllTricksAllCrowds,
		StreetClockTimer,
		StreetClockMaster,
		WorldTraveler,
		Consistent,
		StreetCrew,
		HoodCrew,
		CityCrew,
		SilverStyle,
		GoldStyle
	}

	// Which leaderboard: the level's mode and the time, country and social filters.
	public class LeaderboardType
	{
		public int _time;
		public int _country;
		public int _social;
		public eScoreMode _mode;
	}

	// The player's place on a leaderboard; -1 where the board has nothing for the player.
	public class RankInfo
	{
		public int score;
		public int rank;
		public int size;
	}

	const float NETWORK_CHECK_INTERVAL = 1f;

	// The string table's loading hints are HINT_BS_1, HINT_BS_2, ... for Balcony Shot, HINT_TS_n for Trick Shot, HINT_SS_n for Street Style.
	static readonly string[] m_HintPrefixes = { "HINT_BS_", "HINT_TS_", "HINT_SS_" };
	static readonly int[] m_NextHint = new int[3];

	static PluginManager m_Instance;
	static bool m_WasOnline = true;

	Dictionary<eScoreMode, RankInfo> m_Ranks = new Dictionary<eScoreMode, RankInfo>();
	float m_NextNetworkCheck;

	// Raised when the network comes back after being seen offline.
	public static event Action networkConnectionIsOnline;

	public static PluginManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject go = GameObject.Find("PluginManager");
				if (go == null)
				{
					go = new GameObject("PluginManager");
				}
				m_Instance = go.GetComponent<PluginManager>();
				if (m_Instance == null)
				{
					m_Instance = go.AddComponent<PluginManager>();
				}
			}
			return m_Instance;
		}
	}

	void Update()
	{
		if (Time.realtimeSinceStartup >= m_NextNetworkCheck)
		{
			m_NextNetworkCheck = Time.realtimeSinceStartup + NETWORK_CHECK_INTERVAL;
			SetNetworkState(NetworkStatus.IsOnline);
		}
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		Analytics.LogEvent(eventName, parameters);
	}

	// Calls online or offline (either may be null) by the network's state now.
	public static void checkNetworkStatus(Action online, Action offline)
	{
		bool isOnline = NetworkStatus.IsOnline;
		SetNetworkState(isOnline);
		if (isOnline)
		{
			if (online != null)
			{
				online();
			}
		}
		else if (offline != null)
		{
			offline();
		}
	}

	static void SetNetworkState(bool isOnline)
	{
		bool cameOnline = isOnline && !m_WasOnline;
		m_WasOnline = isOnline;
		if (cameOnline && networkConnectionIsOnline != null)
		{
			networkConnectionIsOnline();
		}
	}

	// The next of the game's loading hints from the string table, in turn.
	public static string GetNextHint(eGameType gameType)
	{
		string prefix = m_HintPrefixes[(int)gameType];
		int count = 0;
		while (StringManager.Get(prefix + (count + 1)) != prefix + (count + 1))
		{
			count++;
		}
		if (count == 0)
		{
			return string.Empty;
		}
		int hint = m_NextHint[(int)gameType] % count;
		m_NextHint[(int)gameType] = hint + 1;
		return StringManager.Get(prefix + (hint + 1));
	}

	// Asks the leaderboard for the player's place on a board, which getRank then answers; callback follows the answer. Needs the network.
	public void loadRank(LeaderboardType type, Action callback)
	{
		if (!NetworkStatus.IsOnline)
		{
			return;
		}
		RankInfo info = new RankInfo();
		Leaderboard.GetRank((int)type._mode, out info.score, out info.rank, out info.size);
		m_Ranks[type._mode] = info;
		if (callback != null)
		{
			callback();
		}
	}

	// The place loadRank last got for the board, or null.
	public static RankInfo getRank(LeaderboardType type)
	{
		RankInfo info;
		return Instance.m_Ranks.TryGetValue(type._mode, out info) ? info : null;
	}

	// Whether the game mode (a level's asset bundle and its game's scene) needs downloadable content.
	public bool isDLCGameMode(string assetName, string sceneName)
	{
		ResourceManager rm = ResourceManager.Instance;
		return rm.isDLCScene(assetName) || rm.isDLCScene(sceneName);
	}

	// Whether the store has sold the player the packs holding the game mode's downloadable content.
	public bool isGameModeAvailable(string assetName, string sceneName)
	{
		ResourceManager rm = ResourceManager.Instance;
		foreach (string bundle in new string[] { assetName, sceneName })
		{
			if (rm.isDLCScene(bundle) && !Store.IsPurchased(GetDLCProduct(bundle)))
			{
				return false;
			}
		}
		return true;
	}

	// Tells the player the level needs a pack that is not bought; the level does not start.
	public void displayGameModeDLCPopup(string levelName, GameState state, string assetName, string sceneName)
	{
		string product = GetDLCProduct(ResourceManager.Instance.isDLCScene(assetName) ? assetName : sceneName);
		Debug.Log("PluginManager: " + levelName + " needs the level pack " + product + ", which is not bought");
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Level", levelName);
		parameters.Add("Product", product);
		logEvent("DLC Needed", parameters);
	}

	// The store product of a downloadable bundle: Balcony Shot's and Street Style's first level packs.
	static string GetDLCProduct(string bundle)
	{
		return bundle != null && bundle.StartsWith("SS_") ? "SS_LEVEL_PACK_1" : "BS_LEVEL_PACK_1";
	}
}
