/*
 * Drives the game's menu screens and the managers behind them through the engine loop of
 * EngineTest. Helpers such as At, Text, Button and List build the named objects a screen looks up;
 * a state is then pushed and Settle runs frames until it is active. Tests call button handlers
 * directly and read back texts, hidden flags and static managers. Pages the game opens are read
 * from the captured console by Opened, and feeds and event lists come from a local HttpListener
 * set up by FreeRoot and Serve. Static state and environment variables are reset around each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// The menu screens: credits, level pack, the player's stats, achievements, user page, leaderboard, special event and news
// feed. Their scenes are not written: each test builds the objects a screen finds by name, in place of its scene, and
// drives the screen's state through the state stack, calling the handlers its buttons bind.
public class ScreenTests : EngineTest
{
	/// <summary>
	/// Console output is redirected to m_Log for each test so Opened can read what the game logged;
	/// the original writer is kept so Dispose can restore it.
	/// </summary>
	readonly TextWriter m_Console = Console.Out;
	readonly StringWriter m_Log = new StringWriter();

	// Scene 0's objects the menus need: the UI manager and the plugin.
	public ScreenTests()
	{
		// Each test starts from empty statics: UI text lookups, scores, social network state and
		// cached pages would otherwise leak in from the previous test.
		Utility.UITextHashTable.Clear();
		Leaderboard.Clear();
		SocialNetwork.Reset();
		PluginManager.FlushCache();
		new GameObject("UI").AddComponent<UI>();
		new GameObject("PluginManager").AddComponent<PluginManager>();
		// Redirected after the objects above are made, so everything logged from here on lands in
		// this test's log.
		Console.SetOut(m_Log);
	}

	public override void Dispose()
	{
		// Restored first so that later output, and the next test, do not write into a finished
		// test's log.
		Console.SetOut(m_Console);
		// The special event test turns this static mode on; the URL and offline variables are
		// process-wide, so they are cleared for the same reason.
		GameBase.specialEventMode = false;
		Environment.SetEnvironmentVariable("FEED_URL", null);
		Environment.SetEnvironmentVariable("EVENT_URL", null);
		Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", null);
		Leaderboard.Clear();
		SocialNetwork.Reset();
		base.Dispose();
	}

	// The object at path under parent (or at the top), made with the objects on the way where missing, on the UI layer.
	static GameObject At(GameObject parent, string path)
	{
		// Each segment is looked up under the current object and made only when missing, so paths
		// with a common prefix share objects: At(board, "X/Y") after At(board, "X") reuses X. With
		// no parent, the first segment always yields a new top-level object; the scene is never
		// searched.
		foreach (string name in path.Split('/'))
		{
			Transform found = parent == null ? null : parent.transform.Find(name);
			GameObject go = found != null ? found.gameObject : new GameObject(name);
			// Set on found objects too, so every object along the path ends up on the UI layer.
			go.layer = UI.DefaultLayer;
			if (parent != null)
				go.transform.parent = parent.transform;
			parent = go;
		}
		return parent;
	}

	static T Add<T>(GameObject parent, string path) where T : Component
	{
		return At(parent, path).AddComponent<T>();
	}

	static UITextGO Text(GameObject parent, string path)
	{
		return Add<UITextGO>(parent, path);
	}

	static UITextureGO Image(GameObject parent, string path)
	{
		UITextureGO image = Add<UITextureGO>(parent, path);
		// The default file name is the object's name plus .png; where a test expects another name,
		// that proves the screen replaced it.
		image.filename = image.name + ".png";
		return image;
	}

	static UIButtonGO Button(GameObject parent, string path, string callback = "")
	{
		GameObject go = At(parent, path);
		// The callback string is what the touchable calls on touch; only the credits link passes
		// one, and the other tests call handlers themselves.
		go.AddComponent<UITouchableGO>().Callback = callback;
		UIButtonGO button = go.AddComponent<UIButtonGO>();
		button.BtnUp = button.BtnDown = go.name + ".png";
		return button;
	}

	static UIToggleButtonGO Toggle(GameObject parent, string path)
	{
		GameObject go = At(parent, path);
		go.AddComponent<UITouchableGO>().Callback = "";
		UIToggleButtonGO toggle = go.AddComponent<UIToggleButtonGO>();
		toggle.btnUpUnchecked = toggle.btnUpChecked = toggle.btnDown = go.name + ".png";
		return toggle;
	}

	// A UIArray of count items cloned from the template build makes, as a scene holds it: the template's components off.
	static UIArray List(GameObject parent, string path, int count, Action<GameObject> build)
	{
		GameObject holder = At(parent, path);
		GameObject template = At(holder, "Item");
		template.AddComponent<UIAnchor>();
		build(template);
		Utility.EnableComponentsInChildren(template, false);
		// The holder is inactive while UIArray is added, so Unity defers the component's Awake
		// until reactivation, by which point itemTemplate and itemCount are set.
		holder.active = false;
		UIArray array = holder.AddComponent<UIArray>();
		array.itemTemplate = template;
		array.itemCount = count;
		holder.active = true;
		return array;
	}

	// A list of choices, each a toggle with a title, that a radio panel over them joins.
	static UIArray Choices<T>(GameObject parent, string path, int count) where T : Component
	{
		return List(parent, path, count, item =>
		{
			item.AddComponent<T>();
			Toggle(item, "Toggle");
			Text(item, "Title");
		});
	}

	// An anchored panel that slides between its place and an alternate one.
	static void Sliding(GameObject parent, string path)
	{
		GameObject panel = At(parent, path);
		// An anchor the panel already has is reused instead of doubled; the alternate place is a
		// sibling named from the path plus Out, e.g. LeaderBoard_filtersOut, with an anchor of its
		// own.
		UIAnchor anchor = panel.GetComponent<UIAnchor>() ?? panel.AddComponent<UIAnchor>();
		anchor.AlternateAnchor = At(parent, path + "Out");
		anchor.AlternateAnchor.AddComponent<UIAnchor>();
	}

	// Frames until the state is on top and active, then its screen's fade.
	static void Settle(GameState state)
	{
		RunUntil(() => GameStateManager.Instance.isStateActive(state));
		EngineLoop.Run(0.5f);
	}

	static bool OnStack(GameState state)
	{
		return GameStateManager.Instance.doesStateExistOnStack(state);
	}

	// A main-menu subscreen as the main menu loads it: put under the menu root's SubscreenRoot and inited.
	static T Subscreen<T>(GameObject screen) where T : UISubscreen
	{
		// At(null, ...) makes a fresh MainMenuRoot holding a SubscreenRoot; the menu is handed
		// that MainMenuRoot, the child's parent, as its root.
		MainMenuState.Instance.OnLoadMainMenuRoot(At(null, "MainMenuRoot/SubscreenRoot").transform.parent.gameObject);
		MainMenuState.Instance.OnLoadSubscreen(screen);
		T subscreen = screen.GetComponent<T>();
		// Three further frames run after the subscreen reports it is inited, before the test
		// touches it.
		RunUntil(() => subscreen.IsInited);
		EngineLoop.RunFrames(3);
		return subscreen;
	}

	// The popup (the PopupMenu scene), loaded as the menus load it.
	static void Popup()
	{
		GameObject popup = At(null, "PopupMenu");
		popup.AddComponent<UIPopupScreen>();
		Text(popup, "PopupMenuRoot/Title");
		UIResizer text = Add<UIResizer>(popup, "PopupMenuRoot/Text");
		text.precision = UIPrecision.Pixels;
		text.widthEditor = text.heightEditor = 400f;
		text.gameObject.AddComponent<UIAnchor>();
		text.gameObject.AddComponent<UITextGO>();
		Button(popup, "PopupMenuRoot/Btn1");
		Text(popup, "PopupMenuRoot/Btn1/Title");
		Button(popup, "PopupMenuRoot/Btn2");
		Text(popup, "PopupMenuRoot/Btn2/Title");
		// One frame runs so the new components start before LoadPopupMenu, which runs as a
		// coroutine on PopupState; the wait ends once its screen is inited.
		EngineLoop.Step();
		PopupState.Instance.StartCoroutine(PopupState.Instance.LoadPopupMenu());
		RunUntil(() => PopupState.Instance.PopupScreen.IsInited);
	}

	string Opened()
	{
		string log = m_Log.ToString();
		// Only the last OpenURL line counts, so each check sees the most recently opened page; the
		// URL is the rest of that line, trimmed, and null means nothing was opened in this test.
		int at = log.LastIndexOf("Application.OpenURL: ");
		return at < 0 ? null : log.Substring(at + "Application.OpenURL: ".Length).Split('\n')[0].Trim();
	}

	// The root URL of a free port on 127.0.0.1.
	static string FreeRoot()
	{
		// Port 0 lets the system pick a free port; the probe is stopped at once so HttpListener
		// can bind it. HttpListener prefixes must end in a slash.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "http://127.0.0.1:" + port + "/";
	}

	// A server at root that answers each path with its body, and others with 404.
	static HttpListener Serve(string root, params (string path, string type, byte[] body)[] pages)
	{
		HttpListener server = new HttpListener();
		server.Prefixes.Add(root);
		server.Start();
		// answer is declared before it is assigned so the lambda can pass itself to
		// BeginGetContext and keep accepting.
		AsyncCallback answer = null;
		answer = result =>
		{
			HttpListenerContext context;
			// EndGetContext throws once the listener is closed by the caller's using block;
			// returning then ends the accept loop.
			try { context = server.EndGetContext(result); }
			catch (Exception) { return; }
			// Re-armed before this reply is written, so the next request can be accepted while
			// this one is answered.
			server.BeginGetContext(answer, null);
			(string path, string type, byte[] body) page = pages.FirstOrDefault(p => p.path == context.Request.Url.AbsolutePath);
			if (page.body == null)
				context.Response.StatusCode = 404;
			else
			{
				context.Response.ContentType = page.type;
				context.Response.OutputStream.Write(page.body, 0, page.body.Length);
			}
			context.Response.Close();
		};
		server.BeginGetContext(answer, null);
		return server;
	}

	[Fact]
	public void ACreditsLinkOpensItsPageAndGrantsXPAndATweetShowsItsCountAndIsPosted()
	{
		GameObject credits = At(null, "CreditsMenu");
		credits.AddComponent<UICreditsScreen>();
		// The link's callback string carries the page's address as its argument; the test calls
		// OpenURL on the link's button directly instead of tapping it.
		UIButtonGO link = Button(credits, "CreditsMenuRoot/TeamLink", "UICreditsScreen.OpenURL(http://www.example.com/team)");
		CreditsState.PushMe(null);
		Settle(CreditsState.Instance);

		UICreditsScreen.OpenURL(link.btn);
		Assert.Equal("http://www.example.com/team", Opened());
		// Opening the link logs its URL and grants 2 XP.
		Assert.Equal(2, ScoreManager.Instance.GetXP());
		CreditsState.PopMe(null);
		RunUntil(() => !OnStack(CreditsState.Instance));

		TweetState.tweetText = "I scored 120 points!";
		GameObject tweet = At(null, "TweetMenu");
		tweet.AddComponent<UITweetScreen>();
		Text(tweet, "PanelTitle");
		UITextGO text = Text(tweet, "TweetMenuRoot/TweetTextBox/TweetText");
		UITextGO count = Text(tweet, "TweetMenuRoot/CharCount");
		// A frame runs so the tweet screen's components start before the state is pushed.
		EngineLoop.Step();
		TweetState.PushMe(null);
		Settle(TweetState.Instance);
		Assert.Equal("I scored 120 points!", text.text);
		// The count is the text's length over 140: the tweet has 20 characters, and after
		// appending " Beat that." the next frame shows 31.
		Assert.Equal("20/140", count.text);
		text.text += " Beat that.";
		EngineLoop.Step();
		Assert.Equal("31/140", count.uitextI.text);

		// the first send signs in to Twitter, the next posts and closes
		TweetState.onTouchSend(null);
		Assert.True(PluginManager.isLoggedInSN(PluginManager.eSNType.TWITTER));
		Assert.Empty(SocialNetwork.Posts);
		TweetState.onTouchSend(null);
		// Exactly one post is made, by the second send, and it carries the edited text.
		Assert.Equal("TWITTER:I scored 120 points! Beat that.", SocialNetwork.Posts.Single().network + ":" + SocialNetwork.Posts.Single().message);
		RunUntil(() => !OnStack(TweetState.Instance));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheLevelPackScreenShowsThePackAndOKLeavesItUnpaid()
	{
		// The popup is built first because OK on a level pack answers with it.
		Popup();
		GameObject menu = At(null, "StorePurchaseMenu");
		UIStorePurchaseScreen screen = menu.AddComponent<UIStorePurchaseScreen>();
		menu.AddComponent<UITextureGO>().filename = "panel.png";
		UITextGO title = Text(menu, "Title");
		UITextureGO image = Image(menu, "StorePurchaseMenuRoot/Img");
		UITextGO desc = Text(menu, "StorePurchaseMenuRoot/Img/DescBox/Desc");
		Button(menu, "StorePurchaseMenuRoot/OK");
		Button(menu, "StorePurchaseMenuRoot/Cancel");
		Button(menu, "StorePurchaseMenuRoot/Restore");
		Add<UIElementGO>(menu, "StorePurchaseMenuRoot/BackButton");
		EngineLoop.Step();

		StorePurchaseState.purchaseID = "BS_LEVEL_PACK_1";
		StorePurchaseState.PushMe(null);
		Settle(StorePurchaseState.Instance);
		// The screen fills title, description and image from purchaseID; the image file is the ID
		// with _IMG added, and RestoreBtn is left unset here.
		Assert.Equal("Balcony Shot level pack", title.text);
		Assert.Equal(StringManager.Get("BS_LEVEL_PACK_1_DESC"), desc.text);
		Assert.Equal("BS_LEVEL_PACK_1_IMG.png", image.filename);
		Assert.True(screen.RestoreBtn == null);

		// OK swaps the store screen for the popup with the NoWebPurchasesDesc text and buys
		// nothing: the pack stays unbought and its Munich mode unavailable.
		StorePurchaseState.Instance.onTouchOK(null);
		Settle(PopupState.Instance);
		Assert.False(OnStack(StorePurchaseState.Instance));
		Assert.Equal(StringManager.Get("NoWebPurchasesDesc"), PopupState.Instance.PopupScreen.PopupText.text);
		Assert.False(StoreManager.Instance.productBought("BS_LEVEL_PACK_1"));
		Assert.False(PluginManager.Instance.isGameModeAvailable("BS_Munich", "balconyshot"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// A Balcony Shot game's stats as the game sets them when play begins.
	static void PlayBalconyShot(ScoreManager scores, string level, int points)
	{
		scores.StartGame(BalconyShot.GameName, level);
		foreach (string reward in Enum.GetNames(typeof(BalconyShot.Reward)))
			scores.SetStat(reward, 0);
		scores.SetStat("Best Streak", 1);
		scores.AddPoints(points);
	}

	[Fact]
	public void PointsXPRanksAchievementsMedalsAndHighScoresAreReadBackAfterARestart()
	{
		ScoreManager scores = ScoreManager.Instance;
		PlayBalconyShot(scores, "Amsterdam", 120);
		scores.AwardAchievement(PluginManager.eAchievement.SkilledShooter);
		scores.AwardAchievement(PluginManager.eAchievement.MasterShooter);
		scores.AwardMedal(GameBase.MedalLevel.GOLD);
		scores.EndGame();
		// Ending the game hands back the two awarded achievements and the rank reached.
		Assert.Equal(new[] { "SkilledShooter", "MasterShooter" }, scores.ConsumeNewAchievements());
		Assert.Equal("RANK_STRETCHING", scores.GetNewRank());

		// a restart: the objects and their singletons gone, PlayerPrefs read again from their file
		EngineLoop.Reset();
		// With the data path pointed elsewhere there is no XP key, which shows PlayerPrefs are
		// read from the file under the data path; setting it back lets the new ScoreManager read
		// the saved values.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(m_DataPath, "elsewhere"));
		Assert.False(PlayerPrefs.HasKey("XP"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_DataPath);
		ScoreManager again = ScoreManager.Instance;
		Assert.NotSame(scores, again);
		// 26 XP sits in the RANK_STRETCHING rank, whose next threshold is 75; the user page test
		// shows the same 75 at 30 XP.
		Assert.Equal(1 + 5 + 15 + 5, again.GetXP());
		Assert.Equal("RANK_STRETCHING", again.GetRankTitle());
		Assert.Equal(75, again.GetNextXPThreshold());
		// The Amsterdam game is recorded under BALCONY_SHOT_STAGE_2; STAGE_1, never played,
		// reports -1 as its high score.
		Assert.Equal(GameBase.MedalLevel.GOLD, again.GetMedalFor(PluginManager.eScoreMode.BALCONY_SHOT_STAGE_2));
		Assert.Equal(1, again.GetMedalCount(BalconyShot.GameName, GameBase.MedalLevel.GOLD));
		Assert.Equal(120, again.GetHighScore(PluginManager.eScoreMode.BALCONY_SHOT_STAGE_2));
		Assert.Equal(-1, again.GetHighScore(PluginManager.eScoreMode.BALCONY_SHOT_STAGE_1));
		Assert.Equal(new[] { true, true, false }, again.GetAchievements(ScoreManager.GameType.BalconyShot).Take(3).Select(a => a.achieved));
		Assert.Equal(20, again.GetScore(ScoreManager.GameType.BalconyShot));
		int best, rank, size;
		// The game's best score was also submitted to that stage's leaderboard.
		Assert.True(Leaderboard.GetRank((int)PluginManager.eScoreMode.BALCONY_SHOT_STAGE_2, out best, out rank, out size));
		Assert.Equal(120, best);

		// a better score later is a new high score, from the old one
		PlayBalconyShot(again, "Amsterdam", 150);
		again.EndGame();
		// 150 beats the stored 120, so it counts as a new high score and 120 is kept as the old
		// one.
		Assert.True(again.HasNewHighScore());
		Assert.Equal(120, again.GetOldHighScore());
		Assert.Equal(150, again.GetHighScore(PluginManager.eScoreMode.BALCONY_SHOT_STAGE_2));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheAchievementsPageShowsEachGamesAchievementsThreeAPageAchievedFirst()
	{
		// HighShooter shows on the first game's list and SkilledJuggler on the second game's.
		ScoreManager.Instance.AwardAchievement(PluginManager.eAchievement.HighShooter);
		ScoreManager.Instance.AwardAchievement(PluginManager.eAchievement.SkilledJuggler);
		GameObject page = At(null, "Achievements");
		UIArray list = List(page, "AchievementsList", 3, item =>
		{
			item.AddComponent<UIAchievementItem>();
			Image(item, "Icon");
			Text(item, "Points");
			Text(item, "Text");
		});
		UIElementGO up = Add<UIElementGO>(page, "AchievementsList/PageUp"), down = Add<UIElementGO>(page, "AchievementsList/PageDown");
		UIArray modes = Choices<UIGameModeSelection>(page, "Gamemode_Selection", 2);
		UIAchievements screen = Subscreen<UIAchievements>(page);
		AchievementPageState.PushMe(null);
		Settle(AchievementPageState.Instance);

		// A row reads as its points and the first line of its text; unachieved rows show -- for
		// points.
		Func<int, string> row = i => Shows(list.items[i], "Points") + " " + Shows(list.items[i], "Text").Split('\n')[0];
		// The achieved HighShooter comes first, ahead of the unachieved ones.
		Assert.Equal(new[] { "10 High Shooter", "-- Skilled Shooter", "-- Master Shooter" }, Enumerable.Range(0, 3).Select(row));
		Assert.Equal("HighShooter.png", list.items[0].transform.Find("Icon").GetComponent<UITextureGO>().filename);
		// On the first page only paging down is offered.
		Assert.True(up.hidden);
		Assert.False(down.hidden);

		// Five page-downs leave the list on its last page, where down is hidden and up shown.
		for (int i = 0; i < 5; i++)
			screen.OnClickPageDown(null);
		Assert.Equal(new[] { "-- Penthouse Crew", "-- Silver Standard", "-- Gold Standard" }, Enumerable.Range(0, 3).Select(row));
		Assert.True(down.hidden);
		Assert.False(up.hidden);

		// Choosing the second game shows its list from the first page, with its achieved
		// SkilledJuggler on top.
		modes.GetComponent<UIRadioPanel>().ChangeCurrentRadioBtn(1, false);
		Assert.Equal("5 Skilled Juggler", row(0));
		Assert.True(up.hidden);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheUserPageShowsThePlayerAndItsLinksPostOrOpenAPage()
	{
		// Signed in to Facebook, so the name shown is the network's and the Facebook link reads
		// Post; 30 XP is the Stretcher rank.
		PluginManager.loginSN(PluginManager.eSNType.FACEBOOK, null);
		ScoreManager.Instance.GrantXP(30, "test");
		GameObject account = At(null, "UserAccount");
		UITextGO name = Text(account, "UserName"), country = Text(account, "UserCountry"), rank = Text(account, "Rank");
		Text(account, "UserEmail");
		Text(account, "PanelTitle");
		Image(account, "UserProfilePic");
		Image(account, "XPInfo");
		UITextureGO rankPic = Image(account, "RankPic");
		UIProgressBarGO bar = Add<UIProgressBarGO>(account, "XPBar");
		bar.filename = "XPBar.png";
		UITextGO xp = Text(account, "Experience");
		xp.gameObject.AddComponent<UIAnchor>();
		UITextGO facebook = Text(account, "UserAccountRoot/IconDock/FacebookLink/Label");
		UIUserAccount screen = Subscreen<UIUserAccount>(account);
		UserPageState.PushMe(null);
		Settle(UserPageState.Instance);

		Assert.Equal(SocialNetwork.LocalUserName, name.text);
		Assert.Equal(DeviceLocation.CountryName, country.text);
		Assert.Equal("Post", facebook.text);
		Assert.Equal("Stretcher", rank.text);
		Assert.Equal("RANK_STRETCHING.png", rankPic.filename);
		// The XP text and bar are read only after five seconds of engine time; 30 of the 75 needed
		// fills the bar to 0.4.
		EngineLoop.Run(5f);
		Assert.Equal("30/75 XP", xp.text);
		Assert.Equal(0.4f, bar.fillValue, 3);

		// XP gained while the page is open shows at once
		ScoreManager.Instance.GrantXP(50, "test");
		// The rank title changes as soon as XP is granted: 80 XP is Walker, whose next threshold
		// is 150.
		Assert.Equal("Walker", rank.text);
		EngineLoop.Run(5f);
		Assert.Equal("80/150 XP", xp.text);
		ScoreManager.Instance.GrantXP(1500, "test");
		EngineLoop.Run(5f);
		// At 1580 XP, Star Athlete, the text shows no target and the bar is full.
		Assert.Equal(new[] { "Star Athlete", "1580 XP" }, new[] { rank.text, xp.text });
		Assert.Equal(1f, bar.fillValue, 3);

		// Both links post, and each post carries the same post to facebook msg text, Twitter's
		// included.
		screen.FacebookLink(null);
		screen.TwitterLink(null);
		Assert.Equal(new[] { "FACEBOOK", "TWITTER" }, SocialNetwork.Posts.Select(p => p.network));
		Assert.All(SocialNetwork.Posts, p => Assert.Equal(StringManager.Get("post to facebook msg"), p.message));

		Popup();
		// More games opens a popup; its second button opens the game gallery page and closes the
		// popup.
		screen.MoreGamesLink(null);
		Settle(PopupState.Instance);
		Assert.Equal(StringManager.Get("MoreGamesPopupTextWeb"), PopupState.Instance.PopupScreen.PopupText.text);
		PopupState.Instance.onTouchButton2(null);
		Assert.Equal("http://www.games.example/game-gallery", Opened());
		RunUntil(() => !OnStack(PopupState.Instance));
		UserPageState.PopMe(null);
		RunUntil(() => !OnStack(UserPageState.Instance));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// The LeaderBoard scene: the rows, the paging buttons, the sliding filter and level panels and the buttons that open them.
	static UIArray LeaderboardScene(int rows)
	{
		GameObject board = At(null, "LeaderBoard");
		board.AddComponent<UIElementGO>();
		Add<UIElementGO>(board, "LeaderBoardPanel/LoadingTxt");
		Add<UIElementGO>(board, "NoNetwork");
		Add<UIElementGO>(board, "EmptyMsg");
		foreach (string page in new[] { "TopPage", "PageUp", "MidPage", "PageDown", "BtmPage" })
			Button(board, page);
		foreach (string opener in new[] { "LeaderBoard_SelectionBtn", "LeaderBoard_LeftFilterBtn", "LeaderBoard_RightFilterBtn" })
		{
			Button(board, opener);
			// Each opener button gets a Title text, which the screen sets to the chosen filter or
			// level.
			Text(board, opener + "/Title");
		}
		// Both filter lists sit under one sliding LeaderBoard_filters panel, which Sliding makes
		// first so the lists reuse it.
		Sliding(board, "LeaderBoard_filters");
		Choices<UILeaderboardFilter>(board, "LeaderBoard_filters/LeaderBoard_left_filters", 3);
		Choices<UILeaderboardFilter>(board, "LeaderBoard_filters/LeaderBoard_right_filters", 3);
		Sliding(board, "LeaderBoard_Selection");
		Choices<UILeaderboardSelection>(board, "LeaderBoard_Selection", 5);
		Choices<UIGameModeSelection>(board, "Gamemode_Selection", 2);
		// The returned rows' parent is the board, which the tests reach through it.
		return List(board, "LeaderBoard_list", rows, item =>
		{
			item.AddComponent<UILeaderboardItem>();
			Text(item, "Position");
			Text(item, "Name");
			Text(item, "Score");
			Image(item, "Rank");
		});
	}

	// The text shown at path under root, "-" when hidden.
	static string Shows(GameObject root, string path)
	{
		UITextGO text = root.transform.Find(path).GetComponent<UITextGO>();
		// Hidden texts read as -, so a row's empty slots compare as plain text.
		return text.GetComponent<UIElementGO>().hidden ? "-" : text.text;
	}

	// A leaderboard row: "*" when it is the player's, its position, name and score; "-" when empty.
	static string Row(GameObject item)
	{
		string row = Shows(item, "Position") + " " + Shows(item, "Name") + " " + Shows(item, "Score");
		// A row with all three parts hidden is an empty slot, written as a single -.
		return row == "- - -" ? "-" : (item.GetComponent<UILeaderboardItem>().highlighted ? "*" : "") + row;
	}

	static bool Shown(GameObject root, string name)
	{
		return !root.FindChildByName(name).GetComponent<UIElementGO>().hidden;
	}

	[Fact]
	public void TheLeaderboardPagesThroughTheSubmittedScoresWithThePlayersRowHighlightedByFilterGameAndLevel()
	{
		PluginManager.loginSN(PluginManager.eSNType.FACEBOOK, null);
		// Board 0 holds six scores, ranked ann 900 (dated ten days back), bob 800, cid 700, the
		// player's 650 fourth, dan 600, eve 500; board 102 holds only dan's 300.
		Leaderboard.Submit(0, "ann", 900, "ann", DateTime.UtcNow.AddDays(-10));
		foreach (var (player, score) in new[] { ("bob", 800), ("cid", 700), ("dan", 600), ("eve", 500) })
			Leaderboard.Submit(0, player, score);
		PluginManager.Instance.submitScore(650, 0, PluginManager.eScoreNameType.FACEBOOK_ID);
		Leaderboard.Submit(102, "dan", 300);
		UIArray list = LeaderboardScene(3);
		GameObject board = list.transform.parent.gameObject;
		UILeaderboard screen = Subscreen<UILeaderboard>(board);
		LeaderboardState.PushMe(null);
		Settle(LeaderboardState.Instance);
		Func<string[]> rows = () => list.items.Select(Row).ToArray();

		// all time, everyone: the player's row below the page's
		Assert.Equal(new[] { "1 ann 900", "2 bob 800", "*4 Local Player 650" }, rows());
		// On the first page top and page up are hidden; middle, page down and bottom are shown.
		Assert.Equal(new[] { false, false, true, true, true }, new[] { "TopPage", "PageUp", "MidPage", "PageDown", "BtmPage" }.Select(b => Shown(board, b)));
		screen.OnClickPageDown(null);
		Assert.Equal(new[] { "3 cid 700", "*4 Local Player 650", "5 dan 600" }, rows());
		// The last page shows eve, sixth; the player's row, ranked above it, comes first and one
		// slot stays empty.
		screen.OnClickBtmPage(null);
		Assert.Equal(new[] { "*4 Local Player 650", "6 eve 500", "-" }, rows());
		Assert.Equal(new[] { true, true, true, false, false }, new[] { "TopPage", "PageUp", "MidPage", "PageDown", "BtmPage" }.Select(b => Shown(board, b)));
		screen.OnClickTopPage(null);
		// From the top, the middle page is positions 3 to 5, with the player's row in the middle.
		screen.OnClickMidPage(null);
		Assert.Equal(new[] { "3 cid 700", "*4 Local Player 650", "5 dan 600" }, rows());

		// this week's scores, then this week's of the player's friends
		UIRadioPanel time = board.FindChildByName("LeaderBoard_left_filters").GetComponent<UIRadioPanel>();
		UIRadioPanel whose = board.FindChildByName("LeaderBoard_right_filters").GetComponent<UIRadioPanel>();
		// Index 1 is This Week: ann's old score drops out, so bob ranks first and the player
		// third.
		time.ChangeCurrentRadioBtn(1, false);
		Assert.Equal(new[] { "1 bob 800", "2 cid 700", "*3 Local Player 650" }, rows());
		Assert.Equal("This Week", Shows(board, "LeaderBoard_LeftFilterBtn/Title"));
		// dan is made a friend before the switch; Friends keeps this week's scores of the player
		// and dan.
		SocialNetwork.Friends.Add("dan");
		whose.ChangeCurrentRadioBtn(2, false);
		Assert.Equal(new[] { "*1 Local Player 650", "2 dan 600", "-" }, rows());
		Assert.Equal("Friends", Shows(board, "LeaderBoard_RightFilterBtn/Title"));

		// Street Style's levels: Argentina's board is empty, Turkey's has the friend's score
		board.FindChildByName("Gamemode_Selection").GetComponent<UIRadioPanel>().ChangeCurrentRadioBtn(1, false);
		Assert.Equal("Argentina", Shows(board, "LeaderBoard_SelectionBtn/Title"));
		Assert.Equal(new[] { "-", "-", "-" }, rows());
		Assert.True(Shown(board, "EmptyMsg"));
		// Index 2 is Turkey, whose board 102 holds dan's 300.
		board.FindChildByName("LeaderBoard_Selection").GetComponent<UIRadioPanel>().ChangeCurrentRadioBtn(2, false);
		Assert.Equal("Turkey", Shows(board, "LeaderBoard_SelectionBtn/Title"));
		Assert.Equal(new[] { "1 dan 300", "-", "-" }, rows());
		Assert.False(Shown(board, "EmptyMsg"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// A touch down and up in the middle of a touchable.
	static void Tap(ITouchable touchable)
	{
		// The touch frame's y runs from the other screen edge than Input's, so it is flipped
		// against the screen height; a frame after both down and up lets the touch be seen.
		Vector2 middle = touchable.touchFrame.center;
		Input.TouchDown(0, new Vector2(middle.x, Screen.height - middle.y));
		EngineLoop.Step();
		Input.TouchUp(0);
		EngineLoop.Step();
	}

	// The news feed's bar (the NewsFeedBar scene) and its article page, as the main menu loads and then enables them.
	static RSSNewsFeed NewsFeedBar()
	{
		GameObject bar = At(null, "NewsFeedBar/NewsFeedTickerBar");
		bar.AddComponent<UIAnchor>();
		bar.AddComponent<UIElementGO>();
		RSSNewsFeed feed = bar.AddComponent<RSSNewsFeed>();
		At(bar, "NewsFeedIcon");
		Text(bar, "NewsFeedScrollingTxt");
		GameObject page = At(null, "NewsFeedPage");
		Text(page, "NewsFeedTitle").gameObject.AddComponent<UIAnchor>();
		Text(page, "NewsFeedText").gameObject.AddComponent<UIAnchor>();
		Image(page, "NewsFeedImageBdr");
		Image(page, "NewsFeedImageBdr/NewsFeedImage");
		Add<UIElementGO>(page, "NoNetwork");
		// The menu is handed the NewsFeedBar root, the bar's parent, and given three frames before
		// the feed is enabled.
		MainMenuState.Instance.OnLoadNewsFeedBar(bar.transform.parent.gameObject);
		EngineLoop.RunFrames(3);
		feed.enabled = true;
		return feed;
	}

	static string EventXml(string location, string name, string level, int fromDays, int toDays)
	{
		// Dates are whole days from today in UTC, at noon; Soon falls three days before the start.
		// InternalName is the name without spaces, e.g. Cup Final gives CupFinal, which the terms
		// test reads back in a key. Every event has ID 150.
		Func<int, string> day = days => "<Date>" + DateTime.UtcNow.Date.AddDays(days).ToString("yyyy-MM-dd") + "</Date><Time>12:00:00</Time>";
		return "<SpecialEvent Name=\"" + name + "\" Level=\"" + level + "\" ID=\"150\"><Location>" + location + "</Location><InternalName>" + name.Replace(" ", "")
			+ "</InternalName><TandC>http://www.example.com/terms</TandC><Start>" + day(fromDays) + "</Start><End>" + day(toDays) + "</End><Soon>" + day(fromDays - 3) + "</Soon></SpecialEvent>";
	}

	[Fact]
	public void TheSpecialEventIsReadFromTheServerItsTermsAcceptedItsStatusShownAndThePlayerRegistered()
	{
		PluginManager.loginSN(PluginManager.eSNType.FACEBOOK, null);
		// Paris Cup is in FR and Old Cup ended two days ago; Cup Final, in the US and running from
		// yesterday to two days ahead, is the one the manager takes.
		byte[] list = Encoding.UTF8.GetBytes("<SpecialEvents>" + EventXml("FR", "Paris Cup", "Balcony Shot Brazil", -1, 2) + EventXml("US", "Old Cup", "Balcony Shot Brazil", -9, -2)
			+ EventXml("US", "Cup Final", "Balcony Shot Munich", -1, 2) + "</SpecialEvents>");
		string root = FreeRoot();
		using (Serve(root, ("/events.xml", "text/xml", list)))
		{
			Environment.SetEnvironmentVariable("EVENT_URL", root + "events.xml");
			Environment.SetEnvironmentVariable("FEED_URL", root + "feed.xml?");
			SpecialEventManager.Instance.eventURL = StringManager.Get("EVENT_URL");
			SpecialEventManager.Instance.Load();
			// The server is only needed until the list is read, and it closes at the end of the
			// block.
			RunUntilServed(() => SpecialEventManager.Instance.isInited);
		}
		SpecialEventManager events = SpecialEventManager.Instance;
		Assert.Equal("Cup Final", events.eventName);
		Assert.Equal((PluginManager.eScoreMode)150, events.eventID);
		Assert.True(events.SpecialEventOnNow);
		RSSNewsFeed feed = NewsFeedBar();

		// the terms: OK does nothing until they are accepted, then the level pack the level needs is not bought
		GameObject terms = At(null, "SpecialEventTermsMenu");
		terms.AddComponent<UISpecialEventTermsScreen>();
		UITextGO title = Text(terms, "PanelTitle"), when = Text(terms, "SpecialEventTermsMenuRoot/InfoSection/When");
		UITextGO what = Text(terms, "SpecialEventTermsMenuRoot/InfoSection/What"), where = Text(terms, "SpecialEventTermsMenuRoot/InfoSection/Where");
		UIToggleButtonGO accept = Toggle(terms, "SpecialEventTermsMenuRoot/TermsAgreeCheckbox");
		UIButtonGO ok = Button(terms, "SpecialEventTermsMenuRoot/Buttons/OKBtn");
		Button(terms, "SpecialEventTermsMenuRoot/Buttons/CancelBtn");
		Text(terms, "SpecialEventTermsMenuRoot/Buttons/CancelBtn/Txt");
		At(terms, "SpecialEventTermsMenuRoot").transform.position = new Vector3(300f, -300f, 0f);
		At(terms, "SpecialEventTermsMenuRoot/Buttons").transform.position = new Vector3(700f, -300f, 0f);
		// MenuTests.StorePurchaseMenu builds the store screen that accepting hands over to.
		MenuTests.StorePurchaseMenu();
		EngineLoop.Step();
		SpecialEventTermsState.PushMe(null);
		Settle(SpecialEventTermsState.Instance);
		// Dates show in local time as month and day in the en-US culture, with start and end
		// joined by a dash.
		Func<DateTime, string> date = d => d.ToLocalTime().ToString("MMM d", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
		Assert.Equal(new[] { "Cup Final", "Balcony Shot", "Munich", date(events.eventStartTime) + " - " + date(events.eventEndTime) }, new[] { title, what, where, when }.Select(t => t.text));
		Assert.False(ok.GetComponent<UIElementGO>().enabled);
		// OK starts disabled, and pressing it before the checkbox is tapped does not accept.
		SpecialEventTermsState.OnOKBtn(ok.btn);
		Assert.False(events.UserAccepted);
		// A real tap on the checkbox, through Input, is what enables OK.
		Tap(accept.btn);
		Assert.True(ok.GetComponent<UIElementGO>().enabled);
		SpecialEventTermsState.OnOKBtn(ok.btn);
		// Accepting stores T under a key built from the internal name and grants 25 XP; since the
		// Munich level needs an unbought pack, that is logged and the store screen opens over the
		// terms, which stay on the stack.
		Assert.True(events.UserAccepted);
		Assert.Equal("T", "UserHasAccepted-CupFinal".Load());
		Assert.Equal(25, ScoreManager.Instance.GetXP());
		Assert.True(OnStack(SpecialEventTermsState.Instance));
		Assert.Contains("needs the level pack BS_LEVEL_PACK_1", m_Log.ToString());
		Settle(StorePurchaseState.Instance);
		Assert.Equal("Balcony Shot level pack", StorePurchaseState.StorePurchaseScreen.Title.text);
		// Cancelling the purchase returns to the terms; their own cancel then closes them.
		StorePurchaseState.Instance.onTouchCancel(null);
		Settle(SpecialEventTermsState.Instance);
		SpecialEventTermsState.OnCancelBtn(null);
		RunUntil(() => !OnStack(SpecialEventTermsState.Instance));

		// a game played in the event: its score is the best and the last attempt
		GameBase.specialEventMode = true;
		// In special-event mode this game's 300 is both the best and the last attempt, and the
		// player, not yet registered, is offered Register.
		PlayBalconyShot(ScoreManager.Instance, "Munich", 300);
		ScoreManager.Instance.EndGame();
		GameObject status = At(null, "SpecialEventStatusMenu");
		status.AddComponent<UISpecialEventStatusScreen>();
		Text(status, "PanelTitle");
		Button(status, "SpecialEventStatusMenuRoot/PlayAgain");
		Button(status, "SpecialEventStatusMenuRoot/RegisterStatus");
		UITextGO best = Text(status, "SpecialEventStatusMenuRoot/BestAttempt"), last = Text(status, "SpecialEventStatusMenuRoot/LastAttempt");
		foreach (string info in new[] { "Dates", "What", "Where" })
			Text(status, "SpecialEventStatusMenuRoot/InfoSection/" + info);
		EngineLoop.Step();
		SpecialEventStatusState.PushMe(null);
		Settle(SpecialEventStatusState.Instance);
		Assert.Equal(new[] { "300", "300" }, new[] { best.text, last.text });
		Assert.True(Shown(status, "RegisterStatus"));
		// The news feed bar is hidden while the status screen is up.
		Assert.False(feed.isVisible);

		// registering needs a name and a valid e-mail; the best score then goes to the event's board under the e-mail
		GameObject register = At(null, "SpecialEventRegisterMenu");
		register.AddComponent<UISpecialEventRegisterScreen>();
		UITextGO name = Text(register, "SpecialEventRegisterMenuRoot/Fields/NameField/Txt"), email = Text(register, "SpecialEventRegisterMenuRoot/Fields/EmailField/Txt");
		Toggle(register, "SpecialEventRegisterMenuRoot/ContactAgreeCheckbox");
		UIButtonGO send = Button(register, "SpecialEventRegisterMenuRoot/Buttons/OKBtn");
		Button(register, "SpecialEventRegisterMenuRoot/Buttons/LaterBtn");
		Add<UIElementGO>(register, "SpecialEventRegisterMenuRoot/FacebookLink");
		EngineLoop.Step();
		SpecialEventStatusState.OnRegisterStateBtn(null);
		Settle(SpecialEventRegisterState.Instance);
		// The name field starts with the network's name; the first address, lacking a domain
		// suffix, keeps send off, and the second enables it.
		Assert.Equal(SocialNetwork.LocalUserName, name.text);
		Assert.False(send.GetComponent<UIElementGO>().enabled);
		email.text = "me@example";
		EngineLoop.Step();
		Assert.False(send.GetComponent<UIElementGO>().enabled);
		email.text = "me@example.com";
		EngineLoop.Step();
		Assert.True(send.GetComponent<UIElementGO>().enabled);
		// Sending returns to the status screen, now registered with Register hidden; the best
		// score is on board 150 with the e-mail as its name.
		SpecialEventRegisterState.OnOKBtn(send.btn);
		Settle(SpecialEventStatusState.Instance);
		Assert.True(events.UserRegistered);
		Assert.False(Shown(status, "RegisterStatus"));
		Leaderboard.Entry entry = Leaderboard.Ranked(150, 0, null, null).Single();
		Assert.Equal(new object[] { "me@example.com", 300 }, new object[] { entry.name, entry.score });
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheNewsFeedIsReadFromTheServerItsTickerScrollsTheTitlesAndAnArticleOpensWithItsImage()
	{
		string root = FreeRoot();
		// a 320x200 PNG's header
		byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 1, 64, 0, 0, 0, 200 };
		// Three items: a long title whose description holds an escaped ampersand and an image on
		// this server, one with a blank title and empty description, and New levels.
		string rss = "<rss><channel><item><title>Street Style championship opens in Berlin this weekend</title><description><![CDATA[<p>The best freestylers &amp; their tricks.</p>"
			+ "<p><img src=\"" + root + "photo.png\" /></p>]]></description><link>http://www.example.com/news/1</link></item><item><title> </title><description><![CDATA[]]></description>"
			+ "<link>http://www.example.com/news/0</link></item><item><title>New levels</title>"
			+ "<description><![CDATA[<p>Three more cities.</p>]]></description><link>http://www.example.com/news/2</link></item></channel></rss>";
		Environment.SetEnvironmentVariable("FEED_URL", root + "feed.xml?");
		using (Serve(root, ("/feed.xml", "text/xml", Encoding.UTF8.GetBytes(rss)), ("/photo.png", "image/png", png)))
		{
			RSSNewsFeed feed = NewsFeedBar();
			UITextGO ticker = GameObject.Find("NewsFeedScrollingTxt").GetComponent<UITextGO>();
			// The ticker shortens the long title and ends it with three dots.
			RunUntilServed(() => ticker.text == "Street Style championship...");
			float enter = ticker.uitextI.position.x;
			EngineLoop.Run(2f);
			// Two seconds later it has scrolled left by between 100 and 2000 units.
			Assert.InRange(ticker.uitextI.position.x, enter - 2000f, enter - 100f);

			// the article of the title shown, with its picture
			feed.OnClickScrollingTxt(null);
			Settle(NewsFeedState.Instance);
			GameObject page = GameObject.Find("NewsFeedPage");
			Assert.Equal("Street Style championship opens in Berlin this weekend", Shows(page, "NewsFeedTitle"));
			// The description's HTML tags are stripped and its entity decoded.
			Assert.Equal("The best freestylers & their tricks.", Shows(page, "NewsFeedText").Trim());
			UITextureGO image = page.FindChildByName("NewsFeedImage").GetComponent<UITextureGO>();
			// The picture is fetched from the server and set as RSSImage, with its border shown.
			RunUntilServed(() => image.filename == "RSSImage");
			Assert.False(page.FindChildByName("NewsFeedImageBdr").GetComponent<UIElementGO>().hidden);
			// Clicking the title opens the article's link; the XP total is then 3.
			feed.OnClickNewsFeedTitle(null);
			Assert.Equal("http://www.example.com/news/1", Opened());
			Assert.Equal(1 + 2, ScoreManager.Instance.GetXP());
			feed.OnClickBack(null);
			RunUntil(() => !OnStack(NewsFeedState.Instance));

			// Back on the bar, the ticker reaches the third item's title within six more seconds.
			RunUntil(() => ticker.text == "New levels", 6f);
		}
		Assert.Empty(EngineLoop.Exceptions);
	}

	// a feed of one item with this title, served on a free port, while the device is offline
	static HttpListener ServeOneItemFeedOffline(string title)
	{
		string root = FreeRoot();
		string rss = "<rss><channel><item><title>" + title + "</title><description><![CDATA[<p>Three more cities.</p>]]></description><link>http://www.example.com/news/2</link></item></channel></rss>";
		Environment.SetEnvironmentVariable("FEED_URL", root + "feed.xml?");
		HttpListener server = Serve(root, ("/feed.xml", "text/xml", Encoding.UTF8.GetBytes(rss)));
		// Offline is set after the server is up, so the feed cannot load until a test clears the
		// flag.
		Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", "1");
		return server;
	}

	[Fact]
	public void TheTickerOpensItsPageBeforeTheFeedIsThereAndGoesOnOverAFeedWithNoTitle()
	{
		using (ServeOneItemFeedOffline(" "))
		{
			RSSNewsFeed feed = NewsFeedBar();
			// Clicking the ticker before any feed has loaded still opens the news page and grants
			// 1 XP.
			feed.OnClickScrollingTxt(null);
			Settle(NewsFeedState.Instance);
			Assert.Equal(1, ScoreManager.Instance.GetXP());
			feed.OnClickBack(null);
			RunUntil(() => !OnStack(NewsFeedState.Instance));

			Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", null);
			// Once online the feed loads, and its blank title reads back as null.
			RunUntilServed(() => RSSNewsFeed.m_RSS != null && RSSNewsFeed.m_RSS.isLoaded());
			EngineLoop.Run(1f);
			Assert.Null(RSSNewsFeed.m_RSS.GetTitle());
		}
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheLeaderboardTellsWhenTheNetworkIsDownAndRefreshesWhenItIsBack()
	{
		Leaderboard.Submit(0, "ann", 900);
		UIArray list = LeaderboardScene(3);
		GameObject board = list.transform.parent.gameObject;
		Subscreen<UILeaderboard>(board);
		// Offline is set after the scene is loaded but before the state is pushed, so the first
		// load fails: NoNetwork shows instead of the loading text and every row is empty.
		Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", "1");
		LeaderboardState.PushMe(null);
		Settle(LeaderboardState.Instance);
		Assert.True(Shown(board, "NoNetwork"));
		Assert.False(Shown(board, "LoadingTxt"));
		Assert.Equal(new[] { "-", "-", "-" }, list.items.Select(Row));

		Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", null);
		// With the network back, refresh loads at once: the row appears without any frames being
		// run.
		LeaderboardState.OnRefreshBtn(null);
		Assert.False(Shown(board, "NoNetwork"));
		Assert.Equal(new[] { "1 ann 900", "-", "-" }, list.items.Select(Row));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AnEventListThatCannotBeReadLeavesNoEventAndAnEventSoonToStartIsUpcoming()
	{
		string root = FreeRoot();
		byte[] soon = Encoding.UTF8.GetBytes("<SpecialEvents>" + EventXml("US", "Cup Final", "Balcony Shot Munich", 1, 3) + "</SpecialEvents>");
		using (Serve(root, ("/soon.xml", "text/xml", soon)))
		{
			SpecialEventManager events = SpecialEventManager.Instance;
			// missing.xml is not served, so the request gets 404; the manager still ends inited,
			// with an empty name and no event on now or upcoming.
			events.eventURL = root + "missing.xml";
			events.Load();
			RunUntilServed(() => events.isInited);
			Assert.Equal("", events.eventName);
			Assert.False(events.SpecialEventOnNow || events.SpecialEventUpcoming);

			// isInited is cleared so that the wait below is for the second load, not the first.
			events.isInited = false;
			events.eventURL = root + "soon.xml";
			events.Load();
			RunUntilServed(() => events.isInited);
			Assert.Equal("Cup Final", events.eventName);
			// Starting tomorrow, this event's Soon date was two days ago, so it is upcoming but
			// not on now.
			Assert.True(events.SpecialEventUpcoming);
			Assert.False(events.SpecialEventOnNow);
		}
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AnEmptyEventListLeavesTheManagerInitialisedWithNoEvent()
	{
		string root = FreeRoot();
		// A zero-byte body is served as the list.
		using (Serve(root, ("/empty.xml", "text/xml", new byte[0])))
		{
			SpecialEventManager events = SpecialEventManager.Instance;
			events.eventURL = root + "empty.xml";
			events.Load();
			RunUntilServed(() => events.isInited);
			Assert.False(events.SpecialEventOnNow || events.SpecialEventUpcoming);
		}
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheNewsFeedLoadsOnceTheNetworkComesBack()
	{
		using (ServeOneItemFeedOffline("New levels"))
		{
			NewsFeedBar();
			// After a second offline, no feed has been loaded.
			EngineLoop.Run(1f);
			Assert.Null(RSSNewsFeed.m_RSS);

			Environment.SetEnvironmentVariable("GAME_NETWORK_OFFLINE", null);
			UITextGO ticker = GameObject.Find("NewsFeedScrollingTxt").GetComponent<UITextGO>();
			// Once the flag is cleared the feed loads with no other prompt, and its title shows.
			RunUntilServed(() => ticker.text == "New levels");
		}
		Assert.Empty(EngineLoop.Exceptions);
	}
}
