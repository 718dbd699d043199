/*
 * Knocks over a kinematic trash can and pops its lid when a SoccerBall hits it, and puts both back
 * through ResetObject. The collision hands control to physics by clearing isKinematic on can and
 * lid, launches the lid and bursts particles; ResetObject restores the poses recorded in Start and
 * makes both kinematic again.
 */
using UnityEngine;

public class Trashcan : MonoBehaviour, IResetable {
    bool m_Falling = false;
    public GameObject   m_Lid;

    Vector3     m_InitialPosition;
    Quaternion  m_InitialRotation;

    Vector3     m_InitialLidPosition;
    Quaternion  m_InitialLidRotation;

    void Start() {
        m_InitialPosition = transform.localPosition;
        m_InitialRotation = transform.localRotation;
        m_InitialLidPosition = m_Lid.transform.localPosition;
        m_InitialLidRotation = m_Lid.transform.localRotation;
    }

	void Update()
	{
		// While falling, any isKinematic set back on the can or lid is cleared again on the next
		// frame.
		if(m_Falling && rigidbody.isKinematic)
			rigidbody.isKinematic=false;
		if(m_Falling && m_Lid!=null && m_Lid.rigidbody.isKinematic)
			m_Lid.rigidbody.isKinematic=false;
	}

    public void ResetObject()
    {
        transform.localPosition = m_InitialPosition;
        transform.localRotation = m_InitialRotation;
        m_Lid.transform.localPosition = m_InitialLidPosition;
        m_Lid.transform.localRotation = m_InitialLidRotation;

        if( !rigidbody.isKinematic ) {
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
        }
        rigidbody.isKinematic = true;

        Rigidbody lid_rb = m_Lid.rigidbody;
        lid_rb.isKinematic = true;
        // The lid collider stays off until the next hit enables it.
        lid_rb.collider.enabled = false;
        m_Falling = false;
    }
	
	void  OnCollisionEnter(Collision info)
    {
        if (info.collider != null && info.collider.gameObject != null)
        {
            SoccerBall  ball = info.collider.gameObject.GetComponent<SoccerBall>();
            if (ball != null && !m_Falling) {
                rigidbody.isKinematic = false;
                ball.HitTrashcan();

                Rigidbody   lid_rb = m_Lid.rigidbody;
                lid_rb.isKinematic = false;
                lid_rb.collider.enabled = true;
                // VelocityChange adds 16 units per second upward regardless of the lid's mass.
                lid_rb.AddForce( Vector3.up * 16f, ForceMode.VelocityChange);

                // Needs at least one child; each child of that first child with a particle system
                // emits three particles.
                Transform   children = transform.GetChild(0);
                foreach(Transform sprite_manager in children) {
                    ParticleSystem  ps = sprite_manager.particleSystem;
                    if(ps != null) { ps.Emit(3); }
                }
                m_Falling = true;
            }
        }
    }

    protected void OnDestroy() {
        m_Lid = null;
    }
}
