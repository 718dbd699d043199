using System;
using System.Collections;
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

	public enum eSNType
	{
		FACEBOOK,
		TWITTER
	}

	// Which of the player's names a score is posted under: the social network's name, or the e-mail a special event registered.
	public enum eScoreNameType
	{
		FACEBOOK_ID,
		EMAIL
	}

	// The leaderboard's time filters, in the screen's order.
	public enum eLeftFilter
	{
		ALL_TIME,
		THIS_WEEK,
		TODAY
	}

	// The leaderboard's whose-scores filters, in the screen's order (a LeaderboardType's _country).
	public enum eRightFilter
	{
		EVERYONE,
		COUNTRY,
		FRIENDS
	}

	// The score service's time scopes (a LeaderboardType's _time): the days they reach back, 0 for all time.
	public enum eScoreloopTimeType
	{
		ALL_TIME = 0,
		TODAY = 1,
		THIS_WEEK = 7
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

	// The device's user: "" fields until known; the country is "" until looked up and "--" when the lookup could not be made.
	public class UserInfo
	{
		public string name = string.Empty;
		public string email = string.Empty;
		public string countryCode = string.Empty;
		public string countryName = string.Empty;
		public string fbID = string.Empty;
	}

	// A page of a leaderboard for the query queryType: the entries from the page's first position on, the board's size and the player's place (-1 when not on it).
	public class Scores
	{
		public LeaderboardType queryType;
		public int size;
		public int myPosition = -1;
		public int myScore = -1;
		public List<ScoreEntry> entries = new List<ScoreEntry>();
	}

	public class ScoreEntry
	{
		public int position;
		public int score;
		public string name;
		public int xp;
	}

	const float NETWORK_CHECK_INTERVAL = 1f;
	// A game's score modes start this far after the previous game's.
	const int GAME_MODE_STEP = 50;

	static readonly string[] m_LeftFilterTitles = { "[All Time]", "[This Week]", "[Today]" };
	static readonly string[] m_RightFilterTitles = { "[Everyone]", "[My Country]", "[Friends]" };
	static readonly eScoreloopTimeType[] m_TimeTypes = { eScoreloopTimeType.ALL_TIME, eScoreloopTimeType.THIS_WEEK, eScoreloopTimeType.TODAY };

	// The string table's loading hints are HINT_BS_1, HINT_BS_2, ... for Balcony Shot, HINT_TS_n for Trick Shot, HINT_SS_n for Street Style.
	static readonly string[] m_HintPrefixes = { "HINT_BS_", "HINT_TS_", "HINT_SS_" };
	static readonly int[] m_NextHint = new int[3];

	static PluginManager m_Instance;
	static bool m_WasOnline = true;

	// Leaderboard pages already loaded, by mode and then by filters and first position.
	static readonly Dictionary<eScoreMode, Dictionary<string, Scores>> m_Cache = new Dictionary<eScoreMode, Dictionary<string, Scores>>();

	public static UserInfo myUserInfo = new UserInfo();

	Dictionary<eScoreMode, RankInfo> m_Ranks = new Dictionary<eScoreMode, RankInfo>();
	float m_NextNetworkCheck;

	// Raised when the network comes back after being seen offline.
	public static event Action networkConnectionIsOnline;
	// Raised when myUserInfo or the player's XP changes.
	public static event Action userInfoUpdated;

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

	// The plugin starts from the device's user: signed in to Facebook or not, and its country looked up.
	void Awake()
	{
		myUserInfo = new UserInfo();
		if (isLoggedInSN(eSNType.FACEBOOK))
		{
			myUserInfo.name = SocialNetwork.LocalUserName;
		}
		StartCoroutine(loadLocation());
	}

	void Update()
	{
		if (Time.realtimeSinceStartup >= m_NextNetworkCheck)
		{
			m_NextNetworkCheck = Time.realtimeSinceStartup + NETWORK_CHECK_INTERVAL;
			SetNetworkState(NetworkStatus.IsOnline);
		}
	}

	public static void logEvent(string eventName)
	{
		Analytics.LogEvent(eventName, null);
	}

	public static void logEvent(string eventName, string key, string value)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add(key, value);
		Analytics.LogEvent(eventName, parameters);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		Analytics.LogEvent(eventName, parameters);
	}

	public static void showBannerAd()
	{
		Ads.ShowBanner();
	}

	public static void hideBannerAd()
	{
		Ads.HideBanner();
	}

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public static void showMediaPicker()
	{
		if (MediaPicker.Pick() == null)
		{
			Debug.Log("PluginManager: media picker cancelled");
		}
	}

	public static void setAchieved(eAchievement achievement)
	{
		AchievementCenter.Report(achievement.ToString());
	}

	public static bool isLoggedInSN(eSNType type)
	{
		return SocialNetwork.IsSignedIn(type.ToString());
	}

	// Signs the player in to the network; Facebook gives the player's name. callback (may be null) hears whether it worked.
	public static void loginSN(eSNType type, Action<bool> callback)
	{
		bool success = SocialNetwork.SignIn(type.ToString());
		if (success && type == eSNType.FACEBOOK)
		{
			myUserInfo.name = SocialNetwork.LocalUserName;
			NotifyUserChange();
		}
		if (callback != null)
		{
			callback(success);
		}
	}

	// Posts to the network, signing the player in first when needed.
	public static void postToSN(eSNType type, string title, string message, string imageURL)
	{
		if (!isLoggedInSN(type))
		{
			loginSN(type, null);
		}
		if (isLoggedInSN(type))
		{
			SocialNetwork.Post(type.ToString(), title, message, imageURL);
		}
	}

	public static void NotifyUserChange()
	{
		if (userInfoUpdated != null)
		{
			userInfoUpdated();
		}
	}

	// Looks up the device's country (the lookup needs the network) and tells the leaderboard and the screens.
	public IEnumerator loadLocation()
	{
		if (!NetworkStatus.IsOnline)
		{
			if (myUserInfo.countryCode == string.Empty)
			{
				myUserInfo.countryCode = "--";
			}
			yield break;
		}
		myUserInfo.countryCode = DeviceLocation.CountryCode;
		myUserInfo.countryName = DeviceLocation.CountryName;
		UpdateUserOnDB();
		NotifyUserChange();
	}

	// Sends the leaderboard the player's country and XP.
	public void UpdateUserOnDB()
	{
		Leaderboard.UpdatePlayer(Leaderboard.LocalPlayer, myUserInfo.countryCode, ScoreManager.Instance.GetXP());
	}

	public void setEmail(string email)
	{
		myUserInfo.email = email;
		NotifyUserChange();
	}

	// Posts the player's score to the leaderboard of mode (an eScoreMode or a special event's), under the name nameType says.
	public void submitScore(int score, int mode, eScoreNameType nameType)
	{
		string name = nameType == eScoreNameType.EMAIL ? myUserInfo.email : myUserInfo.name;
		Leaderboard.Submit(mode, Leaderboard.LocalPlayer, score, name, DateTime.UtcNow);
	}

	// A score mode by its name or number, as a special event's ID gives it.
	public static eScoreMode getScoreMode(string id)
	{
		return (eScoreMode)Enum.Parse(typeof(eScoreMode), id);
	}

	// The level's name for a leaderboard title, as a string table key in brackets.
	public static string getScoreModeName(eScoreMode mode)
	{
		int game = (int)mode / GAME_MODE_STEP;
		string[] levels = game == 0 ? BalconyShot.Levels : (game == 1 ? TrickShot.Levels : StreetStyle.Levels);
		return "[" + levels[(int)mode - game * GAME_MODE_STEP] + "]";
	}

	public static string getLeftFilterTitle(eLeftFilter filter)
	{
		return m_LeftFilterTitles[(int)filter];
	}

	public static string getRightFilterTitle(eRightFilter filter)
	{
		return m_RightFilterTitles[(int)filter];
	}

	public static eScoreloopTimeType getScoreloopTimeType(eLeftFilter filter)
	{
		return m_TimeTypes[(int)filter];
	}

	static string CacheKey(LeaderboardType type, int offset)
	{
		return type._time + "/" + type._country + "/" + type._social + "/" + offset;
	}

	public static bool haveCached(LeaderboardType type, int offset)
	{
		Dictionary<string, Scores> pages;
		return m_Cache.TryGetValue(type._mode, out pages) && pages.ContainsKey(CacheKey(type, offset));
	}

	public static void ClearCache(eScoreMode mode)
	{
		m_Cache.Remove(mode);
	}

	public static void FlushCache()
	{
		m_Cache.Clear();
	}

	// Gives callback the page of count entries from position offset + 1 of the leaderboard type asks for, from the cache or else
	// from the leaderboard (null when it cannot be reached). The player's row is told by myPosition and myScore.
	public void loadLeaderboard(LeaderboardType type, int offset, int count, Action<Scores> callback)
	{
		Dictionary<string, Scores> pages;
		if (!m_Cache.TryGetValue(type._mode, out pages))
		{
			m_Cache[type._mode] = pages = new Dictionary<string, Scores>();
		}
		string key = CacheKey(type, offset);
		Scores scores;
		if (!pages.TryGetValue(key, out scores))
		{
			if (!NetworkStatus.IsOnline)
			{
				callback(null);
				return;
			}
			string country = type._country == (int)eRightFilter.COUNTRY ? myUserInfo.countryCode : null;
			List<string> players = null;
			if (type._country == (int)eRightFilter.FRIENDS)
			{
				players = new List<string>(SocialNetwork.Friends);
				players.Add(Leaderboard.LocalPlayer);
			}
			List<Leaderboard.Entry> ranked = Leaderboard.Ranked((int)type._mode, type._time, country, players);
			scores = new Scores();
			scores.size = ranked.Count;
			int mine = ranked.FindIndex(e => e.player == Leaderboard.LocalPlayer);
			if (mine >= 0)
			{
				scores.myPosition = mine + 1;
				scores.myScore = ranked[mine].score;
			}
			for (int i = Mathf.Max(offset, 0); i < offset + count && i < ranked.Count; i++)
			{
				ScoreEntry entry = new ScoreEntry();
				entry.position = i + 1;
				entry.score = ranked[i].score;
				entry.name = ranked[i].name;
				entry.xp = ranked[i].xp;
				scores.entries.Add(entry);
			}
			pages[key] = scores;
		}
		scores.queryType = type;
		callback(scores);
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

	// Shows the store purchase screen for the pack the level needs, which is not bought; the level does not start.
	public void displayGameModeDLCPopup(string levelName, GameState state, string assetName, string sceneName)
	{
		string product = GetDLCProduct(ResourceManager.Instance.isDLCScene(assetName) ? assetName : sceneName);
		Debug.Log("PluginManager: " + levelName + " needs the level pack " + product + ", which is not bought");
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Level", levelName);
		parameters.Add("Product", product);
		logEvent("DLC Needed", parameters);
		StorePurchaseState.purchaseID = product;
		StorePurchaseState.PushMe(null);
	}

	// The store product of a downloadable bundle: Balcony Shot's and Street Style's first level packs.
	static string GetDLCProduct(string bundle)
	{
		return bundle != null && bundle.StartsWith("SS_") ? "SS_LEVEL_PACK_1" : "BS_LEVEL_PACK_1";
	}
}
