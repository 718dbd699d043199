/*
 * Data asset for one combo: difficulty, posture, inclusion per location, a camera filter and an
 * ordered list of animations, each with gesture, tap and hold cues. AnimationDetails.Clone copies
 * the cue arrays element by element so a copy can be edited without touching the source.
 * GetEarliestTime scans every cue to find how long before time zero the first cue's setup starts.
 */
using UnityEngine;

public class SSComboSequence : ScriptableObject
{
	public const float DEFAULT_BLEND = 0.05f;

	public enum ComboPosture
	{
		Standing,
		Ground,
		StandingToGround,
		GroundToStanding
	};
	
	[System.Serializable]
	public class AnimationDetails
	{
		public string Name = string.Empty;
		public float Blend = SSComboSequence.DEFAULT_BLEND;
		public float Speed = 1.0f;
		/// <summary>
		/// With any cue present, an animation left at this default makes GetEarliestTime return
		/// negative infinity.
		/// </summary>
		public float StartTime = float.NegativeInfinity;
		public SSSubSequence.GestureTiming[] m_GestureTiming = new SSSubSequence.GestureTiming[0];
		public SSSubSequence.TapTiming[] m_TapTiming = new SSSubSequence.TapTiming[0];
		public SSSubSequence.HoldTiming[] m_HoldTiming = new SSSubSequence.HoldTiming[0];
		
		public AnimationDetails Clone()
		{
			// MemberwiseClone copies the scalar fields and shares the arrays, so each non-null
			// array is rebuilt below; null arrays stay null.
			AnimationDetails tDetails = (AnimationDetails)this.MemberwiseClone();
			
			if (m_GestureTiming != null)
			{
				tDetails.m_GestureTiming = new SSSubSequence.GestureTiming[m_GestureTiming.Length];
				for (int i = 0; i < m_GestureTiming.Length; ++i)
				{
					tDetails.m_GestureTiming[i] = m_GestureTiming[i].Clone();
				}
			}
			
			if (m_TapTiming != null)
			{
				tDetails.m_TapTiming = new SSSubSequence.TapTiming[m_TapTiming.Length];
				for (int i = 0; i < m_TapTiming.Length; ++i)
				{
					tDetails.m_TapTiming[i] = m_TapTiming[i].Clone();
				}
			}
			
			if (m_HoldTiming != null)
			{
				tDetails.m_HoldTiming = new SSSubSequence.HoldTiming[m_HoldTiming.Length];
				for (int i = 0; i < m_HoldTiming.Length; ++i)
				{
					tDetails.m_HoldTiming[i] = m_HoldTiming[i].Clone();
				}
			}
			
			return tDetails;
		}
	};

	public enum LocationComboInclusion
	{
		YesIncludedFromStart,
		YesUnlockable,
		NotIncluded
	};

	public SSTrack.Difficulty m_Difficulty = SSTrack.Difficulty.Easy;
	public ComboPosture m_Posture = ComboPosture.Standing;
	/// <summary>
	/// Sized by the level count when the asset is created.
	/// </summary>
	public LocationComboInclusion[] m_ComboLocationInclusion = new LocationComboInclusion[StreetStyle.Levels.Length];
	public int m_CameraFilter = 0;
	public AnimationDetails[] m_Animations = new AnimationDetails[0];
	
	public float GetEarliestTime()
	{
		// Starting at zero means the result is never positive, e.g. StartTime 1 with a tap at 0.2
		// and setup 0.3 + 1.0 + 0.05 = 1.35 gives -0.15.
		float tEarliestTime = 0.0f;
		foreach (AnimationDetails tAnimDetail in this.m_Animations)
		{
			foreach (SSSubSequence.GestureTiming tGesture in tAnimDetail.m_GestureTiming)
			{
				float tTime = tAnimDetail.StartTime + tGesture.m_StartTime - tGesture.GetSetupTime();
				if (tEarliestTime > tTime)
				{
					tEarliestTime = tTime;
				}
			}
			foreach (SSSubSequence.TapTiming tTap in tAnimDetail.m_TapTiming)
			{
				float tTime = tAnimDetail.StartTime + tTap.m_StartTime - tTap.GetSetupTime();
				if (tEarliestTime > tTime)
				{
					tEarliestTime = tTime;
				}
			}
			foreach (SSSubSequence.HoldTiming tHolds in tAnimDetail.m_HoldTiming)
			{
				float tTime = tAnimDetail.StartTime + tHolds.m_StartTime - tHolds.GetSetupTime();
				if (tEarliestTime > tTime)
				{
					tEarliestTime = tTime;
				}
			}
		}
		
		return tEarliestTime;
	}
};
