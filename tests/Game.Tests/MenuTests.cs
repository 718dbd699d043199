using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The menus and the in-game screens: the test builds, in place of the scenes the states load, the objects each screen finds by name.
public class MenuTests : EngineTest
{
	readonly List<string> m_Requested = new List<string>();
	readonly Dictionary<string, Func<GameObject>> m_Scenes = new Dictionary<string, Func<GameObject>>();

	// The main menu's subscreens other than QuickLinks stand in with their content already in place.
	class Board : UILeaderboard { public override void Init() { _IsInited = true; } }
	class Awards : UIAchievements { public override void Init() { _IsInited = true; } }

	public MenuTests()
	{
		// the news feed reads a file that is not there, in place of its server
		Environment.SetEnvironmentVariable("FEED_URL", "file://" + m_DataPath + "/feed?");
		Leaderboard.Clear();
		SocialNetwork.Reset();
		Application.SceneLoader = (name, index, additive) =>
		{
			m_Requested.Add(name);
			Func<GameObject> build;
			if (!m_Scenes.TryGetValue(name, out build))
				return false;
			build();
			return true;
		};
	}

	public override void Dispose()
	{
		Application.SceneLoader = null;
		Environment.SetEnvironmentVariable("FEED_URL", null);
		Leaderboard.Clear();
		SocialNetwork.Reset();
		ValriTec.levelOverride = null;
		MainMenuState.m_forceLevelSelectOnLoad = MainMenuState.NO_LEVEL_SELECT_FORCE_ON_LOAD;
		base.Dispose();
	}

	static GameObject Node(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.layer = UI.DefaultLayer;
		if (parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Node(parent, name).AddComponent<T>();
	}

	static UITextureGO Texture(GameObject parent, string name)
	{
		UITextureGO texture = Add<UITextureGO>(parent, name);
		texture.filename = name + ".png";
		return texture;
	}

	static UIButtonGO Button(GameObject parent, string name, string callback)
	{
		GameObject go = Node(parent, name);
		go.AddComponent<UITouchableGO>().Callback = callback;
		UIButtonGO button = go.AddComponent<UIButtonGO>();
		button.BtnUp = button.BtnDown = name + ".png";
		return button;
	}

	static GameObject Resources(string name)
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
			Add<UITextGO>(Node(Node(Node(root, "UserAccountRoot"), "IconDock"), "FacebookLink"), "Label");
			Texture(root, "RankPic");
			Texture(root, "XPInfo");
			Add<UIProgressBarGO>(root, "XPBar").filename = "XPBar.png";
			return root;
		};
		m_Scenes["QuickLinks"] = () =>
		{
			GameObject root = Subscreen<UISubscreen>("QuickLinks");
			Node(root, "GameCenter");
			Node(root, "Itunes");
			Add<UITextGO>(Texture(root, "ComingSoonImg").gameObject, "Txt");
			GameObject special = Node(root, "PlaySpecialEvent");
			special.AddComponent<UITouchableGO>().Callback = "MainMenuState.LaunchSpecialEvent";
			special.AddComponent<UITouchTextGO>();
			return root;
		};
		m_Scenes["LvlSelectMenu"] = LvlSelectMenu;
		m_Scenes["PopupMenu"] = PopupMenu;
		m_Scenes["StorePurchaseMenu"] = () => new GameObject("StorePurchaseMenu");
	}

	// The popup: a title, a text 400 pixels wide and 100 high (three lines of the placeholder font), two buttons with their titles.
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
			GameObject button = Button(root, "Btn" + i, "PopupState.onTouchButton" + i).gameObject;
			button.AddComponent<UIAnchor>();
			Add<UIAnchor>(button, "Title").gameObject.AddComponent<UITextGO>();
		}
		return menu;
	}

	// Level select: the list clones its item (title, info, flag, lock, level button) once a level.
	static GameObject LvlSelectMenu()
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
		Texture(item, "Flag");
		Add<UIElementGO>(item, "Lock");
		Button(item, "LvlBtn", "UILvlSelectItem.OnBtnClick");
		GameObject list = Node(menu, "Level_list");
		list.active = false;
		UIArray array = list.AddComponent<UIArray>();
		array.itemTemplate = item;
		array.itemCount = 5;
		list.active = true;
		return menu;
	}

	static GameObject Subscreen<T>(string name) where T : UISubscreen
	{
		GameObject root = new GameObject(name);
		Node(root, name + "Panel");
		if (typeof(T) != typeof(UISubscreen))
			root.AddComponent<T>();
		return root;
	}

	MainMenuState Boot()
	{
		MainMenuScenes();
		new GameObject("GameManager").AddComponent<GameManager>();
		SpecialEventManager.Instance.eventURL = "";
		RunUntil(() => GameStateManager.Instance.isStateActive(MainMenuState.Instance), 10f);
		return MainMenuState.Instance;
	}

	static void Settle(GameState top)
	{
		RunUntil(() => GameStateManager.Instance.isStateActive(top));
		EngineLoop.RunFrames(3);
	}

	[Fact]
	public void BootPushesTheMainMenuWhichLoadsItsScenesAndBecomesActive()
	{
		MainMenuState menu = Boot();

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
		LvlSelectState.OnTouchBack(null);
		Settle(menu);
		MainMenuState.LaunchFreeStyle(null);
		Settle(LvlSelectState.Instance);
		Assert.Equal(PluginManager.eGameType.STREET_STYLE, LvlSelectState.gameType);
		Assert.Equal("Argentina", LvlSelectState.UIScreen.Level_list.items[0].GetComponent<UILvlSelectItem>().Title.uitextI.text);
		LvlSelectState.OnTouchBack(null);
		Settle(menu);

		UITextureGO badge = menu.Quicklinks.GetUIGO<UITextureGO>("ComingSoonImg");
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
	public void SpecialEventButtonFollowsTheEventManagerAndTheUserPageOpens()
	{
		MainMenuState menu = Boot();
		SpecialEventManager events = SpecialEventManager.Instance;
		UITouchTextGO button = menu.Quicklinks.GetUIGOByName<UITouchTextGO>("PlaySpecialEvent");
		UITouchableGO touch = button.GetComponent<UITouchableGO>();
		events.callback();
		Assert.True(button.uitextI.hidden);
		Assert.False(touch.enabled);

		// upcoming: shown grey, and touching it shows the coming-soon badge
		events.eventName = "Cup Final";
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
	public void UserPageOpensOverTheMainMenuWithThePlayersName()
	{
		MainMenuState menu = Boot();
		PluginManager.loginSN(PluginManager.eSNType.FACEBOOK, null);
		MainMenuState.GotoUserPage(null);
		Settle(UserPageState.Instance);

		Assert.Equal(GameState.eGameStateStatus.STATE_INACTIVE, menu.gameStateStatus);
		Assert.Equal(SocialNetwork.LocalUserName, UserPageState.Instance.UserScreen.UserName.uitextI.text);
		Assert.False(menu.NewsFeed.isVisible);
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
		UILvlSelectItem[] items = Array.ConvertAll(LvlSelectState.UIScreen.Level_list.items, item => item.GetComponent<UILvlSelectItem>());

		Assert.Equal(new[] { "Brazil", "Amsterdam", "Munich", "Sydney", "Tokyo" }, Array.ConvertAll(items, item => item.Title.uitextI.text));
		Assert.Equal("Score: 1200\nPosition: 2 / 2", items[0].Info.uitextI.text);
		Assert.Equal("Score: --\nPosition: -- / 0", items[1].Info.uitextI.text);

		// Munich comes in a level pack the store has not sold
		UILvlSelectItem.OnBtnClick(items[2].LvlBtn.btn);
		EngineLoop.RunFrames(3);
		Assert.True(GameStateManager.Instance.isStateActive(LvlSelectState.Instance));
		Assert.False(GameStateManager.Instance.doesStateExistOnStack(BalconyShotState.Instance));

		UILvlSelectItem.OnBtnClick(items[0].LvlBtn.btn);
		RunUntil(() => m_Requested.Contains("balconyshot"));
		Assert.Equal("Brazil", ValriTec.levelOverride);
		Assert.Same(BalconyShotState.Instance, GameStateManager.Instance.getState(0));
		Assert.Equal(1, GameStateManager.Instance.getCurrentStateTotal());
		Assert.Empty(EngineLoop.Exceptions);
	}
}
