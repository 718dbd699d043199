// Stand-in for UnityEngine.Animation (legacy): named AnimationStates advanced each frame on EngineLoop.animationStep; Play, CrossFade, Blend, queues, Stop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		struct Queued
		{
			public AnimationState state;
			public float fade;
			public bool crossFade;
		}

		static readonly List<Animation> s_All = new List<Animation>();

		static Animation()
		{
			EngineLoop.animationStep += Step;
			EngineLoop.resetting += s_All.Clear;
		}

		// What Unity keeps (and Instantiate copies): the default clip and the named clips. The states are built from them.
		AnimationClip m_Clip;
		List<AnimationClip> m_Clips = new List<AnimationClip>();
		List<string> m_Names = new List<string>();
		WrapMode m_WrapMode;
		readonly List<AnimationState> m_States = new List<AnimationState>();
		readonly List<Queued> m_Queue = new List<Queued>();

		public Animation() { s_All.Add(this); }

		protected internal override void OnEngineDestroy()
		{
			s_All.Remove(this);
			base.OnEngineDestroy();
		}

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && FindClip(value) == null) AddClip(value, value.name);
			}
		}

		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

		public AnimationState this[string name] { get { return Find(name); } }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States())
					if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				Debug.LogError("AddClip: the clip is null");
				return;
			}
			States();
			int i = m_Names.IndexOf(newName);
			if (i >= 0)
			{
				m_Clips[i] = clip;
				m_States[i].clip = clip;
				return;
			}
			m_Clips.Add(clip);
			m_Names.Add(newName);
			m_States.Add(new AnimationState(newName, clip));
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s != null ? s.clip : null;
		}

		// Plays the default clip.
		public bool Play()
		{
			AnimationState s = m_Clip != null ? FindClip(m_Clip) : null;
			if (s == null) return false;
			m_Queue.Clear();
			PlayState(s);
			return true;
		}

		// Starts at once, stopping the others; a state already playing goes on from where it is.
		public bool Play(string animation)
		{
			AnimationState s = Need(animation);
			if (s == null) return false;
			m_Queue.Clear();
			PlayState(s);
			return true;
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f); }
		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState s = Need(animation);
			if (s == null) return;
			m_Queue.Clear();
			CrossFadeState(s, fadeLength);
		}

		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
		public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = Need(animation);
			if (s == null) return;
			if (!s.enabled)
			{
				s.enabled = true;
				s.weight = 0f;
			}
			s.FadeTo(targetWeight, fadeLength, false);
		}

		// Waits for the others to finish, then plays.
		public AnimationState PlayQueued(string animation)
		{
			// Queues and returns the named state itself, so queuing a state that is already
			// playing reuses that one state, unlike Unity, which plays a queued copy of the state
			// and returns the copy.
			return Enqueue(animation, 0f, false);
		}

		// Cross-fades in when the others are about to finish.
		public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength)
		{
			return Enqueue(animation, fadeLength, true);
		}

		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in States()) s.Stop();
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null) s.Stop();
		}

		public void Rewind()
		{
			foreach (AnimationState s in States()) s.time = 0f;
		}

		public IEnumerator GetEnumerator() { return States().ToArray().GetEnumerator(); }

		List<AnimationState> States()
		{
			for (int i = m_States.Count; i < m_Clips.Count; i++)
				m_States.Add(new AnimationState(m_Names[i], m_Clips[i]));
			return m_States;
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in States())
				if (s.name == name) return s;
			return null;
		}

		AnimationState FindClip(AnimationClip clip)
		{
			foreach (AnimationState s in States())
				if (ReferenceEquals(s.clip, clip)) return s;
			return null;
		}

		AnimationState Need(string name)
		{
			AnimationState s = Find(name);
			if (s == null)
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + name + "' or call this function only for existing animations.");
			return s;
		}

		void PlayState(AnimationState s)
		{
			foreach (AnimationState o in States())
				if (o != s) o.Stop();
			s.enabled = true;
			s.weight = 1f;
		}

		void CrossFadeState(AnimationState s, float fadeLength)
		{
			if (fadeLength <= 0f)
			{
				PlayState(s);
				return;
			}
			foreach (AnimationState o in States())
				if (o != s && o.enabled) o.FadeTo(0f, fadeLength, true);
			if (!s.enabled)
			{
				s.enabled = true;
				s.weight = 0f;
			}
			s.FadeTo(1f, fadeLength, false);
		}

		AnimationState Enqueue(string name, float fade, bool crossFade)
		{
			AnimationState s = Need(name);
			if (s == null) return null;
			m_Queue.Add(new Queued { state = s, fade = fade, crossFade = crossFade });
			RunQueue();
			return s;
		}

		void RunQueue()
		{
			if (m_Queue.Count == 0) return;
			Queued q = m_Queue[0];
			foreach (AnimationState s in States())
			{
				if (!s.enabled) continue;
				if (!q.crossFade) return;
				if (s.m_Fading && s.m_StopWhenFaded) continue;
				if (s.Remaining(m_WrapMode) > q.fade) return;
			}
			m_Queue.RemoveAt(0);
			if (q.crossFade) CrossFadeState(q.state, q.fade);
			else PlayState(q.state);
		}

		/// <summary>
		/// Only moves each enabled state's time, weight and wrap on; clips hold no curves, so
		/// nothing on the GameObject is posed, unlike Unity, which applies the playing clips to the
		/// object.
		/// </summary>
		void Advance(float dt)
		{
			foreach (AnimationState s in States().ToArray())
				if (s.enabled) s.Advance(dt, m_WrapMode);
			RunQueue();
		}

		static void Step(float dt)
		{
			foreach (Animation a in s_All.ToArray())
				if (a != null && a.enabled && a.gameObject != null && a.gameObject.activeInHierarchy) a.Advance(dt);
		}
	}
}
