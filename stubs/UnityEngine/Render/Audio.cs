// Stand-in for UnityEngine.AudioClip, AudioSource and AudioListener: no sound; a source plays for its clip's length in real time.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float m_Length;

		public AudioClip() { }

		public float length { get { return m_Length; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}

	public sealed class AudioListener : Behaviour
	{
		static AudioListener()
		{
			EngineLoop.resetting += () => { volume = 1f; pause = false; };
		}

		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		// Playing from clip time m_StartClipTime since real time m_StartReal; m_Paused keeps the position.
		bool m_Playing, m_Paused;
		float m_StartReal, m_StartClipTime, m_OneShotEnd = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;

		static float Now { get { return Time.realtimeSinceStartup; } }
		float Length { get { return clip != null ? clip.length : 0f; } }

		// Clip seconds played since the start, not wrapped.
		float Elapsed { get { return m_StartClipTime + (Now - m_StartReal) * Mathf.Abs(pitch); } }

		bool MainPlaying
		{
			get
			{
				if (!m_Playing || clip == null) return false;
				if (loop) return true;
				return Elapsed < Length;
			}
		}

		public bool isPlaying { get { return MainPlaying || Now < m_OneShotEnd; } }

		public float time
		{
			get
			{
				if (m_Paused) return m_StartClipTime;
				if (!MainPlaying) return 0f;
				float t = Elapsed;
				return loop && Length > 0f ? t % Length : t;
			}
			set
			{
				if (!MainPlaying) m_Paused = true;
				m_StartClipTime = Mathf.Max(0f, value);
				m_StartReal = Now;
			}
		}

		// After Pause, or a seek while stopped, Play goes on from there.
		public void Play()
		{
			if (!m_Paused) m_StartClipTime = 0f;
			m_StartReal = Now;
			m_Playing = true;
			m_Paused = false;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			float p = Mathf.Abs(pitch);
			if (p > 0f) m_OneShotEnd = Mathf.Max(m_OneShotEnd, Now + clip.length / p);
		}

		public void Stop()
		{
			m_Playing = m_Paused = false;
			m_StartClipTime = 0f;
			m_OneShotEnd = -1f;
		}

		public void Pause()
		{
			if (!MainPlaying) return;
			m_StartClipTime = time;
			m_Playing = false;
			m_Paused = true;
		}

		// A clone is not playing; with playOnAwake and a clip it starts, as a new object in Unity.
		internal override void OnEngineClone(Object original)
		{
			Stop();
			if (playOnAwake && clip != null && gameObject.activeInHierarchy) Play();
		}
	}
}
