using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene at time 0, with PlayerPrefs in a folder of its own.
public abstract class EngineTest : IDisposable
{
	protected readonly string m_DataPath;

	protected EngineTest()
	{
		// A GUID in "N" form gives each test a folder of its own with no dashes in the name, so
		// PlayerPrefs written by one test are never seen by another.
		m_DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(m_DataPath);
		// This variable points PlayerPrefs at the test's folder.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_DataPath);
		EngineLoop.Reset();
		// as in a new process, no handler of an earlier test's objects stays on the game's static events
		foreach (Type type in typeof(GameStateManager).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !type.ContainsGenericParameters)
					field.SetValue(null, null);
	}

	public virtual void Dispose()
	{
		// The scene loader is static, so clearing it keeps a later test from building this test's
		// scenes.
		Application.SceneLoader = null;
		// the game type the level select was last opened for, as the main menu's buttons set it
		LvlSelectState.gameType = PluginManager.eGameType.BALCONY_SHOT;
		// the level a game was told to load
		GameBase.levelOverride = null;
		EngineLoop.Reset();
		// An IOException from a file still held open is ignored, so cleanup can never fail the
		// test.
		try { Directory.Delete(m_DataPath, true); } catch (IOException) { }
	}

	// The scenes the test builds in place of Unity's, each by its name; any other is not in the build. Each name asked for goes in requested.
	protected static void LoadScenesFrom(System.Collections.Generic.Dictionary<string, Func<GameObject>> scenes, System.Collections.Generic.List<string> requested = null)
	{
		Application.SceneLoader = (name, index, additive) =>
		{
			if (requested != null) requested.Add(name);
			Func<GameObject> build;
			// Returning false tells the engine the scene is not in the build.
			if (!scenes.TryGetValue(name, out build)) return false;
			build();
			return true;
		};
	}

	protected static void RunUntil(Func<bool> condition, float seconds = 5f)
	{
		Assert.True(EngineLoop.RunUntil(condition, seconds), "condition not met in " + seconds + " s");
	}

	// For waits on real I/O (a local HTTP server): each frame also lets some real time pass.
	protected static void RunUntilServed(Func<bool> condition)
	{
		// Sleeping in the condition lets the server's thread run between simulated frames.
		Assert.True(EngineLoop.RunUntil(() => { System.Threading.Thread.Sleep(5); return condition(); }, 60f), "not served in time");
	}
}
