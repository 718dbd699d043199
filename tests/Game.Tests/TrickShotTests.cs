using UnityEngine;
using Xunit;

// A Trick Shot level built in place of its scene: the ball sits at the origin under a camera looking along +z,
// the obstacles a test adds go below it, and the game is driven from its start to the first aim.
public class TrickShotTests : EngineTest
{
	TrickShot m_Game;
	TSSoccerBall m_Ball;
	GameObject m_Level, m_ShootingLocation;
	Animation m_KickAnimation;

	static GameObject Make(string name, Vector3 pos, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	static T AddVisible<T>(GameObject go) where T : Component
	{
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		return go.AddComponent<T>();
	}

	static GameObject MakeBall(string name, Vector3 pos, Transform parent = null)
	{
		GameObject ball = Make(name, pos, parent);
		ball.layer = LayerMask.NameToLayer("TSSoccerBall");
		ball.AddComponent<SphereCollider>().radius = 0.5f;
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
		prefab.SetActiveRecursively(false);
		return prefab;
	}

	static void Touch(Vector2 screenPos)
	{
		Input.TouchDown(0, screenPos);
		EngineLoop.Step();
		Input.TouchUp(0);
		EngineLoop.RunFrames(2);
	}

	Vector2 BallOnScreen()
	{
		return Camera.main.WorldToScreenPoint(m_Ball.transform.position);
	}

	// drag from the ball and let go
	void Shoot(Vector2 drag)
	{
		Vector2 from = BallOnScreen();
		Input.TouchDown(0, from);
		EngineLoop.Step();
		Input.TouchMove(0, from + drag);
		EngineLoop.Step();
		Input.TouchUp(0);
		RunUntil(() => m_Game.IsBallFlying());
	}

	public TrickShotTests()
	{
		InputManager.isTouchEnabled = true;
		new GameObject("UI").AddComponent<UI>();
		GameObject cam = Make("Main Camera", new Vector3(0f, 0f, -25f));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Make("Locator_TrickShotFiringCamera", new Vector3(0f, 0f, -25f));

		m_Game = new GameObject("TrickShot").AddComponent<TrickShot>();
		m_Game.m_DotPrefab = new GameObject("Dot");
		m_Game.m_DotPrefab.AddComponent<MeshRenderer>();
		SpawnManager pool = m_Game.gameObject.AddComponent<SpawnManager>();
		GameObject corners = MakePrefab("TouchCorners", () =>
		{
			GameObject c = new GameObject();
			c.layer = 12;
			BoxCollider box = c.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1f, 1f, 0.2f);
			AddVisible<TouchCorner>(c);
			return c;
		});
		GameObject extraBall = MakePrefab("Ball", () => MakeBall("Ball", Vector3.zero));
		pool.m_PoolData = new[]
		{
			new SpawnManager.PoolData { m_Prefab = corners, m_Count = 2 },
			new SpawnManager.PoolData { m_Prefab = extraBall, m_Count = 2 },
		};
		pool.PopulatePools();

		m_Level = Make("TS_Test", Vector3.zero);
		m_Level.AddComponent<GraffitiTouchManager>();
		m_ShootingLocation = Make("ShootingLocation", Vector3.zero, m_Level.transform);
		m_Ball = MakeBall("Ball", Vector3.zero, m_Level.transform).GetComponent<TSSoccerBall>();
		Make("Locator_ballcam", new Vector3(0f, 0f, -25f), m_Level.transform);
		Make("Locator_LeftBound", new Vector3(-50f, 0f, 0f), m_Level.transform);
		Make("Locator_RightBound", new Vector3(50f, 0f, 0f), m_Level.transform);
		Make("Locator_TopBound", new Vector3(0f, 50f, 0f), m_Level.transform);
		Make("Locator_BottomBound", new Vector3(0f, -50f, 0f), m_Level.transform);
		Make("guy", new Vector3(-1f, 2f, 0f), m_Level.transform).AddComponent<MeshRenderer>().sharedMaterial = new Material();
		GameObject player = Make("SoccerPlayer", new Vector3(-1f, 0f, 0f), m_Level.transform);
		player.AddComponent<SoccerPlayer>();
		m_KickAnimation = player.AddComponent<Animation>();
		m_KickAnimation.clip = new AnimationClip { name = "Kick" };
		// far away; it gives the obstacles the ball's size
		GameObject wall = Make("Wall", new Vector3(40f, 0f, 0f), m_ShootingLocation.transform);
		wall.AddComponent<BoxCollider>();
		AddVisible<ActiveSurface>(wall);
	}

	GameObject MakeBlackHole()
	{
		GameObject hole = Make("BlackHole", new Vector3(0f, -4f, 0f), m_ShootingLocation.transform);
		SphereCollider trigger = hole.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 1.5f;
		AddVisible<BlackHole>(hole);
		return hole;
	}

	// from the game's start through level select, settings and the intro to the first aim
	void Play()
	{
		EngineLoop.RunFrames(2);
		m_Game.gamestate = TrickShotState.Instance;
		m_Game.gamestate.environmentManager.Load(m_Level.name, m_Level.name);
		RunUntil(() => !m_Game.gamestate.environmentManager.isLoading());
		m_Game.SetState(RBState.Settings);
		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.AIMING), 10f);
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
		Assert.True((v - force * m_Ball.ShootingFactor).magnitude < 1e-3f, "velocity " + v);
		Assert.True(m_KickAnimation.isPlaying);
		Assert.Equal(1, m_Game.GetShotsCount());
	}

	[Fact]
	public void ATouchAwayFromTheBallDoesNotAimAndAnOverlongDragFiresAtMaxVelocity()
	{
		Play();
		Vector2 away = BallOnScreen() + new Vector2(300f, 0f);
		Input.TouchDown(0, away);
		EngineLoop.Step();
		Input.TouchMove(0, away + new Vector2(100f, 0f));
		EngineLoop.Step();
		Input.TouchUp(0);
		EngineLoop.RunFrames(3);
		Assert.Equal(Vector3.zero, m_Ball.GetForce());
		Assert.True(m_Game.IsGamePlayState(TrickShot.TSGamePlayState.AIMING));

		Shoot(new Vector2(-400f, 0f));

		Assert.True(Mathf.Abs(m_Ball.rigidbody.velocity.magnitude - m_Ball.MaxVelocity) < 1e-3f);
		Assert.True(m_Ball.rigidbody.velocity.x < 0f);
	}

	[Fact]
	public void ACoinScoresOnceAndVanishes()
	{
		GameObject coin = Make("Coin", new Vector3(0f, -3f, 0f), m_ShootingLocation.transform);
		coin.AddComponent<SphereCollider>().isTrigger = true;
		AddVisible<Coin>(coin);
		Play();

		Shoot(new Vector2(0f, -100f));
		RunUntil(() => !coin.active);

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
		EngineLoop.RunFrames(3);
		Assert.Equal(Vector3.zero, m_Ball.rigidbody.velocity);
		TouchCorner corners = Object.FindObjectOfType(typeof(TouchCorner)) as TouchCorner;
		Assert.NotNull(corners);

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
		Assert.Equal(Vector3.zero, m_Ball.transform.position);
		Assert.Equal(2, m_Game.RemainingShots());
	}

	[Fact]
	public void AShotGoesOnWhileAnExtraBallDoesAndEndsWhenItsLifeIsUp()
	{
		MakeBlackHole();
		Play();

		Shoot(new Vector2(0f, -100f));
		TSSoccerBall extra = m_Game.SpawnSoccerBall(new Vector3(10f, 0f, 0f));
		extra.LifeTime = 2.5f;
		extra.Fire(new Vector3(0f, 5f, 0f));
		Assert.False(extra.IsMainBall());

		RunUntil(() => !m_Ball.renderer.enabled);
		EngineLoop.RunFrames(2);
		Assert.True(m_Game.IsBallFlying());
		Assert.True(extra.gameObject.active);

		RunUntil(() => m_Game.IsGamePlayState(TrickShot.TSGamePlayState.BALLSTOP));
		Assert.False(extra.gameObject.active);
		Assert.True(extra.m_Dead);
	}
}
