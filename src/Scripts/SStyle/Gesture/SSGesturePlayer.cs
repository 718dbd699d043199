/*
 * Abstract base for gesture players handled by SSGestureManager. Subclasses supply the timing and
 * the start position. From those, the base derives IsPlaying, registers itself with the manager at
 * most once, and looks up the FXManager lazily. The static IsTouchDown reports a new press to at
 * most one caller per frame across all players.
 */
using UnityEngine;


public abstract class SSGesturePlayer : MonoBehaviour
{
    protected const float TOUCH_AREA_RATIO = 1.4f;

    public SSComboSequence.AnimationDetails m_startsAnim;
    public SSComboSequence.AnimationDetails m_endsAnim;

    /// <summary>
    /// attempt #2 at preventing double-fiering of taps on devices that support multi touch
    /// </summary>
    static float m_MasterTime = float.NegativeInfinity;
    /// <summary>
    /// Returns true for the first caller in a frame that sees a mouse press or a touch in the Began
    /// phase. Later calls in the same frame get false because m_MasterTime already equals
    /// Time.time.
    /// </summary>
    public static bool IsTouchDown()
    {
        if ( m_MasterTime == Time.time )
            return false;

		bool isTouching = false;
		if ( UnityEngine.Input.GetMouseButtonDown(0) )
			isTouching = true;
		else
		{
            for ( int t = 0; t < Input.touchCount; ++t )
            {
                if ( Input.GetTouch(t).phase == TouchPhase.Began )
                    isTouching = true;
            }
		}

        if ( isTouching )
        {
            m_MasterTime = Time.time;
            return true;
        }

        return false;
    }

    FXManager _fx = null;
    protected FXManager fx
    {
        get
        {
            // Once found, the FXManager is cached; the search repeats on each access while none is
            // found.
            if ( _fx == null )
                _fx = FXManager.FindObjectOfType( typeof( FXManager ) ) as FXManager;

            return _fx;
        }
    }

    bool m_IsRegistered = false;
    protected void Register()
    {
        // The flag keeps the manager from receiving this player twice.
        if ( m_IsRegistered )
            return;

        SSGestureManager.Instance.Register( this );
        m_IsRegistered = true;
    }

    public bool IsPlaying()
    {
        // The window is inclusive at both ends, from GetBeginTime to GetEndTime.
        if ( Time.time >= GetBeginTime() && Time.time <= GetEndTime() )
            return true;

        return false;
    }

    public virtual bool WaitingForTouch()
    {
        return false;
    }


    public virtual Vector3 GetEndPosition()
    {
        return GetStartPosition();
    }


    public abstract Vector3 GetStartPosition();


    public abstract bool isDone();


    public abstract float GetBeginTime();


    public abstract float GetStartTime();


    public abstract float GetEndTime();


    public abstract bool ShouldBeTelegraphed();

    protected virtual void OnDestroy()
    {
        m_startsAnim = null;
        m_endsAnim = null;
        
        _fx = null;
    }
}
