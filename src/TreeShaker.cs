/*
 * Sways an object gently around its local x and z axes, up to 0.5 and 1 degree, on top of its
 * starting rotation.
 */
using UnityEngine;

public class TreeShaker : MonoBehaviour {
    private const float Z_PERIOD = 0.47746482f;
    private const float X_PERIOD = 0.63661975f;

    private const float Z_AMOUNT = 1f;
    private const float X_AMOUNT = 0.5f;

    private const float RANDOM_RATIO = 0.1f;

    private float       m_zPeriod;
    private float       m_xPeriod;
    private Quaternion  m_InitialRotation;

    void Start() {
        m_InitialRotation = transform.localRotation;
        // The stored values are rates multiplied by time in Update, not periods; scaling by 0.9 to
        // 1.1 gives each instance its own sway speed.
        m_zPeriod = 1f / (Z_PERIOD * Random.Range(1f - RANDOM_RATIO, 1f + RANDOM_RATIO) );
        m_xPeriod = 1f / (X_PERIOD * Random.Range(1f - RANDOM_RATIO, 1f + RANDOM_RATIO) );
    }

    void Update() {
        transform.localRotation = m_InitialRotation *
            Quaternion.Euler(
                Mathf.Sin(m_xPeriod*Time.time) * X_AMOUNT,
                0f,
                Mathf.Sin(m_zPeriod*Time.time) * Z_AMOUNT
            
            );
    }
}
