// Stand-in for UnityEngine.Input: touches, mouse, keys and acceleration fed by the player or a test, latched once a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		internal int m_FingerId;
		internal Vector2 m_Position;
		internal Vector2 m_DeltaPosition;
		internal float m_DeltaTime;
		internal TouchPhase m_Phase;
		internal int m_TapCount;

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_DeltaPosition; } }
		public float deltaTime { get { return m_DeltaTime; } }
		public TouchPhase phase { get { return m_Phase; } }
		public int tapCount { get { return m_TapCount; } }
	}

	public static class Input
	{
		// One finger as fed (raw) and as the current frame reports it.
		class Finger
		{
			public int id;
			public Vector2 rawPos, upPos;
			public bool rawDown, downPending, upPending, active;
			public Touch touch;
			public float lastChange;
		}

		// A button or key: raw presses between frames become exactly one Down and one Up frame.
		class Button
		{
			public bool raw, pressed, released, held, down, up;

			public void Set(bool v)
			{
				if (v && !raw)
					pressed = true;
				if (!v && raw)
					released = true;
				raw = v;
			}

			public void Frame()
			{
				down = up = false;
				if (!held)
				{
					if (pressed)
					{
						held = down = true;
						pressed = false;
					}
					else
						released = false;
				}
				else if (released)
				{
					held = false;
					up = true;
					released = false;
				}
			}
		}

		const float tapInterval = 0.5f, tapDistance = 40f;

		static readonly List<Finger> fingers = new List<Finger>();
		static Touch[] frameTouches = new Touch[0];
		static readonly Button[] mouse = { new Button(), new Button(), new Button() };
		static readonly Dictionary<KeyCode, Button> keys = new Dictionary<KeyCode, Button>();
		static Vector3 rawMouse, frameMouse, rawAcceleration, frameAcceleration;
		static float lastTapTime = -1000f;
		static Vector2 lastTapPos;
		static int lastTapCount;

		static Input()
		{
			EngineLoop.frameStart += OnFrameStart;
			EngineLoop.resetting += Reset;
		}

		// Feeding API, for the player and tests. Effects show from the next frame on.
		public static void TouchDown(int fingerId, Vector2 pos)
		{
			Finger f = fingers.Find(x => x.id == fingerId);
			if (f == null)
			{
				f = new Finger { id = fingerId };
				fingers.Add(f);
			}
			if (!f.rawDown)
				f.downPending = true;
			if (!f.active)
				f.upPending = false;
			f.rawDown = true;
			f.rawPos = pos;
		}

		public static void TouchMove(int fingerId, Vector2 pos)
		{
			Finger f = fingers.Find(x => x.id == fingerId);
			if (f != null && f.rawDown)
				f.rawPos = pos;
		}

		public static void TouchUp(int fingerId)
		{
			Finger f = fingers.Find(x => x.id == fingerId);
			if (f == null || !f.rawDown)
				return;
			f.rawDown = false;
			f.upPending = true;
			f.upPos = f.rawPos;
		}

		public static void SetMouse(Vector3 pos, bool button0)
		{
			rawMouse = pos;
			mouse[0].Set(button0);
		}

		public static void SetKey(KeyCode key, bool down)
		{
			Key(key).Set(down);
		}

		public static void SetAcceleration(Vector3 acceleration)
		{
			rawAcceleration = acceleration;
		}

		public static void Reset()
		{
			fingers.Clear();
			frameTouches = new Touch[0];
			for (int i = 0; i < mouse.Length; i++)
				mouse[i] = new Button();
			keys.Clear();
			rawMouse = frameMouse = rawAcceleration = frameAcceleration = Vector3.zero;
			lastTapTime = -1000f;
			lastTapCount = 0;
		}

		static Button Key(KeyCode key)
		{
			Button b;
			if (!keys.TryGetValue(key, out b))
				keys[key] = b = new Button();
			return b;
		}

		static void OnFrameStart()
		{
			float now = Time.realtimeSinceStartup;
			List<Touch> list = new List<Touch>();
			for (int i = 0; i < fingers.Count; i++)
			{
				Finger f = fingers[i];
				if (f.active && f.touch.m_Phase == TouchPhase.Ended)
					f.active = false;
				if (!f.active)
				{
					if (!f.downPending)
					{
						if (!f.rawDown)
							fingers.RemoveAt(i--);
						continue;
					}
					f.downPending = false;
					f.active = true;
					f.lastChange = now;
					int taps = now - lastTapTime <= tapInterval && (f.rawPos - lastTapPos).magnitude <= tapDistance ? lastTapCount + 1 : 1;
					f.touch = new Touch { m_FingerId = f.id, m_Position = f.rawPos, m_Phase = TouchPhase.Began, m_TapCount = taps };
				}
				else
				{
					Vector2 pos = f.upPending ? f.upPos : f.rawPos;
					Vector2 delta = pos - f.touch.m_Position;
					f.touch.m_DeltaPosition = delta;
					f.touch.m_Position = pos;
					if (f.upPending)
					{
						f.upPending = false;
						f.touch.m_Phase = TouchPhase.Ended;
						f.touch.m_DeltaTime = now - f.lastChange;
						lastTapTime = now;
						lastTapPos = pos;
						lastTapCount = f.touch.m_TapCount;
					}
					else if (delta != Vector2.zero)
					{
						f.touch.m_Phase = TouchPhase.Moved;
						f.touch.m_DeltaTime = now - f.lastChange;
						f.lastChange = now;
					}
					else
					{
						f.touch.m_Phase = TouchPhase.Stationary;
						f.touch.m_DeltaTime = now - f.lastChange;
					}
				}
				list.Add(f.touch);
			}
			frameTouches = list.ToArray();
			frameMouse = rawMouse;
			frameAcceleration = rawAcceleration;
			foreach (Button b in mouse)
				b.Frame();
			foreach (Button b in keys.Values)
				b.Frame();
		}

		// Game API.
		public static int touchCount { get { return frameTouches.Length; } }

		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= frameTouches.Length)
				throw new ArgumentException("Index out of bounds.");
			return frameTouches[index];
		}

		public static Vector3 mousePosition { get { return frameMouse; } }

		/// <summary>
		/// Only button 0 is ever fed, through SetMouse, so buttons 1 and 2 always read false here,
		/// while Unity reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return Mouse(button).held; }

		public static bool GetMouseButtonDown(int button) { return Mouse(button).down; }

		public static bool GetMouseButtonUp(int button) { return Mouse(button).up; }

		static Button Mouse(int button)
		{
			if (button < 0 || button >= mouse.Length)
				throw new ArgumentException("Invalid mouse button index.");
			return mouse[button];
		}

		public static bool GetKey(KeyCode key) { return Key(key).held; }

		public static bool GetKeyDown(KeyCode key) { return Key(key).down; }

		public static bool GetKeyUp(KeyCode key) { return Key(key).up; }

		public static Vector3 acceleration { get { return frameAcceleration; } }
	}

	public enum KeyCode
	{
		None = 0,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}
}
