using UnityEngine;
#if UNITY_EDITOR_OLD
using UnityEditor;
#endif

public class SSTrack : ScriptableObject
{
	public enum Difficulty
	{
		Easy = 0,
		Medium,
		Hard,
		Launch,
		VeryEasy,
		VeryHard,
	};
	
	public SSComboSequence[] m_ComboSequences = new SSComboSequence[0];
	
	public int[] m_PointBucket = {2000, 3000, 5000};
	
	public string m_CurrentComboOverride = string.Empty;
	
	public int m_Length = 60;

	~SSTrack()
	{
		m_ComboSequences = null;
		m_PointBucket = null;
		m_CurrentComboOverride = string.Empty;
	}
};
