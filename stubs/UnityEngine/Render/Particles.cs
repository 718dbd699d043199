// Stand-in for UnityEngine.ParticleSystem and the legacy ParticleEmitter: data holders for play state, emission and particle counts.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }
		public float duration { get; set; } = 5f;
		public float playbackSpeed { get; set; } = 1f;
		public float emissionRate { get; set; } = 10f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;

		// Like Unity, these act on the child systems too.
		List<ParticleSystem> WithChildren(bool withChildren)
		{
			List<ParticleSystem> list = new List<ParticleSystem> { this };
			if (withChildren)
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
					if (!ReferenceEquals(p, this)) list.Add(p);
			return list;
		}

		public void Play()
		{
			foreach (ParticleSystem p in WithChildren(true)) p.isPlaying = true;
		}

		public void Stop()
		{
			foreach (ParticleSystem p in WithChildren(true)) p.isPlaying = false;
		}

		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem p in WithChildren(withChildren)) p.particleCount = 0;
		}

		/// <summary>
		/// Unlike Unity, where particles are simulated and die over time, this stub only adds
		/// count, so particleCount keeps growing until Clear resets it.
		/// </summary>
		public void Emit(int count)
		{
			if (count > 0) particleCount += count;
		}
	}

	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public int particleCount { get; private set; }

		public void Emit() { Emit(1); }
		public void Emit(int count)
		{
			if (count > 0) particleCount += count;
		}

		public void ClearParticles() { particleCount = 0; }
	}
}
