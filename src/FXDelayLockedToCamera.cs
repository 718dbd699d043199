    /*
     * On Play, records the effect's position in the main camera's local space; for five seconds
     * afterwards, Update keeps putting it back at that camera-relative point so it moves with the
     * camera, and before any Play m_LastTime is negative infinity so Update does nothing.
     */
    using UnityEngine;

    public class FXDelayLockedToCamera : FXDelay
    {
        const float HOLD_AFTER_DELAY = 5.0f;

        private Vector3 m_RelativePosition = Vector3.zero;
        private float m_LastTime = Mathf.NegativeInfinity;

        public override void Play()
        {
            m_RelativePosition = Camera.main.transform.InverseTransformPoint(transform.position);
            m_LastTime = Time.time;
            base.Play();
        }

        public void Update()
        {
            if (Time.time - m_LastTime < HOLD_AFTER_DELAY)
            {
                transform.position = Camera.main.transform.TransformPoint(m_RelativePosition);
            }
        }
    }
