/*
 * Checks the shared game framework under the engine loop. The state machine runs End, Begin and
 * per-frame Update callbacks in order, recorded into s_Log by a minimal TestGame with one extra
 * state. Further tests cover camera travel to a named locator, pool fetching and despawning, and
 * PhysicsHelper's firing solutions. The constructor clears the static log, so each test reads only
 * its own entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameBaseTests : EngineTest
{
	/// <summary>
	/// Static, so every TestGame instance writes to one list; the constructor clears it, and tests
	/// run one at a time.
	/// </summary>
	static readonly List<string> s_Log = new List<string>();

	// The smallest game on the state machine: it logs its states' callbacks and has a state of its own, as Trick Shot does.
	class TestGame : RBStateBasedGame
	{
		/// <summary>
		/// Counts onCameraLimited calls; the camera test expects exactly one, on arrival.
		/// </summary>
		public int m_CameraLimited;
		public override string GetGameName() { return "Test"; }
		protected override string GetHowToPlayDesc() { return ""; }
		protected override string GetHowToPlayTitle() { return ""; }
		protected override void OnLoadingBegin() { s_Log.Add("Loading.Begin"); }
		protected override void OnLoadingUpdate() { s_Log.Add("Loading.Update"); }
		protected override void OnLoadingEnd() { s_Log.Add("Loading.End"); }
		protected override void OnIntroBegin() { s_Log.Add("Intro.Begin"); }
		protected override void OnIntroUpdate() { s_Log.Add("Intro.Update"); }
		protected override void OnIntroEnd() { s_Log.Add("Intro.End"); }
		protected override void OnPlayingBegin() { s_Log.Add("Playing.Begin"); }
		protected override void OnPlayingUpdate() { s_Log.Add("Playing.Update"); }
		protected override void onCameraLimited() { m_CameraLimited++; }
		/// <summary>
		/// Keeps the base states and appends one of its own, which is reached as
		/// RBState.TrickShot_SelectLevel.
		/// </summary>
		protected override void PopulateStates()
		{
			base.PopulateStates();
			m_States.Add(new StateCallbacks()
			{
				OnBegin = () => s_Log.Add("Select.Begin"),
				OnUpdate = () => s_Log.Add("Select.Update"),
				OnEnd = () => s_Log.Add("Select.End")
			});
		}
	}

	/// <summary>
	/// Counts its OnSpawn and OnDespawn calls to show the pool calls each once per cycle.
	/// </summary>
	class Pooled : Spawnable
	{
		public int m_Spawns, m_Despawns;
		protected override void OnSpawn() { m_Spawns++; }
		protected override void OnDespawn() { m_Despawns++; }
	}

	public GameBaseTests() { s_Log.Clear(); }

	// The game starts in Loading once its Start has run.
	static TestGame StartGame()
	{
		TestGame game = new GameObject("Game").AddComponent<TestGame>();
		// One frame runs Start, which logs Loading.Begin and the first Loading.Update.
		EngineLoop.Step();
		return game;
	}

	[Fact]
	public void SetStateEndsTheOldStateBeginsTheNewOneAndEachFrameUpdatesIt()
	{
		TestGame game = StartGame();
		Assert.Equal(new[] { "Loading.Begin", "Loading.Update" }, s_Log);

		s_Log.Clear();
		// SetState ends the old state and begins the new one at once, with no Update until the
		// next frame; stateTime restarts at 0.
		game.SetState(RBStateBasedGame.State.Intro);
		Assert.Equal(new[] { "Loading.End", "Intro.Begin" }, s_Log);
		Assert.Equal(0f, game.stateTime);

		EngineLoop.Run(1f);
		Assert.InRange(game.stateTime, 0.95f, 1.05f);
		// Skips the first two entries, End and Begin; every later entry is an Update.
		Assert.All(s_Log.GetRange(2, s_Log.Count - 2), entry => Assert.Equal("Intro.Update", entry));

		s_Log.Clear();
		// SetStateAndUpdate also runs one Update; asking for RunGame lands the game in Playing.
		game.SetStateAndUpdate(RBStateBasedGame.State.RunGame);
		Assert.Equal(new[] { "Intro.End", "Playing.Begin", "Playing.Update" }, s_Log);
		Assert.Equal(RBStateBasedGame.State.Playing, game.GetState());
		Assert.True(game.IsPlayingState());
	}

	[Fact]
	public void AGameRunsItsOwnStatesAndAResetRetriesFromTheIntro()
	{
		TestGame game = StartGame();
		s_Log.Clear();

		game.SetState(RBState.TrickShot_SelectLevel);
		EngineLoop.Step();
		Assert.Equal(new[] { "Loading.End", "Select.Begin", "Select.Update" }, s_Log);
		Assert.False(game.IsPlayingState());

		s_Log.Clear();
		// ResetGame ends the current state and begins Intro.
		game.ResetGame();
		Assert.Equal(new[] { "Select.End", "Intro.Begin" }, s_Log);
		Assert.Equal(RBStateBasedGame.State.Intro, game.GetState());
	}

	[Fact]
	public void TheCameraTravelsToALocatorOverTheTransitionAndIsLimitedOnArrival()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().fieldOfView = 60f;
		GameObject locator = new GameObject("Locator_Goal");
		locator.transform.position = new Vector3(0f, 5f, 10f);
		locator.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		TestGame game = StartGame();

		// Travels to "Locator_Goal", given without its prefix, reaching a 30° view in 1 s with
		// linear easing.
		game.TransitionCameraFOVTo("Goal", 30f, 1f, t => t, true);
		EngineLoop.Run(0.5f);
		Assert.False(game.IsCameraTransitionFinished());
		// Halfway through, z lies between 3 and 7 (from 0 to 10), and the view lies around 45°
		// (from 60 to 30).
		Assert.InRange(cam.transform.position.z, 3f, 7f);
		Assert.InRange(Camera.main.fieldOfView, 38f, 52f);
		Assert.Equal(0, game.m_CameraLimited);

		RunUntil(game.IsCameraTransitionFinished, 1f);
		Assert.True((cam.transform.position - locator.transform.position).magnitude < 1e-3f);
		Assert.True((cam.transform.forward - locator.transform.forward).magnitude < 1e-3f);
		Assert.Equal(30f, Camera.main.fieldOfView, 3);
		Assert.Equal(1, game.m_CameraLimited);
	}

	[Fact]
	public void APoolHandsOutItsObjectsAndTakesThemBackWhenTheyDespawn()
	{
		GameObject prefab = new GameObject("Splat");
		prefab.AddComponent<Pooled>();
		prefab.SetActiveRecursively(false);
		SpawnManager pool = new GameObject("Pool").AddComponent<SpawnManager>();
		pool.m_PoolData = new[] { new SpawnManager.PoolData() { m_Prefab = prefab, m_Count = 2 } };
		pool.PopulatePools();

		Pooled a = (Pooled)pool.Fetch("Splat", new Vector3(1f, 2f, 3f));
		Pooled b = (Pooled)pool.Fetch("Splat", Vector3.zero);
		// Both pooled objects are out, so a third fetch returns null.
		Assert.Null(pool.Fetch("Splat", Vector3.zero));
		Assert.NotSame(a, b);
		Assert.True(a.gameObject.active);
		Assert.Equal(new Vector3(1f, 2f, 3f), a.transform.position);
		Assert.Same(pool, a.m_MySpawnManager);
		Assert.Equal(1, a.m_Spawns);
		Assert.Equal(2, pool.CountOutstanding("Splat"));

		// Despawn comes by message and returns the object to its pool.
		a.gameObject.SendMessage("Despawn");
		Assert.False(a.gameObject.active);
		Assert.Equal(1, a.m_Despawns);
		Assert.Equal(1, pool.CountOutstanding("Splat"));

		Assert.Same(a, pool.Fetch("Splat", Vector3.zero));
		Assert.Equal(2, a.m_Spawns);
		Assert.True(a.gameObject.active);
	}

	[Fact]
	public void FiringSolutionsLandOnTheirTargetsUnderTheEnginesGravity()
	{
		Vector3 g = Physics.gravity;

		// the apogee shot peaks at the target
		Vector3 balcony = new Vector3(3f, 8f, 12f);
		PhysicsHelper.calculateSolutionForApogee(balcony, out Vector3 direction, out float speed);
		Vector3 v = direction * speed;
		// v.y / g.y is the time until vertical speed reaches zero. With g.y = -9.81 and a height
		// of 8 m, v.y ≈ 12.53 and t ≈ 1.28 s.
		float t = -v.y / g.y;
		Assert.Equal(1f, direction.magnitude, 4);
		Assert.True((v * t + 0.5f * g * t * t - balcony).magnitude < 1e-3f);

		// a low target, at the speed that would peak 5 m above it: both arcs come down on it, the high one steeper
		Vector3 low = new Vector3(0f, 1f, 20f);
		// The speed that would peak 5 m above the low target; this speed gives two arcs to it, a
		// high one and a low one.
		PhysicsHelper.calculateSolutionForApogee(low + 5f * Vector3.up, out direction, out speed);
		foreach (bool high in new[] { true, false })
		{
			Vector3 v0 = PhysicsHelper.calculateFireDirection(low, speed, high) * speed;
			// Flight time comes from z alone, since gravity here acts only along y.
			float flight = low.z / v0.z;
			Assert.True((v0 * flight + 0.5f * g * flight * flight - low).magnitude < 1e-2f, "high arc: " + high);
		}
		Assert.True(PhysicsHelper.calculateFireDirection(low, speed, true).y > PhysicsHelper.calculateFireDirection(low, speed, false).y);

		// (3, 5, 4) has a horizontal length of √(9 + 16) = 5, equal to its height, so the angle is
		// 45°.
		Assert.Equal(45f, PhysicsHelper.calculateDisplacementAngle(new Vector3(3f, 5f, 4f)), 3);
	}
}
