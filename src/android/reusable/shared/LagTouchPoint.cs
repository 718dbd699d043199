/*
 * Lets a moving object be touched where it recently was. Update shifts the last four transform
 * positions into m_History, newest first, and reads mouse button 0 or the first touch.
 * GetClosestPointToTouch returns whichever of the current or recorded positions lies nearest the
 * touch projected through GestureCam.
 */
using UnityEngine;
using UnityEngine.Internal;

public class LagTouchPoint : MonoBehaviour
{
	
	private const int LAG_FRAMES = 4;
    private const int COMPENSATION_FRAMES = 0;
    private int _touchCompensationCount = -1;

    private bool m_LastTouchValid = false;
    private Vector2 m_LastTouchPos = Vector2.zero;
    private bool m_TouchedThisFrame = false;


    private Vector3[] m_History = null;

    private void Init()
    {
        if (m_History != null)
            return;

        m_History = new Vector3[LAG_FRAMES];

        for (int i = 0; i < m_History.Length; i++)
            m_History[i] = transform.position;

        // Init also reads input, so on the first Update input is read twice and a touch already
        // down then is not reported by IsJustTouched.
        updateInput();
    }

	void Update()
    {
        Init();

		for (int i=m_History.Length-1; i > 0; i--)
			m_History[i] = m_History[i-1];
		
		m_History[0] = transform.position;

        updateInput();
	}

    public bool isTouching()
    {
        return m_LastTouchValid;
    }

    public Vector3 GetTouchPoint()
    {
		return SSGestureManager.GestureCam.ScreenToWorldPoint( new Vector3(m_LastTouchPos.x, m_LastTouchPos.y, 0.1f) );
    }

    public float GetDistanceToTouch()
    {
        Vector3 closest = GetClosestPointToTouch();
        // The cast drops z, so the distance is measured in the x-y plane, while
        // GetClosestPointToTouch compares full 3D distances.
        return ((Vector2)(GetTouchPoint() - closest)).magnitude;
    }

    public bool IsJustTouched()
    {
        return m_TouchedThisFrame;
    }

    public Vector3 GetClosestPointToTouch()
    {
        Init();

        Vector3 touchPoint = GetTouchPoint();
        Vector3 bestPoint = transform.position;
        float bestSqrDist = (touchPoint - bestPoint).sqrMagnitude;

        for (int i = 0; i < m_History.Length; i++)
        {
            Vector3 me = m_History[i];
            float sqrDist = (touchPoint - me).sqrMagnitude;
            if (sqrDist < bestSqrDist)
            {
                bestPoint = me;
                bestSqrDist = sqrDist;
            }
        }

        return bestPoint;
    }

    private void updateInput()
    {
        bool touching = false;
        Vector2 touchPos = Vector2.zero;

        // The counter is zero only after a frame with a touch, and it is decremented before the
        // check below. A touchless frame right after a touch therefore already sees -1 and is not
        // held over.
        if (_touchCompensationCount >= 0) { _touchCompensationCount--; }

        if (Input.GetMouseButton(0)) 
        {
            touching = true;
            touchPos = Input.mousePosition;
        }

        if (InputManager.touchCount() >= 1) 
        {
            Touch t = InputManager.getTouch(0);

            touching = true;
            touchPos = t.position;
            _touchCompensationCount = 0;
        }

        if (!touching && m_LastTouchValid && _touchCompensationCount >= 0)
        {
            touching = true;
            touchPos = m_LastTouchPos;
        }

        m_TouchedThisFrame = touching && !m_LastTouchValid;

        m_LastTouchValid = touching;
        m_LastTouchPos = touchPos;
    }

	protected void OnDestroy() {
		m_History = null;
	}
}
