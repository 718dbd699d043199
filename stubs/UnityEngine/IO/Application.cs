// Stand-in for UnityEngine.Application and AsyncOperation: a desktop-like player whose engine scenes are not in this build.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
		LinuxPlayer
	}

	public class AsyncOperation : YieldInstruction, IEngineWait
	{
		internal AsyncOperation()
		{
		}

		/// <summary>
		/// Always reports done and full progress, because the LoadLevel*Async methods finish
		/// loading before they return it; in Unity the operation completes over later frames.
		/// </summary>
		public bool isDone { get { return true; } }

		public float progress { get { return 1f; } }

		bool IEngineWait.IsDone { get { return isDone; } }
	}

	public static class Application
	{
		static string persistentFor, persistentPath;

		static Application()
		{
			EngineLoop.resetting += () =>
			{
				QuitRequested = false;
				loadedLevel = 0;
				loadedLevelName = "";
			};
		}

		// Set by the player or a test to load the scenes it knows (name or null, build index or -1, additive); returns false for a scene it does not have.
		public static Func<string, int, bool, bool> SceneLoader;

		// Set by Quit; the player stops when it sees it.
		public static bool QuitRequested { get; set; }

		public static string persistentDataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (persistentPath == null || env != persistentFor)
				{
					string path = env;
					if (string.IsNullOrEmpty(path))
					{
						string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
						if (string.IsNullOrEmpty(home))
							home = Path.GetTempPath();
						path = Path.Combine(home, ".config", "unity3d", "Game");
					}
					Directory.CreateDirectory(path);
					persistentFor = env;
					persistentPath = path;
				}
				return persistentPath;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		public static bool isEditor { get { return false; } }

		public static bool isPlaying { get { return true; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
					return RuntimePlatform.WindowsPlayer;
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		public static bool runInBackground { get; set; }

		public static int loadedLevel { get; private set; }

		public static string loadedLevelName { get; private set; } = "";

		/// <summary>
		/// Only logs the URL, while Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>
		/// Only logs and raises QuitRequested, while Unity shuts the player down itself.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			QuitRequested = true;
		}

		static void Load(string name, int index, bool additive)
		{
			if (SceneLoader != null && SceneLoader(name, index, additive))
			{
				if (!additive)
				{
					loadedLevel = index;
					loadedLevelName = name ?? "";
				}
				return;
			}
			if (name != null)
				Debug.LogError("Scene '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			else
				Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
		}

		public static void LoadLevel(int index) { Load(null, index, false); }

		public static void LoadLevel(string name) { Load(name, -1, false); }

		public static void LoadLevelAdditive(int index) { Load(null, index, true); }

		public static void LoadLevelAdditive(string name) { Load(name, -1, true); }

		public static AsyncOperation LoadLevelAsync(int index)
		{
			Load(null, index, false);
			return new AsyncOperation();
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			Load(name, -1, false);
			return new AsyncOperation();
		}

		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			Load(null, index, true);
			return new AsyncOperation();
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			Load(name, -1, true);
			return new AsyncOperation();
		}
	}
}
