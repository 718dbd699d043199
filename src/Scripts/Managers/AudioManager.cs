/*
 * Effects are kept by name, one SFX entry each, with an AudioSource on the manager or an owner and
 * a clip loaded from Resources; playing an unloaded name loads it first. A source's volume is set
 * to the entry's own volume times the player's effects volume, and changing SFXVolume reapplies
 * that product to every source. Both volumes are read from PlayerPrefs in Awake and saved whenever
 * they are set, and the music volume is also passed to MusicPlayer. A fade-out coroutine gives up
 * as soon as the entry's fade counter moves, so replaying or stopping an effect cancels its
 * pending fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The game's sound effects by name (clips in Resources/Sounds), the effects and music volumes the player sets (kept in PlayerPrefs),
// and the music through MusicPlayer.
public class AudioManager : MonoBehaviour
{
	// A loaded sound effect and the source that plays it.
	public class SFX
	{
		public string name;
		public AudioSource source;
		public float volume = 1f;
		internal int fade;

		public bool isPlaying()
		{
			return source != null && source.isPlaying;
		}
	}

	const string SFX_FOLDER = "Sounds/";
	const string BGM_VOLUME_KEY = "BGMVolume";
	const string SFX_VOLUME_KEY = "SFXVolume";

	static AudioManager m_Instance;

	Dictionary<string, SFX> m_SFX = new Dictionary<string, SFX>();
	float m_BGMVolume = 1f;
	float m_SFXVolume = 1f;

	public static AudioManager Instance
	{
		get
		{
			// Finds the object named AudioManager or makes one, adding the component if it lacks
			// it, so a caller never gets null.
			if (m_Instance == null)
			{
				GameObject go = GameObject.Find("AudioManager");
				if (go == null)
				{
					go = new GameObject("AudioManager");
				}
				m_Instance = go.GetComponent<AudioManager>();
				if (m_Instance == null)
				{
					m_Instance = go.AddComponent<AudioManager>();
				}
			}
			return m_Instance;
		}
	}

	public static bool InstanceExists()
	{
		// Unlike Instance, this never creates anything; it only searches the scene by type.
		if (m_Instance == null)
		{
			m_Instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		}
		return m_Instance != null;
	}

	void Awake()
	{
		// Sources added to the manager itself survive scene loads, while those on an owner go with
		// that owner.
		DontDestroyOnLoad(gameObject);
		m_BGMVolume = PlayerPrefs.GetFloat(BGM_VOLUME_KEY, 1f);
		m_SFXVolume = PlayerPrefs.GetFloat(SFX_VOLUME_KEY, 1f);
	}

	public float BGMVolume
	{
		get { return m_BGMVolume; }
		set
		{
			m_BGMVolume = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat(BGM_VOLUME_KEY, m_BGMVolume);
			MusicPlayer.Instance.volume = m_BGMVolume;
		}
	}

	public float SFXVolume
	{
		get { return m_SFXVolume; }
		set
		{
			m_SFXVolume = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat(SFX_VOLUME_KEY, m_SFXVolume);
			foreach (SFX sfx in m_SFX.Values)
			{
				if (sfx.source != null)
				{
					sfx.source.volume = sfx.volume * m_SFXVolume;
				}
			}
		}
	}

	// Unloads every sound effect.
	public void clear()
	{
		// The loop walks a copy of the values because Unload removes entries, which would break an
		// enumeration of the dictionary itself.
		foreach (SFX sfx in new List<SFX>(m_SFX.Values))
		{
			Unload(sfx.name);
		}
	}

	// Loads a sound effect; with an owner, its source sits on the owner and goes when the owner is destroyed.
	public static SFX LoadSFX(string name)
	{
		return LoadSFX(name, null);
	}

	public static SFX LoadSFX(string name, GameObject owner)
	{
		return Instance.Load(name, owner);
	}

	public static void UnloadSFX(string name)
	{
		Instance.Unload(name);
	}

	public static bool IsLoaded(string name)
	{
		SFX sfx;
		return name != null && Instance.m_SFX.TryGetValue(name, out sfx) && sfx.source != null;
	}

	public static SFX GetSFX(string name)
	{
		return Instance.Load(name, null);
	}

	public static void PlaySFX(string name)
	{
		PlaySFX(name, false, 1f, 1f);
	}

	public static void PlaySFX(string name, float volume)
	{
		PlaySFX(name, false, volume, 1f);
	}

	public static void PlaySFX(string name, bool loop)
	{
		PlaySFX(name, loop, 1f, 1f);
	}

	public static void PlaySFX(string name, float volume, float pitch)
	{
		PlaySFX(name, false, volume, pitch);
	}

	public static void PlaySFX(string name, bool loop, float volume, float pitch)
	{
		// An empty name is ignored, and a null one would throw in the dictionary lookup.
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		Instance.Play(name, loop, volume, pitch);
	}

	// Plays a sound effect, which after delay seconds fades out over fadeTime seconds and stops.
	public static void PlaySFXFadeOut(string name, float volume, float delay, float fadeTime)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		SFX sfx = Instance.Play(name, false, volume, 1f);
		// sfx.fade is read after Play has bumped it, so this coroutine belongs to this play only.
		Instance.StartCoroutine(Instance.FadeOut(sfx, sfx.fade, delay, fadeTime));
	}

	public static void StopSFX(string name)
	{
		SFX sfx;
		if (name != null && Instance.m_SFX.TryGetValue(name, out sfx))
		{
			Stop(sfx);
		}
	}

	public static void StopAllSFX()
	{
		foreach (SFX sfx in Instance.m_SFX.Values)
		{
			Stop(sfx);
		}
	}

	public static void PlayMusic(string name)
	{
		MusicPlayer.Instance.PlayTrack(name, Instance.m_BGMVolume);
	}

	public static void StopMusic()
	{
		MusicPlayer.Instance.Stop();
	}

	public static string GetCurrentMusic()
	{
		return MusicPlayer.Instance.current;
	}

	SFX Load(string name, GameObject owner)
	{
		SFX sfx;
		// An entry whose source was destroyed, as with a dead owner, is rebuilt on the given owner
		// or on the manager. A live entry is returned as it is, whatever owner is passed.
		if (m_SFX.TryGetValue(name, out sfx) && sfx.source != null)
		{
			return sfx;
		}
		sfx = new SFX();
		sfx.name = name;
		sfx.source = (owner != null ? owner : gameObject).AddComponent<AudioSource>();
		sfx.source.playOnAwake = false;
		sfx.source.clip = Resources.Load(SFX_FOLDER + name, typeof(AudioClip)) as AudioClip;
		sfx.source.volume = m_SFXVolume;
		m_SFX[name] = sfx;
		return sfx;
	}

	void Unload(string name)
	{
		SFX sfx;
		if (name == null || !m_SFX.TryGetValue(name, out sfx))
		{
			return;
		}
		Stop(sfx);
		if (sfx.source != null)
		{
			Destroy(sfx.source);
		}
		m_SFX.Remove(name);
	}

	SFX Play(string name, bool loop, float volume, float pitch)
	{
		SFX sfx = Load(name, null);
		sfx.fade++;
		sfx.volume = volume;
		sfx.source.loop = loop;
		sfx.source.pitch = pitch;
		// The stored volume is kept apart from the player's setting so that SFXVolume can rescale
		// playing sources later.
		sfx.source.volume = volume * m_SFXVolume;
		sfx.source.Play();
		return sfx;
	}

	static void Stop(SFX sfx)
	{
		sfx.fade++;
		if (sfx.source != null)
		{
			sfx.source.Stop();
		}
	}

	// Ends early when the effect is played or stopped again meanwhile.
	IEnumerator FadeOut(SFX sfx, int fade, float delay, float fadeTime)
	{
		yield return new WaitForSeconds(delay);
		float start = Time.time;
		while (sfx.fade == fade && sfx.source != null && Time.time - start < fadeTime)
		{
			// The fade is linear: volume 0.8, an effects setting of 0.5 and a fadeTime of 2 give
			// 0.3 after 0.5 s. With a fadeTime of 0 the loop never runs, and the effect stops
			// right after the delay.
			sfx.source.volume = sfx.volume * m_SFXVolume * (1f - (Time.time - start) / fadeTime);
			yield return null;
		}
		if (sfx.fade == fade && sfx.source != null)
		{
			sfx.source.Stop();
		}
	}
}
