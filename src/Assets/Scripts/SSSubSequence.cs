using UnityEngine;
#if UNITY_EDITOR_OLD
using UnityEditor;
#endif

public class SSSubSequence : ScriptableObject
{
	[System.Serializable]
	public class BaseTiming
	{
		public float m_StartTime = 0.0f;
		public Vector2 m_Offset = new Vector2( 0.0f, 0.0f );
		public bool m_Telegraph = false;
		public int m_Points = 100;
		public bool m_ChargesStars = true;
		
		public virtual float GetSetupTime()
		{
			return 0.0f;
		}
		
		protected void DeepCopy( BaseTiming other )
		{
			other.m_StartTime = this.m_StartTime;
			other.m_Offset.x = this.m_Offset.x;
			other.m_Offset.y = this.m_Offset.y;
			other.m_Points = this.m_Points;
			other.m_Telegraph = this.m_Telegraph;
			other.m_ChargesStars = this.m_ChargesStars;
		}
	};
	
	[System.Serializable]
	public class GestureTiming : SSSubSequence.BaseTiming
	{
		public float m_Speed = 1.0f;
		public SplineData m_Gesture;
		
		public SSSubSequence.GestureTiming Clone()
		{
			SSSubSequence.GestureTiming tTiming = new SSSubSequence.GestureTiming();
			
			DeepCopy( tTiming );
			
			tTiming.m_Speed = this.m_Speed;
			tTiming.m_Gesture = this.m_Gesture != null ? this.m_Gesture.Clone() : null;
			
			return tTiming;
		}
		public override float GetSetupTime()
		{
			if (m_Gesture == null) return 0f;
			return m_Gesture.GetSetupTime() * m_Speed;
		}
	};
	
	[System.Serializable]
	public class DotTiming : BaseTiming
	{
		public float m_TargetSize = 1.25f;
		public float m_BallSize = 0.5f;
		public float m_TransparentTime = 1.0f;
		public float m_PrepTime = 0.3f;
		public float m_FailDuration = 0.3f;
		public override float GetSetupTime()
		{
			return m_PrepTime + m_TransparentTime;
		}
		
		protected void DeepCopy( DotTiming other )
		{
			base.DeepCopy( other );
			other.m_TargetSize = this.m_TargetSize;
			other.m_BallSize = this.m_BallSize;
			other.m_TransparentTime = this.m_TransparentTime;
			other.m_PrepTime = this.m_PrepTime;
			other.m_FailDuration = this.m_FailDuration;
		}
	};
	
	[System.Serializable]
	public class TapTiming : DotTiming
	{
		public Vector2 m_DeltaOffset = Vector2.zero;
		public float m_DelayTime = 0.05f;
		public float m_CollapseTime = 0.55f;
		
		public SSSubSequence.TapTiming Clone()
		{
			SSSubSequence.TapTiming tTiming = new SSSubSequence.TapTiming();
			
			DeepCopy( tTiming );
			
			tTiming.m_DeltaOffset = new Vector2( this.m_DeltaOffset.x, this.m_DeltaOffset.y );
			tTiming.m_DelayTime = this.m_DelayTime;
			tTiming.m_CollapseTime = this.m_CollapseTime;
			
			return tTiming;
		}
		public override float GetSetupTime()
		{
			return base.GetSetupTime() + m_DelayTime;
		}
	};
	
	[System.Serializable]
	public class HoldTiming : DotTiming
	{
		public float m_TimerDuration = 1.75f;
		public float m_HoldDuration = 0.5f;
		
		public SSSubSequence.HoldTiming Clone()
		{
			SSSubSequence.HoldTiming tTiming = new SSSubSequence.HoldTiming();
			
			DeepCopy( tTiming );
			
			tTiming.m_TimerDuration = this.m_TimerDuration;
			tTiming.m_HoldDuration = this.m_HoldDuration;
			
			return tTiming;
		}
	};
}
