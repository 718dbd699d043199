using UnityEngine;
using Xunit;

// Street Style. The spline a curve gesture follows; and the juggle rings: the test builds what the game's
// scene holds for them (the game under its state with its tuning and sounds, the HUD's points text, the ball,
// the animation set naming the ring and ring-meter prefabs), and puts a ring where an animation's hit event does.
public class StreetStyleTests : EngineTest
{
	StreetStyle m_Game;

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

		Assert.Equal(1.5f / 7f, data.closestTOnSpline(new Vector3(1.5f, -1f, 0f)), 4);
		Assert.Equal(3f / 7f, data.closestTOnSpline(new Vector3(3.5f, -0.5f, 0f)), 4);
		Assert.Equal(5f / 7f, data.closestTOnSpline(new Vector3(4f, 2f, 0f)), 4);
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

	StreetStyle MakeGame()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0f, 1f, -10f);
		new GameObject("Ball").transform.position = new Vector3(0f, 1f, 0f);
		GameObject guy = new GameObject("StreetStyleGuy");
		new GameObject("Locator_Guy1");
		new GameObject("UI").AddComponent<UI>();
		new GameObject("FXManager").AddComponent<FXManager>();

		GameObject go = new GameObject("StreetStyleGame");
		go.transform.parent = StreetStyleState.Instance.transform;
		StreetStyle game = m_Game = go.AddComponent<StreetStyle>();
		game.enabled = false; // its round does not run: the rings are put in play by the test
		game.m_SSTweak = ScriptableObject.CreateInstance<StreetStyleVariables>();
		game.m_SSTweak.m_JugglePointCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
		game.m_BSSounds = ScriptableObject.CreateInstance<BalconyShotSounds>();
		game.scoreManager.StartGame(game.GetGameName(), "Argentina");
		game.SetupHUD();

		GameObject hud = new GameObject(UIStreetStyleHUD.UIName);
		GameObject points = new GameObject("PointsTxt");
		points.transform.parent = hud.transform;
		points.AddComponent<UITextGO>();

		GameObject ring = new GameObject("Ring");
		ring.AddComponent<MeshRenderer>();
		ring.AddComponent<SSRingGesture>();
		GameObject meter = new GameObject("RingMaster");
		meter.AddComponent<MeshRenderer>();
		GameObject circle = new GameObject("Circle");
		circle.transform.parent = meter.transform;
		circle.AddComponent<MeshRenderer>();
		meter.AddComponent<SSRingAssist>().m_Rings = new[] { circle };
		ring.SetActiveRecursively(false);
		meter.SetActiveRecursively(false);
		SSAnimation set = ScriptableObject.CreateInstance<SSAnimation>();
		set.m_RingPrefab = ring;
		set.m_RingMasterPrefab = meter;
		set.m_GuyPrefab = guy;
		new GameObject("SSAnimationPlayer").AddComponent<SSAnimationPlayer>().Set(set);
		// the game takes the ring meter out of its prefab, active as a prefab's instance is
		SSGestureManager.ringMaster.gameObject.SetActiveRecursively(true);
		return game;
	}

	// the ring's hit comes JuggleTimeToShowHint after it starts; the finger lands on the ring meter
	static SSRingGesture RingHitAt(float hitTime)
	{
		GameObject ring = (GameObject)Object.Instantiate(SSAnimationPlayer.Instance.GetRingPrefab());
		ring.SetActiveRecursively(true);
		SSRingGesture gesture = ring.GetComponent<SSRingGesture>();
		gesture.Set(hitTime - SSGestureManager.JuggleTimeToShowHint, Vector3.zero);
		return gesture;
	}

	static void Tap()
	{
		Vector2 meter = SSGestureManager.GestureCam.WorldToScreenPoint(SSGestureManager.ringMaster.transform.position);
		Input.TouchDown(0, meter);
		EngineLoop.Step();
		Input.TouchUp(0);
		EngineLoop.Step();
	}

	[Fact]
	public void ARingTouchedAtItsHitScoresPerfectAndOneTouchedTooEarlyIsAFalseHit()
	{
		StreetStyle game = MakeGame();
		SSGestureManager manager = SSGestureManager.Instance;

		float hit = Time.time + 2f;
		SSRingGesture ring = RingHitAt(hit);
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
		Assert.Equal(game.tweak.m_JugglePoints, game.GetPoints());
		Assert.Equal(0, manager.GetTapStreak());
	}
}
