// Part of the UnityEngine stand-in: runs coroutines and Invoke timers on the frame loop.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal enum Phase { Fixed, Update, EndOfFrame }

	internal static class Coroutines
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		/// <summary>
		/// Start itself does not check that the owner's GameObject is active, where Unity's
		/// StartCoroutine logs an error and starts nothing; here a coroutine started on an inactive
		/// owner still runs to its first yield, and the next Tick then ends it.
		/// </summary>
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			if (routine == null) { c.m_Done = true; return c; }
			s_Running.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			try
			{
				if (!c.m_Routine.MoveNext())
				{
					Finish(c);
					return;
				}
			}
			catch (System.Exception e)
			{
				Finish(c);
				EngineLoop.Report(e);
				return;
			}
			object wait = c.m_Routine.Current;
			if (wait is IEnumerator nested) wait = Start(c.m_Owner, nested, null);
			c.m_Wait = wait;
			c.m_MinFrame = Time.frameCount + 1;
			if (wait is WaitForSeconds w) c.m_Until = Time.time + w.m_Seconds;
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Running.Remove(c);
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			switch (c.m_Wait)
			{
				case WaitForFixedUpdate _: return phase == Phase.Fixed;
				case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
			}
			if (phase != Phase.Update || Time.frameCount < c.m_MinFrame) return false;
			switch (c.m_Wait)
			{
				case WaitForSeconds _: return Time.time >= c.m_Until;
				case Coroutine other: return other.m_Done;
				case IEngineWait io: return io.IsDone;
				default: return true;
			}
		}

		internal static void Tick(Phase phase)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner == null || !c.m_Owner.gameObject.active) Finish(c);
				else if (Ready(c, phase)) Advance(c);
			}
		}

		internal static void Stop(MonoBehaviour owner, object which)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (c.m_Owner == owner && (which == null || c == which || c.m_Routine == which || (which is string s && c.m_MethodName == s)))
					Finish(c);
		}
		internal static void StopAll(MonoBehaviour owner) { Stop(owner, null); }
		internal static void Clear() { s_Running.Clear(); }
	}

	internal static class Invokes
	{
		class Entry
		{
			public MonoBehaviour owner;
			public string name;
			public float time, repeat;
		}
		static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string name, float time, float repeat)
		{
			s_Entries.Add(new Entry { owner = owner, name = name, time = Time.time + time, repeat = repeat });
		}
		internal static void Cancel(MonoBehaviour owner, string name)
		{
			s_Entries.RemoveAll(e => e.owner == owner && (name == null || e.name == name));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return s_Entries.Exists(e => e.owner == owner && (name == null || e.name == name));
		}
		internal static void Tick()
		{
			foreach (Entry e in s_Entries.ToArray())
			{
				if (e.owner == null) { s_Entries.Remove(e); continue; }
				if (Time.time < e.time || !s_Entries.Contains(e)) continue;
				if (e.repeat > 0f) e.time += e.repeat;
				else s_Entries.Remove(e);
				MethodInfo m = Messages.FindMethod(e.owner.GetType(), e.name, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
				else Messages.Invoke(e.owner, m, null);
			}
		}
		internal static void Clear() { s_Entries.Clear(); }
	}
}
