/*
 * Makes a piece of clothing fall when the ball hits it and puts it back on reset. Start records
 * its parent and local transform. The first SoccerBall collision calls HitClothes on the ball,
 * detaches the clothing to the scene root and sets it falling under gravity while swaying.
 * ResetObject restores the recorded parent and transform and stops the fall.
 */
using UnityEngine;

public class Clothes : MonoBehaviour, IResetable
{
    private bool m_Falling = false;
    private Vector3 m_InitialPosition;
    private Quaternion m_InitialRotation;
    private Vector3 m_InitialScale;
    private Transform m_ParentTransform;
    private Vector3 m_Velocity = Vector3.zero;
    private Quaternion m_FallingRotation;

    // Use this for initialization
    void Start()
    {
        m_InitialPosition = transform.localPosition;
        m_InitialRotation = transform.localRotation;
        m_InitialScale = transform.localScale;
        m_ParentTransform = transform.parent;        
    }
    
    // Update is called once per frame
    void Update()
    {
        if (m_Falling)
        {
            // Motion stops once the clothing is 500 units below the origin.
            if (transform.position.y > -500.0f)
            {
                // Sways up to 40 degrees about z around the rotation the clothing had when it
                // started falling.
                transform.localRotation = m_FallingRotation * Quaternion.Euler(new Vector3(0.0f, 0.0f, Mathf.Sin(Time.time * 3.0f) * 40.0f));
                m_Velocity = m_Velocity + Physics.gravity * Time.deltaTime;
                transform.position = transform.position + m_Velocity * Time.deltaTime;
            }
        }
    }

    #region IResetable Members
    public void ResetObject()
    {
        transform.parent = m_ParentTransform;
        transform.localPosition = m_InitialPosition;
        transform.localRotation = m_InitialRotation;
        transform.localScale = m_InitialScale;
        m_Falling = false;
        m_Velocity = Vector3.zero;
    }
    #endregion

    void OnCollisionEnter(Collision info)
    {
        // Hits during a fall are ignored, so the ball is told only once per fall.
        if (m_Falling)
        {
            return;
        }
        if (info.collider != null && info.collider.gameObject != null)
        {
            SoccerBall ball = info.collider.gameObject.GetComponent<SoccerBall>();
            if (ball != null)
            {
                ball.HitClothes();
                m_Falling = true;
                transform.parent = transform.root;
                // Read after reparenting, so the sway is applied relative to the root.
                m_FallingRotation = transform.localRotation;
            }
        }
    }

    protected void OnDestroy()
    {
        m_ParentTransform = null;
    }
}
