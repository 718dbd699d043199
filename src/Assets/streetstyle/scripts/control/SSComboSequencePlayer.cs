/*
 * Plays one combo sequence. Set aligns the combo's earliest event with the current time and builds
 * curve, ring and hold gesture objects for each animation. For Launch difficulty it leaves the
 * player waiting for a touch; otherwise it queues the combo's animations on the shared
 * SSAnimationPlayer. Update, called each frame, handles aborts, holds off while any gesture still
 * waits for a touch, and returns the stage to Normal once the queued animations end. isFinished
 * and isFinishedLastGesture poll the stage, the final animation and the gestures, and queued
 * animation names are kept for cyclic replay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SSComboSequencePlayer
{
	private const float LAUNCH_OFFSET = 0.7f;
	/// <summary>
	/// Null after Set(null), which isFinished treats as finished.
	/// </summary>
	private SSComboSequence m_Instance;
	/// <summary>
	/// QueueAnimations appends to this across combos until ResetHistory replaces it.
	/// </summary>
	private List<string> m_AnimationHistory = new List<string>();
	/// <summary>
	/// Starts at -1 so the first ReplayNextAnimation reads index 0.
	/// </summary>
	private int m_ReplayIndex = -1;

	public SSComboSequence currentComboSequence
	{
		get { return m_Instance; }
	}
	/// <summary>
	/// Gesture objects owned by this player; Set replaces the list and destroyQueuedGestures
	/// destroys and empties it.
	/// </summary>
	List<SSGesturePlayer> m_CurrentGestures;
	
	float m_SetTime = float.NegativeInfinity;
	/// <summary>
	/// Base time that each animation's StartTime is added to; QueueAnimations may move it to where
	/// its pre-work ends.
	/// </summary>
	float m_StartTime = float.NegativeInfinity;
	AnimationStage m_Stage = AnimationStage.Normal;
	/// <summary>
	/// Absolute time the last queued animation ends; Update leaves ProcessingQueue once it passes.
	/// </summary>
	float m_QueueEndTime = 0;
	bool m_bWaitingUntilTouch = false;

	float m_IdleSpeed
	{
		get
		{
			StreetStyleVariables stats = StreetStyleVariables.Instance;
			int difficulty = (int)(SSGestureManager.currentDifficulty);
			// Clamps into the speed table, e.g. with four speeds a difficulty of 7 reads index 3
			// and -1 reads index 0.
			if (difficulty < 0)
			{
				difficulty = 0;
			}
			else if (difficulty >= stats.m_JuggleAnimationSpeed.Length)
			{
				difficulty = stats.m_JuggleAnimationSpeed.Length - 1;
			}
			return stats.m_JuggleAnimationSpeed[difficulty];
		}
	}

	SSAnimationPlayer ani
	{
		get
		{
			return SSAnimationPlayer.Instance;
		}
	}

	public void ResetHistory()
	{
		m_AnimationHistory = new List<string>();
	}

	public void StartReplay()
	{
		m_ReplayIndex = -1;
		ReplayNextAnimation();
	}

	public void ReplayNextAnimation()
	{
		if (m_AnimationHistory.Count == 0)
			return;
		m_ReplayIndex++;
		// Wraps cyclically, e.g. with three names index 2 advances to 3 and resets to 0.
		if (m_ReplayIndex >= m_AnimationHistory.Count)
		{
			m_ReplayIndex = 0;
		}
		string nextAnim = m_AnimationHistory[m_ReplayIndex];
		ani.Play(nextAnim, 0.1f, 1.0f, 0.0f);
	}

	void CreateGestures()
	{
        // Launch combos queue no animations here and show gestures in the Waiting stage instead.
        m_bWaitingUntilTouch = (m_Instance.m_Difficulty == SSTrack.Difficulty.Launch);
		if (!m_bWaitingUntilTouch)
			QueueAnimations();
		else
			m_Stage = AnimationStage.Waiting;

        // Only the first curve gesture across all animations becomes the launch gesture, and only
        // when not waiting for a touch.
        bool bFirstOne = true;

        float minTime, maxTime, curTime;
        SSGesturePlayer earliestPlayer = null;
        SSGesturePlayer latestPlayer = null;
		for (int i = 0; i < m_Instance.m_Animations.Length; i++)
		{
            SSComboSequence.AnimationDetails animDetails = m_Instance.m_Animations[i];
            // Read after QueueAnimations may have moved m_StartTime, so gestures line up with the
            // queued animations.
            float triggerTime = m_StartTime + animDetails.StartTime;
            
            // Reset per animation; min and max span all three gesture kinds, so the
            // earliest-starting gesture marks the animation's start and the latest-ending one its
            // end.
            minTime = float.MaxValue;
            maxTime = float.MinValue;
            earliestPlayer = null;
            latestPlayer = null;

            foreach (SSSubSequence.GestureTiming gesture in animDetails.m_GestureTiming)
			{
				GameObject go = new GameObject(gesture.m_Gesture.name);
				SSCurveGesture curve = go.AddComponent<SSCurveGesture>();
				curve.Set(gesture, triggerTime);
                if (m_bWaitingUntilTouch)
                {
                    curve.WaitUntilTouch();
                }
                else if (bFirstOne)
                {
                    curve.UseAsLaunchGesture();
                    bFirstOne = false;
                }
				m_CurrentGestures.Add(curve);
                // Cleared here so that only the gestures chosen below carry the animation details.
                curve.m_startsAnim = null;
                curve.m_endsAnim = null;
                curTime = curve.GetStartTime();
                if (curTime < minTime)
                {
                    earliestPlayer = curve;
                    minTime = curTime;
                }
                curTime = curve.GetEndTime();
                if (curTime > maxTime)
                {
                    latestPlayer = curve;
                    maxTime = curTime;
                }
			}

            foreach (SSSubSequence.TapTiming tap in animDetails.m_TapTiming)
			{
                GameObject go = (GameObject)GameObject.Instantiate(ani.GetRingPrefab());
				SSRingGesture ring = go.GetComponent<SSRingGesture>();
				// Rings sit at the centre of the gesture camera's viewport, 5 units in front of
				// it.
				ring.Set(triggerTime + tap.m_StartTime, SSGestureManager.GestureCam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 5.0f)));
				m_CurrentGestures.Add(ring);
                ring.m_startsAnim = null;
                ring.m_endsAnim = null;
                curTime = ring.GetStartTime();
                if (curTime < minTime)
                {
                    earliestPlayer = ring;
                    minTime = curTime;
                }
                curTime = ring.GetEndTime();
                if (curTime > maxTime)
                {
                    latestPlayer = ring;
                    maxTime = curTime;
                }
			}

            foreach (SSSubSequence.HoldTiming hold in animDetails.m_HoldTiming)
			{
                GameObject go = (GameObject)GameObject.Instantiate(ani.GetHoldPrefab());
				SSHoldGesture holdObject = go.GetComponent<SSHoldGesture>();
                holdObject.Set(hold, triggerTime);
				m_CurrentGestures.Add(holdObject);
                holdObject.m_startsAnim = null;
                holdObject.m_endsAnim = null;
                curTime = holdObject.GetStartTime();
                if (curTime < minTime)
                {
                    earliestPlayer = holdObject;
                    minTime = curTime;
                }
                curTime = holdObject.GetEndTime();
                if (curTime > maxTime)
                {
                    latestPlayer = holdObject;
                    maxTime = curTime;
                }
			}

            // Both are null only when the animation has no gestures of any kind.
            if (earliestPlayer != null)
                earliestPlayer.m_startsAnim = animDetails;
            if (latestPlayer != null)
                latestPlayer.m_endsAnim = animDetails;
		}

        // Runs after every gesture exists, clearing juggles inside each gesture's start-to-end
        // window.
        RemoveOverlappingJuggles();
	}

    void RemoveOverlappingJuggles()
    {
        foreach (SSGesturePlayer gesture in m_CurrentGestures)
        {
            ani.ClearJuggles(gesture.GetStartTime(), gesture.GetEndTime());
        }
    }

	// queues the combo's animations after bringing the pose to the first animation's start
	void QueueAnimations()
	{
		if (m_Instance != null && m_Instance.m_Animations.Length > 0)
		{ //!< Puts the initial POSE into an intermediate state to get it ready
			//!< for the animation before the next animation plays. This pre-work needs to exist
			//!< so that the animation doesn't step backwards which looks horrible.
			//!< sometimes adds new animations to the Queue
			//!< but it's all wrapped up nice and tidy via the SSAnimationPlayer class
            SSComboSequence.AnimationDetails animDetails = m_Instance.m_Animations[0];
            SSAnimation.AnimationInfo info = ani.GetCore().GetInfo(animDetails.Name);
			// Drops whatever is queued before the combo is rebuilt.
			ani.ClearAnimations();
            
            // transition to the start position of the first animation
            if (ani.GetEndPosition() != info.m_Start)
			{
                ani.PlayTransitionTo(info.m_Start, m_IdleSpeed);
            }
            
            // I need this temporary original end thing because if I call it twice,
            // the second time could be off due to unprocessed animation queues
			float originalEnd = ani.GetEndOfAnimations(-1);
            float newEnd;
            // Pads with idle loops until the queue reaches the start time; the break stops the
            // loop if an idle adds no time, and with a start of -inf the loop never runs.
            while (m_StartTime > originalEnd) // we can get bad things like -inf, so don't freeze up
            {
                ani.PlayIdle(m_IdleSpeed);
                newEnd = ani.GetEndOfAnimations(-1);
                if (newEnd <= originalEnd)
                    break;
                originalEnd = newEnd;
            }
            
            // The start snaps to where the queue ends, using the first animation's blend, so all
            // offsets below count from there.
            m_StartTime = ani.GetEndOfAnimations(m_Instance.m_Animations[0].Blend);

            // put the new ones on the end of the queue	
            for (int i = 0; i < m_Instance.m_Animations.Length; i++)
			{
                SSComboSequence.AnimationDetails obj = m_Instance.m_Animations[i];
                float time = m_StartTime + obj.StartTime;
				ani.PlayAtTime(time, obj.Name, obj.Blend, obj.Speed, 0);
                m_AnimationHistory.Add(obj.Name);
			}
			m_QueueEndTime = ani.GetEndOfAnimations(-1);
			// Update keeps the player in this stage until m_QueueEndTime passes.
			m_Stage = AnimationStage.ProcessingQueue;
		}
	}
	
	
	// manages the animating of the gestures
	public void Update()
	{
        if (ani == null)
            return;
			
		// On abort, gestures are destroyed and idle queuing is skipped for this frame.
		if (SSGestureManager.Instance.CheckAndClearAbort())
		{
			destroyQueuedGestures();
            SSGestureManager.ClearSparkleMagnets();
			m_Stage = AnimationStage.Normal;
			return;
		}
        
        if (m_bWaitingUntilTouch)
        {
            m_bWaitingUntilTouch = false;
            // Rechecked each frame; stays true while at least one gesture still waits for a touch.
            foreach (SSGesturePlayer gesture in m_CurrentGestures)
            {
                m_bWaitingUntilTouch = gesture.WaitingForTouch();
                if (m_bWaitingUntilTouch)
                    break;
            }
        }

        if (m_bWaitingUntilTouch)
            return;

        if (m_Stage != AnimationStage.Normal)
		{
			if (m_QueueEndTime <= Time.time)
			{
				m_Stage = AnimationStage.Normal;
			}
		}
		// Runs on every frame that gets this far, including while the combo's queue is still
		// playing.
		ani.QueueUpIdleAnimations(m_IdleSpeed);
	}

	
	// sets up the animations and such based on difficulty
	public void Set(SSComboSequence obj)
	{
		// Previous gesture objects are not destroyed here; the list is simply replaced.
		m_CurrentGestures = null;
		m_Instance = obj;
		m_CurrentGestures = new List<SSGesturePlayer>();
		m_SetTime = Time.time;

		if (obj != null)
		{
			// Makes m_StartTime plus the earliest time equal now, e.g. now 10 with earliest 1.5
			// gives a start of 8.5.
			m_StartTime = m_SetTime + -obj.GetEarliestTime();

			CreateGestures();
		}
		else
		{
			// An infinite start means nothing is scheduled.
			m_StartTime = float.PositiveInfinity;
		}
	}
	

	public bool isFinished()
	{
		if (m_Instance == null)
			return true;
			
		if (m_CurrentGestures == null)
			return true;

		// Checks run in order: queue stage, then the final animation, then the gestures; any still
		// active means not finished.
		if (m_Stage != AnimationStage.Normal)
			return false;
			
		if (SSAnimationPlayer.Instance.isPlaying(m_Instance.m_Animations.Last().Name))
			return false;

		bool gesturesLeft = false;
		foreach (SSGesturePlayer g in m_CurrentGestures)
		{
			// Null-checked because destroyed Unity objects compare equal to null.
			if (g != null && g.isDone() == false)
			{
				gesturesLeft = true;
				break;
			}
		}
		if (gesturesLeft == false)
			return true;
		return false;
	}

	public bool IsPlayingLaunchSequence()
	{
		return (m_Instance.m_Difficulty == SSTrack.Difficulty.Launch);
	}

    public bool isFinishedLastGesture()
    {
        int remaining = 0;
        if (m_CurrentGestures != null)
        {
            // Scans from the end and stops at the first unfinished gesture, so the result is true
            // only when every gesture is done; a null list gives false, unlike isFinished.
            for (int i = m_CurrentGestures.Count - 1; i >= 0 && remaining <= 0; i--)
            {
                if (m_CurrentGestures[i].isDone() == false)
                    remaining++;
            }
        }
        return m_CurrentGestures != null && remaining <= 0;
    }

	public string getLastAnimationName()
	{
		// Reports whatever the shared player is currently playing, which may not belong to this
		// combo.
		return SSAnimationPlayer.Instance.GetCurrentAnimationName();
	}

	public void destroyQueuedGestures()
	{
        for (int i = m_CurrentGestures.Count - 1; i >= 0; i--)
		{
			if (m_CurrentGestures[i] != null)
			{
				// Destroys the whole GameObject created for each gesture, not only the component.
				GameObject.Destroy(m_CurrentGestures[i].gameObject);
			}
		}
        m_CurrentGestures.Clear();
    }
	
	
	
	/**
	 * Destructor
	 */
	~SSComboSequencePlayer (){}
	
	/// <summary>
	/// Waiting is set for Launch combos before a touch, ProcessingQueue while queued animations
	/// run, and Normal otherwise.
	/// </summary>
	private enum AnimationStage
	{
		Normal,
		Waiting,
		ProcessingQueue
	}
}
