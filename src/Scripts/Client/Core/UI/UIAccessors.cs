/*
 * Finds components on children of this GameObject by transform path or by object name. Each found
 * component is cached in a Hashtable. Lookups that find nothing are not cached, so each repeated
 * miss searches again. OnDestroy empties the cache and drops it.
 */
using UnityEngine;
using System.Collections;

public class UIAccessors : MonoBehaviour
{
	Hashtable _UIGOHashTable;
	public Hashtable UIGOHashTable
	{
		get
		{
			if (null == _UIGOHashTable)
			{
				_UIGOHashTable = new Hashtable();
			}
			return _UIGOHashTable;
		}
	}

	public string GetUIGOHashKey<T>(string pathName) where T : Component
	{
		// For an object named "Menu", path "Panel/Ok" and T UIButtonGO, the key is
		// "Menu/Panel/Ok/UIButtonGO". Path and name lookups build the same key, so they share
		// cache entries for equal strings.
		return name + "/" + pathName + "/" + typeof(T).Name;
	}

	public T GetUIGO<T>(string pathName) where T : Component
	{
		return GetUIGO<T>(pathName, true);
	}

	public T GetUIGOByName<T>(string name) where T : Component
	{
		return GetUIGO<T>(name, false);
	}

	T GetUIGO<T>(string name, bool isPath) where T : Component
	{
		string key = GetUIGOHashKey<T>(name);
		T res = null;
		if (UIGOHashTable.ContainsKey(key))
		{
			res = (T)UIGOHashTable[key];
		}
		else
		{
			res = isPath ? FindChild<T>(name) : FindChildByName<T>(name);
			// Only non-null results are stored, so a child added later can still be found.
			if (res != null)
			{
				UIGOHashTable.Add(key, res);
			}
		}

		return res;
	}
	
	public T FindChild<T>(string pathName) where T : Component
	{
		Transform trans = gameObject.transform.FindChild(pathName);

		if (null == trans)
		{
			return null;
		}
		else
		{
			return trans.GetComponent<T>();
		}
	}

	public T FindChildByName<T>(string name) where T : Component
	{
		GameObject go = gameObject.FindChildByName(name);

		if (null == go)
		{
			return null;
		}
		else
		{
			return go.GetComponent<T>();
		}


	}
	protected virtual void OnDestroy()
	{
		if(_UIGOHashTable != null)
		{
			_UIGOHashTable.Clear ();
		}
		_UIGOHashTable = null;
	}
}
