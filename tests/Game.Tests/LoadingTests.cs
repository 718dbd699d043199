/*
 * Checks scene loading through LoadFromScene and ResourceList, with the engine's scene loader
 * replaced by a delegate that records each requested name and builds a root object named after it.
 * Requests complete over frames, so tests run RunUntil until the callback fires or a yielding
 * coroutine finishes. A scene the loader fails to load is waited on until its root turns up by
 * other means. The last test checks how ScoreManager keeps medals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LoadingTests : EngineTest
{
	/// <summary>
	/// Names passed to the scene loader, in call order.
	/// </summary>
	readonly List<string> m_ScenesLoaded = new List<string>();

	// A caller that yields on the request, as the menu states do.
	class Caller : MonoBehaviour
	{
		public bool m_Done;

		public IEnumerator Load(string scene)
		{
			// The coroutine yields on the request itself, so it carries on only once the scene's
			// root is found.
			yield return LoadFromScene.Request(scene, scene);
			m_Done = true;
		}
	}

	// In place of the scenes: loading one builds its root, named after it, except "Missing", which is not in the build.
	public LoadingTests()
	{
		// The delegate gets the scene name, an index and an additive flag, and returns whether the
		// scene loaded.
		Application.SceneLoader = (name, index, additive) =>
		{
			m_ScenesLoaded.Add(name);
			if (name == "Missing")
				return false;
			new GameObject(name);
			return true;
		};
	}

	[Fact]
	public void RequestLoadsTheSceneCallsBackWithItsRootAndHandsTheRegisteredRootToALaterRequest()
	{
		List<GameObject> roots = new List<GameObject>();
		LoadFromScene.Request("NewsFeedBar", "NewsFeedBar", roots.Add, false, true);
		RunUntil(() => roots.Count == 1);
		// The second request for the same scene is handed the root the first one registered, so
		// the loader runs once and both callbacks get the same object.
		LoadFromScene.Request("NewsFeedBar", "NewsFeedBar", roots.Add);
		RunUntil(() => roots.Count == 2);

		// A leading slash makes Find look only among root objects.
		Assert.Same(GameObject.Find("/NewsFeedBar"), roots[0]);
		Assert.Same(roots[0], roots[1]);
		Assert.Equal(new[] { "NewsFeedBar" }, m_ScenesLoaded);
	}

	[Fact]
	public void ACallerWaitsUntilTheRootOfASceneNotInTheBuildTurnsUp()
	{
		Caller caller = new GameObject("Caller").AddComponent<Caller>();
		caller.StartCoroutine(caller.Load("Missing"));
		// A second of frames after the failed load leaves the caller still waiting.
		EngineLoop.Run(1f);
		Assert.False(caller.m_Done);

		// Making the root by hand is what lets the pending request complete.
		new GameObject("Missing");
		RunUntil(() => caller.m_Done);
	}

	[Fact]
	public void ResourceListLoadsTheDevicesVariantAndRegisteredAssetsLoadByName()
	{
		SSTrack track = ScriptableObject.CreateInstance<SSTrack>();
		track.name = "Track Brazil";
		// The scene actually loaded for "common" depends on the device, so the expected name is
		// asked from GameManager.
		string common = GameManager.GetAssetName("common");
		// This loader puts a ResourceList holding the track on every scene it builds.
		Application.SceneLoader = (name, index, additive) =>
		{
			m_ScenesLoaded.Add(name);
			new GameObject(name).AddComponent<ResourceList>().m_Resources = new UnityEngine.Object[] { track };
			return true;
		};
		bool registered = false;

		// Register on the loaded root makes the list's assets loadable by name through
		// ResourceManager.
		ResourceList.LoadAssets("common", root => { root.GetComponent<ResourceList>().Register(); registered = true; }, false, true);
		RunUntil(() => registered);

		Assert.Equal(new[] { common }, m_ScenesLoaded);
		Assert.Same(track, ResourceManager.load("Track Brazil", typeof(SSTrack)));
	}

	[Fact]
	public void AnAwardedMedalIsSeenByGetMedalForAndCountedOncePerLevel()
	{
		ScoreManager scores = ScoreManager.Instance;
		scores.StartGame("Balcony Shot", BalconyShot.Levels[1]);
		scores.AwardMedal(GameBase.MedalLevel.SILVER);
		scores.AwardMedal(GameBase.MedalLevel.SILVER);
		scores.StartGame("Balcony Shot", BalconyShot.Levels[2]);
		scores.AwardMedal(GameBase.MedalLevel.SILVER);

		Assert.Equal(GameBase.MedalLevel.SILVER, scores.GetMedalFor(PluginManager.eScoreMode.BALCONY_SHOT_STAGE_2));
		Assert.Equal(GameBase.MedalLevel.NONE, scores.GetMedalFor(PluginManager.eScoreMode.BALCONY_SHOT_STAGE_1));
		// Silver on two levels, given twice on the first, counts as 2, so a repeat on the same
		// level adds nothing.
		Assert.Equal(2, scores.GetMedalCount("Balcony Shot", GameBase.MedalLevel.SILVER));
	}
}
