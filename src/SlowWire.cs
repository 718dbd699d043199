/*
 * Swings a child renderer back and forth for four seconds when a SoccerBall enters the trigger,
 * and tells the ball to slow once per swing; a negative start time means idle.
 */
using UnityEngine;

public class SlowWire : MonoBehaviour {
    public GameObject   m_RendererObject;
    private Quaternion  m_InitialRotation;
    private float m_AnimationStartTime  = -1f;
    private float m_TotalAnimationLength = 4f;

    void Start() {
        m_InitialRotation = m_RendererObject.transform.localRotation;
    }


    void Update() {
        if(m_AnimationStartTime >= 0f) {
            float   elapsed = Time.time                 - m_AnimationStartTime;
            float   proportion = elapsed                / m_TotalAnimationLength;
            // Damped swing: at proportion 1/3 the sine is 1 and (1-p)² is 0.444, giving about
            // -57.8 degrees; at proportion 1 the angle returns to zero.
            float   z = -130f                           * Mathf.Sin(Mathf.PI / 2f * proportion * 3f) * Mathf.Max(0f, (1f - proportion) * (1f - proportion));
            Vector3 euler = new Vector3(0f, 0f, z);
            m_RendererObject.transform.localRotation = Quaternion.Euler(euler) * m_InitialRotation;
            if(proportion > 1f) {
                m_AnimationStartTime = -1f;
            }
        }
    }

    void  OnTriggerEnter(Collider other ) {
        if(m_AnimationStartTime < 0f) {
            SoccerBall ball = other.gameObject.GetComponent<SoccerBall>();
            if(ball != null) {
                m_AnimationStartTime = Time.time;
                ball.Slow();
            }
        }
    }

    protected void OnDestroy() {
        m_RendererObject = null;
    }
}
