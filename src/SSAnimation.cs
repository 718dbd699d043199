/*
 * Holds prefab references and a list of AnimationInfo entries, and answers lookups over them.
 * Lookups by name use a dictionary built on first use, and random picks filter by start location
 * and type. A transition table is built on first use from the Normal entries. GuessTransition
 * fills each entry's start, end and type by parsing its name. Animation names can also be listed
 * by scanning export files under the project's data folder.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class SSAnimation : ScriptableObject 
{
	public Object m_GuyPrefab;
	public GameObject m_ThumbPrefab;
	public GameObject m_ThumbTargetPrefab;
	public GameObject m_TapPrefab;
	public GameObject m_BonusPrefab;
	public GameObject m_RingPrefab;
	public GameObject m_RingMasterPrefab;
	public GameObject m_HoldPrefab;
	public GameObject m_LinePrefab;
	public GameObject m_SparklesPrefab;
	public GameObject m_RingsPrefab;
	public GameObject m_StarPrefab;
	
	[HideInInspector]
	public AnimationInfo[] m_Info = new AnimationInfo[0];
	private Dictionary<string, AnimationInfo> m_Lookup;
	
	public string[] m_TransitionTable;
	
	/// <summary>
	/// The dictionary is built once, and the first call recurses into the lookup branch. With
	/// duplicate names the later entry wins. Unknown names get a fresh default info carrying that
	/// name, which is not stored.
	/// </summary>
	public AnimationInfo GetInfo(string name)
	{
		if(m_Lookup != null)
		{
			AnimationInfo info;
			if (m_Lookup.TryGetValue(name, out info))
				return info;
			info = new SSAnimation.AnimationInfo();
			info.m_Name = name;
			return info;
		}
		else
		{
			m_Lookup = new Dictionary<string, AnimationInfo>();
			for (int i=0; i< m_Info.Length; ++i)
			{
				m_Lookup[m_Info[i].m_Name] = m_Info[i];
			}
			return GetInfo(name);
		}
	}
	
	/// <summary>
	/// Values 0 to 6 index the transition table; Meh stands for no location, and its value 7 is the
	/// table's side length.
	/// </summary>
	public enum BodyLocation
	{
		Foot		= 0,
		Knee		= 1,
		Neck		= 2,
		Head		= 3,
		Floor		= 4,
		Sit			= 5,
		Left_Foot	= 6,
		Meh			= 7,
	}
	
	public enum Type
	{
		Normal,
		Flourish,
		Trick,
	}
	
	[System.Serializable]
	public class TimeSpace
	{
		public float m_Time;
		public Vector3 m_Position = Vector3.zero;
	}
	
	[System.Serializable]
	public class AnimationInfo
	{
		public AnimationInfo()
		{
		}
		
		public override string ToString()
		{
			return string.Format("AniName: {0} Len: {1}", m_Name, m_Length);
		}
		
		public string m_Name = "Not Set";
		public BodyLocation m_Start = BodyLocation.Meh;
		public BodyLocation m_End = BodyLocation.Meh;
		public Type m_Type = Type.Trick;
		public float m_Length = 1.0f;
		public bool m_useFootTrail = true;
		
		public TimeSpace[] m_Hits = new TimeSpace[0];
		
		/// <summary>
		/// Left_Foot is tested first because it contains "Foot", which the loop would match
		/// earlier. After that, the first location in enum order that the text contains wins, with
		/// "Stand" and "Ft" falling back to Foot.
		/// </summary>
		private BodyLocation GuessTransition(string la)
		{
			if (la.Contains(BodyLocation.Left_Foot.ToString()))
				return BodyLocation.Left_Foot;
			for (int i=0; i< (int)BodyLocation.Meh; ++i)
			{
				BodyLocation l = (BodyLocation)i;
				if (la.Contains(l.ToString()))
					return l;
			}
			if (la.Contains("Stand"))
				return BodyLocation.Foot;
			if (la.Contains("Ft"))
				return BodyLocation.Foot;
			return (BodyLocation.Meh);
		}
		
		/// <summary>
		/// Example: "Knee_2_Head" gives start Knee, end Head, type Normal. If one side is unknown
		/// it copies the other and becomes Trick. "Knee_2_HeadSpin" is Trick because the text is
		/// longer than "Head". Without "_2_", start equals end, and the type becomes Normal only
		/// for names containing "Idle".
		/// </summary>
		public void GuessTransition()
		{
			int tok = m_Name.IndexOf("_2_");
			if (tok >= 0)
			{
				string first = m_Name.Substring(0, tok);
				string second = m_Name.Substring(tok + 3);
				m_Start = GuessTransition(first);
				m_End = GuessTransition(second);
				m_Type = Type.Normal;
				
				if (m_Start == BodyLocation.Meh)
				{
					m_Start = m_End;
					m_Type = Type.Trick;
				}
				else if (m_End == BodyLocation.Meh)
				{
					m_End = m_Start;
					m_Type = Type.Trick;
				}
				else if (m_End.ToString().Length < second.Length)
				{
					m_Type = Type.Trick;
				}
			}
			else
			{
				m_Start = GuessTransition(m_Name);
				m_End = m_Start;
				if (m_Name.Contains("Idle"))
				{
					m_Type = Type.Normal;
				}
			}
		}
	}
	
	private string[] m_List = null;

	public string GetIdle(BodyLocation loc)
	{ 
		return GetTransition(loc, loc); 
	}
	
	/// <summary>
	/// A null list allows every location, and an empty array allows none.
	/// </summary>
	public bool IsAllowed(BodyLocation loc, BodyLocation[] allowedLoc)
	{
		if(allowedLoc != null)
		{
			for(int i=0; i<allowedLoc.Length; i++)
			{
				if(allowedLoc[i] == loc)
					return true;
			}
		}
		return allowedLoc == null;
	}
	
	/// <summary>
	/// The first pass counts matches, and the second returns the match at a random index in [0,
	/// count). With no matches, Range(0,0) returns 0, nothing is found, and the idle animation is
	/// returned.
	/// </summary>
	public string GetRandomAnimation(BodyLocation loc, Type type, BodyLocation[] allowedLoc = null)
	{
		int count = 0;
		for(int i=0; i<m_Info.Length; i++)
		{
			if(m_Info[i].m_Type == type && m_Info[i].m_Start == loc)
			{
				if(!IsAllowed(m_Info[i].m_End, allowedLoc))
					continue;
				count += 1;
			}
		}
		
		int value = UnityEngine.Random.Range(0, count);
		for(int i=0; i<m_Info.Length; i++)
		{
			if(m_Info[i].m_Type == type && m_Info[i].m_Start == loc)
			{
				if(!IsAllowed(m_Info[i].m_End, allowedLoc))
					continue;
				value -= 1;
				if(value < 0)
				{
					return m_Info[i].m_Name;
				}
			}
		}
		return GetIdle(loc);
	}
		
	/// <summary>
	/// A serialized non-empty table is used as is; otherwise a 7x7 table is built once. Each cell
	/// holds the first Normal entry found for that start and end, or null if none. Example: Neck to
	/// Floor reads index 2*7+4 = 18.
	/// </summary>
	public string GetTransition(BodyLocation start, BodyLocation end)
	{
		int tranTableLen = (int)BodyLocation.Meh;
		
		if (m_TransitionTable != null && m_TransitionTable.Length > 0)
		{
			if(start == BodyLocation.Meh || end == BodyLocation.Meh)
				return string.Empty;
			
			return m_TransitionTable[(int)start * tranTableLen + (int)end];
		}
		
		m_TransitionTable = new string[tranTableLen * tranTableLen];
		
		for(int k=0; k<tranTableLen; k++)
		{
			for(int l=0; l<tranTableLen; l++)
			{
				int index = k*tranTableLen + l;
				
				for(int i=0; i<m_Info.Length; i++)
				{
					if(m_Info[i].m_Type == Type.Normal)
					{
						if((int)m_Info[i].m_Start == k)
						{
							if((int)m_Info[i].m_End == l)
							{
								m_TransitionTable[index] = m_Info[i].m_Name;
								break;
							}
						}
					}
				}
			}
		}
		
		return GetTransition(start, end);
	}
	
	public void RefreshInfo ()
	{
	}
	/// <summary>
	/// Cached after the first scan, and scanned again whenever the cache is empty.
	/// </summary>
	public string[] GetAnimatonNames()
	{
		if(m_List == null || m_List.Length == 0)
		{
			m_List = GetAllAnimationNames();
		}
		return m_List;
	}
	
	public static string[] GetAllAnimationNames()
	{
		// Fetch from directory
		string[] list = Directory.GetFiles(Application.dataPath + "/ArtExport/Models/StreetStyle/Guy/", "fsguy@*.fbx");
		
		for( int i=0; i<list.Length; ++i )
		{
			list[i] = Path.GetFileNameWithoutExtension(list[i]).Substring("fsguy@".Length);
		}
		
		return list;
	}
	
	public AnimationState[] GetAnimatonStates()
	{
		List<AnimationState> list = new List<AnimationState>();
		Animation ani = GetAnimaton();
		foreach(AnimationState anim in ani)
		{
			list.Add(anim);
		}
		return list.ToArray();
	}
	
	/// <summary>
	/// Expects m_GuyPrefab to be a GameObject that carries an Animation component.
	/// </summary>
	public Animation GetAnimaton()
	{
		GameObject go = m_GuyPrefab as GameObject;
		return go.GetComponent<Animation>();
	}
}
