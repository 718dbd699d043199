using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Loads content that Unity keeps in scenes: the scene is loaded additively, its root GameObject (named after the scene)
// is found, handed to the caller and registered, so that a later request for the same scene gets the same root.
public class LoadFromScene : MonoBehaviour
{
	public delegate void OnLoad(GameObject root);

	private static LoadFromScene s_Instance = null;
	private static Dictionary<string, GameObject> s_Loaded = new Dictionary<string, GameObject>();

	private static LoadFromScene Instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("LoadFromScene");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<LoadFromScene>();
			}
			return s_Instance;
		}
	}

	// bundleName names the asset bundle a downloaded scene comes in; every scene is in the build here, so the scene is loaded by its name.
	public static Coroutine Request(string bundleName, string sceneName, OnLoad onLoad = null, bool dontDestroyOnLoad = false, bool loadAsync = false)
	{
		return Instance.StartCoroutine(Instance.LoadRoutine(sceneName, onLoad, dontDestroyOnLoad, loadAsync));
	}

	private IEnumerator LoadRoutine(string sceneName, OnLoad onLoad, bool dontDestroyOnLoad, bool loadAsync)
	{
		GameObject root;
		if (!s_Loaded.TryGetValue(sceneName, out root) || root == null)
		{
			if (loadAsync)
			{
				AsyncOperation load = Application.LoadLevelAdditiveAsync(sceneName);
				// a finished load calls back at once, before the scene's objects Start, as the game's states expect
				if (!load.isDone)
				{
					yield return load;
				}
			}
			else
			{
				Application.LoadLevelAdditive(sceneName);
			}

			root = GameObject.Find("/" + sceneName);
			if (root == null)
			{
				Debug.Log("LoadFromScene: no root '" + sceneName + "' after loading scene '" + sceneName + "'; waiting for it");
				while ((root = GameObject.Find("/" + sceneName)) == null)
				{
					yield return null;
				}
			}

			if (dontDestroyOnLoad)
			{
				DontDestroyOnLoad(root);
			}
			s_Loaded[sceneName] = root;
		}

		if (onLoad != null)
		{
			onLoad(root);
		}
	}
}
