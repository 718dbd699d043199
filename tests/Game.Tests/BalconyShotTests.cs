/*
 * Drives the Balcony Shot mini-game end to end through the engine loop. The constructor builds
 * every object the game and HUD need, then hands the game object to BalconyShotState. Each test
 * then waits for the round with StartRound and fires with Swipe, which feeds touch input one frame
 * at a time. Helpers pick out what is live in the scene (Active, BallsShot, LastShot, Specials).
 * Tests shape a round through the shared m_Stats and m_Tweak assets, some before StartRound and
 * some during play. Expected scores are mostly built from the tweak's own tables rather than fixed
 * numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Balcony Shot: the test builds what the level scene, the HUD scene and the game's prefabs hold (camera
// locators, the launching spot, the pools of balls, balconies, specials and effects, a building with two
// balconies), the game loads the level and runs its intro, and the round starts; shots are swiped on the touch screen.
public class BalconyShotTests : EngineTest
{
	/// <summary>
	/// The game component under test; it goes on the "BalconyShot" object only after that object's
	/// pools have been filled.
	/// </summary>
	readonly BalconyShot m_Game;
	/// <summary>
	/// Tuning asset shared with the game. Tests read its tables (floor points, streak bonus,
	/// special points) to build expected scores, and some overwrite entries before the round.
	/// </summary>
	readonly BalconyShotVariables m_Tweak;
	/// <summary>
	/// Level stats for the six balconies, plus the spawn and drape settings that tests change to
	/// bring on specials or drapes.
	/// </summary>
	readonly BSEnvironmentStatsAsset m_Stats;
	/// <summary>
	/// The two balcony spots: m_Low at floor 0, column 0 and m_High at floor 2, column 1. A hit on
	/// m_High scores m_FloorPoints[2] and a hit on m_Low scores m_FloorPoints[0].
	/// </summary>
	readonly TargetLocation m_Low, m_High;

	// the summary's screens belong to the menus: here the summary only takes its place on the stack
	class Summary : TalkingHeadState
	{
		/// <summary>
		/// Returning null leaves nothing to wait on when the state is pushed, so it is on the stack
		/// at once and can be popped by the tests.
		/// </summary>
		public override YieldInstruction OnAdd() { return null; }
	}

	/// <summary>
	/// Order matters: static state is cleared first, the scene and assets are built next, and
	/// OnLoadComplete comes last, once the pools, HUD and summary state exist.
	/// </summary>
	public BalconyShotTests()
	{
		// Drops targets registered by an earlier test's objects, so FindBestTarget sees only this
		// level's two balconies.
		TargetUtility.UnregisterAll();
		// A fixed seed makes spawn chances and drape picks repeat from run to run.
		Random.seed = 0;
		// Touch input must be on for Swipe's TouchDown, TouchMove and TouchUp to reach the game.
		InputManager.isTouchEnabled = true;
		// Forces the Brazil level; Dispose clears this again.
		GameBase.levelOverride = "Brazil";
		new GameObject("UI").AddComponent<UI>();

		// Tagged MainCamera so Camera.main finds it, both for the game and for Swipe and
		// FindBestTarget, which project through it.
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// Locators are plain named objects with only a position. The intro starts where the
		// round's camera sits, and the outro pulls back and up to (0, 6, -10).
		Locator("Locator_BalconyShotIntroCamStart", new Vector3(0f, 2f, -6f));
		Locator("Locator_BalconyShotCamera", new Vector3(0f, 2f, -6f));
		// The launching spot, half a metre above the street.
		Locator("Locator_BalconyShotPlayer", new Vector3(0f, 0.5f, 0f));
		Locator("Locator_BalconyShotOutroCamEnd", new Vector3(0f, 6f, -10f));
		GameObject ground = new GameObject("Street");
		// A 1 m thick slab centred at y = -0.5 puts the street's surface at y = 0. It is 100 m
		// square, for balls and bottles to land on.
		ground.transform.position = new Vector3(0f, -0.5f, 10f);
		ground.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);

		// the level: a building 20 m away with a balcony on the ground floor and one on the third
		m_Stats = ScriptableObject.CreateInstance<BSEnvironmentStatsAsset>();
		m_Stats.NumColumns = 2;
		m_Stats.NumRows = 3;
		// Each of the 3 × 2 balconies gets a 3 × 3 hit box and a 2 s time window, whether or not a
		// spot is placed on it.
		for (int floor = 0; floor < 3; floor++)
		{
			for (int column = 0; column < 2; column++)
			{
				BSEnvironmentStatsAsset.BalconyStats stats = m_Stats.Get(floor, column);
				stats.m_HitBoxSize = new Vector2(3f, 3f);
				stats.m_MaxTimeWindow = 2f;
			}
		}
		// No drapes and no specials unless a test asks for them: the drape tests raise
		// m_MaxDrapes, and Bring replaces the chance array.
		m_Stats.m_MaxDrapes = 0;
		m_Stats.m_SpecialSpawnChance = new float[] { 0f, 0f, 0f };

		// The balcony prefab is a Target with a child trigger, 3 × 3 wide and 4 deep to match the
		// stats' hit box. A Detector on that trigger has the balcony as its listener. Tests shrink
		// or disable this BoxCollider to narrow or shut the opening.
		GameObject balcony = new GameObject("TargetBrazil");
		balcony.AddComponent<Target>();
		GameObject hitbox = new GameObject("Hitbox");
		hitbox.transform.parent = balcony.transform;
		BoxCollider trigger = hitbox.AddComponent<BoxCollider>();
		trigger.size = new Vector3(3f, 3f, 4f);
		trigger.isTrigger = true;
		hitbox.AddComponent<Detector>().m_Listener = balcony;

		// The level root takes the name the game builds for the Brazil asset on this device, and
		// Street finds it again under that same name.
		GameObject level = new GameObject(BalconyShot.AdjustAssetNameForGameAndDevice("Brazil"));
		level.AddComponent<BSEnvironmentStats>().m_Asset = m_Stats;
		// Two balconies are pooled, one for each TargetLocation below.
		Pools(level, balcony, 2);
		// Both spots stand in the building's plane at z = 20, 8 m apart sideways and 4 m apart in
		// height.
		m_Low = Location(level, 0, 0, new Vector3(-4f, 6f, 20f));
		m_High = Location(level, 2, 1, new Vector3(4f, 10f, 20f));

		// the game with its pool of launcher, balls, spawner, the specials the spawner brings on and their effects
		GameObject ball = new GameObject("SoccerBall");
		// A ball of 0.2 m radius; six are pooled for the launcher's waiting ball and the shots in
		// flight.
		ball.AddComponent<SphereCollider>().radius = 0.2f;
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<SoccerBall>();
		GameObject drag = new GameObject("Drag");
		drag.AddComponent<BLDrag>();
		GameObject spawner = new GameObject("TargetSpawner");
		spawner.AddComponent<TargetSpawner>();

		// The balloon is a solid sphere with a dynamic body. The bottle is a trigger sphere with a
		// kinematic body and a ConstantForce.
		GameObject balloon = Special<Balloon>("Balloon", false);
		balloon.AddComponent<Rigidbody>();
		GameObject bottle = Special<Bottle>("Bottle", true);
		bottle.AddComponent<Rigidbody>().isKinematic = true;
		bottle.AddComponent<ConstantForce>();
		// The fire effect carries a child Light, which the fire test expects to be enabled.
		GameObject flame = new GameObject("FlameGod");
		flame.AddComponent<FlameGod>();
		new GameObject("Light").AddComponent<Light>().transform.parent = flame.transform;

		GameObject game = new GameObject("BalconyShot");
		// Seventeen prefab–count pairs. Each special's prefab name equals a SpecialType member
		// name, which is how Specials and Points identify them.
		Pools(game, drag, 1, ball, 6, spawner, 1, balloon, 1, bottle, 1, flame, 1,
			Special<Crow>("Bird", true, "flyIn", "idle", "taunt", "flyaway"), 1, Special<BirdTree>("BirdTree", true, "flyIn", "flyaway"), 1,
			Special<Cactus>("Cactus", true), 1, Special<FlowerPot>("RealFlowerPot", true), 1,
			Fx("BalloonPop"), 2, Fx("BalloonPopNormal"), 2, Fx("Appear"), 4, Fx("Disappear"), 4, Fx("BrokenBottle"), 2, Fx("CactusBroken"), 2, Fx("FlowerPotBroken"), 2);
		m_Tweak = ScriptableObject.CreateInstance<BalconyShotVariables>();
		// A ball lasts 5 s, which also bounds the tests' waits for a missed ball or a triple's
		// balls to despawn.
		m_Tweak.m_BallLifetime = 5f;
		// Eleven values, one per special type, read by SpecialPoints at the type's index.
		m_Tweak.m_SpecialPoints = new int[] { 25, 30, 50, 75, 40, 60, 35, 45, 55, 65, 70 };
		// One reward per special type, each left at the enum's default value.
		m_Tweak.m_SpecialReward = new BalconyShot.Reward[(int)BalconyShot.SpecialType.Count];
		m_Game = game.AddComponent<BalconyShot>();
		m_Game.m_BSTweak = m_Tweak;
		m_Game.m_BSSounds = ScriptableObject.CreateInstance<BalconyShotSounds>();
		// The level select's game type; Dispose sets it back to the same value.
		LvlSelectState.gameType = PluginManager.eGameType.BALCONY_SHOT;
		"YES".Save("TUTORIALS_ALREADY_SHOWN");
		Hud();
		// Pushed in place of the real talking head; the round-end test waits for it to become
		// active.
		new GameObject("TalkingHeadState").AddComponent<Summary>();
		// Handing the built game object to the state starts loading; from here on, tests wait on
		// the game's own states.
		BalconyShotState.Instance.OnLoadComplete(game);
	}

	static void Locator(string name, Vector3 position)
	{
		new GameObject(name).transform.position = position;
	}

	/// <summary>
	/// Places a spot under the level root and gives it the floor and column whose stats and floor
	/// points apply to hits on it.
	/// </summary>
	static TargetLocation Location(GameObject level, int floor, int column, Vector3 position)
	{
		GameObject go = new GameObject("TargetLocation");
		go.transform.parent = level.transform;
		go.transform.position = position;
		TargetLocation location = go.AddComponent<TargetLocation>();
		location.m_Floor = floor;
		location.m_Column = column;
		return location;
	}

	// a special as its prefab holds it: the sphere the ball hits and, under it, its model (its rig's root joint) with its animations
	static GameObject Special<T>(string name, bool trigger, params string[] clips) where T : Component
	{
		GameObject go = new GameObject(name);
		// The trigger flag differs by special: the balloon is solid, while the others let the ball
		// pass through.
		go.AddComponent<SphereCollider>().isTrigger = trigger;
		// The child keeps the name joint13 as given. Its renderer gets a material, and each name
		// passed in is registered as an empty clip.
		GameObject model = new GameObject("joint13");
		model.transform.parent = go.transform;
		model.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		Animation animation = model.AddComponent<Animation>();
		foreach (string clip in clips)
			animation.AddClip(new AnimationClip(), clip);
		// The special's own component goes on last, after its collider and model exist.
		go.AddComponent<T>();
		return go;
	}

	static GameObject Fx(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<FX>();
		return go;
	}

	// the spawner brings one of each of these specials onto a balcony as the round starts
	void Bring(params BalconyShot.SpecialType[] types)
	{
		// Count serves as the enum's length. All three arrays are new and zeroed, so any type not
		// listed has chance 0.
		int count = (int)BalconyShot.SpecialType.Count;
		m_Stats.m_SpecialSpawnDelay = new float[count];
		m_Stats.m_SpecialSpawnMax = new int[count];
		m_Stats.m_SpecialSpawnChance = new float[count];
		foreach (BalconyShot.SpecialType type in types)
		{
			// Each listed type spawns after 0.2 s, at most once, with chance 1.
			m_Stats.m_SpecialSpawnDelay[(int)type] = 0.2f;
			m_Stats.m_SpecialSpawnMax[(int)type] = 1;
			m_Stats.m_SpecialSpawnChance[(int)type] = 1f;
		}
	}

	static T[] Active<T>() where T : Component
	{
		// Unity's FindObjectsOfType returns only active objects, so despawned pool members are
		// left out.
		return Object.FindObjectsOfType(typeof(T)) as T[];
	}

	// prefabs and counts, in pairs; the prefabs are put away as Unity keeps them out of the scene
	static void Pools(GameObject owner, params object[] pools)
	{
		SpawnManager manager = owner.AddComponent<SpawnManager>();
		// Takes pools.Length / 2 pairs: an odd trailing entry is ignored, and a wrong type in
		// either slot of a pair throws on the cast.
		manager.m_PoolData = new SpawnManager.PoolData[pools.Length / 2];
		for (int i = 0; i < manager.m_PoolData.Length; i++)
		{
			GameObject prefab = (GameObject)pools[i * 2];
			prefab.SetActiveRecursively(false);
			manager.m_PoolData[i] = new SpawnManager.PoolData { m_Prefab = prefab, m_Count = (int)pools[i * 2 + 1] };
		}
		// Fills the pools only after every pair has been set.
		manager.PopulatePools();
	}

	// the HUD scene: the clock, the points and the streak bar with the winged ball that rides it
	static void Hud()
	{
		// Every HUD part goes through Ui onto UI.DefaultLayer. TimeTxt sits under ClockImg, and
		// the four wing transforms and Glow sit under StreakBallWings.
		GameObject hud = new GameObject(UIBalconyShotHUD.UIName);
		Ui<UIProgressBarGO>(hud, "StreakBar");
		Ui<UIAnchor>(hud, "StreakBall");
		Ui<UITextureGO>(hud, "StreakBarEmpty");
		Ui<UITextGO>(hud, "PointsTxt");
		Ui<UITextGO>(Ui<UITextureGO>(hud, "ClockImg").gameObject, "TimeTxt");
		BallFlapControl flap = Ui<BallFlapControl>(hud, "StreakBallWings");
		// A fresh data asset, in which every action's horizontal curve is then set to a straight
		// line from 0 to 1.
		flap.m_Data = ScriptableObject.CreateInstance<BallFlapControlSO>();
		foreach (BallFlapControl.ActionDetails action in flap.m_Data.m_ActionDetails)
			action.m_HorzontalMovement = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		foreach (string wing in new[] { "LWP", "RWP", "LWGP", "RWGP" })
			Ui<Transform>(flap.gameObject, wing);
		Ui<UITextureGO>(flap.gameObject, "Glow");
	}

	static T Ui<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.layer = UI.DefaultLayer;
		go.transform.parent = parent.transform;
		// For T = Transform the new object already has one, which GetComponent returns; any other
		// type is added.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// the level loads and the intro runs; the round starts once the camera is in place, the tutorial having been seen
	void StartRound()
	{
		// Waits up to 10 s for loading and the intro to reach Playing, then up to the default 5 s
		// for a launcher in ShotReady.
		RunUntil(() => m_Game.GetState() == RBStateBasedGame.State.Playing, 10f);
		RunUntil(() => m_Game.GetLauncher() != null && m_Game.GetLauncher().m_ShotState == BallLauncher.State.ShotReady);
	}

	// a straight swipe that starts at the ball and lets go over the given point of the world
	void Swipe(Vector3 at)
	{
		BallLauncher launcher = m_Game.GetLauncher();
		// Each swipe waits for the launcher to be ready, so back-to-back swipes do not overlap a
		// reload.
		RunUntil(() => launcher.m_ShotState == BallLauncher.State.ShotReady);
		// The swipe starts at the launcher's projected position and ends at the target's projected
		// position.
		Vector2 from = Camera.main.WorldToScreenPoint(launcher.transform.position);
		Vector2 to = Camera.main.WorldToScreenPoint(at);
		Input.TouchDown(0, from);
		// The touch-down gets a frame of its own before any move.
		EngineLoop.Step();
		// Six equal moves, one per frame: at i = 3 the finger is halfway, and at i = 6 it is over
		// the target.
		for (int i = 1; i <= 6; i++)
		{
			Input.TouchMove(0, from + (to - from) * (i / 6f));
			EngineLoop.Step();
		}
		Input.TouchUp(0);
		// After release, waits up to 0.5 s for the launcher to leave Shooting; tests assert
		// Reloading right after this returns.
		RunUntil(() => launcher.m_ShotState != BallLauncher.State.Shooting, 0.5f);
	}

	[Fact]
	public void ARoundPlaysFromTheFirstTouchThroughSixtySecondsToTheSummaryWithItsPointsAndMedalAndExitLeavesIt()
	{
		// With thresholds of 10 and 20, a single hit on the high balcony (20 points) reaches
		// silver.
		m_Stats.m_BronzePointThreshold = 10;
		m_Stats.m_SilverPointThreshold = 20;
		RunUntil(() => m_Game.GetState() == RBStateBasedGame.State.Intro, 10f);
		// The intro uses a 40° view; after leaving the game the camera is back at 60°.
		Assert.Equal(40f, Camera.main.fieldOfView);
		StartRound();
		// Time is taken once the launcher is ready; the round must end 59.9 to 60.2 s later, in
		// Outro.
		float start = Time.time;

		Swipe(m_High.transform.position);
		RunUntil(() => m_Game.GetState() != RBStateBasedGame.State.Playing, 70f);
		Assert.Equal(RBStateBasedGame.State.Outro, m_Game.GetState());
		Assert.InRange(Time.time - start, 59.9f, 60.2f);
		RunUntil(() => m_Game.GetState() == RBStateBasedGame.State.SummaryScreen);
		Assert.Equal(20, LvlCompleteState.score);
		Assert.Equal(GameBase.MedalLevel.SILVER, LvlCompleteState.medal);
		// Three summary stats are expected: 1, 1 and 20.
		Assert.Equal(new float[] { 1, 1, 20 }, LvlCompleteState.statVals);
		// a new achievement: the talking head comes on before the level complete screen
		RunUntil(() => GameStateManager.Instance.isStateActive(TalkingHeadState.Instance));

		// the summary's Exit reaches the game through its state
		TalkingHeadState.PopMe(null);
		// Exit is sent to the game's state as if it came from the talking head, after the head has
		// been popped.
		BalconyShotState.Instance.OnMessage(TalkingHeadState.Instance, "ExitGame");
		RunUntil(() => UIBalconyShotHUD.Instance == null);
		Assert.Equal(60f, Camera.main.fieldOfView);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ABallSwipedAtABalconyFliesIntoItAndScoresItsFloor()
	{
		StartRound();

		Swipe(m_High.transform.position);

		// Straight after the swipe, the launcher is reloading.
		Assert.Equal(BallLauncher.State.Reloading, m_Game.GetLauncher().m_ShotState);
		RunUntil(() => m_Game.GetPoints() > 0, 3f);
		// m_High is on floor 2, so its hit scores m_FloorPoints[2] and starts a streak of 1.
		Assert.Equal(m_Tweak.m_FloorPoints[2], m_Game.GetPoints());
		Assert.Equal(1, m_Game.GetStreak());

		Swipe(m_Low.transform.position);
		RunUntil(() => m_Game.GetStreak() == 2, 3f);
		int streakBonus = m_Tweak.m_StreakBonus[0];
		// The second hit in a row adds floor 0's points plus the first streak bonus entry.
		Assert.Equal(m_Tweak.m_FloorPoints[2] + m_Tweak.m_FloorPoints[0] + streakBonus, m_Game.GetPoints());
	}

	[Fact]
	public void ABallThatLandsWithoutScoringBreaksTheStreakWhenItGoes()
	{
		StartRound();
		Swipe(m_High.transform.position);
		RunUntil(() => m_Game.GetStreak() == 1, 3f);

		// This point is at least 8 m from either balcony's centre, far outside their 3 m hit
		// boxes, so the shot misses.
		Swipe(new Vector3(-12f, 14f, 20f));
		// The ball of this second shot is found by its ID, 101.
		SoccerBall missed = System.Array.Find(Object.FindObjectsOfType(typeof(SoccerBall)) as SoccerBall[], b => b.m_BallID == 101);
		RunUntil(() => !missed.InAir(), 4f);
		// Landing alone leaves the streak at 1.
		Assert.Equal(1, m_Game.GetStreak());

		// The streak drops to 0 only once the ball despawns, within its 5 s lifetime.
		RunUntil(() => !missed.gameObject.active, m_Tweak.m_BallLifetime);
		Assert.Equal(0, m_Game.GetStreak());
		Assert.Equal(m_Tweak.m_FloorPoints[2], m_Game.GetPoints());
	}

	[Fact]
	public void ADrapedBalconyGivesItsRewardOnceAndCountsTheBanner()
	{
		// Two drapes, so both balconies get one; only the first drape kind has any weight.
		m_Stats.m_MaxDrapes = 2;
		m_Stats.m_DrapeSpawnDelay = 0.1f;
		m_Stats.m_DrapeSpawnLifetime = 30f;
		m_Tweak.m_DrapeWeights = new int[] { 1, 0, 0, 0, 0 };
		StartRound();
		RunUntil(() => m_High.IsDraped && m_Low.IsDraped);
		// The game length before the hit, so the time added by the drape can be measured.
		float gameLength = m_Game.m_CurrentGameLength;

		Swipe(m_High.transform.position);
		RunUntil(() => m_Game.GetPoints() > 0, 3f);

		Assert.Equal(m_Tweak.m_FloorPoints[2], m_Game.GetPoints());
		// The drape adds m_DrapePoints[0] to the game length, and the TimeBonus stat counts it
		// once.
		Assert.Equal(gameLength + m_Tweak.m_DrapePoints[0], m_Game.m_CurrentGameLength);
		Assert.Equal(1, ScoreManager.Instance.GetStatInt("TimeBonus"));
		// Only the balcony that was hit loses its drape.
		Assert.False(m_High.IsDraped);
		Assert.True(m_Low.IsDraped);
	}

	[Fact]
	public void ATripleShotWonOnABannerIsOneShotWhoseBallsShareTheHit()
	{
		m_Stats.m_MaxDrapes = 1;
		m_Stats.m_DrapeSpawnDelay = 0.1f;
		m_Stats.m_DrapeSpawnLifetime = 30f;
		m_Tweak.m_DrapeWeights = new int[] { 1, 0, 0, 0, 0 };
		m_Tweak.m_DrapeMinFloor = new int[] { 3, 1, 3, 5, 6 };
		// The only drape kind that can be picked now rewards a triple shot.
		m_Tweak.m_DrapeReward = new BalconyShot.Reward[] { BalconyShot.Reward.TripleShot, 0, 0, 0, 0 };
		StartRound();
		RunUntil(() => m_High.IsDraped);
		Swipe(m_High.transform.position);
		RunUntil(() => m_Game.GetStreak() == 1, 3f);
		// Winning the drape arms a triple shot for the next swipe.
		Assert.Equal(BallLauncher.ShotType.Triple, m_Game.GetLauncher().m_ShotType);

		// only the middle ball of the three fits through the low balcony's opening
		m_Low.GetTarget().GetComponentInChildren<BoxCollider>().size = new Vector3(0.2f, 3f, 0.5f);
		Swipe(m_Low.transform.position);
		// Firing spends the triple: the launcher is back to Normal.
		Assert.Equal(BallLauncher.ShotType.Normal, m_Game.GetLauncher().m_ShotType);
		// IDs above 100 mark balls shot this round; here, the three balls of the triple.
		SoccerBall[] shot = System.Array.FindAll(Object.FindObjectsOfType(typeof(SoccerBall)) as SoccerBall[], b => b.m_BallID > 100);
		Assert.Equal(3, shot.Length);

		RunUntil(() => System.Array.TrueForAll(shot, b => !b.gameObject.active), m_Tweak.m_BallLifetime);
		// The streak reaches 2: the two balls that miss and despawn do not break it.
		Assert.Equal(2, m_Game.GetStreak());
	}

	// the balls in play, not the one waiting at the launcher
	SoccerBall[] BallsShot()
	{
		// Compares against the launcher's current ball on each call, since that ball changes after
		// every reload.
		return System.Array.FindAll(Active<SoccerBall>(), b => b != m_Game.GetLauncher().m_SoccerBall);
	}

	SoccerBall LastShot()
	{
		SoccerBall[] shot = BallsShot();
		// Sorted by ascending ID, so the last element is the latest shot; an empty array would
		// throw on index -1.
		System.Array.Sort(shot, (a, b) => a.m_BallID - b.m_BallID);
		return shot[shot.Length - 1];
	}

	[Fact]
	public void RapidFireShootsItsAmmoAtTheCrosshairOnItsOwnThenWaitsForASwipeAgain()
	{
		// The ammo table; this test expects rapid fire to shoot three balls.
		m_Tweak.m_Ammo = new int[] { 1, 1, 3, 1 };
		StartRound();
		m_Game.GetReward(BalconyShot.Reward.RapidFire);

		Swipe(m_High.transform.position);	// it places the crosshair
		// Rapid fire ends within 0.6 s of the swipe, with the shot type back to Normal.
		RunUntil(() => m_Game.GetLauncher().m_ShotType == BallLauncher.ShotType.Normal, 0.6f);
		EngineLoop.Run(1f);
		Assert.Equal(3, BallsShot().Length);
		// After the volley, the launcher waits for a new swipe.
		Assert.Equal(BallLauncher.State.ShotReady, m_Game.GetLauncher().m_ShotState);
	}

	[Fact]
	public void ASplitShotBecomesThreeBallsASecondIntoItsFlightWhileTheLauncherReloads()
	{
		StartRound();
		BallLauncher launcher = m_Game.GetLauncher();
		m_Game.GetReward(BalconyShot.Reward.SplitShot);

		Swipe(m_Low.transform.position);
		Assert.Equal(BallLauncher.ShotType.Normal, launcher.m_ShotType);
		Assert.Equal(BallLauncher.State.Reloading, launcher.m_ShotState);
		RunUntil(() => launcher.m_ShotState == BallLauncher.State.ShotReady, m_Tweak.m_NormalReloadTime + 0.1f);
		// The reloaded ball waits exactly at the launcher.
		Assert.Equal(launcher.transform.position, launcher.m_SoccerBall.transform.position);
		SoccerBall ball = Assert.Single(BallsShot());

		// Within 0.5 s the one ball becomes three.
		RunUntil(() => BallsShot().Length == 3, 0.5f);
		// Sideways speeds are taken relative to the original ball. With a SplitAmount of 2, they
		// sort to -2, 0 and 2.
		float[] sideways = System.Array.ConvertAll(BallsShot(), b => b.rigidbody.velocity.x - ball.rigidbody.velocity.x);
		System.Array.Sort(sideways);
		Assert.Equal(new[] { -m_Tweak.m_SplitAmount, 0f, m_Tweak.m_SplitAmount }, sideways);
		// All three balls keep the original ball's ID.
		Assert.All(BallsShot(), b => Assert.Equal(ball.m_BallID, b.m_BallID));
		// Each of the three balls adds to the streak, which reaches 3.
		RunUntil(() => m_Game.GetStreak() == 3, 2f);
	}

	// the specials out, each pooled under the name of its type
	static RBObject[] Specials()
	{
		// Enum.IsDefined with a string matches a member name exactly, case included, so only
		// objects whose pool name equals a SpecialType name count.
		return System.Array.FindAll(Active<RBObject>(), o => System.Enum.IsDefined(typeof(BalconyShot.SpecialType), o.m_PrefabName));
	}

	int Points(RBObject special)
	{
		// Parses the prefab name back to its type; a name that is not a member would throw.
		return SpecialPoints((BalconyShot.SpecialType)System.Enum.Parse(typeof(BalconyShot.SpecialType), special.m_PrefabName));
	}

	int SpecialPoints(BalconyShot.SpecialType type)
	{
		return m_Tweak.m_SpecialPoints[(int)type];
	}

	[Fact]
	public void BirdsCactiAndFlowerPotsOnTheBalconiesScoreWhenTheBallGoesThroughThemAndGo()
	{
		Bring(BalconyShot.SpecialType.Bird, BalconyShot.SpecialType.BirdTree, BalconyShot.SpecialType.Cactus, BalconyShot.SpecialType.RealFlowerPot);
		StartRound();
		RunUntil(() => Specials().Length == 4);
		// Zeroing the chances stops further spawns, so the count can only fall from here.
		m_Stats.m_SpecialSpawnChance = new float[(int)BalconyShot.SpecialType.Count];	// no more come on
		EngineLoop.Run(4f);	// the birds have landed and can be scared off

		Swipe(m_High.transform.position);
		Swipe(m_Low.transform.position);
		RunUntil(() => Specials().Length == 0, 3f);
		// Two balcony hits in a row plus one streak bonus, plus each special's points once.
		Assert.Equal(m_Tweak.m_FloorPoints[2] + m_Tweak.m_FloorPoints[0] + m_Tweak.m_StreakBonus[0] + SpecialPoints(BalconyShot.SpecialType.Bird)
			+ SpecialPoints(BalconyShot.SpecialType.BirdTree) + SpecialPoints(BalconyShot.SpecialType.Cactus) + SpecialPoints(BalconyShot.SpecialType.RealFlowerPot), m_Game.GetPoints());
		Assert.Empty(EngineLoop.Exceptions);
	}

	// the balconies' openings are shut so that only the specials score
	void ShutBalconies()
	{
		m_Stats.m_SpecialSpawnChance = new float[(int)BalconyShot.SpecialType.Count];	// no more specials come on either
		// Disables each balcony's hitbox BoxCollider, so balls pass through the openings without
		// scoring.
		foreach (TargetLocation location in new[] { m_Low, m_High })
			location.GetTarget().GetComponentInChildren<BoxCollider>().enabled = false;
	}

	[Fact]
	public void ABalloonPopsAndScoresAndABottleKnockedUpByABallScoresNothingWhenItBreaksOnTheStreet()
	{
		Bring(BalconyShot.SpecialType.Balloon, BalconyShot.SpecialType.Bottle);
		StartRound();
		RunUntil(() => Specials().Length == 2);
		ShutBalconies();
		Balloon balloon = Active<Balloon>()[0];
		Bottle bottle = Active<Bottle>()[0];
		// A second for the specials to settle after spawning.
		EngineLoop.Run(1f);

		Swipe(balloon.transform.position);
		RunUntil(() => !balloon.gameObject.active, 3f);
		Assert.Equal(SpecialPoints(BalconyShot.SpecialType.Balloon), m_Game.GetPoints());
		// The pop effect is fetched from the game's pool and is still out.
		Assert.Equal(1, m_Game.spawnPool.CountOutstanding("BalloonPop"));

		Vector3 shelf = bottle.transform.position;
		Swipe(shelf);
		// The ball lifts the bottle more than 3 m before it falls.
		RunUntil(() => bottle.transform.position.y > shelf.y + 3f, 3f);
		RunUntil(() => !bottle.gameObject.active, 5f);
		Assert.Equal(1, m_Game.spawnPool.CountOutstanding("BrokenBottle"));
		// The bottle breaking on the street adds no points, and the streak is 0.
		Assert.Equal(SpecialPoints(BalconyShot.SpecialType.Balloon), m_Game.GetPoints());
		Assert.Equal(0, m_Game.GetStreak());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AFireBallBurstsIntoFlameAtTheFirstThingItTouchesAndBreaksEverySpecialAroundIt()
	{
		Bring(BalconyShot.SpecialType.Bottle, BalconyShot.SpecialType.Cactus, BalconyShot.SpecialType.Bird, BalconyShot.SpecialType.RealFlowerPot);
		StartRound();
		RunUntil(() => Specials().Length == 4);
		ShutBalconies();
		Vector3 shelf = Active<Cactus>()[0].transform.position;
		// Specials at the cactus's exact position share its spot; the others stand elsewhere.
		RBObject[] around = System.Array.FindAll(Specials(), o => o.transform.position == shelf);
		RBObject[] away = System.Array.FindAll(Specials(), o => o.transform.position != shelf);
		m_Game.GetReward(BalconyShot.Reward.FireShot);

		Swipe(shelf);
		Assert.Equal(BallLauncher.ShotType.Normal, m_Game.GetLauncher().m_ShotType);
		RunUntil(() => m_Game.spawnPool.CountOutstanding("FlameGod") == 1, 3f);
		// The flame fetched from the pool has its child Light switched on.
		Assert.True(m_Game.spawnPool.Outstanding("FlameGod")[0].GetComponentInChildren<Light>().enabled);
		int points = 0;
		foreach (RBObject special in around)
			points += Points(special);
		// Only the specials sharing the hit spot add their points.
		Assert.Equal(points, m_Game.GetPoints());
		Assert.All(away, special => Assert.True(special.gameObject.active));
		// The flame goes back to the pool within 1 s.
		RunUntil(() => m_Game.spawnPool.CountOutstanding("FlameGod") == 0, 1f);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// things of the street and the clothes hung over it, the test puts them where a shot at them comes down
	static T Street<T>(string name, float x, float y) where T : Component
	{
		GameObject go = new GameObject(name);
		// The leading "/" finds the level root only at the top of the hierarchy.
		go.transform.parent = GameObject.Find("/" + BalconyShot.AdjustAssetNameForGameAndDevice("Brazil")).transform;
		// These objects stand 1.5 m in front of the building's plane at z = 20.
		go.transform.position = new Vector3(x, y, 18.5f);
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 3f);
		return go.AddComponent<T>();
	}

	[Fact]
	public void ACarClothesShoesAndATrashcanScoreWhenABallHitsThemAndReactAndTheNextRoundPutsThemBack()
	{
		m_Tweak.m_CarSpeed = 0f;	// the car waits at the lights
		Car car = Street<Car>("Car", -9f, 1f);
		car.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		// The car's renderer gets two materials.
		car.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { new Material(), new Material() };
		Clothes clothes = Street<Clothes>("Shirt", -3f, 7f);
		Shoes shoes = Street<Shoes>("Shoes", 3f, 7f);
		Trashcan trashcan = Street<Trashcan>("Trashcan", 9f, 1f);
		trashcan.gameObject.AddComponent<Rigidbody>();
		trashcan.m_Lid = new GameObject("Lid");
		trashcan.m_Lid.transform.parent = trashcan.transform;
		// The lid sits 1 m above the can, where the retry puts it back.
		trashcan.m_Lid.transform.localPosition = Vector3.up;
		trashcan.m_Lid.AddComponent<BoxCollider>();
		trashcan.m_Lid.AddComponent<Rigidbody>();
		StartRound();
		Vector3 hung = clothes.transform.position;

		// One shot at each object, waiting up to 6 s for that ball to land before the next.
		foreach (Component thing in new Component[] { car, clothes, shoes, trashcan })
		{
			Swipe(thing.transform.position);
			SoccerBall ball = LastShot();
			RunUntil(() => !ball.InAir(), 6f);
		}
		Assert.Equal(SpecialPoints(BalconyShot.SpecialType.Car) + SpecialPoints(BalconyShot.SpecialType.Clothing)
			+ SpecialPoints(BalconyShot.SpecialType.Shoes) + SpecialPoints(BalconyShot.SpecialType.Trashcan), m_Game.GetPoints());
		// The hung clothes and shoes fall more than 5 m once hit.
		Assert.True(clothes.transform.position.y < hung.y - 5f);
		Assert.True(shoes.transform.position.y < hung.y - 5f);
		Assert.True(trashcan.m_Lid.collider.enabled);
		Assert.Empty(EngineLoop.Exceptions);

		// Retry from the pause menu. The clothes return to where they hung, and under the level
		// root like the car.
		BalconyShotState.Instance.OnMessage(PauseState.Instance, "RetryGame");
		StartRound();
		Assert.Equal(hung, clothes.transform.position);
		Assert.Equal(car.transform.parent, clothes.transform.parent);
		// the trashcan and its lid are held in place until the next hit
		Assert.True(trashcan.rigidbody.isKinematic);
		Assert.Equal(trashcan.transform.position + Vector3.up, trashcan.m_Lid.transform.position);
	}

	[Fact]
	public void AWireHalvesTheSpeedOfTheBallThatCrossesItAndSwingsButNotAgainWhileSwinging()
	{
		GameObject span = new GameObject("Wire");
		span.transform.position = new Vector3(0f, 5f, 8f);
		BoxCollider trigger = span.AddComponent<BoxCollider>();
		// A 40 × 20 m trigger, 0.2 m thick, across the street at z = 8, between the launcher and
		// the building.
		trigger.size = new Vector3(40f, 20f, 0.2f);
		trigger.isTrigger = true;
		SlowWire wire = span.AddComponent<SlowWire>();
		wire.m_RendererObject = new GameObject("Cable");
		StartRound();

		// The first ball has its z speed halved (slowing 0.5). The second arrives while the wire
		// still swings and keeps its speed (slowing 1).
		foreach (float slowing in new[] { 0.5f, 1f })
		{
			Swipe(m_Low.transform.position);
			SoccerBall ball = LastShot();
			// Speed is taken just after launch and compared to 3 decimals once the ball is past z
			// = 9.
			float speed = ball.rigidbody.velocity.z;
			RunUntil(() => ball.transform.position.z > 9f, 2f);
			Assert.Equal(speed * slowing, ball.rigidbody.velocity.z, 3);
			Assert.NotEqual(0f, wire.m_RendererObject.transform.localRotation.eulerAngles.z);
		}
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AClothesLineHalvesTheSpeedOfTheBallThatCrossesItBetweenItsSwingsAndSwings()
	{
		StartRound();
		Swipe(m_Low.transform.position);
		SoccerBall ball = LastShot();
		float speed = ball.rigidbody.velocity.z;
		// The line is built only once the ball is past z = 6, just before its z = 8 span.
		RunUntil(() => ball.transform.position.z > 6f, 2f);

		// the line, hung in the ball's way, is waiting for its next swing
		GameObject line = new GameObject("ClothesLine");
		GameObject span = new GameObject("Clothes");
		span.transform.parent = line.transform;
		span.transform.position = new Vector3(0f, 5f, 8f);
		BoxCollider trigger = span.AddComponent<BoxCollider>();
		trigger.size = new Vector3(40f, 20f, 0.2f);
		trigger.isTrigger = true;
		span.AddComponent<ClothesLine>();
		RunUntil(() => ball.transform.position.z > 9f, 1f);
		Assert.Equal(speed * 0.5f, ball.rigidbody.velocity.z, 3);
		Assert.NotEqual(Quaternion.identity, line.transform.localRotation);
		Assert.Empty(EngineLoop.Exceptions);
	}

	List<BSPopUp> PopUps()
	{
		// m_PopUps is private and is read by reflection; renaming it makes GetField return null,
		// and this line then throws.
		return (List<BSPopUp>)typeof(BalconyShot).GetField("m_PopUps", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(m_Game);
	}

	[Fact]
	public void TheHudFollowsTheRoundsTimeLeftPointsAndStreakAndPopsUpThePointsOfEachHit()
	{
		// A 16 s round, so the clock reaches its last 10 s about 6 s in.
		m_Tweak.m_GameLength = 16f;
		StartRound();
		RunUntil(() => UIBalconyShotHUD.IsReady);
		UIBalconyShotHUD hud = UIBalconyShotHUD.Instance;

		Swipe(m_High.transform.position);
		RunUntil(() => PopUps().Count == 1, 3f);
		// One more frame for the HUD to show the new total.
		EngineLoop.Step();
		Assert.Equal("20 points", hud.PointsTxt.text);
		Swipe(m_Low.transform.position);
		RunUntil(() => PopUps().Count == 2, 3f);	// the hit's and the streak's
		EngineLoop.Step();
		// 31 = 20 for the high hit plus 11 for the low hit and its streak bonus, shown as two
		// popups.
		Assert.Equal("31 points", hud.PointsTxt.text);
		RunUntil(() => PopUps().Count == 0, 1f);
		// the winged ball climbs the streak bar to two tenths of it, for a streak of two
		RunUntil(() => Mathf.Abs(hud.StreakBar.fillValue - (0.07f + 0.86f * 0.2f)) < 1e-4f, 2f);

		Assert.Equal(Color.white, ((UISprite)hud.TimeFace.texture).color);
		RunUntil(() => m_Game.GetRemainingTime() < 10f);
		EngineLoop.Step();
		Assert.Equal(" :10", hud.TimeTxt.text);
		// Under 10 s left, the clock text reads " :10" and its face turns red.
		Assert.Equal(Color.red, ((UISprite)hud.TimeFace.texture).color);
		Assert.Empty(EngineLoop.Exceptions);
	}

	bool Unlocked(BalconyShot.Achievements achievement)
	{
		// The game's enum value is cast straight to the plugin's, so the two enums must share
		// their numbers.
		return ScoreManager.Instance.IsAchievementUnlocked((PluginManager.eAchievement)achievement);
	}

	[Fact]
	public void TheEndOfARoundAwardsItsMedalAndAchievementsThroughScoreManagerARetryPlaysAgainAndARoundCutShortAwardsNothing()
	{
		// 2 s rounds, so the summary comes quickly.
		m_Tweak.m_GameLength = 2f;
		m_Stats.m_BronzePointThreshold = 10;
		m_Stats.m_SilverPointThreshold = 20;
		ScoreManager scores = ScoreManager.Instance;
		scores.HighScoresSmartAdd(BalconyShot.GameName + " " + GameBase.MedalLevel.SILVER, 4);	// silver on the four other levels

		StartRound();
		Swipe(m_High.transform.position);
		RunUntil(() => m_Game.GetState() == RBStateBasedGame.State.SummaryScreen, 10f);
		// Stage 1 records the silver medal, a high score of 20, and two achievements, without
		// RoomForImprovement.
		Assert.Equal(GameBase.MedalLevel.SILVER, scores.GetMedalFor(PluginManager.eScoreMode.BALCONY_SHOT_STAGE_1));
		Assert.Equal(20, scores.GetHighScore(PluginManager.eScoreMode.BALCONY_SHOT_STAGE_1));
		Assert.True(Unlocked(BalconyShot.Achievements.SkilledShooter));
		Assert.True(Unlocked(BalconyShot.Achievements.SilverStandard));
		Assert.False(Unlocked(BalconyShot.Achievements.RoomForImprovement));

		// the summary's Retry plays the level again; that round's misses would be room for improvement,
		// but it is retried from the pause menu before its end
		m_Tweak.m_GameLength = 60f;
		TalkingHeadState.PopMe(null);
		BalconyShotState.Instance.OnMessage(TalkingHeadState.Instance, "RetryGame");
		StartRound();
		Assert.Equal(0, m_Game.GetPoints());
		Swipe(new Vector3(-12f, 14f, 20f));
		BalconyShotState.Instance.OnMessage(PauseState.Instance, "RetryGame");
		StartRound();
		Assert.False(Unlocked(BalconyShot.Achievements.RoomForImprovement));
		// The played count stays at 1, from the single round that ran to its end.
		Assert.Equal(1, scores.HighScoresAsInt(BalconyShot.GameName + " " + BalconyShot.Levels[0] + "_Played"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void FindBestTargetPicksTheBalconyTheRayPointsAtElseTheNearestToIt()
	{
		StartRound();
		Camera camera = Camera.main;

		// 1 m right of and 1 m below m_High's centre, which is inside its 3 × 3 box (half-size
		// 1.5).
		Ray atHigh = camera.ScreenPointToRay(camera.WorldToScreenPoint(m_High.transform.position + new Vector3(1f, -1f, 0f)));
		Ray atLow = camera.ScreenPointToRay(camera.WorldToScreenPoint(m_Low.transform.position));
		// (-9, 4, 20) is 5 m left of and 2 m below m_Low, outside its box, yet nearer than m_High,
		// which is 13 m across and 6 m up.
		Ray nearLow = camera.ScreenPointToRay(camera.WorldToScreenPoint(new Vector3(-9f, 4f, 20f)));

		Assert.Same(m_High, TargetUtility.FindBestTarget(atHigh));
		Assert.Same(m_Low, TargetUtility.FindBestTarget(atLow));
		ITargetable nearest = TargetUtility.FindBestTarget(nearLow);
		Assert.Same(m_Low, nearest);
		Assert.False(nearest.WithinHitbox(nearLow));
	}
}
