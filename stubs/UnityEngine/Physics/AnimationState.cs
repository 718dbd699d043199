// Stand-in for UnityEngine.AnimationClip, AnimationState and WrapMode: a clip is a length; a state is its playback (time, speed, weight, wrap), advanced by Animation.
namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	// A blank clip: only its length, one second unless set.
	public class AnimationClip : Object
	{
		float m_Length = 1f;

		public float length { get { return m_Length; } set { m_Length = Mathf.Max(0f, value); } }
	}

	public class AnimationState
	{
		float m_Weight;
		internal float m_TargetWeight, m_FadeSpeed;
		internal bool m_Fading, m_StopWhenFaded;
		internal float m_Direction = 1f;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		// Default: the Animation component's wrap mode.
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}
		public float weight
		{
			get { return m_Weight; }
			set { m_Weight = value; m_Fading = false; }
		}

		internal void FadeTo(float target, float fadeLength, bool stopWhenFaded)
		{
			if (fadeLength <= 0f)
			{
				m_Weight = target;
				m_Fading = false;
				if (stopWhenFaded && target <= 0f) Stop();
				return;
			}
			m_TargetWeight = target;
			m_FadeSpeed = 1f / fadeLength;
			m_Fading = true;
			m_StopWhenFaded = stopWhenFaded;
		}

		internal void Stop()
		{
			enabled = false;
			time = 0f;
			m_Weight = 0f;
			m_Fading = false;
			m_Direction = 1f;
		}

		internal WrapMode Mode(WrapMode fallback)
		{
			WrapMode m = wrapMode != WrapMode.Default ? wrapMode : fallback;
			return m == WrapMode.Default ? WrapMode.Once : m;
		}

		// Once stops at the end and rewinds, Loop wraps, PingPong bounces, ClampForever holds the last frame and goes on playing.
		internal void Advance(float dt, WrapMode fallback)
		{
			if (m_Fading)
			{
				m_Weight = Mathf.MoveTowards(m_Weight, m_TargetWeight, m_FadeSpeed * dt);
				if (m_Weight == m_TargetWeight)
				{
					m_Fading = false;
					if (m_StopWhenFaded && m_TargetWeight <= 0f)
					{
						Stop();
						return;
					}
				}
			}
			float len = length;
			WrapMode mode = Mode(fallback);
			time += dt * speed * (mode == WrapMode.PingPong ? m_Direction : 1f);
			switch (mode)
			{
				case WrapMode.Loop:
					time = len > 0f ? Mathf.Repeat(time, len) : 0f;
					break;
				case WrapMode.PingPong:
					if (len <= 0f) time = 0f;
					for (int i = 0; i < 4 && (time > len || time < 0f); i++)
					{
						time = time > len ? 2f * len - time : -time;
						m_Direction = -m_Direction;
					}
					time = Mathf.Clamp(time, 0f, len);
					break;
				case WrapMode.ClampForever:
					time = Mathf.Clamp(time, 0f, len);
					break;
				default:
					if (speed >= 0f ? time >= len : time <= 0f) Stop();
					break;
			}
		}

		// Seconds left before a Once state ends; infinite for the others.
		internal float Remaining(WrapMode fallback)
		{
			WrapMode mode = Mode(fallback);
			if (mode != WrapMode.Once || speed == 0f) return float.PositiveInfinity;
			return speed > 0f ? (length - time) / speed : time / -speed;
		}
	}
}
