    using UnityEngine;

    public class StreetStyleFoot : MonoBehaviour
    {
        const float COOLDOWN = 0.3f;
        const float MIN_HEIGHT_BELOW_BUTT = 0.5f;
        const int NUM_SPLATS = 3;
        private FXManager _fx = null;
        private SpawnManager _spawn = null;

        private Vector3 m_LastPosition = Vector3.zero;
        private Vector3 m_FakeVelocity = Vector3.zero;
        /// <summary>
        /// Static, so both feet share one 0.3 s cooldown.
        /// </summary>
        private static float m_NextFire = Mathf.NegativeInfinity;

        // The butt is used to determine if this impact is near enough to the floor
        // to make a footprint.
        private static Transform s_Butt;
        private int lastSplat = -1;

        private FXManager fx
        {
            get
            {
                if (_fx == null)
                    _fx = FindObjectOfType(typeof(FXManager)) as FXManager;
                return _fx;
            }
        }

        private SpawnManager spawn
        {
            get
            {
                if (_spawn == null)
                    _spawn = FindObjectOfType(typeof(SpawnManager)) as SpawnManager;
                return _spawn;
            }
        }

        void Update()
        {
            if (s_Butt == null)
            {
                // Requires an object named spine_1 in the scene.
                s_Butt = GameObject.Find("spine_1").transform;
            }

            // Don't allow the foot to ever be rotated with respect to its parent
            transform.localRotation = Quaternion.identity;
            // Pinned to the parent, so physics never moves the foot. Velocity comes from the
            // parent's motion instead.
            transform.localPosition = Vector3.zero;
            rigidbody.velocity = Vector3.zero;
            // Calc our fake velocity on a trigger based on last frame and reset it
            m_FakeVelocity = transform.position - m_LastPosition;
            m_LastPosition = transform.position;
        }

        void OnCollisionEnter(Collision info)
        {
            // If we cannot fire, return
            if (m_NextFire > Time.time) { return; }

            // Case of us landing on the ball
            if (info.collider.gameObject.GetComponent<StreetStyleBall>() != null) { return; }
            // Case of us landing on the other foot
            if (info.collider.gameObject.GetComponent<StreetStyleFoot>() != null) { return; }

            // If we're going up, who cares?
            if (Vector3.Dot(m_FakeVelocity, Vector3.down) < 0.02f)
            {
                return;
            }

            // What if we are just tripping over stuff a little?
            if (info.contacts[0].point.y > s_Butt.position.y - MIN_HEIGHT_BELOW_BUTT)
            {
                return;
            }

            // The cooldown starts only after a hit passes every filter.
            m_NextFire = Time.time + COOLDOWN;
            DropFloorSplat(info.contacts[0].point);
        }

        private void DropFloorSplat(Vector3 point)
        {
            // Random.Range(1, 3) gives 1 or 2. The bump skips lastSplat, so results span 1–3
            // without repeating it; the first pick, with lastSplat at -1, is 2 or 3.
            int idx = Random.Range(1, NUM_SPLATS);
            if (idx >= lastSplat)
            {
                idx++;
            }
            Spawnable s = spawn.Fetch("FloorSplat" + idx, point);
            // On a failed fetch, tries the next index, wrapping 3 to 1, and stops after coming
            // back around. s can still be null.
            for (int old = idx; s == null; s = spawn.Fetch("FloorSplat" + idx, point))
            {
                idx++;
                if (idx > NUM_SPLATS)
                {
                    idx = 1;
                }
                if (idx == old) { break; }
            }

            // Recorded even when every fetch failed.
            lastSplat = idx;
        }

        protected void OnDestroy()
        {
            _fx = null;
            _spawn = null;
            s_Butt = null;
        }
    }
