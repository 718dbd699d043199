    /*
     * Controls a ball that is either held under its original parent or released into the
     * grandparent as a free rigidbody. While held, Update pins it to the parent's origin and spins
     * it by rotVel while an animation plays, except during a launch or a Floor_End clip.
     * DetachBall throws it away from the grandparent with mostly upward speed, and AttachBall
     * returns it to the parent with no spin. Collisions pick a new spin axis on toe hits, under a
     * cooldown shared by all balls, and filter other hits by downward speed and by height below
     * spine_1.
     */
    using UnityEngine;

    public class StreetStyleBall : MonoBehaviour
    {
        const float SPLAT_CHANCE = 0.15f;
        const float COOLDOWN = 0.22f;

        private Transform m_Parent;
        private Transform m_GrandParent;
        private Transform m_Butt;
        public bool m_Debug = false;
        private Vector3 m_LastPosition = Vector3.zero;
        private Vector3 m_LastVelocity = Vector3.zero;
        public bool m_Attached = true;

        private FXManager _fx = null;
        private SpawnManager _spawn = null;
        private static float m_NextFire = Mathf.NegativeInfinity;
        private float m_MinimumHeight = 0.7f;

        /// <summary>
        /// Used as a spin rate: its Euler angles, each between 0 and 360, are applied as degrees
        /// per second while the ball is held and as angular velocity on release.
        /// </summary>
        Quaternion rotVel;

        /// <summary>
        /// Looked up on first use and cached; while no instance is found, the scene is searched
        /// again on each access.
        /// </summary>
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

        void Start()
        {
            ResetComponents();
        }

        /// <summary>
        /// The parent and grandparent are taken from wherever the ball sits at Start, so it must
        /// start under its holder; if no object named spine_1 exists, Find returns null and reading
        /// its transform throws.
        /// </summary>
        void ResetComponents()
        {
            if (IsBallAttached() == false)
            {
                AttachBall();
            }
            m_Parent = transform.parent;
            m_GrandParent = m_Parent.parent;
            m_Butt = GameObject.Find("spine_1").transform;
            m_LastPosition = transform.position;
            // Random.Range with ints gives a whole angle from 0 to 49 degrees about a random axis.
            rotVel = Quaternion.AngleAxis(Random.Range(0, 50), Random.onUnitSphere);
        }

        void Update()
        {
            if (m_Attached)
            {
                transform.localPosition = Vector3.zero;
                rigidbody.velocity = Vector3.zero;
            }

            // Speed in world units per second from last frame's position; OnCollisionEnter uses
            // its downward part.
            m_LastVelocity = (transform.position - m_LastPosition) / Time.deltaTime;

            // Debug attach code
            if (m_Debug)
            {
                if (transform.parent != m_Parent)
                {
                    AttachBall();
                }
                else
                {
                    DetachBall();
                }
                m_Debug = false;
            }

            // Use this for following position info on prev frame
            m_LastPosition = transform.position;

            if (IsBallAttached()) // if its attached it in parent
            {
                bool ssLaunching = StreetStyle.Instance.IsLaunching(true);
                if (ssLaunching)
                    StopBallSpin();

                rigidbody.freezeRotation = ssLaunching;

                if (!ssLaunching && SSAnimationPlayer.Instance != null && SSAnimationPlayer.Instance.isPlaying(string.Empty) && !SSAnimationPlayer.Instance.GetCurrentAnimationName().Contains("Floor_End"))
                    transform.Rotate(rotVel.eulerAngles * Time.deltaTime);

                // Cleared every frame so physics adds no spin while the ball is held; only the
                // manual Rotate turns it.
                rigidbody.angularVelocity = Vector3.zero;
            }
        }

        public bool IsBallAttached()
        {
            return m_Attached;
        }

        public void DetachBall()
        {
            transform.parent = m_GrandParent;
            rigidbody.isKinematic = false;
            m_Attached = false;
            // Takes the normalised direction from the grandparent's origin to the ball, triples
            // its vertical part and caps that at 2, so (0.6, 0.8, 0) becomes (0.6, 2, 0).
            Vector3 direction = transform.position - m_GrandParent.transform.position;
            direction.Normalize();
            direction.y *= 3f;
            direction.y = Mathf.Min(2f, direction.y);

            rigidbody.angularDrag = 4f;
            rigidbody.velocity = direction;
            rigidbody.angularVelocity = rotVel.eulerAngles;
            rotVel = Quaternion.identity;
        }

        public void AttachBall()
        {
            transform.parent = m_Parent;
            m_Attached = true;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            rigidbody.angularDrag = 25f;
            rigidbody.angularVelocity = Vector3.zero;
            rotVel = Quaternion.identity;
        }

        public void StopBallSpin()
        {
            rotVel = Quaternion.identity;
        }

        void OnCollisionEnter(Collision info)
        {
            bool isStreetStyle = false;
            isStreetStyle = IsBallAttached() && StreetStyle.Instance.IsLaunching(true);

            if (isStreetStyle == false)
            {
                if (info.collider.gameObject.name == "lt_toe_Collision" ||
                    info.collider.gameObject.name == "rt_toe_Collision")
                {
                    // If cooldown
                    if (m_NextFire > Time.time) { return; }

                    Vector3 vSpot = info.contacts[0].point;
                    // The new spin axis is perpendicular to the contact normal.
                    rotVel = Quaternion.AngleAxis(Random.Range(0, 50), Vector3.Cross(info.contacts[0].normal, Random.onUnitSphere));
                    
                    // Set Cooldown
                    m_NextFire = Time.time + COOLDOWN;
                }
                else
                {
                    // Other hits are dropped unless the ball was moving down faster than 0.02
                    // units per second, and also when the contact is less than 0.7 units below
                    // spine_1.
                    if (Vector3.Dot(m_LastVelocity, Vector3.down) < 0.02f)
                    {
                        return;
                    }
                    if (m_Butt != null)
                    {
                        if (info.contacts[0].point.y > m_Butt.position.y - m_MinimumHeight)
                        {
                            return;
                        }
                    }
                }
            }
        }

        protected void OnDestroy()
        {
            m_Parent = null;
            m_GrandParent = null;
            m_Butt = null;
            _fx = null;
            _spawn = null;
        }

    }
