/*
 * Indexes scene GameObjects whose names start with "Locator_" by the rest of their name, and hands
 * out whole lists or one random member. The dictionary is rebuilt lazily by scanning every object
 * when it is absent, when a key is missing, or when a destroyed entry is found. In the editor,
 * each rebuild is also copied into the serialized m_SavedDictionary list, and Start turns that
 * list back into the dictionary before dropping it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocatorManager : MonoBehaviour
{
	[System.Serializable]
	public class Entry
	{
		public string Key;
		public List<GameObject> Data;
	}
	private Dictionary<string, List<GameObject>> m_LocatorDatabase = null;
	/// <summary>
	/// Serializable form of the dictionary, because Unity does not serialize Dictionary fields.
	/// </summary>
	[SerializeField] private List<Entry> m_SavedDictionary = null;


	void Start()
	{
		if (m_SavedDictionary != null)
		{
			m_LocatorDatabase = new Dictionary<string, List<GameObject>>();
			foreach (Entry entry in m_SavedDictionary)
			{
				m_LocatorDatabase[entry.Key] = entry.Data;

				foreach (GameObject obj in entry.Data)
				{
					if (obj != null)
						continue;
				}
			}
			// The list is dropped once it has been read, so later lookups use only the dictionary.
			m_SavedDictionary = null;
		}
	}

	void Update()
	{

	}

	public void PopulateLocatorArrays()
	{
		m_LocatorDatabase = new Dictionary<string, List<GameObject>>();

		GameObject[] objs = FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach(GameObject obj in objs)
		{
			// Only objects that are active at scan time are collected. Inactive locators never
			// appear until a later rescan finds them active.
			if (obj.active && obj != null && obj.name.StartsWith("Locator_"))
			{
				AddLocator(obj);
			}
		}

		if (Application.isEditor)
		{
			m_SavedDictionary = new List<Entry>();
			foreach (var kvp in m_LocatorDatabase)
			{
				Entry newEntry = new Entry();
				newEntry.Key = kvp.Key;
				newEntry.Data = kvp.Value;
				m_SavedDictionary.Add(newEntry);
			}
		}
	}

	public void AddLocator(GameObject obj)
	{
		// "Locator_Exit" is stored under "Exit". Objects with the same name share one list.
		string name = obj.name.Substring("Locator_".Length);
		List<GameObject> locators = GetLocatorList(name, true);
		locators.Add(obj);
	}

	public bool Exists(string key)
	{
		if (m_LocatorDatabase == null)
			return false;

		return m_LocatorDatabase.ContainsKey(key);
	}

	public List<GameObject> GetLocatorList(string key, bool createNew = false)
	{
		if (m_LocatorDatabase == null)
			PopulateLocatorArrays();

		List<GameObject> list;
		if (!m_LocatorDatabase.TryGetValue(key, out list))
		{
			if (createNew)
			{
				list = new List<GameObject>();
				m_LocatorDatabase[key] = list;
			}
			else
			{
				// Rescans, then recurses with createNew set. A key that is still absent therefore
				// gets an empty list stored, and the recursion ends there.
				PopulateLocatorArrays();
				return GetLocatorList(key, true);
			}
		}

		// Only the first entry is checked for a destroyed object. A hit forces a full rescan.
		if (list.Count > 0 && list[0] == null)
		{
			PopulateLocatorArrays();
			return GetLocatorList(key, true);
		}

		return list;
	}

	public GameObject GetLocator(string key)
	{
		if (m_LocatorDatabase == null || !m_LocatorDatabase.ContainsKey(key))
			PopulateLocatorArrays();

		List<GameObject> list;
		if (m_LocatorDatabase.TryGetValue(key, out list))
		{
			if (list.Count == 0)
				return null;

			// The integer Range excludes its maximum, so the index is always between 0 and
			// Count-1.
			int index = UnityEngine.Random.Range(0, list.Count);
			if (list[index] == null)
			{
				PopulateLocatorArrays();
				// A destroyed pick triggers a rescan and a fresh random pick.
				return GetLocator(key);
			}
			return list[index];
		}

		return null;
	}

	protected void OnDestroy()
	{
		if (m_LocatorDatabase != null)
		{
			m_LocatorDatabase.Clear();
			m_LocatorDatabase = null;
		}

		if (m_SavedDictionary != null)
		{
			m_SavedDictionary.Clear();
			m_SavedDictionary = null;
		}
	}
}
