/*
 * Swings this object's parent about its local y axis in short damped bursts separated by random
 * pauses. When a SoccerBall enters the trigger during a pause, a burst starts at once and the ball
 * is slowed. The length, strength and frequency of the next burst are drawn once during each
 * pause.
 */
using UnityEngine;

public class ClothesLine : MonoBehaviour
{

    private const float m_ReferenceAnimationLength = 4.0f;
    private const float m_TimeBetweenAnimations = 0.5f;
    private const float m_Intensity = 50.0f;
    private const float m_Frequency = 1.8f;

    private float m_AnimationStartTime = -1.0f;
    private Quaternion m_InitialRotation;
    private float m_CurrentAnimationLength = 0.0f;
    private float m_CurrentAnimationIntensity = 0.0f;
    private float m_CurrentAnimationFrequency = 0.0f;
    private bool m_ResetValues = false;

    // Use this for initialization
    void Start()
    {
        m_InitialRotation = gameObject.transform.parent.localRotation;
        // Pauses last 0.25 to 0.75 seconds.
        m_AnimationStartTime = Time.time + Random.Range(0.5f, 1.5f) * m_TimeBetweenAnimations;
        m_ResetValues = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_AnimationStartTime <= Time.time)
        {
            m_ResetValues = true;            
            float deltaTime = Time.time - m_AnimationStartTime;
            float normalizedTime = deltaTime / m_CurrentAnimationLength;
            normalizedTime = Mathf.Clamp(normalizedTime, 0.0f, 1.0f);
            // The angle is -intensity * sin(t * pi/2 * frequency) * (1 - t)^2 for normalised time
            // t, so it fades to zero at the end. Example: t of 0.5, intensity of 50 and frequency
            // of 1.8 give about -12.3 degrees.
            float sin = -m_CurrentAnimationIntensity * Mathf.Sin(normalizedTime * (Mathf.PI / 2.0f) * m_CurrentAnimationFrequency) * (1.0f - normalizedTime) * (1.0f - normalizedTime);
            Vector3 euler = new Vector3(0.0f, sin, 0.0f);
            transform.parent.localRotation = Quaternion.Euler(euler) * m_InitialRotation;

            if (Time.time >= m_AnimationStartTime + m_CurrentAnimationLength)
            {
                m_AnimationStartTime = Time.time + Random.Range(0.5f, 1.5f) * m_TimeBetweenAnimations;
            }
        }
        else if (m_ResetValues)
        {
            m_CurrentAnimationLength = Random.Range(0.5f, 1.5f) * m_ReferenceAnimationLength;
            m_CurrentAnimationIntensity = Random.Range(0.5f, 1.5f) * m_Intensity;
            m_CurrentAnimationFrequency = Random.Range(1.0f, 2.0f) * m_Frequency;
            m_ResetValues = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only a pause can be cut short; a hit during a burst neither restarts it nor slows the
        // ball.
        if (m_AnimationStartTime > Time.time)
        {
            m_AnimationStartTime = Time.time;

            SoccerBall ball = other.gameObject.GetComponent<SoccerBall>();
            if (ball != null)
            {
                ball.Slow();
            }
        }
    }
}
