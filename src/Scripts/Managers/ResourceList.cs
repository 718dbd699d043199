using UnityEngine;
using System.Collections.Generic;

// The root component of a resource scene ("common", "mainmenu", a game's resources): the assets the scene carries.
// LoadAssets loads the scene in the device's variant; Register makes its assets loadable by name.
public class ResourceList : MonoBehaviour
{
	public Object[] m_Resources = new Object[0];

	private static Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();

	public static YieldInstruction LoadAssets(string name)
	{
		return LoadAssets(name, null, false, false);
	}

	public static YieldInstruction LoadAssets(string name, LoadFromScene.OnLoad onLoad, bool dontDestroyOnLoad, bool loadAsync)
	{
		// The mapped name is used as both the scene name and the asset name.
		string assetName = GameManager.GetAssetName(name);
		return LoadFromScene.Request(assetName, assetName, onLoad, dontDestroyOnLoad, loadAsync);
	}

	public void Register()
	{
		foreach (Object resource in m_Resources)
		{
			// The key includes the type, so same-named assets of different types both stay
			// registered. Registering the same name and type again replaces the earlier entry.
			s_Registered[resource.name + "/" + resource.GetType()] = resource;
		}
	}

	// A registered asset of the type, or null: what ResourceManager.load finds before looking in Resources.
	public static Object Find(string name, System.Type type)
	{
		// This is a linear scan of all entries. Destroyed objects are skipped, and subclasses
		// match the requested type.
		foreach (Object resource in s_Registered.Values)
		{
			if (resource != null && resource.name == name && type.IsInstanceOfType(resource))
			{
				return resource;
			}
		}
		return null;
	}
}
