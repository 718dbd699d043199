/*
 * Covers the smaller services: string lookup and bracket translation, scrambled saves, Hashtable
 * reading helpers, network status and its online event, leaderboard ranks, level pack
 * availability, hints, sound effect volumes, the screen-size device class and touch input. Tests
 * that change process-wide settings, such as environment variables, the screen resolution or
 * whether touch is enabled, put them back in finally blocks so later tests see the defaults.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class ManagerTests : EngineTest
{
	[Fact]
	public void StringManagerGivesAKeysTextFromTheShippedTableAndTheKeyWhenItHasNone()
	{
		// Text comes from the shipped table; a key with no entry comes back as the key itself.
		Assert.Equal("Score", StringManager.Get("SCORE"));
		// The entry is a format string taking the points as {0} and the game and level name as
		// {1}.
		Assert.Equal("I scored 120 points in Balcony Shot: Munich!", string.Format(StringManager.Get("SN Score Post"), 120, "Balcony Shot: Munich"));
		Assert.Equal(5, StringManager.Get("BALCONYSHOT_HOWTOPLAY_DESC").Split('\n').Length);
		// The shipped feed address is on the loopback host.
		Assert.StartsWith("http://127.0.0.1:", StringManager.Get("FEED_URL"));
		Assert.Equal("NO SUCH KEY", StringManager.Get("NO SUCH KEY"));
	}

	[Fact]
	public void TranslateGivesAKeysTextAndReplacesEachBracketedKeyInAText()
	{
		Assert.Equal("Couch Potato", "RANK_COUCHPOTATO".Translate());
		// Each bracketed key is replaced by its text, and text outside brackets, such as ": " or "
		// 5", is kept.
		Assert.Equal("Balcony Shot: Munich", StringExtensions.Translate("[Balcony Shot]: [Munich]"));
		Assert.Equal("Score 5", "[SCORE] 5".Translate());
	}

	[Fact]
	public void SavedStringsAreScrambledInPlayerPrefsAndReadBackAfterAReload()
	{
		"1234".Save("XP");
		// What PlayerPrefs holds under the key differs from the plain text saved.
		Assert.NotEqual("1234", PlayerPrefs.GetString("XP"));

		// With the persistent data path moved to another folder the save is not found, and it is
		// found again once the path is restored, so saves are looked up under that path.
		string other = Path.Combine(m_DataPath, "other");
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", other);
		Assert.False("XP".SaveExists());
		Assert.Null("XP".Load());

		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_DataPath);
		Assert.True("XP".SaveExists());
		Assert.Equal("1234", "XP".Load());
	}

	[Fact]
	public void HashtableValuesReadBackAsNumbersAndText()
	{
		Hashtable stats = new Hashtable();
		// SmartSet on a key already set replaces its value, so Points reads 15.
		stats.SmartSet("Level", "Munich");
		stats.SmartSet("Points", 12);
		stats.SmartSet("Points", 15);
		stats.SmartSet("Time", 2.5f);

		Assert.Equal(15, stats.AsInt("Points"));
		Assert.Equal(2.5f, stats.AsFloat("Time"));
		Assert.Equal("Munich", stats.AsString("Level"));
		// A missing key reads as an empty string, and text that is not a number reads as 0 through
		// AsInt.
		Assert.Equal("", stats.AsString("Missing"));
		Assert.Equal(0, stats.AsInt("Level"));
	}

	[Fact]
	public void NetworkStatusFollowsTheSettingAndItsReturnIsAnnounced()
	{
		int cameOnline = 0;
		Action onOnline = () => cameOnline++;
		PluginManager.networkConnectionIsOnline += onOnline;
		try
		{
			// While GAME_NETWORK_OFFLINE is set, checkNetworkStatus calls its offline callback.
			Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", "1");
			string seen = null;
			PluginManager.checkNetworkStatus(() => seen = "online", () => seen = "offline");
			Assert.Equal("offline", seen);

			// With the instance in place, frames run after the variable is cleared raise the
			// online event once.
			Assert.NotNull(PluginManager.Instance);
			Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", null);
			RunUntil(() => cameOnline == 1);
			PluginManager.checkNetworkStatus(() => seen = "online", () => seen = "offline");
			Assert.Equal("online", seen);
			// The later check reports online without raising the event again, so the count stays
			// 1.
			Assert.Equal(1, cameOnline);
		}
		finally
		{
			// The event is static, so the handler is removed to keep it from counting in later
			// tests.
			PluginManager.networkConnectionIsOnline -= onOnline;
			Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", null);
		}
	}

	[Fact]
	public void RankComesFromTheScoresSubmittedToTheLeaderboard()
	{
		Leaderboard.Clear();
		PluginManager.LeaderboardType type = new PluginManager.LeaderboardType();
		// Adding 2 to the first Balcony Shot mode picks the third.
		type._mode = PluginManager.eScoreMode.BALCONY_SHOT_0 + 2;
		Leaderboard.Submit((int)type._mode, "other", 500);
		Leaderboard.Submit((int)type._mode, "another", 100);
		// A score with no name is the player's own.
		Leaderboard.Submit((int)type._mode, 300);
		// No rank is held for the mode until loadRank has run.
		Assert.Null(PluginManager.getRank(type));

		bool loaded = false;
		// loaded is checked right after, with no frames run, so the callback comes before loadRank
		// returns here.
		PluginManager.Instance.loadRank(type, delegate { loaded = true; });

		PluginManager.RankInfo info = PluginManager.getRank(type);
		Assert.True(loaded);
		// The player's 300 sits between 500 and 100, so rank 2 of 3 scores.
		Assert.Equal(new[] { 300, 2, 3 }, new[] { info.score, info.rank, info.size });
		Leaderboard.Clear();
	}

	[Fact]
	public void LevelPackLevelsNeedDownloadableContentThatTheStoreHasNotSold()
	{
		PluginManager pm = PluginManager.Instance;
		// Munich and the low Street Style China are in level packs and Munich is not available;
		// Brazil is free and available.
		Assert.True(pm.isDLCGameMode("BS_Munich", "balconyshot"));
		Assert.False(pm.isGameModeAvailable("BS_Munich", "balconyshot"));
		Assert.True(pm.isDLCGameMode("SS_China_low", "streetstyle_low"));
		Assert.False(pm.isDLCGameMode("BS_Brazil", "balconyshot"));
		Assert.True(pm.isGameModeAvailable("BS_Brazil", "balconyshot"));
	}

	[Fact]
	public void GetNextHintTakesTheGamesHintsInTurn()
	{
		string[] hints = new string[4];
		for (int i = 0; i < hints.Length; i++)
			hints[i] = PluginManager.GetNextHint(PluginManager.eGameType.TRICK_SHOT);

		// Four draws from three hints: the fourth repeats the first and the first three differ.
		Assert.Equal(hints[0], hints[3]);
		Assert.Equal(3, new System.Collections.Generic.HashSet<string>(hints).Count);
		Assert.Contains(StringManager.Get("HINT_TS_1"), hints);
	}

	[Fact]
	public void SoundEffectsPlayAtTheirVolumeTimesTheEffectsVolumeAndStopTogether()
	{
		AudioManager.Instance.SFXVolume = 0.5f;
		AudioManager.PlaySFX("ButtonOK", 0.6f);
		AudioManager.PlaySFX("Rollup", true);

		// 0.6 times the effects volume of 0.5 gives 0.3, compared to four places.
		Assert.Equal(0.3f, AudioManager.GetSFX("ButtonOK").source.volume, 4);
		Assert.True(AudioManager.GetSFX("Rollup").isPlaying());
		// Setting SFXVolume stores it in PlayerPrefs.
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SFXVolume"));
		AudioManager.StopAllSFX();
		Assert.False(AudioManager.GetSFX("Rollup").isPlaying());
	}

	[Fact]
	public void ASmallOldPhoneScreenGetsLowEndAssetsAndThePerformanceSetting()
	{
		try
		{
			// 480 by 320 is classed as the original phone, which gets "common_low" and the
			// Performance setting; 1024 by 768 is the tablet class with plain names and Quality.
			Screen.SetResolution(480, 320, true);
			Assert.Equal(GameManager.deviceID.iPhoneOriginal, GameManager.GetDeviceUIIdentifierWithIPhone4());
			Assert.Equal("common_low", GameManager.GetAssetName("common"));
			Assert.Equal(GameManager.GameQualitySetting.Performance, GameManager.GetGameQualitySetting());

			Screen.SetResolution(1024, 768, true);
			Assert.Equal(GameManager.deviceID.UI_TYPE_IPAD, GameManager.GetDeviceUIIdentifier());
			Assert.Equal("common", GameManager.GetAssetName("common"));
			Assert.Equal(GameManager.GameQualitySetting.Quality, GameManager.GetGameQualitySetting());
		}
		finally
		{
			// Put back to the windowed 1024 by 768 that other tests expect.
			Screen.SetResolution(1024, 768, false);
		}
	}

	[Fact]
	public void InputManagerPassesTouchesOnlyWhileTouchIsEnabled()
	{
		try
		{
			Input.TouchDown(0, new Vector2(100f, 100f));
			// One step passes the touch on to InputManager.
			EngineLoop.Step();
			Assert.Equal(1, InputManager.touchCount());
			Assert.Equal(new Vector2(100f, 100f), InputManager.getTouch(0).position);

			InputManager.isTouchEnabled = false;
			// With touch disabled the touch still held is no longer counted, with no further frame
			// run.
			Assert.Equal(0, InputManager.touchCount());
		}
		finally
		{
			// isTouchEnabled is static, so it is switched back on for later tests.
			InputManager.isTouchEnabled = true;
		}
	}
}
