/*
 * Drives a Trick Shot game through the engine loop with simulated touches and checks how its
 * obstacles, scoring, shots and states behave. The constructor builds the game with its spawn
 * pools and a level whose ball, shadow player and camera locators sit at the origin. A test adds
 * its obstacles under the shooting location, calls Play to reach the first aim, and fires with
 * Shoot, which drags from the ball's screen point. xUnit builds a fresh instance for each test, so
 * the fields hold that test's own game and level. Tests that go through the game's state first
 * call StateScenes, which destroys the built objects and returns scene factories that rebuild them
 * when the scenes load.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A Trick Shot level built in place of its scene: the ball sits at the origin under a camera looking along +z,
// the obstacles a test adds go below it, and the game is driven from its start through the level's choice to the first aim.
public class TrickShotTests : EngineTest
{
	/// <summary>
	/// Game sets this in the constructor, and the "TrickShot" scene factory from StateScenes
	/// replaces it whenever that scene loads.
	/// </summary>
	TrickShot m_Game;
	/// <summary>
	/// Level sets these and the kick animation, so a scene factory that calls Level again
	/// overwrites them with the new level's objects.
	/// </summary>
	TSSoccerBall m_Ball;
	GameObject m_Level, m_ShootingLocation;
	Animation m_KickAnimation;

	/// <summary>
	/// The position is set while the object has no parent, and Unity keeps the world position when
	/// a parent is assigned, so pos stays a world position under any parent.
	/// </summary>
	static GameObject Make(string name, Vector3 pos, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// The renderer goes on before T, with a material of its own, so it is already in place when T
	/// is added.
	/// </summary>
	static T AddVisible<T>(GameObject go) where T : Component
	{
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		return go.AddComponent<T>();
	}

	static GameObject MakeBall(string name, Vector3 pos, Transform parent = null)
	{
		GameObject ball = Make(name, pos, parent);
		ball.layer = LayerMask.NameToLayer("TSSoccerBall");
		SphereCollider sphere = ball.AddComponent<SphereCollider>();
		// A radius of 0.5 makes a ball one unit across, so resting on a face whose top is at y =
		// -2.5 puts its centre at y = -2, as the floor test expects.
		sphere.radius = 0.5f;
		// a bouncy ball: the obstacles read its velocity after the bounce
		sphere.sharedMaterial = new PhysicMaterial { bounciness = 1f };
		// A default Rigidbody falls under gravity, which brings the ball back down onto bumpers
		// and boxes after a bounce.
		ball.AddComponent<Rigidbody>();
		AddVisible<TSSoccerBall>(ball);
		ball.AddComponent<BallEvents>();
		return ball;
	}

	// an inactive prefab for the game's pool
	static GameObject MakePrefab(string name, System.Func<GameObject> build)
	{
		GameObject prefab = build();
		prefab.name = name;
		// The template is deactivated together with its children, so it takes no part in play
		// itself.
		prefab.SetActiveRecursively(false);
		return prefab;
	}

	// the blinking corners, on the layer taps reach
	static GameObject MakeCorners(string name)
	{
		return MakePrefab(name, () =>
		{
			GameObject c = new GameObject();
			c.layer = 12;
			BoxCollider box = c.AddComponent<BoxCollider>();
			box.isTrigger = true;
			// The box is one unit square facing the camera and thin along z, the axis the camera
			// looks down.
			box.size = new Vector3(1f, 1f, 0.2f);
			AddVisible<TouchCorner>(c);
			return c;
		});
	}

	static void Touch(Vector2 screenPos)
	{
		// The finger is held down for one frame, and two frames run after it lifts, so the tap is
		// handled before the caller's next check; the bucket test checks that the corners are gone
		// right after it.
		Input.TouchDown(0, screenPos);
		EngineLoop.Step();
		Input.TouchUp(0);
		EngineLoop.RunFrames(2);
	}

	static void TapCorners()
	{
		// FindObjectOfType returns only active objects, so this taps whichever corners are showing
		// now; with none showing it throws a NullReferenceException.
		Touch(Camera.main.WorldToScreenPoint(Object.FindObjectOfType<TouchCorner>().transform.position));
	}

	static bool Unlocked(TrickShot.Achievements achievement)
	{
		// The cast keeps the number, so this holds only while each TrickShot.Achievements value
		// equals the matching PluginManager.eAchievement value.
		return ScoreManager.Instance.IsAchievementUnlocked((PluginManager.eAchievement)achievement);
	}

	Vector2 BallOnScreen()
	{
		// WorldToScreenPoint gives pixels with z as the depth, and the conversion to Vector2 drops
		// the depth.
		return Camera.main.WorldToScreenPoint(m_Ball.transform.position);
	}

	// drag from the ball and let go
	void Shoot(Vector2 drag)
	{
		// The drag is in screen pixels; the first test shows a drag of (150, 150) giving a force
		// of about (150, 150), so the force follows the drag rather than pointing against it.
		Vector2 from = BallOnScreen();
		Input.TouchDown(0, from);
		EngineLoop.Step();
		Input.TouchMove(0, from + drag);
		EngineLoop.Step();
		Input.TouchUp(0);
		// It returns once the game reports the ball in flight, so the caller's checks start with
		// the shot already fired.
		RunUntil(() => m_Game.IsBallFlying());
	}

	public TrickShotTests()
	{
		InputManager.isTouchEnabled = true;
		new GameObject("UI").AddComponent<UI>();
		// The camera sits at z = -25 and faces the default +z, so the ball at the origin is 25
		// units ahead, in the middle of the screen.
		GameObject cam = Make("Main Camera", new Vector3(0f, 0f, -25f));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Make("Locator_TrickShotFiringCamera", new Vector3(0f, 0f, -25f));

		m_Game = Game();
		// The level is named Vancouver, and the net-corners test relies on that name when it marks
		// every other city as visited.
		Level("Vancouver");
	}

	// the game's scene: the game with its dotted line and its pools
	static TrickShot Game()
	{
		TrickShot game = new GameObject("TrickShot").AddComponent<TrickShot>();
		// The dot prefab has a renderer so the first test can see whether a trajectory dot is
		// shown.
		game.m_DotPrefab = new GameObject("Dot");
		game.m_DotPrefab.AddComponent<MeshRenderer>();
		SpawnManager pool = game.gameObject.AddComponent<SpawnManager>();
		GameObject corners = MakeCorners("TouchCorners");
		GameObject extraBall = MakePrefab("Ball", () => MakeBall("Ball", Vector3.zero));
		// The pools hold two corners, two extra balls and four sparkles. The splitter test expects
		// both extra balls out at once, and the goals intro leaves one sparkle for each of the two
		// nets.
		pool.m_PoolData = new[]
		{
			new SpawnManager.PoolData { m_Prefab = corners, m_Count = 2 },
			new SpawnManager.PoolData { m_Prefab = extraBall, m_Count = 2 },
			new SpawnManager.PoolData { m_Prefab = MakePrefab("SoccerNetSparkle", () => new GameObject().AddComponent<Spawnable>().gameObject), m_Count = 4 },
		};
		pool.PopulatePools();
		return game;
	}

	// the level's scene: the ball and the shadow player at the shooting location, the cameras, the bounds, a far wall
	GameObject Level(string name)
	{
		// The level sits at the origin, so level-local positions and world positions agree.
		m_Level = Make(name, Vector3.zero);
		m_Level.AddComponent<GraffitiTouchManager>();
		m_ShootingLocation = Make("ShootingLocation", Vector3.zero, m_Level.transform);
		m_Ball = MakeBall("Ball", Vector3.zero, m_Level.transform).GetComponent<TSSoccerBall>();
		Make("Locator_ballcam", new Vector3(0f, 0f, -25f), m_Level.transform);
		// The bounds are 50 units from the origin on each side, well beyond the obstacles, which
		// the tests place no more than 12 units away.
		Make("Locator_LeftBound", new Vector3(-50f, 0f, 0f), m_Level.transform);
		Make("Locator_RightBound", new Vector3(50f, 0f, 0f), m_Level.transform);
		Make("Locator_TopBound", new Vector3(0f, 50f, 0f), m_Level.transform);
		Make("Locator_BottomBound", new Vector3(0f, -50f, 0f), m_Level.transform);
		Make("guy", new Vector3(-1f, 2f, 0f), m_Level.transform).AddComponent<MeshRenderer>().sharedMaterial = new Material();
		GameObject player = Make("SoccerPlayer", new Vector3(-1f, 0f, 0f), m_Level.transform);
		player.AddComponent<SoccerPlayer>();
		// The first test watches this clip: it is not playing while the player aims and is playing
		// once the ball is released.
		m_KickAnimation = player.AddComponent<Animation>();
		m_KickAnimation.clip = new AnimationClip { name = "Kick" };
		// far away; it gives the obstacles the ball's size
		GameObject wall = Make("Wall", new Vector3(40f, 0f, 0f), m_ShootingLocation.transform);
		wall.AddComponent<BoxCollider>();
		AddVisible<ActiveSurface>(wall);
		return m_Level;
	}

	// an obstacle on the layer taps reach, set up before it wakes
	T Obstacle<T>(Vector3 pos, Vector3 size, bool trigger = false, System.Action<T> setup = null) where T : Component
	{
		GameObject go = Make(typeof(T).Name, pos, m_ShootingLocation.transform);
		// While the object is inactive, Unity doesn't wake T on AddComponent, so setup fills its
		// fields first and the reactivation at the end wakes it with them in place.
		go.active = false;
		go.layer = 12;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		T obstacle = AddVisible<T>(go);
		if (setup != null)
			setup(obstacle);
		go.active = true;
		return obstacle;
	}

	SoccerNet MakeNet(Vector3 pos)
	{
		// A unit trigger cube lets the ball pass into the net instead of bouncing off it.
		return Obstacle<SoccerNet>(pos, Vector3.one, true);
	}

	GameObject MakeBlackHole()
	{
		// The hole is four units straight below the ball, in the path of a downward shot, and is
		// left off the tap layer.
		GameObject hole = Make("BlackHole", new Vector3(0f, -4f, 0f), m_ShootingLocation.transform);
		SphereCollider trigger = hole.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 1.5f;
		AddVisible<BlackHole>(hole);
		return hole;
	}

	// the game handed to its state as the loaded scene is, the level chosen in the level select it asks for (which
	// starts the level's load), then settings and the intro to the first aim
	void Play()
	{
		// OnLoadComplete receives the game's object as it would the loaded scene, and the two
		// frames give the state time to open the level select before a level is chosen.
		TrickShotState.Instance.OnLoadComplete(m_Game.gameObject);
		EngineLoop.RunFrames(2);
		// This picks the level by name as the level select would; here the level already exists in
		// place of its scene.
		m_Game.StartLoadLevel(m_Level.name);
		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.AIMING), 15f);
		// the camera comes to rest on the ball
		EngineLoop.Run(2f);
	}

	[Fact]
	public void ADragFromTheBallAimsAndTheReleaseFiresItAndTheShadowGuyKicks()
	{
		Play();
		Vector2 from = BallOnScreen();
		Input.TouchDown(0, from);
		EngineLoop.Step();
		Input.TouchMove(0, from + new Vector2(150f, 150f));
		EngineLoop.RunFrames(2);

		// The expected force is about (150, 150) at an angle of about 45 degrees, since atan(150 /
		// 150) is 45 degrees.
		Vector3 force = m_Ball.GetForce();
		Assert.InRange(force.x, 148f, 152f);
		Assert.InRange(force.y, 148f, 152f);
		Assert.InRange(m_Ball.GetForceAngle(), 44, 46);
		Assert.False(m_KickAnimation.isPlaying);
		// the dotted trajectory leaves the ball up and to the right
		Transform dot = m_Game.SpawnedObjectParent.transform.GetChild(2);
		Assert.True(dot.renderer.enabled);
		Assert.True(dot.position.x > 0f && dot.position.y > 0f);

		Input.TouchUp(0);
		RunUntil(() => m_Game.IsBallFlying());

		Vector3 v = m_Ball.rigidbody.velocity;
		// The launch velocity must equal the aim force times ShootingFactor, within 0.001.
		Assert.True((v - force * m_Ball.ShootingFactor).magnitude < 1e-3f, "velocity " + v);
		Assert.True(m_KickAnimation.isPlaying);
		Assert.Equal(1, m_Game.GetShotsCount());
	}

	[Fact]
	public void ATouchAwayFromTheBallDoesNotAimAndAnOverlongDragFiresAtMaxVelocity()
	{
		Play();
		// The touch starts 300 pixels right of the ball, too far away to grab it.
		Vector2 away = BallOnScreen() + new Vector2(300f, 0f);
		Input.TouchDown(0, away);
		EngineLoop.Step();
		Input.TouchMove(0, away + new Vector2(100f, 0f));
		EngineLoop.Step();
		Input.TouchUp(0);
		EngineLoop.RunFrames(3);
		// The force stays zero and the game is still aiming, so the touch away from the ball did
		// nothing.
		Assert.Equal(Vector3.zero, m_Ball.GetForce());
		Assert.True(m_Game.IsGamePlayState(TrickShot.TSGamePlayState.AIMING));

		// A 400-pixel drag asks for more than MaxVelocity, so the speed is clamped to MaxVelocity
		// while the direction stays to the left.
		Shoot(new Vector2(-400f, 0f));

		Assert.True(Mathf.Abs(m_Ball.rigidbody.velocity.magnitude - m_Ball.MaxVelocity) < 1e-3f);
		Assert.True(m_Ball.rigidbody.velocity.x < 0f);
	}

	[Fact]
	public void ACoinScoresOnceAndVanishes()
	{
		// The coin is three units below the ball, in the path of a downward shot.
		GameObject coin = Make("Coin", new Vector3(0f, -3f, 0f), m_ShootingLocation.transform);
		coin.AddComponent<SphereCollider>().isTrigger = true;
		AddVisible<Coin>(coin);
		Play();

		Shoot(new Vector2(0f, -100f));
		RunUntil(() => !coin.active);

		// The coin adds 10 points, and it goes inactive so it cannot score again.
		Assert.Equal(10, m_Game.GetPoints());
	}

	[Fact]
	public void TheBucketHoldsTheBallAndKicksItOutHarderWhenItsCornersAreTapped()
	{
		GameObject bucketObj = Make("Bucket", new Vector3(0f, -3f, 0f), m_ShootingLocation.transform);
		bucketObj.AddComponent<BoxCollider>().isTrigger = true;
		Bucket bucket = AddVisible<Bucket>(bucketObj);
		m_Ball.MaxVelocity = 100f;
		Play();

		Shoot(new Vector2(0f, -100f));
		RunUntil(() => m_Ball.HoldingBall());
		// Three more frames run while the ball is held, and its velocity must stay zero.
		EngineLoop.RunFrames(3);
		Assert.Equal(Vector3.zero, m_Ball.rigidbody.velocity);
		TouchCorner corners = Object.FindObjectOfType(typeof(TouchCorner)) as TouchCorner;
		Assert.NotNull(corners);

		// Tapping the corners hides them, adds the bucket's touch score, and throws the ball
		// upward at 1.2 times the bucket's ForceMagnitude, checked to three decimals.
		Touch(Camera.main.WorldToScreenPoint(corners.transform.position));

		Assert.False(corners.gameObject.active);
		Assert.Equal(bucket.m_TouchScore, m_Game.GetPoints());
		RunUntil(() => !m_Ball.HoldingBall());
		Assert.Equal(bucket.ForceMagnitude * 1.2f, m_Ball.rigidbody.velocity.y, 3);
	}

	[Fact]
	public void TheBlackHoleSwallowsTheBallAndTheNextShotStartsWhereTheLastOneDid()
	{
		GameObject hole = MakeBlackHole();
		Play();

		Shoot(new Vector2(0f, -100f));
		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.BALLSTOP));

		Assert.False(m_Ball.renderer.enabled);
		Assert.True((m_Ball.transform.position - hole.transform.position).magnitude < 0.5f);
		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.AIMING));
		Assert.True(m_Ball.renderer.enabled);
		// The ball is back at the origin, where the shot started, and shown again; three shots
		// minus the one taken leaves 2.
		Assert.Equal(Vector3.zero, m_Ball.transform.position);
		Assert.Equal(2, m_Game.RemainingShots());
	}

	[Fact]
	public void AShotGoesOnWhileAnExtraBallDoesAndEndsWhenItsLifeIsUp()
	{
		MakeBlackHole();
		Play();

		Shoot(new Vector2(0f, -100f));
		// The extra ball starts 10 units to the side, out of the hole's reach, is fired upward and
		// is set to last 2.5 seconds.
		TSSoccerBall extra = m_Game.SpawnSoccerBall(new Vector3(10f, 0f, 0f));
		extra.LifeTime = 2.5f;
		extra.Fire(new Vector3(0f, 5f, 0f));
		Assert.False(extra.IsMainBall());

		// After the main ball is swallowed, the shot stays in flight because the extra ball is
		// still out; it ends only once the extra ball dies.
		RunUntil(() => !m_Ball.renderer.enabled);
		EngineLoop.RunFrames(2);
		Assert.True(m_Game.IsBallFlying());
		Assert.True(extra.gameObject.active);

		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.BALLSTOP));
		Assert.False(extra.gameObject.active);
		Assert.True(extra.m_Dead);
	}

	[Fact]
	public void AShotEndsWhenTheBallComesToRestAndTheNextStartsThere()
	{
		// The floor is 30 wide and one unit thick at y = -3, so its top is at y = -2.5.
		Make("Floor", new Vector3(0f, -3f, 0f), m_ShootingLocation.transform).AddComponent<BoxCollider>().size = new Vector3(30f, 1f, 4f);
		Play();

		Shoot(new Vector2(30f, 0f));
		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.BALLSTOP));
		Vector3 rest = m_Ball.transform.position;
		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.AIMING));

		// rest.y < -1.9 means the ball lies on the floor (centre at -2 for a 0.5 radius), and
		// rest.x > 1 means the 30-pixel rightward drag moved it right.
		Assert.True(rest.x > 1f && rest.y < -1.9f, "rest " + rest);
		Assert.Equal(rest, m_Ball.transform.position);
		Assert.Equal(2, m_Game.RemainingShots());
	}

	// the game and the level come from the scenes the game's state and the game load
	Dictionary<string, System.Func<GameObject>> StateScenes()
	{
		// DestroyImmediate removes the objects at once, so the rebuilt game and level never exist
		// alongside the old ones.
		Object.DestroyImmediate(m_Game.gameObject);
		Object.DestroyImmediate(m_Level);
		Dictionary<string, System.Func<GameObject>> scenes = new Dictionary<string, System.Func<GameObject>>();
		MenuTests.InGameScenes(scenes);
		scenes["trickshot"] = () => MenuTests.Resources("trickshot");
		// Rebuilding assigns m_Game, so the test's handle points at the game the state loaded.
		scenes["TrickShot"] = () => (m_Game = Game()).gameObject;
		scenes["TS_London"] = () => new GameObject("TS_London");
		return scenes;
	}

	[Fact]
	public void TheGamesStateMakesTheMainCameraItSetsWhereTheSceneHasNone()
	{
		// With the main camera gone, the state has to make one, and its field of view must be 60.
		Object.DestroyImmediate(Camera.main.gameObject);
		LoadScenesFrom(StateScenes());
		TrickShotState.PushMe(null);
		RunUntil(() => GameStateManager.Instance.isStateActive(LvlSelectState.Instance), 15f);
		Assert.Equal(60f, Camera.main.fov);
	}

	[Fact]
	public void ALevelTappedInItsLevelSelectIsLoadedItsGoalsShownAndItIsPlayedToTheSummaryThenRetriedAndLeft()
	{
		SoccerNet net = null, far = null;
		Dictionary<string, System.Func<GameObject>> scenes = StateScenes();
		// The London scene is a level built by Level with two nets: one three units below the ball
		// and one up and to the right at (12, 6), whose MiddleGoalScore is half the near net's
		// after integer division.
		scenes["London"] = () =>
		{
			Level("London");
			net = MakeNet(new Vector3(0f, -3f, 0f));
			far = MakeNet(new Vector3(12f, 6f, 0f));
			far.MiddleGoalScore = net.MiddleGoalScore / 2;
			return m_Level;
		};
		LoadScenesFrom(scenes);
		TrickShotState.PushMe(null);
		RunUntil(() => GameStateManager.Instance.isStateActive(LvlSelectState.Instance), 15f);
		Assert.Equal(PluginManager.eGameType.TRICK_SHOT, LvlSelectState.gameType);
		// The third item in the level list is taken as London, and clicking its button chooses it.
		UILvlSelectItem london = LvlSelectState.UIScreen.Level_list.items[2].GetComponent<UILvlSelectItem>();
		UILvlSelectItem.OnBtnClick(london.LvlBtn.btn);
		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.AIMING), 15f);
		EngineLoop.Run(2f);
		Assert.Same(m_Level, TrickShotState.Instance.environmentManager.GetCurrentEnvironment());
		// The level select must be off the stack once the level is playing.
		Assert.False(GameStateManager.Instance.doesStateExistOnStack(LvlSelectState.Instance));
		// the intro went to each goal and left a sparkle on it
		Assert.Equal(new[] { net.transform.position, far.transform.position },
			m_Game.spawnPool.Outstanding("SoccerNetSparkle").ConvertAll(s => s.transform.position));

		// the first goal's corners tapped: a bonus ball, the multiplier raised and the level marked visited, the goal itself not counted
		int goal = net.m_BallHitScore + net.OutsideGoalScore;
		Shoot(new Vector2(0f, -100f));
		RunUntil(() => Object.FindObjectOfType<TouchCorner>() != null);
		TapCorners();
		// With the corners tapped on the first shot, the points stand at the net's hit score; each
		// of the next three shots, the bonus one included, adds 2 * goal. So the points read hit,
		// hit + 2 * goal and hit + 4 * goal at the aims, and hit + 6 * goal at the end.
		for (int shot = 1; shot <= 3; shot++)
		{
			RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.AIMING));
			Assert.Equal(net.m_BallHitScore + 2 * (shot - 1) * goal, m_Game.GetPoints());
			Shoot(new Vector2(0f, -100f));
			RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.BALLSTOP));
		}
		// London is saved as "T" under its high-net-hit key, which marks it as visited.
		Assert.Equal("T", StringExtensions.Load("TRICKSHOT_HIGHNETHIT_London"));
		// the shots are used up: the game waits for a tap, then the outro and the summary with the score
		EngineLoop.Run(5f);
		Assert.True(m_Game.IsGamePlayState(TrickShot.TSGamePlayState.ENDOFSHOT));
		// Any tap moves on from the end of the last shot, so this point is arbitrary.
		Touch(new Vector2(100f, 100f));
		RunUntil(() => m_Game.GetState() == RBStateBasedGame.State.SummaryScreen);
		// For example, with a hit score of 100 and a goal of 50, the expected score is 100 + 6 *
		// 50 = 400.
		int score = net.m_BallHitScore + 6 * goal;
		Assert.Equal(score, LvlCompleteState.score);
		Assert.Equal(new float[] { 2f, score }, LvlCompleteState.statVals);
		Assert.Equal("London", LvlCompleteState.levelName);
		Assert.Equal(score, ScoreManager.Instance.GetHighScore(PluginManager.eScoreMode.TRICK_SHOT_3));

		// the summary's Retry and Exit reach the game through its state
		RunUntil(() => GameStateManager.Instance.isStateActive(TalkingHeadState.Instance));
		// The talking head is popped, and RetryGame and ExitGame are then sent to the state as the
		// summary's buttons would send them.
		TalkingHeadState.PopMe(null);
		TrickShotState.Instance.OnMessage(TalkingHeadState.Instance, "RetryGame");
		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.AIMING), 10f);
		// Retry resets the game to 0 points and 3 shots and restores Pause in its controls, and
		// Exit clears the controls.
		Assert.Equal(0, m_Game.GetPoints());
		Assert.Equal(3, m_Game.RemainingShots());
		Assert.True(m_Game.controls.ContainsKey("Pause"));
		TrickShotState.Instance.OnMessage(TalkingHeadState.Instance, "ExitGame");
		Assert.Empty(m_Game.controls);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// with its blinking button or without one, and a bounce's own look that fades back to the lit or unlit one
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ABigBopBumperBouncesTheBallAsAnActiveSurfaceOnlyOnceATapLightsIt(bool button)
	{
		// The bumper is 4 wide at y = -3 and spans x from -2 to 2, so the later tap at x = 1.5
		// lands on it.
		BigBopBumper bumper = Obstacle<BigBopBumper>(new Vector3(0f, -3f, 0f), new Vector3(4f, 1f, 1f), false, b =>
		{
			b.m_ActiveMat = new Material();
			b.m_DeactiveMat = new Material();
			b.m_ChildButtonMat = new Material();
			b.reactMaterial = new Material();
			if (button)
				Make("Button", b.transform.position, b.transform).AddComponent<MeshRenderer>();
		});
		Play();
		Shoot(new Vector2(0f, -100f));
		RunUntil(() => m_Ball.rigidbody.velocity.y > 0f);
		// The first bounce scores nothing because the bumper is not lit yet.
		Assert.Equal(0, m_Game.GetPoints());

		RunUntil(() => m_Ball.rigidbody.velocity.y < 0f);
		// The tap comes while the ball is falling back, so the bumper is lit before the second
		// hit.
		Touch(Camera.main.WorldToScreenPoint(new Vector3(1.5f, -3f, 0f)));
		RunUntil(() => m_Ball.rigidbody.velocity.y > 0f);
		Assert.Equal(bumper.m_BallHitScore, m_Game.GetPoints());
		// The lit bounce scores the bumper's hit score and sends the ball up at no less than two
		// ball diameters per second.
		Assert.True(m_Ball.rigidbody.velocity.y >= 2f * ActiveSurface.m_ballDiameter - 1e-3f);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AGoodyBoxBouncesTheBallAndBreaksOnTheSecondHitIntoCoins()
	{
		GameObject coin = new GameObject("Coin");
		coin.AddComponent<SphereCollider>().isTrigger = true;
		// a coin the ball takes as the hexagon appears around it scores nothing here: the box's points stay its own
		AddVisible<Coin>(coin).m_BallHitScore = 0;
		m_Game.m_CoinPrefab = EngineLoop.KeepAsPrefab(coin);
		// the coins are the last of the box's rewards, and the one drawn on this seed
		GameObject star = EngineLoop.KeepAsPrefab(new GameObject("Star"));
		GoodyBox box = Obstacle<GoodyBox>(new Vector3(0f, -3f, 0f), new Vector3(2f, 1f, 1f), false, b => b.RandomTargetObjects = new[] { star, coin });
		// Seeding Unity's Random fixes its sequence, so the box draws the same reward on every
		// run.
		Random.seed = 0;
		Play();

		Shoot(new Vector2(0f, -100f));
		RunUntil(() => m_Ball.rigidbody.velocity.y > 0f);
		Assert.True(m_Ball.rigidbody.velocity.y >= 2f * ActiveSurface.m_ballDiameter);
		Assert.Equal(box.m_BallHitScore, m_Game.GetPoints());
		Assert.True(box.gameObject.active);
		// The second hit doubles the points and breaks the box into 7 coins under the spawned
		// object parent, after which the box goes inactive.
		RunUntil(() => m_Game.GetPoints() == 2 * box.m_BallHitScore);
		Assert.Equal(7, m_Game.SpawnedObjectParent.GetComponentsInChildren<Coin>().Length);
		RunUntil(() => !box.gameObject.active);
	}

	[Fact]
	public void AFlytrapEatsTheBallForABonusBallAndItsCornersRaiseTheMultiplier()
	{
		Flytrap trap = Obstacle<Flytrap>(new Vector3(0f, -3f, 0f), new Vector3(2f, 1f, 1f));
		Play();
		Shoot(new Vector2(0f, -100f));
		RunUntil(() => m_Ball.HoldingBall());
		// Three shots remain after one was taken, so eating the ball gave a bonus ball.
		Assert.Equal(3, m_Game.RemainingShots());

		TapCorners();
		Assert.Equal(trap.m_TouchScore, m_Game.GetPoints());
		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.BALLSTOP));
		// With touch score T and hit score H, the expected total is T + 2H, because the raised
		// multiplier doubles the hit.
		Assert.Equal(trap.m_TouchScore + 2 * trap.m_BallHitScore, m_Game.GetPoints());
		// the next shot starts where this one did
		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.AIMING));
		Assert.Equal(Vector3.zero, m_Ball.transform.position);
	}

	[Fact]
	public void ASplitterAtomAbsorbsTheBallAndATapSplitsItIntoThree()
	{
		GameObject atom = Make("Atom", new Vector3(0f, -4f, 0f), m_ShootingLocation.transform);
		atom.layer = 12;
		SphereCollider trigger = atom.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 1.5f;
		// The two moons start at the atom's centre, as children of the atom.
		Make("moon1", atom.transform.position, atom.transform);
		Make("moon2", atom.transform.position, atom.transform);
		AddVisible<BallSplitterAtom>(atom);
		Play();
		Shoot(new Vector2(0f, -100f));
		EngineLoop.Run(2f);
		Assert.True((m_Ball.transform.position - atom.transform.position).magnitude < 0.5f);

		// beside its corners
		Input.TouchDown(0, Camera.main.WorldToScreenPoint(atom.transform.position + new Vector3(1.2f, 0f, 0f)));
		EngineLoop.Step();
		Input.TouchUp(0);
		Assert.False(atom.active);
		Assert.True(Unlocked(TrickShot.Achievements.ActivateSplitter));
		// Both pooled extra balls are out, which with the main ball makes three, and the main ball
		// leaves at MaxVelocity.
		Assert.Equal(2, m_Game.spawnPool.CountOutstanding("Ball"));
		Assert.Equal(m_Ball.MaxVelocity, m_Ball.rigidbody.velocity.magnitude, 3);
		Assert.True(m_Game.IsBallFlying());
	}

	[Fact]
	public void AStickyBoxLitByItsCornersHoldsTheBallForTwoSeconds()
	{
		GameObject corners = EngineLoop.KeepAsPrefab(MakeCorners("StickyCorners"));
		// The corners prefab is handed over in setup, so the box has it when it wakes.
		StickyBox box = Obstacle<StickyBox>(new Vector3(0f, -5f, 0f), new Vector3(2f, 1f, 1f), false, b => b._touchCorners = corners);
		Play();
		// The collider stays off until the corners are tapped, so the unlit box lets the ball
		// pass.
		Assert.False(box.collider.enabled);

		Shoot(new Vector2(0f, -100f));
		// The corners are tapped right after the shot, before the ball falls the five units to the
		// box.
		TapCorners();
		Assert.True(box.collider.enabled);
		RunUntil(() => m_Ball.HoldingBall());
		float held = Time.time;
		EngineLoop.RunFrames(2);
		Assert.Equal(Vector3.zero, m_Ball.rigidbody.velocity);
		RunUntil(() => !m_Ball.HoldingBall());
		// The ball is held for 1.5 to 2 seconds, and then the collider turns off again.
		Assert.InRange(Time.time - held, 1.5f, 2f);
		Assert.False(box.collider.enabled);
	}

	[Fact]
	public void TappingTheNetsCornersScoresWithABonusBallAndTheMultiplierAndVisitsTheCity()
	{
		// Every city except this level is marked as visited, so visiting this one completes
		// VisitAllCities.
		foreach (string city in TrickShot.Levels)
		{
			if (city != m_Level.name)
				"T".Save("TRICKSHOT_HIGHNETHIT_" + city);
		}
		SoccerNet net = MakeNet(new Vector3(0f, -3f, 0f));
		Play();
		Shoot(new Vector2(0f, -100f));
		RunUntil(() => Object.FindObjectOfType<TouchCorner>() != null);

		TapCorners();
		// The tap ends the shot at once, and three shots remain after one was taken, so the tap
		// gave a bonus ball.
		Assert.True(m_Game.IsGamePlayState(TrickShot.TSGamePlayState.BALLSTOP));
		Assert.Equal(3, m_Game.RemainingShots());
		Assert.True(Unlocked(TrickShot.Achievements.X2Multiplier));
		Assert.True(Unlocked(TrickShot.Achievements.VisitAllCities));
		// the tap took the goal: it isn't counted again as the ball settles
		EngineLoop.Run(2f);
		Assert.Equal(net.m_BallHitScore, m_Game.GetPoints());
	}

	[Fact]
	public void TheMultiplierStopsAtFiveAndTheScoreAchievementsComePastTheirMarks()
	{
		Play();
		// Six raises are made, and then 400 points count as 2000, or 400 × 5, so the multiplier
		// stopped at five.
		for (int i = 0; i < 6; i++)
			m_Game.IncreaseEndMultiplier();
		Assert.True(Unlocked(TrickShot.Achievements.X5Multiplier));

		m_Game.AddToShotPoint(400);
		Assert.Equal(2000, m_Game.GetPoints());
		// Exactly 2000 is not enough for Score2K; one more point, counted as 5, brings the total
		// to 2005, which is past the mark.
		Assert.False(Unlocked(TrickShot.Achievements.Score2K));
		m_Game.AddToShotPoint(1);
		Assert.True(Unlocked(TrickShot.Achievements.Score2K));
		Assert.False(Unlocked(TrickShot.Achievements.Score5K));
		m_Game.AddToShotPoint(2600);
		// 2005 + 2600 × 5 = 15005, which is past the mark for Score15K.
		Assert.Equal(15005, m_Game.GetPoints());
		Assert.True(Unlocked(TrickShot.Achievements.Score15K));
	}
}
