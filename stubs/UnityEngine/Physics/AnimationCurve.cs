// Stand-in for UnityEngine.AnimationCurve and Keyframe: keys with tangents, evaluated by cubic Hermite interpolation, clamped outside the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		float m_Time, m_Value, m_InTangent, m_OutTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Keys = new Keyframe[0];

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				Keyframe[] sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				float[] times = new float[sorted.Length];
				for (int i = 0; i < sorted.Length; i++) times[i] = sorted[i].time;
				Array.Sort(times, sorted);
				m_Keys = sorted;
			}
		}

		public int length { get { return m_Keys.Length; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		/// <summary>
		/// Outside the keys this always holds the end values, while Unity's curve follows its pre-
		/// and post-wrap modes, which can loop.
		/// </summary>
		public float Evaluate(float time)
		{
			Keyframe[] k = m_Keys;
			if (k.Length == 0) return 0f;
			if (time <= k[0].time || k.Length == 1) return k[0].value;
			if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 0;
			while (i < k.Length - 2 && time >= k[i + 1].time) i++;
			Keyframe a = k[i], b = k[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}

		// Returns the index of the new key, or -1 when a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Length && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Length && m_Keys[i].time == key.time) return -1;
			List<Keyframe> list = new List<Keyframe>(m_Keys);
			list.Insert(i, key);
			m_Keys = list.ToArray();
			return i;
		}

		// A key with a smooth tangent: the slope between its neighbours.
		public int AddKey(float time, float value)
		{
			int i = 0;
			while (i < m_Keys.Length && m_Keys[i].time < time) i++;
			Keyframe prev = i > 0 ? m_Keys[i - 1] : new Keyframe(time, value);
			Keyframe next = i < m_Keys.Length ? m_Keys[i] : new Keyframe(time, value);
			if (next.time == time && i < m_Keys.Length) return -1;
			float span = next.time - prev.time;
			float tangent = span > 0f ? (next.value - prev.value) / span : 0f;
			return AddKey(new Keyframe(time, value, tangent, tangent));
		}

		public int MoveKey(int index, Keyframe key)
		{
			Keyframe old = m_Keys[index];
			List<Keyframe> list = new List<Keyframe>(m_Keys);
			list.RemoveAt(index);
			m_Keys = list.ToArray();
			int i = AddKey(key);
			if (i >= 0) return i;
			key.time = old.time;
			return AddKey(key);
		}
	}
}
