using UnityEngine;
using Xunit;

// Balcony Shot's ball and balconies: the test builds what the level scene and the game's prefabs hold
// (camera locators, the launching spot, the pools, a building with two balconies), the game loads the
// level and runs its intro, and the round is started; shots are swiped on the touch screen.
public class BalconyShotTests : EngineTest
{
	readonly BalconyShot m_Game;
	readonly BalconyShotVariables m_Tweak;
	readonly BSEnvironmentStatsAsset m_Stats;
	readonly TargetLocation m_Low, m_High;

	public BalconyShotTests()
	{
		TargetUtility.UnregisterAll();
		InputManager.isTouchEnabled = true;
		ValriTec.levelOverride = "Brazil";
		new GameObject("UI").AddComponent<UI>();

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		Locator("Locator_BalconyShotIntroCamStart", new Vector3(0f, 2f, -6f));
		Locator("Locator_BalconyShotCamera", new Vector3(0f, 2f, -6f));
		Locator("Locator_BalconyShotPlayer", new Vector3(0f, 0.5f, 0f));
		GameObject ground = new GameObject("Street");
		ground.transform.position = new Vector3(0f, -0.5f, 10f);
		ground.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);

		// the level: a building 20 m away with a balcony on the ground floor and one on the third
		m_Stats = ScriptableObject.CreateInstance<BSEnvironmentStatsAsset>();
		m_Stats.NumColumns = 2;
		m_Stats.NumRows = 3;
		for (int floor = 0; floor < 3; floor++)
		{
			for (int column = 0; column < 2; column++)
			{
				BSEnvironmentStatsAsset.BalconyStats stats = m_Stats.Get(floor, column);
				stats.m_HitBoxSize = new Vector2(3f, 3f);
				stats.m_MaxTimeWindow = 2f;
			}
		}
		m_Stats.m_MaxDrapes = 0;
		m_Stats.m_SpecialSpawnChance = new float[] { 0f, 0f, 0f };

		GameObject balcony = new GameObject("TargetBrazil");
		balcony.AddComponent<Target>();
		GameObject hitbox = new GameObject("Hitbox");
		hitbox.transform.parent = balcony.transform;
		BoxCollider trigger = hitbox.AddComponent<BoxCollider>();
		trigger.size = new Vector3(3f, 3f, 4f);
		trigger.isTrigger = true;
		hitbox.AddComponent<Detector>().m_Listener = balcony;

		GameObject level = new GameObject(BalconyShot.AdjustAssetNameForGameAndDevice("Brazil"));
		level.AddComponent<BSEnvironmentStats>().m_Asset = m_Stats;
		Pools(level, balcony, 2);
		m_Low = Location(level, 0, 0, new Vector3(-4f, 6f, 20f));
		m_High = Location(level, 2, 1, new Vector3(4f, 10f, 20f));

		// the game with its pool of launcher, balls and spawner
		GameObject ball = new GameObject("SoccerBall");
		ball.AddComponent<SphereCollider>().radius = 0.2f;
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<SoccerBall>();
		GameObject drag = new GameObject("Drag");
		drag.AddComponent<BLDrag>();
		GameObject spawner = new GameObject("TargetSpawner");
		spawner.AddComponent<TargetSpawner>();

		GameObject game = new GameObject("BalconyShot");
		Pools(game, drag, 1, ball, 6, spawner, 1);
		m_Tweak = ScriptableObject.CreateInstance<BalconyShotVariables>();
		m_Tweak.m_BallLifetime = 5f;
		m_Game = game.AddComponent<BalconyShot>();
		m_Game.m_BSTweak = m_Tweak;
		m_Game.m_BSSounds = ScriptableObject.CreateInstance<BalconyShotSounds>();
		m_Game.gamestate = BalconyShotState.Instance;
	}

	public override void Dispose()
	{
		ValriTec.levelOverride = null;
		base.Dispose();
	}

	static void Locator(string name, Vector3 position)
	{
		new GameObject(name).transform.position = position;
	}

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

	// prefabs and counts, in pairs; the prefabs are put away as Unity keeps them out of the scene
	static void Pools(GameObject owner, params object[] pools)
	{
		SpawnManager manager = owner.AddComponent<SpawnManager>();
		manager.m_PoolData = new SpawnManager.PoolData[pools.Length / 2];
		for (int i = 0; i < manager.m_PoolData.Length; i++)
		{
			GameObject prefab = (GameObject)pools[i * 2];
			prefab.SetActiveRecursively(false);
			manager.m_PoolData[i] = new SpawnManager.PoolData { m_Prefab = prefab, m_Count = (int)pools[i * 2 + 1] };
		}
		manager.PopulatePools();
	}

	// the level loads and the intro begins; the round starts right away, as once the tutorial has been seen
	void StartRound()
	{
		RunUntil(() => m_Game.GetState() == RBStateBasedGame.State.Intro, 10f);
		m_Game.SetState(RBStateBasedGame.State.Playing);
		RunUntil(() => m_Game.GetLauncher() != null && m_Game.GetLauncher().m_ShotState == BallLauncher.State.ShotReady);
	}

	// a straight swipe that starts at the ball and lets go over the given point of the world
	void Swipe(Vector3 at)
	{
		BallLauncher launcher = m_Game.GetLauncher();
		RunUntil(() => launcher.m_ShotState == BallLauncher.State.ShotReady);
		Vector2 from = Camera.main.WorldToScreenPoint(launcher.transform.position);
		Vector2 to = Camera.main.WorldToScreenPoint(at);
		Input.TouchDown(0, from);
		EngineLoop.Step();
		for (int i = 1; i <= 6; i++)
		{
			Input.TouchMove(0, from + (to - from) * (i / 6f));
			EngineLoop.Step();
		}
		Input.TouchUp(0);
		RunUntil(() => launcher.m_ShotState != BallLauncher.State.Shooting, 0.5f);
	}

	[Fact]
	public void ABallSwipedAtABalconyFliesIntoItAndScoresItsFloor()
	{
		StartRound();

		Swipe(m_High.transform.position);

		Assert.Equal(BallLauncher.State.Reloading, m_Game.GetLauncher().m_ShotState);
		RunUntil(() => m_Game.GetPoints() > 0, 3f);
		Assert.Equal(m_Tweak.m_FloorPoints[2], m_Game.GetPoints());
		Assert.Equal(1, m_Game.GetStreak());

		Swipe(m_Low.transform.position);
		RunUntil(() => m_Game.GetStreak() == 2, 3f);
		int streakBonus = m_Tweak.m_StreakBonus[0];
		Assert.Equal(m_Tweak.m_FloorPoints[2] + m_Tweak.m_FloorPoints[0] + streakBonus, m_Game.GetPoints());
	}

	[Fact]
	public void ABallThatLandsWithoutScoringBreaksTheStreakWhenItGoes()
	{
		StartRound();
		Swipe(m_High.transform.position);
		RunUntil(() => m_Game.GetStreak() == 1, 3f);

		Swipe(new Vector3(-12f, 14f, 20f));
		SoccerBall missed = System.Array.Find(Object.FindObjectsOfType(typeof(SoccerBall)) as SoccerBall[], b => b.m_BallID == 101);
		RunUntil(() => !missed.InAir(), 4f);
		Assert.Equal(1, m_Game.GetStreak());

		RunUntil(() => !missed.gameObject.active, m_Tweak.m_BallLifetime);
		Assert.Equal(0, m_Game.GetStreak());
		Assert.Equal(m_Tweak.m_FloorPoints[2], m_Game.GetPoints());
	}

	[Fact]
	public void ADrapedBalconyGivesItsRewardOnceAndCountsTheBanner()
	{
		m_Stats.m_MaxDrapes = 2;
		m_Stats.m_DrapeSpawnDelay = 0.1f;
		m_Stats.m_DrapeSpawnLifetime = 30f;
		m_Tweak.m_DrapeWeights = new int[] { 1, 0, 0, 0, 0 };
		StartRound();
		RunUntil(() => m_High.IsDraped && m_Low.IsDraped);
		float gameLength = m_Game.m_CurrentGameLength;

		Swipe(m_High.transform.position);
		RunUntil(() => m_Game.GetPoints() > 0, 3f);

		Assert.Equal(m_Tweak.m_FloorPoints[2], m_Game.GetPoints());
		Assert.Equal(gameLength + m_Tweak.m_DrapePoints[0], m_Game.m_CurrentGameLength);
		Assert.Equal(1, ScoreManager.Instance.GetStatInt("TimeBonus"));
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
		m_Tweak.m_DrapeReward = new BalconyShot.Reward[] { BalconyShot.Reward.TripleShot, 0, 0, 0, 0 };
		StartRound();
		RunUntil(() => m_High.IsDraped);
		Swipe(m_High.transform.position);
		RunUntil(() => m_Game.GetStreak() == 1, 3f);
		Assert.Equal(BallLauncher.ShotType.Triple, m_Game.GetLauncher().m_ShotType);

		// only the middle ball of the three fits through the low balcony's opening
		m_Low.GetTarget().GetComponentInChildren<BoxCollider>().size = new Vector3(0.2f, 3f, 0.5f);
		Swipe(m_Low.transform.position);
		Assert.Equal(BallLauncher.ShotType.Normal, m_Game.GetLauncher().m_ShotType);
		SoccerBall[] shot = System.Array.FindAll(Object.FindObjectsOfType(typeof(SoccerBall)) as SoccerBall[], b => b.m_BallID > 100);
		Assert.Equal(3, shot.Length);

		RunUntil(() => System.Array.TrueForAll(shot, b => !b.gameObject.active), m_Tweak.m_BallLifetime);
		Assert.Equal(2, m_Game.GetStreak());
	}

	[Fact]
	public void FindBestTargetPicksTheBalconyTheRayPointsAtElseTheNearestToIt()
	{
		StartRound();
		Camera camera = Camera.main;

		Ray atHigh = camera.ScreenPointToRay(camera.WorldToScreenPoint(m_High.transform.position + new Vector3(1f, -1f, 0f)));
		Ray atLow = camera.ScreenPointToRay(camera.WorldToScreenPoint(m_Low.transform.position));
		Ray nearLow = camera.ScreenPointToRay(camera.WorldToScreenPoint(new Vector3(-9f, 4f, 20f)));

		Assert.Same(m_High, TargetUtility.FindBestTarget(atHigh));
		Assert.Same(m_Low, TargetUtility.FindBestTarget(atLow));
		ITargetable nearest = TargetUtility.FindBestTarget(nearLow);
		Assert.Same(m_Low, nearest);
		Assert.False(nearest.WithinHitbox(nearLow));
	}
}
