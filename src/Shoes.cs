/*
 * Makes an object fall and wobble once a SoccerBall collides with it, and restores it through
 * ResetObject. Start records the local pose and parent, the collision sets the falling state and
 * detaches it, and Update then moves it by hand each frame until reset.
 */
using UnityEngine;

public class Shoes : MonoBehaviour, IResetable {
    bool m_Falling = false;

    Vector3 m_InitialPosition;
    Quaternion  m_InitialRotation;
    Vector3     m_InitialScale;

    Transform   m_ParentTransform;

    Quaternion  m_FallingRotation;
    Vector3     m_Velocity  = Vector3.zero;

    void Start() {
        m_InitialPosition = transform.localPosition;
        m_InitialRotation = transform.localRotation;
        m_InitialScale = transform.localScale;

        m_ParentTransform = transform.parent;
    }

    void Update() {
        if( m_Falling) {
            // Motion stops once the world height drops below -500, leaving the object where it is
            // until reset.
            if( transform.position.y > -500) {
            transform.localRotation = m_FallingRotation * Quaternion.Euler(
                new Vector3(0f, 0f, Mathf.Sin(Time.time * 3f) * 40f));
              m_Velocity += Physics.gravity * Time.deltaTime;
              transform.position = transform.position + m_Velocity * Time.deltaTime;
            }
        }
       
    }

    public void ResetObject() {
        transform.parent = m_ParentTransform;
        transform.localPosition = m_InitialPosition;
        transform.localRotation = m_InitialRotation;
        transform.localScale = m_InitialScale;

        m_Falling = false;
        m_Velocity = Vector3.zero;
    }

    void  OnCollisionEnter(Collision info) {
        if (m_Falling) { return; }

        if(info.collider != null && info.collider.gameObject != null) {
            SoccerBall  ball = info.collider.gameObject.GetComponent<SoccerBall>();
            if (ball != null) {
                ball.HitShoes();
                // Reparenting to the root before capturing the rotation makes the wobble in Update
                // relative to the rotation under the new parent.
                m_Falling = true;
                transform.parent = transform.root;
                m_FallingRotation = transform.localRotation;
            }
        }
    }

    protected void OnDestroy() {
        m_ParentTransform = null;
    }
}
