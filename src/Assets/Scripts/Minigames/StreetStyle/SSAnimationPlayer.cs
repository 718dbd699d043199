/*
 * Schedules animation clips on a character against game time, and raises ball-hit hint events
 * timed from each clip's hit data. Play, PlayNow and PlayAtTime add an AnimationEntry to a pending
 * queue, plus one JuggleEntry for each hit in the clip. LateUpdate dequeues at most one entry of
 * each kind per frame once its start time has passed, then crossfades the clip or raises the
 * pre-hit event. Entries come from fixed-size recycled pools and are returned after use. The
 * character, its foot trails, Animation component, ball and camera are found or created on first
 * access.
 */
using UnityEngine;
using System;
using Easing;

public class SSAnimationPlayer : MonoBehaviour
{
	/// <summary>
	/// Base for pooled entries: m_Time is the game time at which the entry is due to be processed.
	/// </summary>
	private class Poolable
	{
		//These IDs are unique within a pool, and change 
		//each time they are requested for use outside the pool
		public int m_ID;
		public float m_Time;
		
		public override string ToString()
		{
			return string.Format ("ID: {0} Time: {1}", m_ID, m_Time);
		}
	}
	
	/// <summary>
	/// Ring buffer of up to POOL_SIZE recycled items. Get takes from the head, or allocates a new
	/// item when the ring is empty. Return appends at the tail, and drops the item when the ring is
	/// already full.
	/// </summary>
	private class Pool<T> where T : Poolable, new()
	{
		private T[] m_Pool = new T[POOL_SIZE] {
			new T(), new T(), new T(), new T(), new T(),
			new T(), new T(), new T(), new T(), new T(),
			new T(), new T(), new T(), new T(), new T(),
			new T(), new T(), new T(), new T(), new T(),
			new T(), new T(), new T(), new T(), new T()
		};
	
		private int m_NextID = 0;
		private int m_Start = 0;
		private int m_Count = POOL_SIZE;
		
		public T Get()
		{
			T data = null;
			if(m_Count > 0)
			{
				data = m_Pool[m_Start];
				m_Start++;
				m_Count--;
				if(m_Start >= m_Pool.Length)
					m_Start = 0;
			}
			else
				data = new T();
			
			// Every Get assigns a fresh ID, whether the item was recycled or new, so an ID never
			// repeats within one pool.
			data.m_ID = m_NextID++;
			return data;
		}
		
		public void Return(T item)
		{
			if(m_Count < POOL_SIZE)
			{
				// Tail slot wraps around the array. For example, m_Start 20 with m_Count 7 gives
				// 27, which becomes slot 2.
				int index = m_Start + m_Count;
				if(index >= POOL_SIZE)
					index -= POOL_SIZE;
				m_Pool[index] = item;
				m_Count++;
			}
		}
	}
	
	/// <summary>
	/// Circular FIFO of at most POOL_SIZE entries, with indices relative to the current head. When
	/// 25 entries are held, Enqueue is ignored because the indexer setter rejects a key of
	/// POOL_SIZE.
	/// </summary>
	private class Cue<T> where T : class
	{
		//We only keep track of things in the queue while they are still in process
		private T[] m_Cue = new T[POOL_SIZE];
		//The index of the first valid data point
		private int m_Start = 0;
		//The number of valid data points
		private int m_Count = 0;
		
		public T this[int key]
		{
			get
			{
				// Reads past the valid range yield null rather than throwing.
				if(key >= m_Count || key < 0)
					return null;
				int i = (m_Start + key) % POOL_SIZE;
				return m_Cue[i];
			}
			set
			{
				if(key >= POOL_SIZE || key < 0)
					return;
				// Writing at or past the end grows the count to cover that key, which is how
				// Enqueue appends.
				if(key >= m_Count)
					m_Count = key + 1;
				int i = (m_Start + key) % POOL_SIZE;
				m_Cue[i] = value;
			}
		}
		
		public T First {
			get
			{
				if(m_Count <= 0)
					return null;
				return m_Cue[m_Start];
			}
		}
		
		public T Last {
			get
			{
				if(m_Count <= 0)
					return null;
				int i = m_Start + m_Count - 1;
				if(i >= POOL_SIZE)
					i -= POOL_SIZE;
				return m_Cue[i];
			}
		}
		
		public int Count {
			get
			{
				return m_Count;
			}
		}
		
		public void Enqueue(T data)
		{
			this[m_Count] = data;
		}
		
		public T Dequeue()
		{
			if(m_Count <= 0)
				return null;
			T item = m_Cue[m_Start];
			m_Start++;
			m_Count--;
			if(m_Start >= POOL_SIZE)
				m_Start -= POOL_SIZE;
			return item;
		}
		
		public void Remove(int index)
		{
			// Shifts each later entry down one place. The final read at index Count returns null,
			// so the vacated tail slot is cleared before the count drops.
			for(int i = index; i < Count; i++)
				this[i] = this[i + 1];
			m_Count--;
		}
	}
	
	/// <summary>
	/// A clip scheduled to start at m_Time, with its crossfade length and playback speed.
	/// </summary>
	private class AnimationEntry : Poolable
	{
		public float m_Blend = 0.0f;
		public float m_Speed;
		public SSAnimation.AnimationInfo m_Info;
		
		public override string ToString()
		{
			return string.Format ("{0} {3} Blend: {1} Speed: {2}", base.ToString (), m_Blend, m_Speed, m_Info.ToString ());
		}
	}
	
	/// <summary>
	/// One hit point of a clip, in the character's local space. m_AnimationID matches the m_ID of
	/// the AnimationEntry that produced it.
	/// </summary>
	private class JuggleEntry : Poolable
	{
		public int m_AnimationID;
		public Vector3 m_Position;
		
		public override string ToString()
		{
			return string.Format ("{0} Ani: {1} Pos: {2}", base.ToString (), m_AnimationID, m_Position);
		}
	}
	
	private SSAnimation m_Instance = null;
	private GameObject _Guy = null;
	private TrailRenderer m_GuyLFoot = null;
	private TrailRenderer m_GuyRFoot = null;
	private StreetStyleBall _Ball = null;
	private SSAnimation.AnimationInfo m_Current = null;
	private AnimationState m_CurrentState = null;
	private float m_AnimationSetTime = 0.0f;
	private const int POOL_SIZE = 25;
	private Pool<AnimationEntry> m_AnimationPool = new Pool<AnimationEntry>();
	private Pool<JuggleEntry> m_JugglePool = new Pool<JuggleEntry>();
	private Cue<AnimationEntry> m_PendingAnimations = new Cue<AnimationEntry>();
	private Cue<JuggleEntry> m_PendingJuggles = new Cue<JuggleEntry>();
	public float BLEND_TIME { get { return StreetStyleVariables.Instance.m_BlendTime; } }
	/// <summary>
	/// Single-element array reused on every PlayIdle call to pass the required end location.
	/// </summary>
	private SSAnimation.BodyLocation[] m_IdleEndLocations = new SSAnimation.BodyLocation[1];
	
	// Returns the end spot for the last queued animation
	public SSAnimation.BodyLocation GetQueuedEndPosition()
	{
		// Falls back to the playing clip's end, which is Meh when nothing has played yet.
		if(m_PendingAnimations.Count > 0)
			return m_PendingAnimations.Last.m_Info.m_End;
		return GetEndPosition();
	}
	
	TrailRenderer _GuyLFoot
	{
		get
		{
			if(m_GuyLFoot == null)
			{
				GameObject guy = GetGuy();
				if (guy != null) {
					// Found once by child path and then cached. It stays null while the character
					// does not exist, so the lookup is retried on later calls.
					m_GuyLFoot = guy.FindChildByName("lt_foot").FindChildByName("Foot Trail").GetComponent<TrailRenderer>();	
				}
			}
			return m_GuyLFoot;
		}
	}
	
	TrailRenderer _GuyRFoot
	{
		get
		{
			if(m_GuyRFoot == null)
			{
				GameObject guy = GetGuy();
				if (guy != null) {
					m_GuyRFoot = guy.FindChildByName("rt_foot").FindChildByName("Foot Trail").GetComponent<TrailRenderer>();
				}
			}
			return m_GuyRFoot;
		}
	}
	
	private float m_NoRepeatNameTime = 3.0f;
	private SpawnManager _spawn;
	SpawnManager spawn
	{
		get
		{
			if(_spawn == null) _spawn = FindObjectOfType(typeof(SpawnManager)) as SpawnManager;
			return _spawn;
		}
	}
	
	private static SSAnimationPlayer _instance;
	
	private static StreetStyleCamera _camera = null;
	public static StreetStyleCamera camera
	{
		get
		{
			if(_camera == null)
			{
				// Uses the camera component on the player's own object, adding one if absent.
				_camera = Instance.GetComponent<StreetStyleCamera>();
				if(_camera == null)
					_camera = Instance.gameObject.AddComponent<StreetStyleCamera>();
			}
			return _camera;
		}
	}
		
	public static SSAnimationPlayer Instance
	{
		get
		{
			if(_instance == null) _instance = FindObjectOfType(typeof(SSAnimationPlayer)) as SSAnimationPlayer;
			return _instance;
		}
	}
	
	private Animation _animation;
	public Animation animation
	{
		get
		{
			if(_animation == null)
			{
				GameObject guy = GetGuy();
				if(guy != null)
					_animation = GetGuy().animation;
			}
			return _animation;
		}
	}
	
	private float FUDGE_TIME = 0.4f;
	
	public static int TRANSFER_CHANCE
	{
		get
		{
			return StreetStyleVariables.Instance.m_JuggleTransfer;
		}
	}
	
	//Are any of the animations allowed to continue from a particular location
	public bool AllowedIdle(SSAnimation.BodyLocation loc)
	{
		StreetStyleVariables vars = StreetStyleVariables.Instance;
		
		for(int i = 0; i < vars.m_AllowedJuggleLocations.Length; i++)
			if(vars.m_AllowedJuggleLocations[i] == loc)
				return true;
		
		return false;
	}
	
	/// <summary>
	/// Keeps appending idle or transition clips until the queue reaches timeToStop seconds past
	/// now. Off the foot, the character stays idle with chance (N-1)/N when the location is
	/// allowed, where N is TRANSFER_CHANCE; otherwise it transitions back to the foot. On the foot,
	/// with more than one allowed location, it moves elsewhere with chance 1/N. For example, N = 4
	/// gives 3 in 4 idles.
	/// </summary>
	public void QueueUpIdleAnimations(float speed)
	{
		StreetStyleVariables vars = StreetStyleVariables.Instance;
		
		float timeToStart = GetEndOfAnimations() - Time.time;
		// Looks ahead at most 3 seconds, or just past the hint lead time when that is shorter.
		float timeToStop = Mathf.Min(3.0f, SSGestureManager.JuggleTimeToShowHint + 0.1f);
		
		while(timeToStart <= timeToStop)
		{
			float old = timeToStart;
			
			SSAnimation.BodyLocation loc = GetQueuedEndPosition();
			
			SSGestureManager gm = SSGestureManager.Instance;
			
			if (gm.m_CurrentPosture == SSComboSequence.ComboPosture.Ground || gm.m_CurrentPosture == SSComboSequence.ComboPosture.StandingToGround)
			{
			    PlayIdle(speed);
			}
			else if(loc != SSAnimation.BodyLocation.Foot)
			{
				if(AllowedIdle(loc) && UnityEngine.Random.Range(0, TRANSFER_CHANCE) != 0)
					PlayIdle(speed);
				else
					PlayTransitionTo(SSAnimation.BodyLocation.Foot, speed);
			}
			else if(vars.m_AllowedJuggleLocations.Length > 1 && UnityEngine.Random.Range(0, TRANSFER_CHANCE) == 0)
			{
				int index = UnityEngine.Random.Range(0, vars.m_AllowedJuggleLocations.Length);
				// Steps to the next allowed location, wrapping around, so a transfer from the foot
				// never targets the foot again.
				if(vars.m_AllowedJuggleLocations[index] == SSAnimation.BodyLocation.Foot)
					index = (index + 1) % vars.m_AllowedJuggleLocations.Length;
				PlayTransitionTo(vars.m_AllowedJuggleLocations[index], speed);
			}
			else if(!PlayIdle(speed))
				PlayTransitionTo(SSAnimation.BodyLocation.Foot, speed);
			
			timeToStart = GetEndOfAnimations() - Time.time;
			// If an iteration queued nothing, for example because no clip was found, the end time
			// is unchanged and the loop exits.
			if(old == timeToStart)
				break;//Attempt to break out of an infinite loop
		}
	}
	
	public void SetSpeed(float speed)
	{
		if(m_CurrentState != null)
			m_CurrentState.speed = speed;
	}
	
	public static void SetFocus(bool bFocus)
	{
	}
	
	/// <summary>
	/// Immediately change cameras with no end state
	/// </summary>
	public void ForceCameraChange(bool bInstant = false)
	{
		camera.ForceCameraChange(bInstant);
	}
	
	public void GrabBall()
	{
		_Ball.AttachBall();
	}
	
	public void DropBall()
	{
		// Acts only while the ball is attached. PlayNow discards everything already queued.
		if(IsBallDropped() == false)
		{
			_Ball.DetachBall();
			PlayNow("Rt_Foot_2_Floor", 0.1f);
			SSGestureManager.Instance.ClearRings();
			StreetStyle.ssound.Play("DropBall");
		}
	}
	
	public bool IsBallDropped() {
		if(_Ball == null)
			return false;
		return !_Ball.IsBallAttached();
	}
	
	public SSAnimation.BodyLocation GetStartPosition()
	{
		if(m_Current == null)
			return SSAnimation.BodyLocation.Meh;
		return m_Current.m_Start;
	}
	
	public SSAnimation.BodyLocation GetEndPosition()
	{
		if(m_Current == null) 
			return SSAnimation.BodyLocation.Meh;
		return m_Current.m_End;
	}
	
	public SSAnimation GetCore()
	{
		return m_Instance;
	}
	
	public string GetCurrentAnimationName()
	{
		return m_Current.m_Name;
	}
	
	public GameObject GetGuy()
	{
		if(_Guy == null && m_Instance != null && m_Instance.m_GuyPrefab != null)
		{
			// Reuses an object in the scene with the prefab's name before instantiating a new
			// copy.
			_Guy = GameObject.Find(m_Instance.m_GuyPrefab.name);
			if(_Guy == null)
				_Guy = Instantiate(m_Instance.m_GuyPrefab) as GameObject;
			_Guy.transform.parent = this.transform;
			// Scales the player's own transform, which now parents the character, to twice its
			// size.
			this.transform.localScale = Vector3.one * 2;
			
			//Destroy the original footwear from the model
			StreetStyleFoot[] feet = _Guy.GetComponentsInChildren<StreetStyleFoot>();
			foreach(StreetStyleFoot foot in feet)
				Destroy(foot.gameObject);
			
			//Plug the guy into the ball, if found
			_Ball = FindObjectOfType(typeof(StreetStyleBall)) as StreetStyleBall;
		}
		return _Guy;
	}
	
	public bool IsCameraChanging()
	{
		return camera.IsCameraChanging();
	}
	
	public bool GuyExists()
	{
		// True only when a character exists and is not parented directly under the StreetStyle
		// object.
		return _Guy != null && (StreetStyle.Instance == null || StreetStyle.Instance.gameObject.transform != _Guy.transform.parent);
	}
	
	public void Set(SSAnimation obj)
	{
		if(GuyExists())
			Destroy(GetGuy());
		m_Instance = obj;
		
		ActivateCamera();
	}
	
	public void ActivateCamera()
	{
		camera.Activate(true, "Cam1");
	}
	
	public bool isFinished(float crossFadeTime = -1)
	{
		if(crossFadeTime < 0.0f)
			crossFadeTime = BLEND_TIME;
		
		// Anything still queued means the sequence is not finished, whatever the current clip's
		// state.
		if(m_PendingAnimations.Count > 0)
			return false;
		
		if(m_CurrentState != null && m_CurrentState.time > m_CurrentState.length / m_CurrentState.speed)
			return true;
		
		return !animation.isPlaying;
	}
	
	public float GetRemainingTimeInAnimation()
	{
		if(isFinished(0) || m_CurrentState == null)
			return 0.0f;
		// Remaining seconds computed as length/speed minus elapsed time. For example, length 2,
		// speed 2 and time 0.3 give 0.7.
		return m_CurrentState.length / m_CurrentState.speed - m_CurrentState.time;
	}
	
	public bool isPlaying(string name="")
	{
		if(m_CurrentState != null)
			if(name.Length == 0 || m_CurrentState.name == name)
				if(m_CurrentState.enabled)
					if(m_CurrentState.time <= m_CurrentState.length / m_CurrentState.speed)
						return true;
		return false;
	}
	
	public void Flub(SSComboSequence.ComboPosture posture)
	{
		PlayNow(posture == SSComboSequence.ComboPosture.Standing ? "Rt_Foot_Flubbin" : "Sit_Flubbin", 0.1f);
		StreetStyle.ssound.Play("FlubStart");
	}
	
	public void SwitchToStand()
	{
		Play("Rt_Foot_2_Floor", 0, 1, 1);
	}
	
	void LateUpdate()
	{
		// Trail alpha rises from 0.2 at zero progress to 0.5 once progression reaches the fourth
		// threshold.
		if(StreetStyle.Instance.IsPlayingState())
		{
			//Process the alpha based on the scoring
			float progressTarget = StreetStyle.Instance.tweak.m_progressionThresholds[3];
			float progress = Mathf.Clamp01(SSGestureManager.Instance.m_progression / progressTarget);
		
			if(_GuyLFoot != null)
			{
				foreach(Material mat in _GuyLFoot.materials)
				{
					Color c = mat.GetColor("_TintColor");
					c.a = 0.2f + 0.3f * Sinusoidal.easeOut(progress);
					mat.SetColor("_TintColor", c);
				}
			}
			if(_GuyRFoot != null)
			{
				foreach(Material mat in _GuyRFoot.materials)
				{
					Color c = mat.GetColor("_TintColor");
					c.a = 0.2f + 0.3f * Sinusoidal.easeOut(progress);
					mat.SetColor("_TintColor", c);
				}
			}
		}
		
		// Handles at most one due clip per frame, so several overdue entries drain over
		// consecutive frames.
		if(m_PendingAnimations.Count > 0)
		{
			AnimationEntry entry = m_PendingAnimations.First;
			if(entry.m_Time <= Time.time)
			{
				entry = m_PendingAnimations.Dequeue();
				PlayQueued(entry);
				// The entry goes back to the pool after playing. Its ID changes the next time it
				// is handed out.
				m_AnimationPool.Return(entry);
			}
		}
		if(m_PendingJuggles.Count > 0)
		{
			JuggleEntry entry = m_PendingJuggles.First;
			if(entry.m_Time <= Time.time)
			{
				entry = m_PendingJuggles.Dequeue();
				PlayQueued(entry);
				m_JugglePool.Return(entry);
			}
		}
	}
	
	/// <summary>
	/// Removes queued hits whose window, from m_Time through the hint and curve durations, overlaps
	/// [start, end]. The index advances only when an entry is kept, because Remove shifts the later
	/// entries down.
	/// </summary>
	public void ClearJuggles(float start, float end)
	{
		for(int i = 0; i < m_PendingJuggles.Count; )
		{
			JuggleEntry entry = m_PendingJuggles[i];
			float juggleStart = entry.m_Time;
			float juggleEnd = entry.m_Time + SSGestureManager.JuggleTimeToShowHint + SSGestureManager.JuggleTimeToEndPointCurve;
			if(end < juggleStart || start > juggleEnd)
				i++;
			else
				m_PendingJuggles.Remove(i);
		}
	}
	
	public void PlayAtTime(float time, string key, float blend = -1, float speed = 1, float offset = 0)
	{
		if(blend < 0)
			blend = BLEND_TIME;
		
		AnimationEntry ani = m_AnimationPool.Get();
		ani.m_Blend = blend;
		ani.m_Speed = speed;
		// A positive offset backdates the start, so the clip begins partway through when played.
		ani.m_Time = time - offset;
		ani.m_Info = m_Instance.GetInfo(key);
		
		m_PendingAnimations.Enqueue(ani);
		
		for(int i = 0; i < ani.m_Info.m_Hits.Length; i++)
		{
			JuggleEntry juggle = m_JugglePool.Get();
			juggle.m_AnimationID = ani.m_ID;
			// Hit time is scaled by speed and moved earlier by PREFACE_TIME. For example, a start
			// of 10 and a hit at 1.2 s at speed 2 give 10.6 minus PREFACE_TIME.
			juggle.m_Time = ani.m_Time + ani.m_Info.m_Hits[i].m_Time / speed - SSRingGesture.PREFACE_TIME;
			juggle.m_Position = ani.m_Info.m_Hits[i].m_Position;
			m_PendingJuggles.Enqueue(juggle);
		}
	}
	
	public void PlayTransitionTo(SSAnimation.BodyLocation loc, float speed = 1)
	{
		SSAnimation.BodyLocation end = GetQueuedEndPosition();
		SSAnimation anim = Instance.GetCore();
		// Transition chosen from the end of the queue rather than from the current clip, so it
		// chains onto whatever is already scheduled.
		string key = anim.GetTransition(end, loc);
		Play(key, BLEND_TIME, speed);
	}
	
	public bool PlayIdle(float speed = 1)
	{
		string key = null;
		SSAnimation.BodyLocation loc = GetQueuedEndPosition();
		SSAnimation anim = Instance.GetCore();
	
		m_IdleEndLocations[0] = loc;
		if(String.IsNullOrEmpty(key))
			key = anim.GetRandomAnimation(loc, SSAnimation.Type.Normal, m_IdleEndLocations);
		
		if(String.IsNullOrEmpty(key))
			return false;
		
		Play(key, BLEND_TIME, speed);
		return true;
	}
	
	public void ClearAnimations()
	{
		while(m_PendingAnimations.Count > 0)
			m_AnimationPool.Return(m_PendingAnimations.Dequeue());
		while(m_PendingJuggles.Count > 0)
			m_JugglePool.Return(m_PendingJuggles.Dequeue());
	}
	
	public void PlayNow(string key, float blend = -1, float speed = 1, float offset = 0)
	{
		if(blend < 0)
			blend = BLEND_TIME;
		
		// Clears rings and both queues so the new clip replaces all pending work immediately.
		SSGestureManager.Instance.ClearRings();
		ClearAnimations();
		PlayAtTime(Time.time, key, blend, speed, offset);
	}
	
	public string GetEndAnimationName()
	{
		if(m_PendingAnimations.Count > 0)
			return m_PendingAnimations.Last.m_Info.m_Name;
		return GetCurrentAnimationName();
	}
	
	//The time that the last queued animation will complete
	public float GetEndOfAnimations(float blendTime = -1)
	{
		if(blendTime < 0)
			blendTime = BLEND_TIME;
		
		if(m_PendingAnimations.Count <= 0)
		{
			// Also counts a clip started this frame, through m_AnimationSetTime, even when
			// isPlaying does not report it.
			if((m_AnimationSetTime == Time.time || animation.isPlaying) && m_CurrentState != null)
			{
				float time = (m_CurrentState.length - m_CurrentState.time) / m_CurrentState.speed; 
				time -= blendTime;
				if(time > 0)
					return Time.time + time;
			}
			return Time.time;
		}
		AnimationEntry ani = m_PendingAnimations.Last;
		
		// Last queued start plus its scaled length, minus the blend. For example, a start of 5,
		// length 2, speed 1 and blend 0.25 give 6.75.
		return ani.m_Time + ani.m_Info.m_Length / ani.m_Speed - blendTime;
	}

	
	public string GetEndOfAnimationsDetails(float blendTime = -1)
	{
		if(blendTime < 0)
			blendTime = BLEND_TIME;
		
		string result = "EOA: " + m_PendingAnimations.Count + " ";
		if(m_PendingAnimations.Count <= 0)
		{
			if((m_AnimationSetTime == Time.time || animation.isPlaying) && m_CurrentState != null)
			{
				float time = (m_CurrentState.length - m_CurrentState.time) / m_CurrentState.speed; 
				time -= blendTime;
				result += "Remaining Time " + time;
				if(time > 0)
					return result;
			}
			result += "No Animations -- Real Time: " + Time.time;
			return result;
		}
		AnimationEntry ani = m_PendingAnimations.Last;
		result += string.Format("Last Ani: t: {0} l: {1} s: {2} b: {3}", 
			ani.m_Time, ani.m_Info.m_Length, ani.m_Speed, BLEND_TIME);
		
		return result;
	}
	
	public void Play(string key, float blend = -1.0f, float speed = 1.0f, float offset = 0.0f)
	{
		if(blend < 0.0f)
			blend = BLEND_TIME;
		
		// Schedules the clip to begin blend seconds before the queue ends, so consecutive clips
		// overlap by exactly their crossfade.
		PlayAtTime(GetEndOfAnimations(blend), key, blend, speed, offset);
	}
	
	private void PlayQueued(AnimationEntry ani)
	{
		if(ani.m_Info == null)
			return;
		
		SpecialLogic(ani.m_Info.m_Name);
		
		animation.CrossFade(ani.m_Info.m_Name, ani.m_Blend); 
		m_Current = ani.m_Info;
		m_CurrentState = animation[ani.m_Info.m_Name];
		m_CurrentState.speed = ani.m_Speed;
		// Sets the clip's time to the seconds elapsed since its scheduled start, so a late dequeue
		// is caught up. For example, due at 10.0 and played at 10.05 gives a time of 0.05.
		m_CurrentState.time = Time.time - ani.m_Time;
		m_AnimationSetTime = Time.time;
		
		TrailRenderer guyLFoot = _GuyLFoot;
		
		bool showFootTrail = ani.m_Info.m_useFootTrail;
		
		// Foot trails are switched on or off per clip.
		_GuyRFoot.enabled = showFootTrail;
		guyLFoot.enabled = showFootTrail;

		
		SSGestureManager.Instance.ReportConsole("Animation Started " + ani.m_Info.m_Name);
	}
	
	private void PlayQueued(JuggleEntry juggle)
	{
		GameObject guy = GetGuy();
		if(guy != null)
		{
			// Converts the hit point from character-local space into world space.
			Vector3 point = guy.transform.TransformPoint(juggle.m_Position);
			
			StreetStyleVariables vars = StreetStyleVariables.Instance;
			
	        // Raises the hint only while there is still time before the move should start. Hits
	        // dequeued later than that are dropped without an event.
	        if (Time.time <= juggle.m_Time + SSGestureManager.JuggleTimeToShowHint - SSGestureManager.JuggleTimeToStartMove)
			{
				SSGestureManager.PreBallHitEvent(point, juggle.m_Time);
			}
		}
	}
	
	public void SpecialLogic(string key)
	{
		string toPlay = null;
		
		if(toPlay != null)
		{
			if(Camera.main == null)
				return;
			if(spawn == null)
				return;
			if(Time.time - m_LastSpecial < m_NoRepeatNameTime)
				return;
			
			ShowPopup(toPlay);
			m_LastSpecial = Time.time;
		}
	}
	
	public void ShowPopup(string toPlay)
	{
	}
	
	float m_LastSpecial = -Mathf.Infinity;
	
	public void ShowUpgrade()
	{
	}
	
	public void ShowDowngrade()
	{
	}
	
	public void ShowFail()
	{
	}	
	
	public GameObject GetThumbPrefab()
	{
		return m_Instance.m_ThumbPrefab;
	}
	
	public GameObject GetThumbTargetPrefab()
	{
		return m_Instance.m_ThumbTargetPrefab;
	}
	
	public GameObject GetTapPrefab()
	{
		return m_Instance.m_TapPrefab;
	}
	
	public GameObject GetBonusPrefab()
	{
		return m_Instance.m_BonusPrefab;
	}
	
	public GameObject GetRingPrefab()
	{
		return m_Instance.m_RingPrefab;
	}
	
	public GameObject GetRingMasterPrefab()
	{
		return m_Instance.m_RingMasterPrefab;
	}
	
	public GameObject GetStarPrefab()
	{
		return m_Instance.m_StarPrefab;
	}
	
	public GameObject GetHoldPrefab()
	{
		return m_Instance.m_HoldPrefab;
	}
	
	/// <summary>
	/// Drops cached references, destroys the camera component, and clears the static instance so
	/// the next Instance access searches the scene again.
	/// </summary>
	void OnDestroy()
	{
		m_AnimationPool = null;
		m_JugglePool = null;
		m_PendingAnimations = null;
		m_PendingJuggles = null;
		m_IdleEndLocations = null;
		m_Instance = null;
		if(_Guy != null)
			_Guy = null;
		m_GuyLFoot = null;
		m_GuyRFoot = null;
		_Ball = null;
		m_Current = null;
		_spawn = null;
		if(_camera != null)
		{
			Destroy(_camera);
			_camera = null;
		}
		_instance = null;
		_animation = null;
	}
}
