using System;
using UnityEngine;
using Xunit;

public class PluginManagerTests : EngineTest
{
	/// <summary>
	/// Placed two modes after BALCONY_SHOT_0; the filters test asserts getScoreModeName names it
	/// Munich. Every board these tests build uses it as its mode.
	/// </summary>
	const PluginManager.eScoreMode MUNICH = PluginManager.eScoreMode.BALCONY_SHOT_0 + 2;

	readonly PluginManager m_Plugin;

	/// <summary>
	/// xUnit makes a new instance for each test, so this runs before every one; the cleared objects
	/// are static and would otherwise carry state between tests.
	/// </summary>
	public PluginManagerTests()
	{
		Leaderboard.Clear();
		SocialNetwork.Reset();
		PluginManager.FlushCache();
		m_Plugin = PluginManager.Instance;
	}

	public override void Dispose()
	{
		// Environment variables are process-wide; the cache test turns the network off and this
		// turns it back on for the next test.
		Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", null);
		Leaderboard.Clear();
		SocialNetwork.Reset();
		base.Dispose();
	}

	static PluginManager.LeaderboardType Board(PluginManager.eLeftFilter time, PluginManager.eRightFilter whose)
	{
		PluginManager.LeaderboardType type = new PluginManager.LeaderboardType();
		type._mode = MUNICH;
		// The time filter is mapped through getScoreloopTimeType, while the right filter's own
		// enum value is stored as the country field.
		type._time = (int)PluginManager.getScoreloopTimeType(time);
		type._country = (int)whose;
		return type;
	}

	PluginManager.Scores Load(PluginManager.LeaderboardType type, int offset, int count)
	{
		PluginManager.Scores scores = null;
		// Load returns whatever the callback set before loadLeaderboard returned, so it depends on
		// the callback running synchronously; a later callback would leave the result null.
		m_Plugin.loadLeaderboard(type, offset, count, s => scores = s);
		return scores;
	}

	[Fact]
	public void SubmittedScoresComeBackRankedAPageAtATimeWithThePlayersPlace()
	{
		Leaderboard.Submit((int)MUNICH, "ann", 900);
		Leaderboard.Submit((int)MUNICH, "bob", 400);
		Leaderboard.Submit((int)MUNICH, "cid", 700);
		// The player submits twice and the board size of 4 shows only the better 500 is kept.
		// Ranked: ann 900, cid 700, the player's 500 third, bob 400 fourth.
		m_Plugin.submitScore(500, (int)MUNICH, PluginManager.eScoreNameType.FACEBOOK_ID);
		m_Plugin.submitScore(300, (int)MUNICH, PluginManager.eScoreNameType.FACEBOOK_ID);

		PluginManager.LeaderboardType type = Board(PluginManager.eLeftFilter.ALL_TIME, PluginManager.eRightFilter.EVERYONE);
		// Offset 2 with count 2 is the page of positions 3 and 4, hence the player's 500 then
		// bob's 400.
		PluginManager.Scores page = Load(type, 2, 2);

		Assert.Same(type, page.queryType);
		Assert.Equal(new[] { 4, 3, 500 }, new[] { page.size, page.myPosition, page.myScore });
		Assert.Equal(new[] { 3, 4 }, page.entries.ConvertAll(e => e.position));
		Assert.Equal(new[] { 500, 400 }, page.entries.ConvertAll(e => e.score));
		Assert.Equal("bob", page.entries[1].name);

		m_Plugin.setEmail("me@example.com");
		// Submitted to mode 150 with the e-mail name type, so the name on that board is the
		// address set just before.
		m_Plugin.submitScore(200, 150, PluginManager.eScoreNameType.EMAIL);
		PluginManager.LeaderboardType special = Board(PluginManager.eLeftFilter.ALL_TIME, PluginManager.eRightFilter.EVERYONE);
		special._mode = PluginManager.getScoreMode("150");
		Assert.Equal("me@example.com", Load(special, 0, 5).entries[0].name);
	}

	[Fact]
	public void PagesComeFromTheCacheUntilItIsClearedAndNeedTheNetworkOtherwise()
	{
		Leaderboard.Submit((int)MUNICH, "ann", 900);
		// This load caches a page holding only ann; bob's later score reaches the leaderboard but
		// not the cached page.
		Load(Board(PluginManager.eLeftFilter.ALL_TIME, PluginManager.eRightFilter.EVERYONE), 0, 5);
		Leaderboard.Submit((int)MUNICH, "bob", 1000);

		PluginManager.LeaderboardType again = Board(PluginManager.eLeftFilter.ALL_TIME, PluginManager.eRightFilter.EVERYONE);
		// again is a new object with equal fields, so the cache is found by the query's values
		// rather than by reference; only offset 0 was loaded.
		Assert.True(PluginManager.haveCached(again, 0));
		Assert.False(PluginManager.haveCached(again, 5));
		PluginManager.Scores cached = Load(again, 0, 5);
		Assert.Same(again, cached.queryType);
		// Size 1 shows the stale cached page was served, without bob's newer entry.
		Assert.Equal(1, cached.size);

		PluginManager.ClearCache(MUNICH);
		// Clearing the mode's cache forces a fresh load, which now counts both scores.
		Assert.Equal(2, Load(again, 0, 5).size);

		PluginManager.FlushCache();
		Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", "1");
		bool answered = false;
		// With nothing cached and the network off, the callback still runs, before loadLeaderboard
		// returns, with null in place of a page.
		m_Plugin.loadLeaderboard(again, 0, 5, s => { answered = true; Assert.Null(s); });
		Assert.True(answered);
	}

	[Fact]
	public void FiltersKeepThisWeeksScoresThePlayersCountrysOrFriendsAndHaveTheirTitles()
	{
		// The player's country is US, which the country filter below relies on.
		Assert.Equal("US", PluginManager.myUserInfo.countryCode);
		// old's score is dated ten days back, outside this week and today; UpdatePlayer then gives
		// old the player's country and fra another one.
		Leaderboard.Submit((int)MUNICH, "old", 800, "old", DateTime.UtcNow.AddDays(-10));
		Leaderboard.Submit((int)MUNICH, "fra", 600);
		Leaderboard.UpdatePlayer("old", "US", 0);
		Leaderboard.UpdatePlayer("fra", "FR", 0);
		m_Plugin.submitScore(500, (int)MUNICH, PluginManager.eScoreNameType.FACEBOOK_ID);
		SocialNetwork.Friends.Add("fra");

		// All time keeps all three scores. This week drops old's dated 800. Country keeps only US
		// players, dropping fra. Today with friends keeps fra's 600, fra being a friend, and the
		// player's own 500.
		Assert.Equal(new[] { 800, 600, 500 }, Load(Board(PluginManager.eLeftFilter.ALL_TIME, PluginManager.eRightFilter.EVERYONE), 0, 5).entries.ConvertAll(e => e.score));
		Assert.Equal(new[] { 600, 500 }, Load(Board(PluginManager.eLeftFilter.THIS_WEEK, PluginManager.eRightFilter.EVERYONE), 0, 5).entries.ConvertAll(e => e.score));
		Assert.Equal(new[] { 800, 500 }, Load(Board(PluginManager.eLeftFilter.ALL_TIME, PluginManager.eRightFilter.COUNTRY), 0, 5).entries.ConvertAll(e => e.score));
		Assert.Equal(new[] { 600, 500 }, Load(Board(PluginManager.eLeftFilter.TODAY, PluginManager.eRightFilter.FRIENDS), 0, 5).entries.ConvertAll(e => e.score));

		Assert.Equal("[This Week]", PluginManager.getLeftFilterTitle(PluginManager.eLeftFilter.THIS_WEEK));
		Assert.Equal("[Friends]", PluginManager.getRightFilterTitle(PluginManager.eRightFilter.FRIENDS));
		Assert.Equal("Munich", PluginManager.getScoreModeName(MUNICH).Translate());
		Assert.Equal("Turkey", PluginManager.getScoreModeName(PluginManager.eScoreMode.STREET_STYLE_0 + 2).Translate());
	}

	[Fact]
	public void SigningInFlipsTheStateNamesThePlayerAndPostsGoOut()
	{
		int updates = 0;
		Action onUpdate = () => updates++;
		// userInfoUpdated is static, so the handler is removed in finally or it would go on
		// counting in later tests.
		PluginManager.userInfoUpdated += onUpdate;
		try
		{
			Assert.False(PluginManager.isLoggedInSN(PluginManager.eSNType.FACEBOOK));
			bool answer = false;
			// loginSN calls back before returning, so answer is already set when checked.
			PluginManager.loginSN(PluginManager.eSNType.FACEBOOK, ok => answer = ok);

			Assert.True(answer);
			Assert.True(PluginManager.isLoggedInSN(PluginManager.eSNType.FACEBOOK));
			Assert.False(PluginManager.isLoggedInSN(PluginManager.eSNType.TWITTER));
			Assert.Equal(SocialNetwork.LocalUserName, PluginManager.myUserInfo.name);
			Assert.Equal(1, updates);

			PluginManager.postToSN(PluginManager.eSNType.FACEBOOK, "Level Complete", "I scored 120 points", "icon.png");
			// Posting to Twitter while signed out signs in to it, as the next assertion shows;
			// each post is recorded only by network and message, without its title.
			PluginManager.postToSN(PluginManager.eSNType.TWITTER, "TweetState", "Hello", "icon.png");
			Assert.True(PluginManager.isLoggedInSN(PluginManager.eSNType.TWITTER));
			Assert.Equal(new[] { "FACEBOOK:I scored 120 points", "TWITTER:Hello" }, SocialNetwork.Posts.ConvertAll(p => p.network + ":" + p.message));
		}
		finally
		{
			PluginManager.userInfoUpdated -= onUpdate;
		}
	}
}
