using UnityEngine;

// Keeps a game's environment, the root of a level scene loaded through LoadFromScene, until it is unloaded or replaced.
public class EnvironmentManager : MonoBehaviour
{
	private GameObject m_Environment;
	private bool m_Loading = false;

	public void Load(string bundleName, string sceneName)
	{
		// the games that pick their level later have no environment to load with their state
		if (sceneName.Length == 0)
			return;

		Unload();
		m_Loading = true;
		LoadFromScene.Request(bundleName, sceneName, OnLoad, false, true);
	}

	private void OnLoad(GameObject environment)
	{
		m_Environment = environment;
		m_Loading = false;
	}

	public bool isLoading()
	{
		return m_Loading;
	}

	public void Unload()
	{
		if (m_Environment != null)
		{
			Destroy(m_Environment);
			m_Environment = null;
		}
	}

	public GameObject GetCurrentEnvironment()
	{
		return m_Environment;
	}
}
