using UnityEngine;

// Plays one looped music track at a time (clips in Resources/Music).
public class MusicPlayer : MonoBehaviour
{
	const string MUSIC_FOLDER = "Music/";

	static MusicPlayer m_Instance;

	AudioSource m_Source;
	string m_Current;

	public static MusicPlayer Instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject go = GameObject.Find("MusicPlayer");
				if (go == null)
				{
					go = new GameObject("MusicPlayer");
				}
				m_Instance = go.GetComponent<MusicPlayer>();
				if (m_Instance == null)
				{
					m_Instance = go.AddComponent<MusicPlayer>();
				}
			}
			return m_Instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		m_Source = gameObject.AddComponent<AudioSource>();
		m_Source.playOnAwake = false;
		m_Source.loop = true;
	}

	// The track last asked for, playing or not.
	public string current
	{
		get { return m_Current; }
	}

	public float volume
	{
		get { return m_Source.volume; }
		set { m_Source.volume = value; }
	}

	// Starts a track from its beginning, unless it is the one playing.
	public void PlayTrack(string name, float trackVolume)
	{
		m_Source.volume = trackVolume;
		if (name == m_Current && m_Source.isPlaying)
		{
			return;
		}
		m_Current = name;
		m_Source.clip = Resources.Load(MUSIC_FOLDER + name, typeof(AudioClip)) as AudioClip;
		m_Source.Play();
	}

	public bool IsCurrent(string name)
	{
		return m_Current == name;
	}

	public bool isPlaying()
	{
		return m_Source.isPlaying;
	}

	// Goes on from where Pause left the track.
	public void Play()
	{
		if (m_Source.clip != null)
		{
			m_Source.Play();
		}
	}

	public void Pause()
	{
		m_Source.Pause();
	}

	public void Stop()
	{
		m_Source.Stop();
	}
}
