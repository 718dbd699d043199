    /*
     * On Play, moves m_BaseTransform onto the highest surface directly below the effect and levels
     * it; for the next five seconds, Update keeps both this object and the base unrotated.
     */
    using UnityEngine;

    public class FXDelayWithCollision : FXDelay
    {

        const float HOLD_AFTER_DELAY = 5.0f;

        public GameObject m_BaseTransform;
        private float m_LastTime = Mathf.NegativeInfinity;

        public override void Play()
        {
            if (m_BaseTransform != null)
            {
                Vector3 pos = transform.position;

                // The ray starts one unit above the effect so a surface at its own height is still
                // hit; ball and foot colliders are skipped so that only the surroundings set the
                // height.
                RaycastHit[] cHits = Physics.RaycastAll(pos + Vector3.up, Vector3.down);
                float fHeight = Mathf.NegativeInfinity;
                foreach (RaycastHit cHit in cHits)
                {
                    GameObject go = cHit.collider.gameObject;
                    if (go.GetComponent<StreetStyleBall>() != null) { continue; }
                    if (go.GetComponent<StreetStyleFoot>() != null) { continue; }
                    fHeight = Mathf.Max(cHit.point.y, fHeight);
                }

                pos.y = fHeight;
                m_BaseTransform.transform.position = pos;
                m_BaseTransform.transform.rotation = Quaternion.identity;
            }

            m_LastTime = Time.time;
            base.Play();
        }

        private void Update()
        {
            if (Time.time - m_LastTime < HOLD_AFTER_DELAY)
            {
                if (m_BaseTransform != null)
                {
                    transform.rotation = Quaternion.identity;
                    m_BaseTransform.transform.rotation = Quaternion.identity;
                }
            }
        }
    }
