using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Street Style. The spline a curve gesture follows; then the game: the test builds what the level's, the game's, the
// resources', the HUD's and the in-game screens' scenes hold, and either taps a level in the level select, whose game
// state loads them, to play with touches (Choose), or keeps a game's round from running and puts gestures in play itself (MakeGame).
public class StreetStyleTests : EngineTest
{
	StreetStyle m_Game;
	StreetStyleVariables m_Tweak;
	SSTrack m_Track;

	public StreetStyleTests()
	{
		// a fixed seed, so the camera picks and random animations the game draws come out the same
		// on every run
		Random.seed = 7;
		InputManager.isTouchEnabled = true;
		LvlSelectState.gameType = PluginManager.eGameType.STREET_STYLE;
		Dictionary<string, System.Func<GameObject>> scenes = new Dictionary<string, System.Func<GameObject>>();
		MenuTests.InGameScenes(scenes);
		scenes[UIStreetStyleHUD.UIName] = Hud;
		scenes["streetstyle"] = Resources;
		// the game is built anew each time its scene loads, and Game() sets m_Game and m_Tweak, so
		// both are only there once this scene has loaded
		scenes["StreetStyleGame"] = () => Game().gameObject;
		foreach (string level in StreetStyle.Levels)
		{
			// each pass declares its own scene, so each loader below keeps the name of its own
			// level
			string scene = StreetStyle.AdjustAssetNameForGameAndDevice(level);
			scenes[scene] = () => Level(scene);
		}
		LoadScenesFrom(scenes);
	}

	// the game goes before the camera it reads when it is destroyed
	public override void Dispose()
	{
		if (m_Game != null) Object.DestroyImmediate(m_Game.gameObject);
		base.Dispose();
	}

	// An L: 3 along x, then 4 up y; total 7.
	static SplineData MakeL()
	{
		SplineData data = ScriptableObject.CreateInstance<SplineData>();
		// segment lengths 3 and 4, so the running lengths are 0, 3 and 7
		data.m_Segments = new[] { new Vector3(0f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(3f, 4f, 0f) };
		return data;
	}

	[Fact]
	public void SplineLengthsAreCumulativeAlongThePoints()
	{
		SplineData data = MakeL();

		Assert.Equal(new[] { 0f, 3f, 7f }, data.m_SegmentsLength);
		Assert.Equal(7f, data.m_TotalSegmentsLength);
	}

	[Fact]
	public void ClosestTIsTheShareOfLengthUpToTheNearestPointClampedAtTheEnds()
	{
		SplineData data = MakeL();

		// the nearest point is (1.5, 0) on the first segment: 1.5 of 7
		Assert.Equal(1.5f / 7f, data.closestTOnSpline(new Vector3(1.5f, -1f, 0f)), 4);
		// past the corner on both legs, the nearest point is the corner (3, 0): 3 of 7
		Assert.Equal(3f / 7f, data.closestTOnSpline(new Vector3(3.5f, -0.5f, 0f)), 4);
		// the nearest point is (3, 2) on the second leg: 3 + 2 = 5 of 7
		Assert.Equal(5f / 7f, data.closestTOnSpline(new Vector3(4f, 2f, 0f)), 4);
		// before the start, clamped to 0; past the end, to 1
		Assert.Equal(0f, data.closestTOnSpline(new Vector3(-5f, 0f, 0f)), 4);
		Assert.Equal(1f, data.closestTOnSpline(new Vector3(3f, 10f, 0f)), 4);
		// A touch lies on the camera's plane, not the spline's: depth does not count.
		Assert.Equal(5f / 7f, data.closestTOnSpline(new Vector3(2.5f, 2f, -4.9f)), 4);
	}

	[Fact]
	public void ClosestPointIsOnTheNearestSegment()
	{
		SplineData data = MakeL();

		Assert.Equal(new Vector3(1.5f, 0f, 0f), data.closestPointOnSpline(new Vector3(1.5f, 0.9f, 0f)));
		Assert.Equal(new Vector3(3f, 2f, 0f), data.closestPointOnSpline(new Vector3(2f, 2f, 0f)));
		Assert.Equal(new Vector3(3f, 4f, 0f), data.closestPointOnSpline(new Vector3(5f, 6f, 0f)));
	}

	[Fact]
	public void AClonedAnimationsTapsAndHoldsKeepTheirDotSettings()
	{
		SSComboSequence.AnimationDetails details = new SSComboSequence.AnimationDetails { Name = "Rt_Foot_Trick" };
		// five different values, so a clone that swaps or drops a setting fails the check below
		details.m_TapTiming = new[] { new SSSubSequence.TapTiming { m_TargetSize = 2f, m_BallSize = 0.75f, m_TransparentTime = 0.5f, m_PrepTime = 0.4f, m_FailDuration = 0.2f } };
		details.m_HoldTiming = new[] { new SSSubSequence.HoldTiming { m_TargetSize = 2f, m_BallSize = 0.75f, m_TransparentTime = 0.5f, m_PrepTime = 0.4f, m_FailDuration = 0.2f } };

		SSComboSequence.AnimationDetails clone = details.Clone();
		foreach (SSSubSequence.DotTiming dot in new SSSubSequence.DotTiming[] { clone.m_TapTiming[0], clone.m_HoldTiming[0] })
			Assert.Equal(new[] { 2f, 0.75f, 0.5f, 0.4f, 0.2f }, new[] { dot.m_TargetSize, dot.m_BallSize, dot.m_TransparentTime, dot.m_PrepTime, dot.m_FailDuration });
	}

	static GameObject Node(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static T Add<T>(string name, GameObject parent) where T : Component
	{
		return Node(name, parent).AddComponent<T>();
	}

	static UITextureGO Texture(string name, GameObject parent)
	{
		UITextureGO texture = Add<UITextureGO>(name, parent);
		texture.filename = name + ".png";
		return texture;
	}

	// a prefab with a renderer and the named children, each with one
	static GameObject Prefab(string name, params string[] children)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<MeshRenderer>();
		foreach (string child in children)
			Add<MeshRenderer>(child, go);
		return EngineLoop.KeepAsPrefab(go);
	}

	// the HUD's scene: points, clock, the trick meter with its ball and the three stars
	static GameObject Hud()
	{
		GameObject hud = Node(UIStreetStyleHUD.UIName, null);
		Add<UITextGO>("PointsTxt", hud);
		Add<UITextGO>("TimeTxt", Texture("ClockImg", hud).gameObject);
		UIProgressBarGO bar = Add<UIProgressBarGO>("ScoreBar", Node("ScoreBarEmpty", hud));
		bar.filename = "ScoreBar.png";
		UITextureGO ball = Texture("ScoreBall", bar.gameObject);
		ball.gameObject.AddComponent<UIAnchor>();
		ball.gameObject.AddComponent<BallFlapControl>().m_Data = ScriptableObject.CreateInstance<BallFlapControlSO>();
		foreach (string wing in new[] { "LWP", "RWP", "LWGP", "RWGP" })
			Node(wing, ball.gameObject);
		Texture("Glow", ball.gameObject);
		foreach (string star in new[] { "Easy", "Medium", "Hard" })
		{
			UITextureGO marker = Texture("ThresholdMarker_" + star, hud);
			marker.gameObject.AddComponent<UIAnchor>();
			marker.gameObject.AddComponent<UIResizer>();
		}
		return hud;
	}

	static SSAnimation.AnimationInfo Info(string name, params float[] hits)
	{
		SSAnimation.AnimationInfo info = new SSAnimation.AnimationInfo { m_Name = name };
		info.GuessTransition();
		// each hit is only a time into the clip; the juggle rings come from these
		info.m_Hits = System.Array.ConvertAll(hits, t => new SSAnimation.TimeSpace { m_Time = t });
		return info;
	}

	static SSComboSequence Combo(string name, SSTrack.Difficulty difficulty, SSComboSequence.AnimationDetails details)
	{
		SSComboSequence combo = ScriptableObject.CreateInstance<SSComboSequence>();
		combo.name = name;
		combo.m_Difficulty = difficulty;
		combo.m_Animations = new[] { details };
		return combo;
	}

	// the launch's curve: 2 across the gesture camera's view, left to right
	static SplineData Line()
	{
		SplineData data = ScriptableObject.CreateInstance<SplineData>();
		data.name = "Line";
		data.m_Segments = new[] { new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f) };
		return data;
	}

	// what scene 0 holds
	static void SceneZero()
	{
		GameObject camera = Node("Main Camera", null, 0f, 1f, -10f);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		new GameObject("UI").AddComponent<UI>();
		new GameObject("FXManager").AddComponent<FXManager>();
	}

	// the level's scene: the cameras the game picks from, lights and a wall that takes the colours
	static GameObject Level(string name)
	{
		GameObject level = Node(name, null);
		Node("Locator_GameStartCamFrom", level, 0f, 3f, -14f);
		Node("Locator_Guy1", level);
		Node("SS_ShadowPlane", level);
		Node("SS_ShadowSource", level, 0f, 10f, 0f);
		// three cameras, the middle one never picked; the level's lights come on at the first star; a wall takes the colours
		for (int i = 1; i <= 3; i++)
		{
			SSCameraStatic view = Add<SSCameraStatic>("Locator_Cam" + i, level);
			// x of -4, 0 and 4, all 8 in front of the guy's spot
			view.transform.position = new Vector3(4f * i - 8f, 1f, -8f);
			view.m_SelectionWeight = i == 2 ? 0f : 1f;
			// the third camera's is (0.75, 0.25), the viewport point the ring meter is checked at
			// below
			view.m_Presentation.m_JugglePosition = new Vector2(0.25f * i, 0.25f);
		}
		Node("b1_Lights", Node("Lights", level)).transform.parent.gameObject.AddComponent<ScoreEffectAssigner>();
		Add<MeshRenderer>("Wall", level).sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Wall", color = Color.red };
		level.FindChildByName("Wall").AddComponent<StreetStyleColorControl>();
		return level;
	}

	// the "streetstyle" resources' scene: its list holds the track, a launch along a curve, juggles on the idle's hits and one trick with a ring
	GameObject Resources()
	{
		SSComboSequence.AnimationDetails launch = new SSComboSequence.AnimationDetails { Name = "Rt_Foot_Launch", StartTime = 0f };
		launch.m_GestureTiming = new[] { new SSSubSequence.GestureTiming { m_Gesture = Line() } };
		SSComboSequence.AnimationDetails trick = new SSComboSequence.AnimationDetails { Name = "Rt_Foot_Trick", StartTime = 0f };
		trick.m_TapTiming = new[] { new SSSubSequence.TapTiming { m_StartTime = 0.8f } };
		m_Track = ScriptableObject.CreateInstance<SSTrack>();
		m_Track.name = "2HComboTestTrack";
		// a 20-second clock; the round's test checks that at least this much ran before the
		// summary
		m_Track.m_Length = 20;
		m_Track.m_ComboSequences = new[] { Combo("Launch", SSTrack.Difficulty.Launch, launch), Combo("Trick", SSTrack.Difficulty.VeryEasy, trick) };
		// the trick may be unlocked at the level this index maps to, so it can count as unlocked
		// when done at another level where it is in from the start
		m_Track.m_ComboSequences[1].m_ComboLocationInclusion[SSTrackPlayer.GAME_SCENE_INDEX_TO_GESTURE_EDITOR_SCENE_INDEX[2]] = SSComboSequence.LocationComboInclusion.YesUnlockable;
		GameObject resources = new GameObject("streetstyle");
		resources.AddComponent<ResourceList>().m_Resources = new Object[] { m_Track };
		return resources;
	}

	// the game's scene and the prefabs the animation set names
	StreetStyle Game()
	{
		GameObject root = Node("StreetStyleGame", null);
		GameObject guy = Node("fsguy", root);
		Animation animation = guy.AddComponent<Animation>();
		Node("BrireRo_Guy", guy).AddComponent<PlaneShadows>();
		Node("spine_1", guy);
		Node("spine_3", guy);
		foreach (string foot in new[] { "lt_foot", "rt_foot" })
			Add<TrailRenderer>("Foot Trail", Node(foot, guy));
		GameObject ball = Node("Ball", Node("BallHolder", guy), 0f, 1f, 0f);
		ball.AddComponent<Rigidbody>().isKinematic = true;
		ball.AddComponent<PlaneShadows>();
		ball.AddComponent<StreetStyleBall>();

		SSAnimation set = ScriptableObject.CreateInstance<SSAnimation>();
		set.m_GuyPrefab = guy;
		set.m_Info = new[] { Info("Rt_Foot_Idle", 0.5f), Info("Rt_Foot_2_Floor"), Info("Floor_2_Foot"), Info("Floor_End_Good"), Info("Rt_Foot_Flubbin"), Info("Rt_Foot_Trick"), Info("Foot_2_Knee"), Info("Knee_2_Foot") };
		foreach (SSAnimation.AnimationInfo info in set.m_Info)
			animation.AddClip(new AnimationClip(), info.m_Name);
		set.m_RingPrefab = Prefab("Ring");
		set.m_RingPrefab.AddComponent<SSRingGesture>();
		set.m_RingMasterPrefab = Prefab("RingMaster", "Circle");
		set.m_RingMasterPrefab.AddComponent<SSRingAssist>().m_Rings = new[] { set.m_RingMasterPrefab.FindChildByName("Circle") };
		set.m_HoldPrefab = Prefab("HoldBall", "Target", "Timer");
		Add<ParticleSystem>("Sparks", set.m_HoldPrefab);
		set.m_HoldPrefab.AddComponent<SSHoldGesture>();
		set.m_ThumbTargetPrefab = Prefab("ThumbTarget");

		m_Tweak = ScriptableObject.CreateInstance<StreetStyleVariables>();
		// both tangents 1, so the curve is the straight line from (0, 0) to (1, 1)
		m_Tweak.m_JugglePointCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
		// the meter's stars: 500 is the first, and 1000 is where the trick's tier starts
		m_Tweak.m_trickMeterPointThresholds = new[] { 0, 500, 1000, 2000 };
		StreetStyle game = m_Game = root.AddComponent<StreetStyle>();
		game.m_SSTweak = m_Tweak;
		game.m_BSSounds = ScriptableObject.CreateInstance<BalconyShotSounds>();
		game.m_Animation = set;
		game.m_Colors = ScriptableObject.CreateInstance<SSMasterColor>();
		// black to white; the wall takes colours from this range as the colour value rises
		game.m_Colors.m_Default.m_Color[0].m_Array = new[] { Color.black, Color.white };
		return game;
	}

	// The level chosen in the level select, opened for Street Style by the main menu's button: its item for the level is
	// tapped, and the game's state loads the resources', the game's and the level's scenes (the loader above builds them).
	StreetStyle Choose(string levelName)
	{
		SceneZero();
		MenuTests.LvlSelectMenu();
		MainMenuState.LaunchFreeStyle(null);
		RunUntil(() => GameStateManager.Instance.isStateActive(LvlSelectState.Instance));
		// the list's items are taken to be in the same order as StreetStyle.Levels
		UILvlSelectItem.OnBtnClick(LvlSelectState.UIScreen.Level_list.items[System.Array.IndexOf(StreetStyle.Levels, levelName)].GetComponent<UILvlSelectItem>().LvlBtn.btn);
		// leaving Idle means the scenes are loaded and the round has begun
		RunUntil(() => m_Game != null && m_Game.GetState() != RBStateBasedGame.State.Idle, 10f);
		return m_Game;
	}

	// A game whose round does not run, in the level's scene: the gestures are put in play by the test.
	StreetStyle MakeGame()
	{
		SceneZero();
		GameBase.levelOverride = "Argentina";
		Level("SS_Argentina");
		StreetStyle game = Game();
		// the state is marked active by hand, since it is never entered through the state manager
		// here
		StreetStyleState.Instance.gameStateStatus = GameState.eGameStateStatus.STATE_ACTIVE;
		// disabled so the round never runs; the test puts each gesture in play itself
		game.enabled = false;
		game.transform.parent = StreetStyleState.Instance.transform;
		// the score has to be started before the HUD is set up and before any gesture scores
		game.scoreManager.StartGame(game.GetGameName(), "Argentina");
		game.SetupHUD();
		Hud();
		new GameObject("SSAnimationPlayer").AddComponent<SSAnimationPlayer>().Set(game.m_Animation);
		SSColorManager.Set(game.m_Colors, true);
		return game;
	}

	// where a finger touches a point the gesture camera shows
	static Vector2 OnScreen(Vector3 gestureWorld)
	{
		Vector2 pixel = SSGestureManager.GestureCam.WorldToScreenPoint(gestureWorld);
		// a touch off the screen would just go unnoticed, so it fails here, naming the point
		Assert.True(new Rect(0f, 0f, Screen.width, Screen.height).Contains(pixel), gestureWorld + " is off the screen");
		return pixel;
	}

	// the curve of the track's launch, once it shows
	static SplineRenderer Launch()
	{
		SplineRenderer launch = null;
		// the predicate keeps the renderer it finds, so the loop both waits and fetches
		RunUntil(() => (launch = Object.FindObjectOfType(typeof(SplineRenderer)) as SplineRenderer) != null);
		return launch;
	}

	// a finger on the curve's target (there from the curve's first frame) that goes along with it until the curve is done
	static void Trace(SplineRenderer curve)
	{
		// one step first, so the curve's first frame has placed its target
		EngineLoop.Step();
		Input.TouchDown(0, OnScreen(curve.getTargetPos()));
		while (!curve.isDone())
		{
			EngineLoop.Step();
			Input.TouchMove(0, OnScreen(curve.getTargetPos()));
		}
		Input.TouchUp(0);
		// one more step, so the lift is read before the caller checks the score
		EngineLoop.Step();
	}

	// a finger on the ring meter, on for a frame
	static void Tap()
	{
		Input.TouchDown(0, OnScreen(SSGestureManager.ringMaster.transform.position));
		EngineLoop.Step();
		Input.TouchUp(0);
		EngineLoop.Step();
	}

	// taps the ring meter when a ring is at its hit
	static void TapPerfectRings()
	{
		foreach (SSRingGesture ring in SSGestureManager.Instance.GetRingList())
			if (ring != null && ring.CanTouch() && ring.GetPointRatio() >= 1f)
			{
				Tap();
				return;
			}
	}

	// the round under way: the level loaded, the intro over (the tutorial seen before), the launch traced
	StreetStyle Play()
	{
		"YES".Save("TUTORIALS_ALREADY_SHOWN_SS");
		StreetStyle game = Choose("Argentina");
		RunUntil(() => game.GetState() == RBStateBasedGame.State.Playing, 10f);
		Trace(Launch());
		return game;
	}

	// waits for a ring at its hit and taps it; the points it brought
	static int Juggle(StreetStyle game)
	{
		int before = game.GetPoints();
		// a juggle has 3 seconds to come round and be tapped
		RunUntil(() => { TapPerfectRings(); return game.GetPoints() > before; }, 3f);
		return game.GetPoints() - before;
	}

	[Fact]
	public void ARoundIsPlayedFromTheLaunchThroughItsRingsToTheSummaryThenRetriedAndLeft()
	{
		StreetStyle game = Choose("USA");
		Assert.Equal("SS_USA", StreetStyleState.Instance.environmentManager.GetCurrentEnvironment().name);
		// m_Tweak only exists once the game's scene has loaded, so this has to come after Choose;
		// at 1000, the round's points reach bronze
		m_Tweak.m_BronzePointThresholds[0] = 1000;
		RunUntil(() => game.GetState() == RBStateBasedGame.State.Intro, 10f);

		// the first time, the tutorial stops the game until it is closed
		RunUntil(() => game.GetState() == RBStateBasedGame.State.Tutorial, 10f);
		RunUntil(() => GameStateManager.Instance.isStateActive(HowToPlayState.Instance));
		// the tutorial holds time at 0 until it is closed
		Assert.Equal(0f, Time.timeScale);
		HowToPlayState.Instance.onTouchButton1(null);	// skip, and yes, from now on
		RunUntil(() => GameStateManager.Instance.isStateActive(PopupState.Instance));
		PopupState.Instance.onTouchButton2(null);
		RunUntil(() => game.GetState() == RBStateBasedGame.State.Playing);

		// the clock starts once the launch is traced; every ring is then tapped at its hit until the clock runs out
		Trace(Launch());
		// the clock is timed from here, so the check below compares it with the track's 20
		float clockStart = Time.time;
		Assert.True(game.GetPoints() > 0);
		RunUntil(() => { TapPerfectRings(); return game.GetState() == RBStateBasedGame.State.SummaryScreen; }, 60f);
		Assert.True(Time.time - clockStart >= m_Track.m_Length);
		Assert.Equal(game.GetPoints(), LvlCompleteState.score);
		Assert.Equal(GameBase.MedalLevel.BRONZE, LvlCompleteState.medal);
		Assert.Equal(GameBase.MedalLevel.BRONZE, ScoreManager.Instance.GetMedalFor(PluginManager.eScoreMode.STREET_STYLE_2));
		RunUntil(() => GameStateManager.Instance.isStateActive(TalkingHeadState.Instance));

		// the summary's retry starts a new round; leaving it stops the game and takes its gestures away
		TalkingHeadState.PopMe(null);
		// the summary's retry goes to the game's state as a message from the talking head
		StreetStyleState.Instance.OnMessage(TalkingHeadState.Instance, "RetryGame");
		RunUntil(() => game.GetState() == RBStateBasedGame.State.Playing, 15f);
		Assert.Equal(0, game.GetPoints());
		StreetStyleState.Instance.OnMessage(TalkingHeadState.Instance, "ExitGame");
		Assert.Equal(RBStateBasedGame.State.Idle, game.GetState());
		RunUntil(() => GameObject.Find("GestureManager") == null);
		// leaving the game puts the main camera's field of view back to 60
		Assert.Equal(60f, Camera.main.fieldOfView);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AnEmptySlotInTheTracksCombosIsPassedOverAndTheRoundPlays()
	{
		// the engine's loader is wrapped: it runs first, since the track is only built while the
		// resources' scene loads, and then a null is put in front of the combos
		System.Func<string, int, bool, bool> load = Application.SceneLoader;
		Application.SceneLoader = (name, index, additive) =>
		{
			bool loaded = load(name, index, additive);
			// launch and trick keep their order; only the first slot is empty
			if (name == "streetstyle") m_Track.m_ComboSequences = new[] { null, m_Track.m_ComboSequences[0], m_Track.m_ComboSequences[1] };
			return loaded;
		};
		StreetStyle game = Play();

		Assert.True(game.GetPoints() > 0);
		// the first juggle after the launch scores 200, as it does when no slot is empty
		Assert.Equal(200, Juggle(game));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// the ring's hit comes JuggleTimeToShowHint after it starts; the finger lands on the ring meter
	static SSRingGesture RingHitAt(float hitTime)
	{
		GameObject ring = (GameObject)Object.Instantiate(SSAnimationPlayer.Instance.GetRingPrefab());
		SSRingGesture gesture = ring.GetComponent<SSRingGesture>();
		// the ring starts JuggleTimeToShowHint before its hit, so its hit falls at hitTime
		gesture.Set(hitTime - SSGestureManager.JuggleTimeToShowHint, Vector3.zero);
		return gesture;
	}

	[Fact]
	public void ARingTouchedAtItsHitScoresPerfectAndOneTouchedTooEarlyIsAFalseHit()
	{
		StreetStyle game = MakeGame();
		SSGestureManager manager = SSGestureManager.Instance;

		float hit = Time.time + 2f;
		SSRingGesture ring = RingHitAt(hit);
		// 0.05 before the hit still counts as at the hit; 0.5 before, below, is too early
		RunUntil(() => Time.time >= hit - 0.05f);
		Tap();

		Assert.Equal(SSRingGesture.State.SUCCESS, ring.state);
		Assert.Equal(game.tweak.m_JugglePoints, game.GetPoints());
		Assert.Equal(1, manager.GetTapStreak());

		hit = Time.time + 2f;
		ring = RingHitAt(hit);
		RunUntil(() => Time.time >= hit - 0.5f);
		Tap();

		Assert.Equal(SSRingGesture.State.FAIL, ring.state);
		// a false hit adds nothing and clears the streak
		Assert.Equal(game.tweak.m_JugglePoints, game.GetPoints());
		Assert.Equal(0, manager.GetTapStreak());
	}

	// a hold put in play as a combo's hold timing puts it: its ball shows after the hint and the preparation
	static SSHoldGesture Hold()
	{
		SSHoldGesture hold = ((GameObject)Object.Instantiate(SSAnimationPlayer.Instance.GetHoldPrefab())).GetComponent<SSHoldGesture>();
		// default timing, starting now; the tests below wait for GO before they touch
		hold.Set(new SSSubSequence.HoldTiming(), Time.time);
		return hold;
	}

	[Fact]
	public void AFingerHeldOnTheBallForTheHoldTimeScoresAndOneLiftedEarlyFails()
	{
		StreetStyle game = MakeGame();
		SSHoldGesture hold = Hold();
		RunUntil(() => hold.state == SSHoldGesture.State.GO);
		Input.TouchDown(0, OnScreen(hold.transform.position));
		// held for up to 0.6 seconds it succeeds, while the release at 0.4 below fails
		RunUntil(() => hold.state != SSHoldGesture.State.GO, 0.6f);
		Input.TouchUp(0);

		Assert.Equal(SSHoldGesture.State.SUCCESS, hold.state);
		Assert.Equal(100, game.GetPoints());
		Assert.Equal(1, SSGestureManager.Instance.GetTapStreak());

		hold = Hold();
		RunUntil(() => hold.state == SSHoldGesture.State.GO);
		Input.TouchDown(0, OnScreen(hold.transform.position));
		EngineLoop.Run(0.4f);
		Input.TouchUp(0);
		// the fail only shows a frame or more after the finger is lifted
		RunUntil(() => hold.state != SSHoldGesture.State.GO);

		Assert.Equal(SSHoldGesture.State.FAIL, hold.state);
		Assert.Equal(100, game.GetPoints());
		Assert.Equal(0, SSGestureManager.Instance.GetTapStreak());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AComboAbortedWhileItsGesturesAreQueuedTakesThemOutOfTheScene()
	{
		MakeGame();
		// the guy juggles on his foot, as between combos
		SSAnimationPlayer.Instance.Play("Rt_Foot_Idle");
		EngineLoop.Step();
		SSComboSequence.AnimationDetails trick = new SSComboSequence.AnimationDetails { Name = "Rt_Foot_Trick", StartTime = 0f };
		trick.m_HoldTiming = new[] { new SSSubSequence.HoldTiming() };
		// made here rather than by the game, so its Update is called by hand below
		SSComboSequencePlayer player = new SSComboSequencePlayer();
		player.Set(Combo("Trick", SSTrack.Difficulty.VeryEasy, trick));
		EngineLoop.Step();
		Assert.NotNull(GameObject.Find("HoldBall(Clone)"));

		SSGestureManager.Instance.Abort();
		// the abort is only acted on when the player updates
		player.Update();
		EngineLoop.Step();
		Assert.Null(GameObject.Find("HoldBall(Clone)"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// a curve put in play as a combo's gesture timing puts it: its target waits at the start, then moves along it
	static SplineRenderer Curve(bool launch)
	{
		SSCurveGesture curve = new GameObject("Line").AddComponent<SSCurveGesture>();
		curve.Set(new SSSubSequence.GestureTiming { m_Gesture = Line() }, Time.time);
		if (launch) curve.UseAsLaunchGesture();
		SplineRenderer renderer = null;
		RunUntil(() => (renderer = curve.GetComponentInChildren<SplineRenderer>()) != null);
		return renderer;
	}

	[Fact]
	public void AFingerThatFollowsTheTargetScoresByTheTimeItStaysOnIt()
	{
		StreetStyle game = MakeGame();
		Trace(Curve(false));
		int whole = game.GetPoints();
		// traced all the way, a curve gives close to 100; a frame or so off the target costs a
		// little
		Assert.InRange(whole, 95, 100);

		// the finger lets go halfway along
		SplineRenderer curve = Curve(false);
		EngineLoop.Step();
		Input.TouchDown(0, OnScreen(curve.getTargetPos()));
		// the line runs from -1 to 1 about its transform, so passing x 0 is halfway
		RunUntil(() => curve.getTargetPos().x >= curve.transform.position.x);
		Input.TouchUp(0);
		RunUntil(() => curve.isDone());
		EngineLoop.Step();
		// half the way on the target, about half the points
		Assert.InRange(game.GetPoints() - whole, 45, 55);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ALaunchCurveSlowsTimeUntilTouchedAndFlubsTheComboWhenItIsNot()
	{
		StreetStyle game = MakeGame();
		SplineRenderer curve = Curve(true);
		// untouched, the launch slows time to the bullet time rate within 3 seconds
		RunUntil(() => Time.timeScale < 1f, 3f);
		Assert.Equal(m_Tweak.m_BulletTimeRate, Time.timeScale);

		// bullet time ends on its own after its length, and the curve is done by then
		RunUntil(() => curve.isDone(), m_Tweak.m_BulletTimeLength + 0.1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(SSGestureManager.Instance.QualifyForComboFail());
		Assert.Equal(0, game.GetPoints());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void JugglesInAStreakRaiseTheMeterPastItsStarsAndTheTierThatStartsATrickWhichUnlocksElsewhere()
	{
		StreetStyle game = Play();
		SSGestureManager manager = SSGestureManager.Instance;
		StreetStyleTrackControl track = game.GetComponentInChildren<StreetStyleTrackControl>();
		UIStreetStyleHUD hud = UIStreetStyleHUD.Instance;
		Assert.Equal(200, Juggle(game));
		int clock = track.GetTimeRemaining();

		// 600 points of progression: past the meter's first star, which lights, and the level-up adds time
		Assert.Equal(300, Juggle(game));
		// the level-up at the first star adds time to the clock
		Assert.True(track.GetTimeRemaining() > clock);
		Assert.Equal(Color.white, hud.GetEasyThresholdMarker().texture.color);
		Assert.NotEqual(Color.white, hud.GetMediumThresholdMarker().texture.color);
		EngineLoop.Step();
		// one step, so the ball's flap has taken the new height
		Assert.InRange(hud.GetScoreBallFlap().m_DesiredHeight, 2f / 9f, 5f / 9f);

		// the streak's bonus stops at 250; at 1000 the next tier starts the trick
		Assert.Equal(350, Juggle(game));
		Assert.Equal(SSGestureManager.ProgressionTier.InitJuggleOnly, manager.currentProgressionTier);
		Assert.Equal(350, Juggle(game));
		Assert.Equal(SSGestureManager.ProgressionTier.EasyTrick, manager.currentProgressionTier);
		RunUntil(() => SSAnimationPlayer.Instance.isPlaying("Rt_Foot_Trick"));

		// done here, where it is in from the start, it is unlocked for the level where it has to be
		RunUntil(() => { TapPerfectRings(); return PlayerPrefs.HasKey("SS_Combo_Unlocked_Trick"); });
		Assert.Equal(1, PlayerPrefs.GetInt("SS_Num_Combos_Unlocked"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// a camera of the level that turns about the guy's spot, 10 in front of it and facing it, played by its constant player
	static T Orbit<T>(string name) where T : SSCameraBase
	{
		// under the level, since the game's cameras are picked from the level's children
		T orbit = Add<T>("Locator_" + name, Node(name, GameObject.Find("SS_Argentina")));
		orbit.transform.position = new Vector3(0f, 0f, -10f);
		Add<ConstantCameraPlayer>("Player", orbit.gameObject);
		return orbit;
	}

	[Fact]
	public void OrbitingCamerasTurnAboutTheGuyAndEndTheirSpinAtTheLimit()
	{
		MakeGame();
		// a second's spin of 20 a second, to the right, from a start of 80 to the right: it starts at 60 to end at the limit
		SSCameraPoint round = Orbit<SSCameraPoint>("Round");
		// limits of 80 to each side, flat and at one distance, so only the sideways spin is tried
		round.m_LeftCameraLimit = round.m_RightCameraLimit = 80f;
		round.m_TopCameraLimit = round.m_BottomCameraLimit = 0f;
		round.m_CloseCameraLimit = round.m_FarCameraLimit = 1f;
		round.m_MinSpinSpeed = round.m_MaxSpinSpeed = 20f;
		round.m_CounterClockwiseSpin = false;
		// a second's spin of 20 a second, up, from the top limit of 0: it starts 20 below
		SSCameraVert up = Orbit<SSCameraVert>("Up");
		up.m_LeftCameraLimit = up.m_RightCameraLimit = up.m_TopCameraLimit = up.m_BottomCameraLimit = 0f;
		up.m_CloseCameraLimit = up.m_FarCameraLimit = 1f;
		up.m_MinSpinSpeed = up.m_MaxSpinSpeed = 20f;
		up.m_UpClockwiseSpin = false;
		EngineLoop.Step();

		Vector3 position;
		Quaternion rotation;
		round.EvaluateCamera(out position, out rotation);
		// 60 to the right is a yaw of -60 here; 0.02 allows for one frame's step
		Assert.True((rotation * Vector3.forward - Quaternion.Euler(0f, -60f, 0f) * Vector3.forward).magnitude < 0.02f, rotation.eulerAngles.ToString());
		// at any turn the camera faces the guy's spot at the origin
		Assert.True((rotation * Vector3.forward - (-position).normalized).magnitude < 1e-3f, position.ToString());
		up.EvaluateCamera(out position, out rotation);
		// the guy's spot is 1 up; the start is the 10 back turned 20 about x
		Assert.True((position - Vector3.up - Quaternion.AngleAxis(-20f, Vector3.right) * new Vector3(0f, 0f, -10f)).magnitude < 0.2f, position.ToString());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ACameraChangeAfterTheLevelIsReplacedPicksFromTheNewLevelsCameras()
	{
		MakeGame();
		Object.DestroyImmediate(GameObject.Find("SS_Argentina"));
		Level("SS_USA");
		SSAnimationPlayer.Instance.ForceCameraChange(true);
		// the camera comes from the new level, not from the one that was destroyed
		Assert.Same(GameObject.Find("SS_USA"), SSAnimationPlayer.camera.CurrentCamera.transform.parent.gameObject);
		// the last one listed goes while the first is on: the change goes to the one left, weightless as it is
		if (SSAnimationPlayer.camera.CurrentCamera.name != "Locator_Cam1") SSAnimationPlayer.Instance.ForceCameraChange(true);
		// the camera on is the first, so taking the third away leaves only the second to change to
		Object.DestroyImmediate(GameObject.Find("Locator_Cam3"));
		SSAnimationPlayer.Instance.ForceCameraChange(true);
		Assert.Equal("Locator_Cam2", SSAnimationPlayer.camera.CurrentCamera.name);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// a paint splat's scale and alpha: two keys, three seconds apart
	static TweakableAnimationCurve ThreeSeconds()
	{
		TweakableAnimationCurve curve = ScriptableObject.CreateInstance<TweakableAnimationCurve>();
		// both keys at 1, so a splat stays at full scale and alpha until the curve ends at 3
		// seconds
		curve.m_Curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(3f, 1f));
		return curve;
	}

	// the spawn manager's pools, one object of each prefab, each prefab a painted splat
	static SpawnManager Pools<T>(params string[] names) where T : Component
	{
		SpawnManager pools = new GameObject("SpawnManager").AddComponent<SpawnManager>();
		pools.m_PoolData = System.Array.ConvertAll(names, name =>
		{
			GameObject splat = Prefab(name);
			splat.renderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
			T paint = splat.AddComponent<T>();
			// the fields are set by reflection, since T is only known to be a Component
			typeof(T).GetField("m_Scale").SetValue(paint, ThreeSeconds());
			typeof(T).GetField("m_Alpha").SetValue(paint, ThreeSeconds());
			return new SpawnManager.PoolData { m_Prefab = splat, m_Count = 1 };
		});
		// one object of each prefab, so a second fetch of a name would find its pool empty
		pools.PopulatePools();
		return pools;
	}

	// a foot that comes down on the floor well below the hips leaves a footprint, which lasts as long as its curves
	[Fact]
	public void AFootLandingOnTheFloorLeavesAFootprintForAsLongAsItsCurvesRun()
	{
		Pools<FloorPaintSplat>("FloorSplat1", "FloorSplat2", "FloorSplat3");
		// hips at 1.5, floor top near -0.5, foot at 0.5, so a landing is 2 below the hips
		Node("spine_1", null, 0f, 1.5f, 0f);
		Node("Floor", null, 0f, -0.5f, 0f).AddComponent<BoxCollider>();
		GameObject bone = Node("rt_foot", null, 0f, 0.5f, 0f);
		GameObject foot = Node("Shoe", bone);
		foot.AddComponent<SphereCollider>().radius = 0.1f;
		foot.AddComponent<Rigidbody>().useGravity = false;
		foot.AddComponent<StreetStyleFoot>();

		FloorPaintSplat print = null;
		// the foot goes down 0.05 a frame until a print shows, for at most a second
		RunUntil(() => { bone.transform.position += Vector3.down * 0.05f; return (print = Object.FindObjectOfType(typeof(FloorPaintSplat)) as FloorPaintSplat) != null; }, 1f);
		// 2.8 of the curve's 3 seconds: still there, then gone within 0.5 more
		EngineLoop.Run(2.8f);
		Assert.True(print.gameObject.active);
		RunUntil(() => !print.gameObject.active, 0.5f);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void APaintSplatInTheAirLastsAsLongAsItsCurvesRun()
	{
		Spawnable splat = Pools<AirPaintSplat>("AirSplat").Fetch("AirSplat", Vector3.zero);
		EngineLoop.Run(2.8f);
		Assert.True(splat.gameObject.active);
		RunUntil(() => !splat.gameObject.active, 0.5f);
	}

	[Fact]
	public void ARandomAnimationAskedForWithNoListOfPlacesMayEndAnywhere()
	{
		SSAnimation set = ScriptableObject.CreateInstance<SSAnimation>();
		set.m_Info = new[] { Info("Rt_Foot_2_Floor") };
		// with one animation, it is the one returned, whatever place it ends at
		Assert.Equal("Rt_Foot_2_Floor", set.GetRandomAnimation(SSAnimation.BodyLocation.Foot, SSAnimation.Type.Normal));
	}

	// two colour sets that both still carry the placeholder name: the second one's own material takes its colours
	[Fact]
	public void ColourSetsThatShareANameStillColourTheirOtherMaterials()
	{
		StreetStyle game = MakeGame();
		SSMasterColor.MaterialSet wall = new SSMasterColor.MaterialSet();
		// the first name is the one every set gets by default, so both sets carry it; Wall is the
		// second set's own
		wall.m_Names = new[] { wall.m_Names[0], "Wall" };
		wall.m_Data.m_Color[0].m_Array = new[] { Color.green, Color.blue };
		game.m_Colors.m_Materials = new[] { new SSMasterColor.MaterialSet(), wall };
		EngineLoop.Run(0.1f);
		// the wall takes the second set's colours even though the first set has the same name
		Assert.Equal(wall.m_Data.m_Color[0].m_CachedColor, GameObject.Find("Wall").renderer.sharedMaterial.color);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// a crowd in the level with no effects to play idles on and on, its idle a clip of a second
	[Fact]
	public void ACrowdWithNoEffectsIdlesWithoutHoldingUpTheFrame()
	{
		MakeGame();
		GameObject crowd = Node("Crowd", GameObject.Find("SS_Argentina"));
		crowd.AddComponent<Animation>().AddClip(new AnimationClip(), "Idle");
		// inactive while the empty effects list is set, so the activation below is what starts the
		// crowd
		crowd.active = false;
		crowd.AddComponent<CrowdAnimationController>().effects = new CrowdAnimationController.EffectInfo[0];
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		crowd.active = true;
		// the activation must come back within 5 seconds and not hold up the frame
		Assert.True(watch.ElapsedMilliseconds < 5000, watch.ElapsedMilliseconds + " ms");
		EngineLoop.Run(6f);
		Assert.True(crowd.animation.isPlaying);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AJuggleOnTheFootTransfersToAnotherAllowedPlaceEvenWhenTheFootIsListedLast()
	{
		Play();
		// every idle on the foot transfers, to a place drawn from the list
		m_Tweak.m_AllowedJuggleLocations = new[] { SSAnimation.BodyLocation.Knee, SSAnimation.BodyLocation.Foot };
		// a transfer on every idle, so the wait below does not depend on chance
		m_Tweak.m_JuggleTransfer = 1;
		RunUntil(() => SSAnimationPlayer.Instance.isPlaying("Foot_2_Knee"));
		RunUntil(() => SSAnimationPlayer.Instance.isPlaying("Knee_2_Foot"));
		EngineLoop.Run(3f);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheTimeLeftInTheAnimationIsNoneUntilTheFirstQueuedOneStarts()
	{
		MakeGame();
		SSAnimationPlayer player = SSAnimationPlayer.Instance;
		player.PlayNow("Rt_Foot_Idle");
		// PlayNow queues the idle, and its time only counts once a step has started it
		Assert.Equal(0f, player.GetRemainingTimeInAnimation());
		EngineLoop.Step();
		Assert.InRange(player.GetRemainingTimeInAnimation(), 0.9f, 1f);
	}

	[Fact]
	public void AtTheFirstStarTheCameraChangesToOnePickedByWeightAndEachSuccessPushesTheColours()
	{
		StreetStyle game = Play();
		StreetStyleCamera cameras = SSAnimationPlayer.camera;
		Assert.Equal("Locator_Cam1", cameras.CurrentCamera.name);
		// the lights only come on at the first star
		Assert.Null(GameObject.Find("b1_Lights"));
		float colour = SSColorManager.Instance.m_Value;
		Juggle(game);
		EngineLoop.Run(0.3f);
		// the colour value has gone up after the success
		Assert.True(SSColorManager.Instance.m_Value > colour);
		Assert.Equal(game.m_Colors.m_Default.m_Color[0].m_CachedColor, GameObject.Find("Wall").renderer.sharedMaterial.color);

		// the star's lights come on and the camera goes to the third, the second weighing nothing
		Juggle(game);
		RunUntil(() => GameObject.Find("b1_Lights") != null);
		Assert.Equal("Locator_Cam3", cameras.CurrentCamera.name);
		RunUntil(() => (Camera.main.transform.position - cameras.CurrentCamera.transform.position).magnitude < 0.01f);
		// the ring meter sits at the current camera's juggle point, 5 in front of the gesture
		// camera
		Vector3 meter = SSGestureManager.GestureCam.ViewportToWorldPoint(new Vector3(0.75f, 0.25f, 5f));
		Assert.Equal(meter, SSGestureManager.ringMaster.transform.position);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
