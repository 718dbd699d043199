    /*
     * Moves this particle object in a straight line from m_StartPoint to m_EndPoint over one
     * particle-system duration, holds it at the end for a second duration, then destroys it.
     * Example with a 2 s duration: it is at the midpoint at 1 s, at the end from 2 s, and
     * destroyed after 4 s.
     */
    using UnityEngine;

    public class Rings : MonoBehaviour
    {

        private float m_BirthTime = -1.0f;
        private float m_LifeTime = -1.0f;
        public Vector3 m_StartPoint = Vector3.zero;
        public Vector3 m_EndPoint = Vector3.zero;

        void Update()
        {
            if (m_BirthTime < 0.0f)
            {
                m_BirthTime = Time.time;
                m_LifeTime = particleSystem.duration;
            }

            float t = Time.time - m_BirthTime;
            float f = t / m_LifeTime;
            if (f > 2.0f)
            {
                Object.Destroy(gameObject);
            }
            else if (f < 1.0f)
            {
                transform.position = (m_EndPoint - m_StartPoint) * f + m_StartPoint;
            }
            else
            {
                transform.position = m_EndPoint;
            }
        }

    }
