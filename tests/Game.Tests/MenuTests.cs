/*
 * Runs the menu and in-game screen states end to end. Each test fills m_Scenes with builders that
 * LoadScenesFrom uses when a state asks for a scene, recording each asked name in m_Requested,
 * then boots the main menu through a GameManager or pushes Balcony Shot's state over a Game that
 * logs RetryGame and ExitGame. Screens are driven by invoking a button's bound callback, tapping
 * screen positions or calling a state's static handlers, with Settle advancing frames until the
 * expected state is active. Every test ends by checking no exception turned up in a frame, and
 * Dispose resets the statics the tests change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The menus and the in-game screens: the test builds, in place of the scenes the states load, the objects each screen finds by name.
public class MenuTests : EngineTest
{
	/// <summary>
	/// Scene names in the order states asked for them, compared in the boot test.
	/// </summary>
	readonly List<string> m_Requested = new List<string>();
	/// <summary>
	/// Builders by scene name; tests add or replace entries before a state asks for that scene.
	/// </summary>
	readonly Dictionary<string, Func<GameObject>> m_Scenes = new Dictionary<string, Func<GameObject>>();

	// The main menu's subscreens other than QuickLinks stand in with their content already in place.
	class Board : UILeaderboard { public override void Init() { _IsInited = true; } }
	/// <summary>
	/// Init only marks the subscreen as set up, so nothing is built for its content.
	/// </summary>
	class Awards : UIAchievements { public override void Init() { _IsInited = true; } }

	public MenuTests()
	{
		// the news feed reads a file that is not there, in place of its server
		Environment.SetEnvironmentVariable("FEED_URL", "file://" + m_DataPath + "/feed?");
		// The leaderboard and the social network are static, so they are cleared here and in
		// Dispose to keep scores and posts from passing between tests.
		Leaderboard.Clear();
		SocialNetwork.Reset();
		LoadScenesFrom(m_Scenes, m_Requested);
	}

	public override void Dispose()
	{
		Environment.SetEnvironmentVariable("FEED_URL", null);
		Leaderboard.Clear();
		SocialNetwork.Reset();
		// The static force-on-load field is put back to its no-force value, as it outlives the
		// test.
		MainMenuState.m_forceLevelSelectOnLoad = MainMenuState.NO_LEVEL_SELECT_FORCE_ON_LOAD;
		base.Dispose();
	}

	static GameObject Node(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		// Every node is put on the UI layer.
		go.layer = UI.DefaultLayer;
		// With no parent the node is a scene root.
		if (parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Node(parent, name).AddComponent<T>();
	}

	static UITextureGO Texture(GameObject go)
	{
		UITextureGO texture = go.AddComponent<UITextureGO>();
		// The file name comes from the object's name, so "Medal" gives "Medal.png".
		texture.filename = go.name + ".png";
		return texture;
	}

	// An element placed by its anchor, and the anchor it slides in from.
	static GameObject Sliding(GameObject parent, string name)
	{
		GameObject from = Node(parent, name + "_out");
		// The "_out" anchor is offset -300 on x, giving the place the element slides in from.
		from.AddComponent<UIAnchor>().AnchorOffset = new Vector3(-300f, 0f, 0f);
		from.AddComponent<UIElementGO>();
		GameObject go = Node(parent, name);
		go.AddComponent<UIAnchor>().AlternateAnchor = from;
		return go;
	}

	// A list cloning its item template count times.
	static UIArray Array(GameObject parent, string name, GameObject template, int count)
	{
		GameObject list = Node(parent, name);
		// A component added to an inactive object has its Awake put off until activation, so
		// UIArray first wakes with its template and count already set.
		list.active = false;
		UIArray array = list.AddComponent<UIArray>();
		array.itemTemplate = template;
		array.itemCount = count;
		list.active = true;
		return array;
	}

	static UIButtonGO Button(GameObject parent, string name, string callback)
	{
		GameObject go = Node(parent, name);
		// Callback names a handler as "Class.Method"; Press later invokes the delegate bound from
		// it.
		go.AddComponent<UITouchableGO>().Callback = callback;
		UIButtonGO button = go.AddComponent<UIButtonGO>();
		// Both the up and the down image use the name, so "RetryBtn" gives "RetryBtn.png".
		button.BtnUp = button.BtnDown = name + ".png";
		return button;
	}

	/// <summary>
	/// A scene root carrying an empty ResourceList, used for resource scenes such as "common" and
	/// "balconyshot".
	/// </summary>
	internal static GameObject Resources(string name)
	{
		GameObject root = new GameObject(name);
		root.AddComponent<ResourceList>();
		return root;
	}

	// The main menu's scenes: the resource lists, the root with its subscreen root, the news-feed bar, the four subscreens.
	void MainMenuScenes()
	{
		m_Scenes["common"] = () => Resources("common");
		m_Scenes["mainmenu"] = () => Resources("mainmenu");
		m_Scenes["MainMenuRoot"] = () =>
		{
			GameObject root = new GameObject("MainMenuRoot");
			Node(root, "SubscreenRoot");
			return root;
		};
		m_Scenes["NewsFeedBar"] = () =>
		{
			GameObject root = new GameObject("NewsFeedBar");
			GameObject bar = Node(root, "NewsFeedTickerBar");
			bar.AddComponent<UIAnchor>();
			bar.AddComponent<UIElementGO>();
			bar.AddComponent<RSSNewsFeed>();
			Node(root, "NewsFeedIcon");
			Add<UITextGO>(root, "NewsFeedScrollingTxt");
			// NewsFeedPage is made as a separate root, not under the bar.
			new GameObject("NewsFeedPage");
			return root;
		};
		m_Scenes["LeaderBoard"] = () => Subscreen<Board>("LeaderBoard");
		m_Scenes["Achievements"] = () => Subscreen<Awards>("Achievements");
		m_Scenes["UserAccount"] = () =>
		{
			GameObject root = Subscreen<UIUserAccount>("UserAccount");
			foreach (string text in new[] { "UserName", "UserCountry", "Rank", "Experience" })
				Add<UIAnchor>(root, text).gameObject.AddComponent<UITextGO>();
			// The Facebook link's label sits three levels down, under UserAccountRoot and
			// IconDock.
			Add<UITextGO>(Node(Node(Node(root, "UserAccountRoot"), "IconDock"), "FacebookLink"), "Label");
			Texture(Node(root, "RankPic"));
			Texture(Node(root, "XPInfo"));
			Add<UIProgressBarGO>(root, "XPBar").filename = "XPBar.png";
			return root;
		};
		m_Scenes["QuickLinks"] = () =>
		{
			// Subscreen of the base type adds no component, so QuickLinks has only its panel and
			// the children made here.
			GameObject root = Subscreen<UISubscreen>("QuickLinks");
			Node(root, "GameCenter");
			Node(root, "Itunes");
			Add<UITextGO>(Texture(Node(root, "ComingSoonImg")).gameObject, "Txt");
			GameObject special = Node(root, "PlaySpecialEvent");
			// Touching the special event entry calls the main menu's LaunchSpecialEvent.
			special.AddComponent<UITouchableGO>().Callback = "MainMenuState.LaunchSpecialEvent";
			special.AddComponent<UITouchTextGO>();
			return root;
		};
		m_Scenes["LvlSelectMenu"] = LvlSelectMenu;
		m_Scenes["PopupMenu"] = PopupMenu;
		m_Scenes["StorePurchaseMenu"] = StorePurchaseMenu;
	}

	// The level pack screen: its panel and the pack's title.
	internal static GameObject StorePurchaseMenu()
	{
		GameObject menu = new GameObject("StorePurchaseMenu");
		menu.AddComponent<UIStorePurchaseScreen>();
		Texture(menu);
		Add<UITextGO>(menu, "Title");
		return menu;
	}

	// The popup: a title, a text box 400 by 100 pixels, two buttons with their titles.
	static GameObject PopupMenu()
	{
		GameObject menu = new GameObject("PopupMenu");
		menu.AddComponent<UIPopupScreen>();
		GameObject root = Node(menu, "PopupMenuRoot");
		Add<UITextGO>(root, "Title");
		GameObject text = Node(root, "Text");
		text.AddComponent<UIAnchor>();
		UIResizer size = text.AddComponent<UIResizer>();
		size.precision = UIPrecision.Pixels;
		size.widthEditor = 400f;
		size.heightEditor = 100f;
		text.AddComponent<UITextGO>();
		for (int i = 1; i <= 2; i++)
		{
			// Btn1 calls onTouchButton1 and Btn2 onTouchButton2; the dialog test shows Btn1
			// answering yes and Btn2 no.
			GameObject button = Button(root, "Btn" + i, "PopupState.onTouchButton" + i).gameObject;
			button.AddComponent<UIAnchor>();
			Add<UIAnchor>(button, "Title").gameObject.AddComponent<UITextGO>();
		}
		return menu;
	}

	// Level select: the list clones its item (title, info, flag, lock, level button) once a level.
	internal static GameObject LvlSelectMenu()
	{
		GameObject menu = new GameObject("LvlSelectMenu");
		menu.AddComponent<UILvlSelectScreen>();
		GameObject item = Node(menu, "LvlItem");
		item.AddComponent<UIAnchor>();
		item.AddComponent<UIResizer>();
		item.AddComponent<UIElementGO>();
		item.AddComponent<UILvlSelectItem>();
		Add<UITextGO>(item, "Title");
		Add<UITextGO>(item, "Info");
		Texture(Node(item, "Flag"));
		Add<UIElementGO>(item, "Lock");
		Button(item, "LvlBtn", "UILvlSelectItem.OnBtnClick");
		// Five items, one for each of the five levels the level select tests read.
		Array(menu, "Level_list", item, 5);
		return menu;
	}

	// Level complete: the game and level names, the buttons, the medal, the score table whose rows slide in.
	static GameObject LvlCompleteMenu()
	{
		GameObject menu = new GameObject("LvlCompleteMenu");
		menu.AddComponent<UILvlCompleteScreen>();
		Add<UITextGO>(menu, "GameTypeName");
		Sliding(menu, "GameLevelName").AddComponent<UITextGO>();
		// The effect is a sibling named after the text with "_effect".
		Add<ParticleSystem>(menu, "GameLevelName_effect");
		GameObject buttons = Node(Node(menu, "LvlCompleteMenuRoot"), "Buttons");
		Add<UITextGO>(Button(buttons, "RetryBtn", "LvlCompleteState.OnRetryBtn").gameObject, "Txt");
		Add<UITextGO>(Button(buttons, "LevelSelectBtn", "LvlCompleteState.OnLevelSelectBtn").gameObject, "Txt");
		Add<UITextGO>(Button(buttons, "ExitBtn", "LvlCompleteState.OnExitBtn").gameObject, "Txt");
		Button(buttons, "LeaderboardBtn", "LvlCompleteState.OnLeaderboardBtn");
		Texture(Sliding(menu, "Medal"));
		Texture(Node(menu, "Medal_splash"));
		Add<ParticleSystem>(menu, "Medal_sparkle");
		GameObject row = Node(menu, "ScoreRow");
		row.AddComponent<UILvlCompleteScore>();
		GameObject score = Sliding(row, "Score");
		score.AddComponent<UIElementGO>();
		Add<UITextGO>(score, "Key");
		Add<UITextGO>(score, "Value");
		Add<ParticleSystem>(score, "Value_effect1");
		Add<ParticleSystem>(score, "Value_effect2");
		// Three rows; a summary with two keys leaves the third row's value hidden.
		Array(menu, "ScoreTable", row, 3);
		return menu;
	}

	// The talking head: its picture for each game, the title and text sliding in, the two buttons, the dock of share icons.
	static GameObject TalkingHeadMenu()
	{
		GameObject menu = new GameObject("TalkingHeadMenu");
		menu.AddComponent<UITalkingHeadScreen>();
		GameObject root = Node(menu, "TalkingHeadMenuRoot");
		GameObject box = Node(Node(root, "TopText"), "TitleBox");
		Sliding(box, "Title").AddComponent<UITextGO>();
		Add<UIAnchor>(box, "Desc").gameObject.AddComponent<UITextGO>();
		GameObject buttons = Node(root, "BtmBtns");
		Button(buttons, "Btn1", "TalkingHeadState.OnClickBtn1");
		Button(buttons, "Btn2", "TalkingHeadState.OnClickBtn2");
		Texture(Sliding(root, "TalkingHeadImgBS"));
		Texture(Sliding(root, "TalkingHeadImgSS"));
		GameObject dock = Sliding(menu, "SNIconDock");
		dock.AddComponent<UIElementGO>();
		Button(dock, "FacebookLink", "TalkingHeadState.FacebookLink");
		Button(dock, "TwitterLink", "TalkingHeadState.TwitterLink");
		Add<ParticleSystem>(menu, "Title_effect");
		return menu;
	}

	// The pause menu: its buttons, the music and effects sliders (200 pixels wide, at (300, 300) and (300, 400) from the top-left), the shade.
	static GameObject PauseMenu()
	{
		GameObject menu = new GameObject("PauseMenu");
		menu.AddComponent<UIPauseScreen>();
		GameObject root = Node(menu, "PauseMenuRoot");
		Button(root, "LvlSelectBtn", "PauseState.OnTouchLvlSelect");
		Button(root, "ResumeBtn", "PauseState.onTouchCancel");
		Button(root, "ResetBtn", "PauseState.onTouchReset");
		Button(root, "MenuBtn", "PauseState.onTouchMenu");
		Button(root, "HowToPlayBtn", "PauseState.onTouchHowToPlay");
		string[] sliders = { "MusicSlider", "SFXSlider" };
		for (int i = 0; i < 2; i++)
		{
			GameObject holder = Node(root, sliders[i] + "Holder");
			// With i = 0 the holder sits at (300, -300) and with i = 1 at (300, -400), so negative
			// y runs down from the top.
			holder.transform.position = new Vector3(300f, -300f - 100f * i, 0f);
			GameObject go = Node(holder, sliders[i]);
			// The first slider sets the music volume, the second the effects volume.
			go.AddComponent<UITouchableGO>().Callback = i == 0 ? "PauseState.OnMusicSliderChanged" : "PauseState.OnSFXSliderChanged";
			UIResizer size = go.AddComponent<UIResizer>();
			size.precision = UIPrecision.Pixels;
			size.widthEditor = 200f;
			size.heightEditor = 20f;
			UISliderGO slider = go.AddComponent<UISliderGO>();
			slider.railTexFilename = "rail.png";
			slider.knobTexFilename = "knob.png";
		}
		Node(menu, "FullscreenShade");
		return menu;
	}

	// How to play: the title, the page's picture and text, the page count, the two buttons, the specials box, the back button.
	static GameObject HowToPlayMenu()
	{
		GameObject menu = new GameObject("HowToPlayMenu");
		menu.AddComponent<UIHowToPlayScreen>();
		GameObject root = Node(menu, "HowToPlayMenuRoot");
		Add<UITextGO>(root, "Title");
		Add<UITextGO>(root, "PageCount");
		GameObject border = Node(root, "ImgBorder");
		border.AddComponent<UIResizer>();
		Texture(border);
		GameObject image = Node(border, "Img");
		Texture(image);
		Add<UITextGO>(Node(image, "DescBox"), "Desc");
		Add<UITextGO>(Button(root, "Btn1", "HowToPlayState.onTouchButton1").gameObject, "Title");
		Add<UITextGO>(Button(root, "Btn2", "HowToPlayState.onTouchButton2").gameObject, "Title");
		Texture(Node(menu, "SpecialBox"));
		GameObject special = Node(menu, "SpecialDesc");
		// The specials text is 2000 wide and shows only on the last page.
		special.AddComponent<UIResizer>().widthEditor = 2000f;
		special.AddComponent<UITextGO>();
		// The back button is given an empty callback.
		Button(menu, "BackButton", "");
		return menu;
	}

	static GameObject Subscreen<T>(string name) where T : UISubscreen
	{
		GameObject root = new GameObject(name);
		Node(root, name + "Panel");
		// A UISubscreen subclass is added to the root; the base type itself is not added.
		if (typeof(T) != typeof(UISubscreen))
			root.AddComponent<T>();
		return root;
	}

	// The in-game screens' scenes that a game's state loads with the game, as the other games' tests build them too.
	internal static void InGameScenes(Dictionary<string, Func<GameObject>> scenes)
	{
		// Only the screens a game's state asks for along with the game.
		scenes["PopupMenu"] = PopupMenu;
		scenes["LvlSelectMenu"] = LvlSelectMenu;
		scenes["LvlCompleteMenu"] = LvlCompleteMenu;
		scenes["TalkingHeadMenu"] = TalkingHeadMenu;
		scenes["PauseMenu"] = PauseMenu;
		scenes["HowToPlayMenu"] = HowToPlayMenu;
		scenes["LeaderBoard"] = () => Subscreen<Board>("LeaderBoard");
	}

	MainMenuState Boot()
	{
		MainMenuScenes();
		// Adding the GameManager starts the boot that pushes the main menu, which is given up to
		// 10 seconds to become active.
		new GameObject("GameManager").AddComponent<GameManager>();
		SpecialEventManager.Instance.eventURL = "";
		RunUntil(() => GameStateManager.Instance.isStateActive(MainMenuState.Instance), 10f);
		return MainMenuState.Instance;
	}

	// The game under the menus, in place of Balcony Shot's: it reports what the menus ask of it.
	class Game : RBStateBasedGame
	{
		public readonly List<string> m_Calls = new List<string>();
		/// <summary>
		/// The game answers with Balcony Shot's name, so its scores, medals and strings go under
		/// that game.
		/// </summary>
		public override string GetGameName() { return BalconyShot.GameName; }
		protected override string GetHowToPlayDesc() { return StringManager.Get("BALCONYSHOT_HOWTOPLAY_DESC"); }
		protected override string GetHowToPlayTitle() { return StringManager.Get("BALCONYSHOT_HOWTOPLAY_TITLE"); }
		public override void RetryGame() { m_Calls.Add("Retry"); }
		// the font of its achievement popups, as Balcony Shot's
		protected override void OnStart() { base.OnStart(); AddUIText("text", "BalconyShotMedium"); }
		/// <summary>
		/// The call is logged before the base exit runs, so the states still leave the game as
		/// usual.
		/// </summary>
		public override void ExitGame() { m_Calls.Add("Exit"); base.ExitGame(); }
	}

	// Balcony Shot's state loads the game and the in-game screens from their scenes, as after choosing Brazil in level select.
	Game InGame()
	{
		MainMenuScenes();
		m_Scenes["balconyshot"] = () => Resources("balconyshot");
		// The state finds its game on this root, which carries a Game component.
		m_Scenes["BalconyShotGame"] = () => new GameObject("BalconyShotGame", typeof(Game));
		InGameScenes(m_Scenes);
		// what scene 0 holds
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
		new GameObject("UI").AddComponent<UI>();
		GameBase.levelOverride = "Brazil";
		BalconyShotState.PushMe(null);
		Settle(BalconyShotState.Instance);
		// The cast holds because the builder above put a Game on the game's root.
		return (Game)BalconyShotState.Instance.GetGameInstance();
	}

	// A round ends with the points.
	static void Finish(Game game, int points)
	{
		ScoreManager scores = game.scoreManager;
		// A new round under the game's own name and level, so its points and medal go to Brazil.
		scores.StartGame(game.GetGameName(), game.GetLevelName());
		// the stats Balcony Shot keeps
		scores.SetStat("Multiplier", 1);
		scores.SetStat("Best Streak", 1);
		// Six Reward stats, each named by its enum value and set to 0.
		for (int i = 0; i < 6; i++)
			scores.SetStat(((BalconyShot.Reward)i).ToString(), 0);
		game.AddPoints(points);
		// OnGameEnd closes the round with the points just added.
		game.OnGameEnd();
	}

	// A round ends with 2500 points (silver), and its summary shows.
	static void Summary(Game game)
	{
		Finish(game, 2500);
		// Keys are bracketed so they are translated, "[SCORE]" showing as "Score".
		game.ShowSummaryScreen("Brazil", new[] { "[SCORE]", "Time" }, new[] { 2500f, 35f });
		Settle(LvlCompleteState.Instance);
	}

	// What a touch on the button does: the handler its Callback string binds.
	static void Press(Component button)
	{
		UIButtonGO go = button.GetComponent<UIButtonGO>();
		go.Touchable.CallbackDelegate.DynamicInvoke(go.btn);
	}

	static void Press(UIAccessors screen, string name)
	{
		// The name is looked up anywhere under the screen's object, and its transform is the
		// component passed on to Press.
		Press(screen.gameObject.FindChildByName(name).transform);
	}

	static void Tap(float x, float y)
	{
		// Engine touch positions count y from the bottom, so y given from the top is turned with
		// Screen.height - y.
		Input.TouchDown(0, new Vector2(x, Screen.height - y));
		EngineLoop.Step();
		Input.TouchUp(0);
		EngineLoop.Step();
	}

	static string Image(UITextureGO texture)
	{
		// Reads UISprite's private frameName field by reflection to get the image the texture
		// shows.
		return (string)typeof(UISprite).GetField("frameName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(texture.texture);
	}

	/// <summary>
	/// Waits for the state to be active, then runs three more frames before the test goes on.
	/// </summary>
	static void Settle(GameState top)
	{
		RunUntil(() => GameStateManager.Instance.isStateActive(top));
		EngineLoop.RunFrames(3);
	}

	[Fact]
	public void BootPushesTheMainMenuWhichLoadsItsScenesAndBecomesActive()
	{
		Boot();

		// The order in which the boot asks for scenes, each asked for once.
		Assert.Equal(new[] { "common", "mainmenu", "PopupMenu", "LvlSelectMenu", "MainMenuRoot", "NewsFeedBar", "LeaderBoard", "Achievements", "UserAccount", "QuickLinks", "StorePurchaseMenu" }, m_Requested);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void QuickLinksOpenLevelSelectForEachGameAndTrickShotShowsItsComingSoonBadge()
	{
		MainMenuState menu = Boot();
		MainMenuState.LaunchBalconyShot(null);
		Settle(LvlSelectState.Instance);
		Assert.Equal(PluginManager.eGameType.BALCONY_SHOT, LvlSelectState.gameType);
		Assert.Equal(GameState.eGameStateStatus.STATE_INACTIVE, menu.gameStateStatus);
		// Back pops level select, and the main menu becomes active again.
		LvlSelectState.OnTouchBack(null);
		Settle(menu);
		MainMenuState.LaunchFreeStyle(null);
		Settle(LvlSelectState.Instance);
		Assert.Equal(PluginManager.eGameType.STREET_STYLE, LvlSelectState.gameType);
		// The first Street Style level is Argentina.
		Assert.Equal("Argentina", LvlSelectState.UIScreen.Level_list.items[0].GetComponent<UILvlSelectItem>().Title.uitextI.text);
		LvlSelectState.OnTouchBack(null);
		Settle(menu);

		UITextureGO badge = menu.Quicklinks.GetUIGO<UITextureGO>("ComingSoonImg");
		// The coming-soon badge stays hidden until Trick Shot is touched, shows at full alpha
		// after 1.5 seconds and is hidden again after 4 seconds in all.
		Assert.True(badge.texture.hidden);
		MainMenuState.LaunchTrickShot(null);
		EngineLoop.Run(1.5f);
		Assert.False(badge.texture.hidden);
		Assert.Equal(1f, badge.texture.color.a, 3);
		EngineLoop.Run(2.5f);
		Assert.True(badge.texture.hidden);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void MainMenuMusicPlaysOnWhenTheGameComesBackFromTheBackgroundAndStoppedMusicStartsAgain()
	{
		MainMenuState menu = Boot();
		Assert.True(MusicPlayer.Instance.IsCurrent("MainMenu"));
		Assert.True(MusicPlayer.Instance.isPlaying());
		// A pause and resume from the background leaves the main menu music playing.
		menu.OnApplicationPause(true);
		menu.OnApplicationPause(false);
		Assert.True(MusicPlayer.Instance.isPlaying());

		// Resuming after the music was stopped starts it again.
		MusicPlayer.Instance.Stop();
		menu.OnApplicationPause(false);
		Assert.True(MusicPlayer.Instance.isPlaying());
	}

	[Fact]
	public void SpecialEventButtonFollowsTheEventManager()
	{
		MainMenuState menu = Boot();
		SpecialEventManager events = SpecialEventManager.Instance;
		UITouchTextGO button = menu.Quicklinks.GetUIGOByName<UITouchTextGO>("PlaySpecialEvent");
		UITouchableGO touch = button.GetComponent<UITouchableGO>();
		// With no event set, the callback hides the button's text and disables its touch.
		events.callback();
		Assert.True(button.uitextI.hidden);
		Assert.False(touch.enabled);

		// upcoming: shown grey, and touching it shows the coming-soon badge
		events.eventName = "Cup Final";
		// Times relative to now: soon since yesterday, starting tomorrow, ending in two days, so
		// the event is upcoming.
		events.eventSoonTime = DateTime.UtcNow.AddDays(-1);
		events.eventStartTime = DateTime.UtcNow.AddDays(1);
		events.eventEndTime = DateTime.UtcNow.AddDays(2);
		events.callback();
		Assert.Equal("Cup Final", button.uitextI.text);
		Assert.Equal(Color.gray, button.ColorUp);
		Assert.True(touch.enabled);
		MainMenuState.LaunchSpecialEvent(null);
		EngineLoop.Run(1f);
		Assert.False(menu.Quicklinks.GetUIGO<UITextureGO>("ComingSoonImg").texture.hidden);

		// on now: shown white, and touching it opens the terms, as the player has not accepted them
		events.eventStartTime = DateTime.UtcNow.AddDays(-1);
		events.callback();
		Assert.Equal(Color.white, button.ColorUp);
		MainMenuState.LaunchSpecialEvent(null);
		EngineLoop.RunFrames(3);
		Assert.True(GameStateManager.Instance.doesStateExistOnStack(SpecialEventTermsState.Instance));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void UserPageOpensOverTheMainMenuWithThePlayersNameAndGoesBack()
	{
		MainMenuState menu = Boot();
		// Signing in first gives the user page a player name to show.
		PluginManager.loginSN(PluginManager.eSNType.FACEBOOK, null);
		MainMenuState.GotoUserPage(null);
		Settle(UserPageState.Instance);

		Assert.Equal(GameState.eGameStateStatus.STATE_INACTIVE, menu.gameStateStatus);
		Assert.Equal(SocialNetwork.LocalUserName, UserPageState.Instance.UserScreen.UserName.uitextI.text);
		// The news feed is hidden while the user page is on top.
		Assert.False(menu.NewsFeed.isVisible);

		UserPageState.PopMe(null);
		Settle(menu);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void UserPageWaitsForItsScreenWhoseSceneIsStillLoadingThenShowsThePlayerSigningIn()
	{
		MainMenuScenes();
		new GameObject("UI").AddComponent<UI>();
		// as an asynchronous load on a device: the scene's root is in place some frames after the load is asked for
		Func<GameObject> account = m_Scenes["UserAccount"];
		// The request finds no root at first; the saved builder makes it three frames later, and
		// the state has to wait for it.
		m_Scenes["UserAccount"] = () => null;
		UserPageState.PushMe(null);
		EngineLoop.RunFrames(3);
		account();
		Settle(UserPageState.Instance);

		// Signing in once the screen is up fills in the player's name.
		PluginManager.loginSN(PluginManager.eSNType.FACEBOOK, null);
		Assert.Equal(SocialNetwork.LocalUserName, UserPageState.Instance.UserScreen.UserName.uitextI.text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void LevelSelectShowsEachLevelsScoreAndRankAndStartsAFreeLevelButNotALevelPackOne()
	{
		Leaderboard.Submit((int)PluginManager.eScoreMode.BALCONY_SHOT_0, "ann", 1500);
		Leaderboard.Submit((int)PluginManager.eScoreMode.BALCONY_SHOT_0, 1200);
		MainMenuState menu = Boot();
		MainMenuState.LaunchBalconyShot(null);
		Settle(LvlSelectState.Instance);
		UILvlSelectItem[] items = System.Array.ConvertAll(LvlSelectState.UIScreen.Level_list.items, item => item.GetComponent<UILvlSelectItem>());

		Assert.Equal(new[] { "Brazil", "Amsterdam", "Munich", "Sydney", "Tokyo" }, System.Array.ConvertAll(items, item => item.Title.uitextI.text));
		// ann's 1500 is ahead of the player's 1200 on Brazil's mode, so position 2 of 2; Amsterdam
		// has no scores, giving "-- / 0".
		Assert.Equal("Score: 1200\nPosition: 2 / 2", items[0].Info.uitextI.text);
		Assert.Equal("Score: --\nPosition: -- / 0", items[1].Info.uitextI.text);

		// Munich comes in a level pack the store has not sold: the store shows the pack
		Press(items[2].LvlBtn);
		Settle(StorePurchaseState.Instance);
		Assert.Equal("Balcony Shot level pack", StorePurchaseState.StorePurchaseScreen.Title.text);
		// The game's state is not pushed for a level the store has not sold.
		Assert.False(GameStateManager.Instance.doesStateExistOnStack(BalconyShotState.Instance));
		StorePurchaseState.Instance.onTouchCancel(null);
		Settle(LvlSelectState.Instance);

		// Brazil is free, so pressing it leaves BalconyShotState alone on the stack.
		Press(items[0].LvlBtn);
		// The wait is for the game's resource scene to be asked for.
		RunUntil(() => m_Requested.Contains("balconyshot"));
		Assert.Equal("Brazil", GameBase.levelOverride);
		Assert.Same(BalconyShotState.Instance, GameStateManager.Instance.getState(0));
		Assert.Equal(1, GameStateManager.Instance.getCurrentStateTotal());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ATrickShotScoreShowsOnItsLevelInLevelSelectFromItsLeaderboard()
	{
		Boot();
		ScoreManager scores = ScoreManager.Instance;
		// Ending a Trick Shot round on NewYork submits 700 to that level's leaderboard, which
		// level select reads.
		scores.StartGame(TrickShot.GameName, "NewYork");
		scores.AddPoints(700);
		scores.EndGame();
		// as Trick Shot shows its level select
		LvlSelectState.gameType = PluginManager.eGameType.TRICK_SHOT;
		LvlSelectState.PushMe(null);
		Settle(LvlSelectState.Instance);
		UILvlSelectItem[] items = System.Array.ConvertAll(LvlSelectState.UIScreen.Level_list.items, item => item.GetComponent<UILvlSelectItem>());

		// The fourth item is New York, shown with a space; the Los Angeles item with no score
		// shows dashes.
		Assert.Equal("New York", items[3].Title.uitextI.text);
		Assert.Equal("Score: 700\nPosition: 1 / 1", items[3].Info.uitextI.text);
		Assert.Equal("Score: --\nPosition: -- / 0", items[2].Info.uitextI.text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void LevelCompleteRollsUpTheRowsThenTheMedalLands()
	{
		Game game = InGame();
		Summary(game);
		UILvlCompleteScreen screen = LvlCompleteState.UIScreen;
		UILvlCompleteScore[] rows = { screen.GetScore(0), screen.GetScore(1) };
		// Both values start at "0" and roll up from there.
		Assert.Equal(new[] { "0", "0" }, System.Array.ConvertAll(rows, row => row.Value.uitextI.text));

		// The Time row reaching 35 means the rows have rolled up; two more seconds give the medal
		// time to land.
		RunUntil(() => rows[1].Value.uitextI.text == "35");
		EngineLoop.Run(2f);
		Assert.Equal("Balcony Shot", screen.GameName.uitextI.text);
		Assert.Equal("Brazil", screen.LevelName.uitextI.text);
		Assert.Equal(new[] { "Score", "Time" }, System.Array.ConvertAll(rows, row => row.Key.uitextI.text));
		Assert.Equal(new[] { "2500", "35" }, System.Array.ConvertAll(rows, row => row.Value.uitextI.text));
		// The third row has no key, so its value is hidden.
		Assert.True(screen.GetScore(2).Value.uitextI.hidden);
		Assert.Equal("SilverMedal.png", Image(screen.MedalTex));
		Assert.False(screen.MedalTex.texture.hidden);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void LevelCompleteRetriesThenLevelSelectLeavesForTheGamesLevelSelect()
	{
		Game game = InGame();
		Summary(game);
		// Retry returns to the game's state and calls RetryGame.
		Press(LvlCompleteState.UIScreen.RetryBtn);
		Settle(BalconyShotState.Instance);
		Assert.Equal(new[] { "Retry" }, game.m_Calls);

		Summary(game);
		// Level select exits the game and leaves level select over the main menu, two states in
		// all.
		Press(LvlCompleteState.UIScreen.LevelSelectBtn);
		Settle(LvlSelectState.Instance);
		Assert.Equal(new[] { "Retry", "Exit" }, game.m_Calls);
		Assert.Equal(PluginManager.eGameType.BALCONY_SHOT, LvlSelectState.gameType);
		Assert.Same(MainMenuState.Instance, GameStateManager.Instance.getState(1));
		Assert.Equal(2, GameStateManager.Instance.getCurrentStateTotal());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void LevelCompleteLeaderboardAsksASignedOutPlayerToSignInAndExitLeavesForTheMainMenu()
	{
		Game game = InGame();
		Summary(game);
		// LeaderboardBtn has no field on the screen, so it is found by name.
		Press(LvlCompleteState.UIScreen, "LeaderboardBtn");
		// A signed-out player gets a popup asking to sign in.
		Settle(PopupState.Instance);
		UIPopupScreen popup = PopupState.Instance.PopupScreen;
		Assert.Equal("Leaderboards", popup.PopupTitle.uitextI.text);
		Assert.Equal(new[] { "Log in", "Maybe later" }, new[] { popup.Btn1Title.uitextI.text, popup.Btn2Title.uitextI.text });
		PopupState.PopMe(null);
		Settle(LvlCompleteState.Instance);

		// Exit calls ExitGame and leaves the main menu alone on the stack.
		Press(LvlCompleteState.UIScreen.ExitBtn);
		Settle(MainMenuState.Instance);
		Assert.Equal(new[] { "Exit" }, game.m_Calls);
		Assert.Equal(1, GameStateManager.Instance.getCurrentStateTotal());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TalkingHeadTellsOfEachNewAwardInTurnSharesItThenLevelCompleteFollows()
	{
		Game game = InGame();
		// The first round sets a best of 1200 and earns the award; the second scores 2500, 1300
		// more.
		Finish(game, 1200);
		game.AwardAchievement(PluginManager.eAchievement.SkilledShooter);
		Finish(game, 2500);
		ScoreManager scores = game.scoreManager;
		// XP is granted exactly up to the next threshold, so the player reaches a new rank.
		scores.GrantXP(scores.GetNextXPThreshold() - scores.GetXP(), "test");
		string rank = scores.GetRankTitle().Translate();
		game.ShowSummaryScreen("Brazil", new[] { "[SCORE]" }, new[] { 2500f });
		Settle(TalkingHeadState.Instance);
		UITalkingHeadScreen screen = TalkingHeadState.UIScreen;
		Assert.Equal("Skilled Shooter", screen.Title.uitextI.text);
		// Each page's share button posts its message to that network, collected in
		// SocialNetwork.Posts.
		Press(screen, "FacebookLink");

		// Btn2 turns to the next award, and after the last one level complete follows.
		Press(screen.Btn2);
		Assert.Equal("New high score!", screen.Title.uitextI.text);
		Assert.Equal("You scored 2500, 1300 more than your best before.", screen.Desc.uitextI.text);
		Press(screen, "TwitterLink");

		Press(screen.Btn2);
		Assert.Equal("New rank!", screen.Title.uitextI.text);
		Assert.Equal("You are now " + rank + " with " + scores.GetXP() + " XP.", screen.Desc.uitextI.text);
		Press(screen, "FacebookLink");

		Press(screen.Btn2);
		Settle(LvlCompleteState.Instance);
		Assert.Equal(new[] { "FACEBOOK:I earned the achievement Skilled Shooter!", "TWITTER:I scored 2500 points in Balcony Shot: Brazil!", "FACEBOOK:I reached the rank of " + rank + "!" },
			SocialNetwork.Posts.ConvertAll(post => post.network + ":" + post.message));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void PauseStopsTimeTheSlidersSetTheVolumesAndResumeStartsTimeAgain()
	{
		Game game = InGame();
		game.ShowPauseScreen();
		Settle(PauseState.Instance);
		// Pausing sets the time scale to 0 and deactivates the game's object.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(game.gameObject.active);

		Tap(350f, 300f);	// a quarter along the music slider
		Tap(450f, 400f);	// three quarters along the effects slider
		// Each slider starts at x 300 and is 200 wide, so x 350 is (350 - 300) / 200 = 0.25 and x
		// 450 is 0.75.
		Assert.Equal(0.25f, AudioManager.Instance.BGMVolume, 2);
		Assert.Equal(0.75f, AudioManager.Instance.SFXVolume, 2);

		// Resume puts the time scale back to 1 and reactivates the game.
		Press(PauseState.PauseScreen, "ResumeBtn");
		Settle(BalconyShotState.Instance);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(game.gameObject.active);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void PauseResetsTheGameShowsHowToPlayAndLeavesThroughTheMenuForLevelSelect()
	{
		Game game = InGame();
		game.ShowPauseScreen();
		Settle(PauseState.Instance);
		// Reset calls RetryGame and resumes the game with time running.
		Press(PauseState.PauseScreen, "ResetBtn");
		Settle(BalconyShotState.Instance);
		Assert.Equal(new[] { "Retry" }, game.m_Calls);
		Assert.Equal(1f, Time.timeScale);

		game.ShowPauseScreen();
		Settle(PauseState.Instance);
		"YES".Save("TUTORIALS_ALREADY_SHOWN");	// a player who has seen the tutorials
		Press(PauseState.PauseScreen, "HowToPlayBtn");
		Settle(HowToPlayState.Instance);
		Press(HowToPlayState.HowToPlayScreen, "Btn1");	// back, as the tutorial has been seen
		Settle(PauseState.Instance);
		Assert.Equal(0f, Time.timeScale);

		// Level select from the pause menu exits the game and puts the time scale back to 1.
		Press(PauseState.PauseScreen.LvlSelectBtn);
		Settle(LvlSelectState.Instance);
		Assert.Equal(new[] { "Retry", "Exit" }, game.m_Calls);
		Assert.Equal(PluginManager.eGameType.BALCONY_SHOT, LvlSelectState.gameType);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void HowToPlayTurnsItsPagesSavesThatTheTutorialWasSeenAndTheLastPageCloses()
	{
		Game game = InGame();
		// No tutorial flag is saved at the start of a test.
		Assert.False(HowToPlayState.HasTutorialsBeenShown());
		HowToPlayState.PushMe(null);
		Settle(HowToPlayState.Instance);
		UIHowToPlayScreen screen = HowToPlayState.HowToPlayScreen;
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(new[] { "1/5", "Game rules", "Skip", "Next" }, new[] { screen.PageCount.uitextI.text, screen.Title.uitextI.text, screen.Btn1Title.uitextI.text, screen.Btn2Title.uitextI.text });
		Assert.Equal(StringManager.Get("BALCONYSHOT_HOWTOPLAY_DESC").Split('\n')[0], screen.Desc.uitextI.text);
		Assert.True(screen.SpecialDesc.hidden);

		// Four presses of Btn2 turn from page 1 to page 5.
		for (int page = 2; page <= 5; page++)
			Press(screen, "Btn2");
		Assert.Equal(new[] { "5/5", "Specials", "Tut5.png" }, new[] { screen.PageCount.uitextI.text, screen.Title.uitextI.text, Image(screen.Img) });
		Assert.False(screen.SpecialDesc.hidden);

		// Btn2 on the last page closes it and saves Balcony Shot's flag; Street Style's flag stays
		// unset, so each game keeps its own.
		Press(screen, "Btn2");
		Settle(BalconyShotState.Instance);
		Assert.Equal("YES", "TUTORIALS_ALREADY_SHOWN".Load());
		Assert.Null("TUTORIALS_ALREADY_SHOWN_SS".Load());
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void HowToPlaysFirstButtonAsksAFirstTimePlayerWhetherToSkipThePagesFromNowOn()
	{
		InGame();
		HowToPlayState.PushMe(null);
		Settle(HowToPlayState.Instance);
		// Without the flag saved, Btn1 asks through a popup whether to skip the tutorials.
		Press(HowToPlayState.HowToPlayScreen, "Btn1");
		Settle(PopupState.Instance);
		Assert.Equal("Skip tutorials", PopupState.Instance.PopupScreen.PopupTitle.uitextI.text);
		Press(PopupState.Instance.PopupScreen.Btn1);	// no
		Settle(HowToPlayState.Instance);
		Assert.Null("TUTORIALS_ALREADY_SHOWN".Load());

		Press(HowToPlayState.HowToPlayScreen, "Btn1");
		Settle(PopupState.Instance);
		Press(PopupState.Instance.PopupScreen.Btn2);	// yes
		Settle(BalconyShotState.Instance);
		Assert.Equal("YES", "TUTORIALS_ALREADY_SHOWN".Load());
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void NotificationShowsALongTextAPageAtATimeAndItsOkButtonTurnsThePagesThenCloses()
	{
		new GameObject("UI").AddComponent<UI>();
		m_Scenes["PopupMenu"] = PopupMenu;
		// The bracketed title is translated; a notification hides Btn1 and shows OK on Btn2.
		PopupState.CreateAndPushNotification("[No Network]", "One\nTwo\nThree\nFour\nFive");
		Settle(PopupState.Instance);
		UIPopupScreen screen = PopupState.Instance.PopupScreen;
		Assert.Equal("No network connection. Please try again later.", screen.PopupTitle.uitextI.text);
		Assert.True(screen.Btn1.btn.hidden);
		Assert.Equal("OK", screen.Btn2Title.uitextI.text);
		// The text is 23 characters; its first half holds line breaks after One and Two, and the
		// first page ends at the later one.
		Assert.Equal("One\nTwo", screen.PopupText.uitextI.text);

		Press(screen.Btn2);
		Assert.Equal("Three\nFour\nFive", screen.PopupText.uitextI.text);
		Assert.True(GameStateManager.Instance.isStateActive(PopupState.Instance));
		// Pressing OK on the last page pops the popup.
		Press(screen.Btn2);
		EngineLoop.RunFrames(5);
		Assert.False(GameStateManager.Instance.doesStateExistOnStack(PopupState.Instance));

		// a first page with no line break in the text's first half ends at the half
		PopupState.CreateAndPushNotification("[No Network]", "Juggle the ball to score\nOne\nTwo\nSix");
		Settle(PopupState.Instance);
		// The text is 36 characters, its half 18, with no line break before then, so the first
		// page is its first 18 characters.
		Assert.Equal("Juggle the ball to", screen.PopupText.uitextI.text);
		Press(screen.Btn2);
		Assert.Equal(" score", screen.PopupText.uitextI.text);
		Press(screen.Btn2);
		Assert.Equal("One\nTwo\nSix", screen.PopupText.uitextI.text);
		Press(screen.Btn2);
		EngineLoop.RunFrames(5);
		Assert.False(GameStateManager.Instance.doesStateExistOnStack(PopupState.Instance));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void DialogAnswersYesOrNoThroughItsTwoButtons()
	{
		new GameObject("UI").AddComponent<UI>();
		m_Scenes["PopupMenu"] = PopupMenu;
		List<string> answers = new List<string>();
		// Btn1 runs the first action and Btn2 the second, and the titles translate to Yes and No.
		PopupState.CreateAndPushDialog("[SKIP TUTORIALS]", "[SKIP TUTS TEXT]", false, () => answers.Add("yes"), () => answers.Add("no"));
		Settle(PopupState.Instance);
		UIPopupScreen screen = PopupState.Instance.PopupScreen;
		Assert.Equal(new[] { "Yes", "No" }, new[] { screen.Btn1Title.uitextI.text, screen.Btn2Title.uitextI.text });
		Assert.False(screen.Btn1.btn.hidden);

		// Both buttons are pressed in turn, so each action runs once, in that order.
		Press(screen.Btn1);
		Press(screen.Btn2);
		Assert.Equal(new[] { "yes", "no" }, answers);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
