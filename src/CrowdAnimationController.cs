    /*
     * Runs an endless coroutine on a crowd member's Animation component that alternates idle clips
     * with an optional effect clip, chosen by the gesture manager's progression meter. Each cycle
     * updates currentEffectIndex, fills an idle period of that tier's length with random idles,
     * and waits. It then re-reads the meter and, if an active tier has clips, plays one of them a
     * random number of times. The coroutine starts in OnEnable and stops in OnDisable, while
     * currentEffectIndex carries over between cycles.
     */
    using System;
    using System.Collections;
    using UnityEngine;

    public class CrowdAnimationController : MonoBehaviour
    {
        /// <summary>
        /// UpdateEffectIndex walks the effects array as an ordered ladder: an entry can become
        /// current only after every earlier entry has, and disabling steps back one entry at a
        /// time.
        /// </summary>
        [Serializable]
        public class EffectInfo
        {
            public float scoreToEnable;   // enable when meter is above this amount
            public float scoreToDisable;  // disable when meter is below this amount
            public float idleTimeMin;     // min length of idle animation
            public float idleTimeMax;     // max length of idle animation
            public string[] animPool;     // names of animations to play
            public int animLoopMin;       // min # times to loop an animation
            public int animLoopMax;       // max #
        }

        public string[] idleAnimNames;
        public EffectInfo[] effects;

        private bool playingAnim = false;
        private int currentEffectIndex = -1;
        private float chanceToSwitchIdles = 0.15f;
        private float idleBlendTime = 0.9f;
        private float blendTime = 0.5f;

        void OnEnable()
        {
            // An empty or missing idle list falls back to a single clip named Idle, so the random
            // index in AnimateRoutine always has an entry to land on.
            if (idleAnimNames == null || idleAnimNames.Length == 0)
                idleAnimNames = new string[] { "Idle" };

            StartCoroutine(AnimateRoutine());
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        IEnumerator AnimateRoutine()
        {
            while (true)
            {
                // Refill and choose animation set
                UpdateEffectIndex();
                float idleDuration = RefillIdle();

                // Pick the animation to play
                string currentIdleAnim = idleAnimNames[UnityEngine.Random.Range(0, idleAnimNames.Length)];
                float idleSum = animation[currentIdleAnim].length;

                animation.CrossFade(currentIdleAnim, blendTime);
                // Queues clips until their summed lengths cover idleDuration; the length check
                // stops the loop if a zero-length clip would never advance idleSum. Example: 2 s
                // clips and an idleDuration of 7 give the first clip plus three queued ones, 8 s
                // in all.
                while (idleSum < idleDuration && animation[currentIdleAnim].length > 0f)
                {
                    if (UnityEngine.Random.value < chanceToSwitchIdles)
                    {
                        currentIdleAnim = idleAnimNames[UnityEngine.Random.Range(0, idleAnimNames.Length)];
                        animation.CrossFadeQueued(currentIdleAnim, idleBlendTime);
                    }
                    else
                    {
                        animation.PlayQueued(currentIdleAnim);
                    }
                    
                    idleSum += animation[currentIdleAnim].length;
                }

                yield return new WaitForSeconds(idleDuration);

                // Refill and choose animation set
                UpdateEffectIndex();

                // Play effect animation if appropriate
                if (currentEffectIndex >= 0 && currentEffectIndex < effects.Length && effects[currentEffectIndex].animPool.Length > 0)
                {
                    // Random.Range with ints excludes its upper bound, hence the +1: animLoopMin 1
                    // and animLoopMax 3 give 1, 2 or 3 plays, the first by CrossFade and the rest
                    // queued by the loop.
                    int numTimes = UnityEngine.Random.Range(effects[currentEffectIndex].animLoopMin, effects[currentEffectIndex].animLoopMax + 1);
                    string animToPlay = effects[currentEffectIndex].animPool[UnityEngine.Random.Range(0, effects[currentEffectIndex].animPool.Length)];

                    animation.CrossFade(animToPlay, blendTime);
                    for (int i = 1; i < numTimes; ++i)
                        animation.PlayQueued(animToPlay);

                    // The wait covers every play, e.g. 3 plays of a 1.5 s clip wait 4.5 s before
                    // the next idle cycle.
                    float animTime = numTimes * animation[animToPlay].length;
                    yield return new WaitForSeconds(animTime);
                }
            }
        }

        /// <summary>
        /// Idle length in seconds: 5 when there are no effects or no tier is active, otherwise a
        /// float drawn between the current tier's idleTimeMin and idleTimeMax.
        /// </summary>
        float RefillIdle()
        {
            if (effects.Length == 0)
                return 5f;

            if(currentEffectIndex == -1)
                return 5f;
                    
            return UnityEngine.Random.Range(effects[currentEffectIndex].idleTimeMin, effects[currentEffectIndex].idleTimeMax);
        }

        bool UpdateEffectIndex()
        {
            bool didChange = false;

            // Check when turning on the next effect
            float meterAmount = SSGestureManager.Instance.m_progression;
            // Steps up while the meter reaches the next entry's scoreToEnable, then down while it
            // is at or below the current entry's scoreToDisable. Example with enables 10 and 20
            // and disables 5 and 15: a meter of 22 lands on index 1, and a later 12 drops it to
            // index 0, since 12 ≤ 15 but 12 > 5.
            while (currentEffectIndex + 1 < effects.Length && meterAmount >= effects[currentEffectIndex + 1].scoreToEnable)
            {
                currentEffectIndex++;
                didChange = true;
            }

            // Check when turning off the effects
            while (currentEffectIndex >= 0 && meterAmount <= effects[currentEffectIndex].scoreToDisable)
            {
                currentEffectIndex--;
                didChange = true;
            }

            return didChange;
        }

        protected void OnDestroy()
        {
            idleAnimNames = null;

            if (effects != null)
            {
                for (int i = effects.Length - 1; i >= 0; --i)
                    effects[i] = null;
            }

            effects = null;
        }
    }
