#define PLAY_AUDIO

using UnityEngine;
using System.Collections.Generic;

public class BalconyShotSounds : ScriptableObject
{
	[System.Serializable]
	public class SoundEffect
	{
		public string m_Name = string.Empty;
		public string[] m_Files = new string[0];
	}

	public SoundEffect[] m_Effects = new SoundEffect[0];

	List<string> m_CurrentlyOwnedFX = new List<string>();
	List<string> m_CurrentlyLoopedFX = new List<string>();

	public void Load()
	{
		foreach(SoundEffect effect in m_Effects)
		{
			foreach(string file in effect.m_Files)
			{
				if (!AudioManager.IsLoaded(file))
				{
					m_CurrentlyOwnedFX.Add(file);
					AudioManager.LoadSFX(file, null);
				}
			}
		}
	}

	public void Unload()
	{
		if (!AudioManager.InstanceExists())
			return;

		PlayAsMusic("MainMenu");
		foreach (string fx in m_CurrentlyLoopedFX)
		{
			AudioManager.StopSFX(fx);
		}

		foreach (string fx in m_CurrentlyOwnedFX)
		{
			AudioManager.UnloadSFX(fx);
		}
		m_CurrentlyLoopedFX.Clear();
		m_CurrentlyOwnedFX.Clear();
	}

	public void Play(string name, float volume = 1.0f, float pitch = 1.0f)
	{
		foreach (SoundEffect effect in m_Effects)
		{
			if (effect.m_Name == name)
			{
				if (effect.m_Files.Length > 0)
				{
			#if PLAY_AUDIO
					AudioManager.PlaySFX(effect.m_Files.RandomNonNullElement(), volume, pitch);
			#endif
				}

				return;
			}
		}
	}

	public void PlayLooped(string name, float volume = 1.0f, float pitch = 1.0f)
	{
		foreach (SoundEffect effect in m_Effects)
		{
			if (effect.m_Name == name)
			{
				if (effect.m_Files.Length > 0)
				{
			#if PLAY_AUDIO
					string file = effect.m_Files.RandomNonNullElement();
					AudioManager.PlaySFX(file, true, volume, pitch);
					if (!m_CurrentlyLoopedFX.Contains(file))
						m_CurrentlyLoopedFX.Add(file);
			#endif
				}

				return;
			}
		}
	}

	public void Stop(string name)
	{
		foreach (SoundEffect effect in m_Effects)
		{
			if (effect.m_Name == name)
			{
				foreach(string file in effect.m_Files)
				{
					AudioManager.StopSFX(file);
					int i = m_CurrentlyLoopedFX.IndexOf(file);
					if (i >= 0)
						m_CurrentlyLoopedFX.RemoveAt(i);
				}
				return;
			}
		}
	}

	string currentPseudoMusic = null;

	public void PlayAsMusic(string name, bool overrideDumbassMusic = false)
	{
		if (currentPseudoMusic != null)
		{
			AudioManager.StopSFX(currentPseudoMusic);
			currentPseudoMusic = null;
		}

		bool playedCustom = false;

		foreach (SoundEffect effect in m_Effects)
		{
			if (effect.m_Name == name)
			{
				if (effect.m_Files.Length > 0)
				{
			#if PLAY_AUDIO
					currentPseudoMusic = effect.m_Files.RandomNonNullElement();
					AudioManager.PlaySFX(currentPseudoMusic, true, 1f, 1f);
			#endif
				}

				playedCustom = true;
				break;
			}
		}

		if (!playedCustom || overrideDumbassMusic)
		{
			if (overrideDumbassMusic)
			{
				AudioManager.StopMusic();
			}
			else
			{
				if (name == null)
				{
					name = AudioManager.GetCurrentMusic();
				}
				
				if (name != null)
				{
					AudioManager.PlayMusic(name);
				}
			}
		}
	}

	public void PlayAsMusicForReal(string name)
	{
		if (AudioManager.GetCurrentMusic() == name)
			return;

		AudioManager.StopMusic();
		AudioManager.PlayMusic(name);
	}
}
