// Part of the UnityEngine stand-in: the frame loop on simulated time (FixedUpdate, Update, coroutines, LateUpdate, OnGUI, destroys)
// and the small public API the player and the tests step it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<ScriptableObject> s_Assets = new List<ScriptableObject>();
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		// Seconds of game time per frame (30 a second unless told).
		public static float FrameTime = 1f / 30f;
		// Exceptions the engine caught and logged from scripts, as Unity does.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static event Action frameStart;
		internal static event Action<float> fixedStep;
		internal static event Action<float> animationStep;
		internal static event Action resetting;

		internal static IEnumerable<GameObject> AllObjects
		{
			get { return s_Objects.FindAll(go => !go.m_Destroyed); }
		}

		public static void Step()
		{
			frameStart?.Invoke();
			Time.frameCount++;
			Time.s_RealTime += FrameTime;
			Time.s_DeltaTime = FrameTime * Time.timeScale;
			Time.s_Time += Time.s_DeltaTime;
			RunStarts();
			while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-5f)
			{
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.s_InFixedUpdate = true;
				try
				{
					CallAll("FixedUpdate");
					fixedStep?.Invoke(Time.fixedDeltaTime);
					Coroutines.Tick(Phase.Fixed);
				}
				finally
				{
					Time.s_InFixedUpdate = false;
				}
			}
			RunStarts();
			CallAll("Update");
			Invokes.Tick();
			Coroutines.Tick(Phase.Update);
			animationStep?.Invoke(Time.deltaTime);
			CallAll("LateUpdate");
			CallAll("OnGUI");
			Coroutines.Tick(Phase.EndOfFrame);
			ProcessDestroys();
		}

		public static void RunFrames(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		// Runs frames for that many seconds of unscaled time.
		public static void Run(float seconds)
		{
			float end = Time.s_RealTime + seconds - FrameTime * 0.5f;
			while (Time.s_RealTime < end) Step();
		}

		// Runs frames until the condition holds or the seconds pass; true when it held.
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			float end = Time.s_RealTime + maxSeconds;
			while (!condition())
			{
				if (Time.s_RealTime >= end) return false;
				Step();
			}
			return true;
		}

		// Destroys every object and sets time, input and the engine's state back to the start.
		public static void Reset()
		{
			// what a script's OnDestroy creates goes too, so that no object outlives the reset
			for (int pass = 0; pass < 5 && (s_Objects.Count > 0 || s_Assets.Count > 0); pass++)
			{
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed && go.transform.parent == null) DestroyNow(go);
				foreach (ScriptableObject so in s_Assets.ToArray()) DestroyNow(so);
				s_Objects.RemoveAll(go => go.m_Destroyed);
			}
			s_Objects.Clear();
			s_Assets.Clear();
			s_PendingStart.Clear();
			s_Destroys.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			Exceptions.Clear();
			Time.Reset();
			resetting?.Invoke();
		}

		// For tests: keeps a GameObject tree out of the scene, as Unity keeps a prefab asset; Instantiate makes active copies of it.
		public static GameObject KeepAsPrefab(GameObject prefab)
		{
			foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true))
			{
				s_Objects.Remove(t.gameObject);
				s_PendingStart.RemoveAll(mb => mb.gameObject == t.gameObject);
				t.gameObject.m_Active = true;
			}
			return prefab;
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static void RegisterAsset(ScriptableObject so) { s_Assets.Add(so); }

		internal static List<Object> FindObjects(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.active) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			foreach (ScriptableObject so in s_Assets)
				if (!so.m_Destroyed && type.IsInstanceOfType(so)) found.Add(so);
			return found;
		}

		internal static Type FindType(string name)
		{
			if (s_Types.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
			}
			s_Types[name] = found;
			return found;
		}

		// Calls a script's message with no arguments; a coroutine message (Start as IEnumerator) is started.
		internal static void Call(Object target, string name)
		{
			MethodInfo m = Messages.FindMethod(target.GetType(), name, 0);
			if (m == null) return;
			object r = Messages.Invoke(target, m, null);
			if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
		}

		static void CallAll(string name)
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.m_Active) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && mb.m_Started && mb.enabled && !mb.m_Destroyed && go.m_Active)
						Call(mb, name);
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_PendingStart.ToArray())
			{
				if (mb.m_Destroyed) { s_PendingStart.Remove(mb); continue; }
				if (!mb.m_Awoken || !mb.enabled || !mb.gameObject.m_Active) continue;
				s_PendingStart.Remove(mb);
				mb.m_Started = true;
				Call(mb, "Start");
			}
		}

		internal static void OnAdded(Component c)
		{
			if (c.gameObject.m_Active) OnActivated(c);
		}

		internal static void OnActivated(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.m_Destroyed) Call(mb, "OnEnable");
			if (!mb.m_Started && !s_PendingStart.Contains(mb)) s_PendingStart.Add(mb);
		}

		internal static void OnDeactivated(Component c)
		{
			if (c is MonoBehaviour mb && mb.m_Awoken && mb.enabled) Call(mb, "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj, float time)
		{
			s_Destroys.Add((obj, time));
		}

		static void ProcessDestroys()
		{
			foreach (var entry in s_Destroys.ToArray())
			{
				if (entry.time > Time.time + 1e-5f) continue;
				s_Destroys.Remove(entry);
				DestroyNow(entry.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				// as Unity, every script of the object is disabled before any is destroyed
				if (go.m_Active)
					foreach (Component c in go.m_Components.ToArray())
						OnDeactivated(c);
				go.m_Active = false;
				foreach (Transform child in go.transform.Children())
					DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray())
					DestroyComponent(c);
				go.m_Destroyed = true;
				if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
				s_Objects.Remove(go);
				go.OnEngineDestroy();
			}
			else if (obj is Transform t)
			{
				if (!t.gameObject.m_Destroyed) Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.m_Components.Remove(c);
			}
			else
			{
				obj.m_Destroyed = true;
				if (obj is ScriptableObject so)
				{
					Call(so, "OnDisable");
					Call(so, "OnDestroy");
					s_Assets.Remove(so);
				}
				obj.OnEngineDestroy();
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb && mb.m_Awoken)
			{
				if (mb.enabled && mb.gameObject.m_Active) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
			c.OnEngineDestroy();
		}
	}
}
