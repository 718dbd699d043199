using System;
using System.Collections.Generic;
using UnityEngine;

// The game's asset bundles: which are downloadable content (the level packs), and what a game about to start still has to download and instantiate.
public class ResourceManager : MonoBehaviour
{
	static readonly string[] m_DLCBundles = { "BS_Munich", "BS_Sydney", "BS_Tokyo", "SS_Turkey", "SS_Germany", "SS_China" };

	static ResourceManager m_Instance;

	public List<string> bundlesRequiringDownloadAndInstantiation = new List<string>();
	public bool allRequiredBundlesDownloaded = true;
	public bool allRequiredBundlesInstantiated = true;

	public static ResourceManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject go = GameObject.Find("ResourceManager");
				if (go == null)
				{
					go = new GameObject("ResourceManager");
				}
				m_Instance = go.GetComponent<ResourceManager>();
				if (m_Instance == null)
				{
					m_Instance = go.AddComponent<ResourceManager>();
				}
			}
			return m_Instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public static UnityEngine.Object load(string name, Type type)
	{
		UnityEngine.Object registered = ResourceList.Find(name, type);
		return registered != null ? registered : Resources.Load(name, type);
	}

	// Whether a bundle or scene (in any device variant) is downloadable content rather than part of the game.
	public bool isDLCScene(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return false;
		}
		if (name.EndsWith("_low"))
		{
			name = name.Substring(0, name.Length - "_low".Length);
		}
		return Array.IndexOf(m_DLCBundles, name) >= 0;
	}
}
