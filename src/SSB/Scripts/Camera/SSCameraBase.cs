/*
 * Base for timed camera shots. Play starts a camera transition named after this object, marks the
 * shot active for m_Duration seconds and pushes its presentation layout to SSGestureManager. While
 * the shot is active, Update calls the subclass's UpdateCamera each frame and stops the shot once
 * the deadline passes. Subclasses supply UpdateCamera, OnPlay and EvaluateCamera.
 */
using UnityEngine ;
using System ;

public abstract class SSCameraBase : MonoBehaviour 
{
    [Serializable]
    public class Presentation
    {
        [SerializeField]
        public int m_CameraFilter = 0;
        [SerializeField]
        public Vector2 m_ScorePosition = new Vector2( 0.5f, 0.85f );
        [SerializeField]
        public Vector2 m_JugglePosition = new Vector2( 0.125f, 0.275f );
        [SerializeField]
        public Vector2 m_PopUpOne      = new Vector2(0.2f ,0.75f );
        [SerializeField]
        public Vector2 m_PopUpTwo      = new Vector2(0.8f ,0.75f );
        [SerializeField]
        public Vector2 m_StarRoot      = new Vector2(0.125f, 0.32f );
    }

    [SerializeField]
    public float m_SelectionWeight = 100.0f;
    [SerializeField]
    public float m_Duration = 1.0f;
    [SerializeField]
    public Presentation m_Presentation = new Presentation();

    /// <summary>
    /// Prefers the guy held by the SSAnimationPlayer singleton and falls back to a scene search by
    /// name when that singleton is absent.
    /// </summary>
    protected GameObject Guy
    {
        get
        {
            if ( SSAnimationPlayer.Instance != null )
            {
                return SSAnimationPlayer.Instance.GetGuy();
            }

            return GameObject.Find( "DisplayCaseGuy" );
        }
    }

    protected bool m_Active = false;
    protected float m_QuittingTime = 0.0f;

    void Update() {
        if ( m_Active ) {
            UpdateCamera() ;

            // Checked after UpdateCamera, so a shot played at 10 s with m_Duration 1 updates
            // through 11 s and stops on the first frame after it.
            if ( m_QuittingTime < Time.time ) {
                Stop() ;
            }
        }
    }

    public bool IsPlaying() { return m_Active ; }

    protected float RemainingDuration() { return m_QuittingTime - Time.time ; }

    public void Play() {

        // Strips "Locator_" from this object's name and uses the rest as the transition target,
        // e.g. Locator_Front becomes Front.
        StreetStyle.Instance.TransitionCameraTo(gameObject.name.Replace("Locator_", string.Empty), ScoreEffect.transitionTime, Easing.Sinusoidal.easeInOut, false);
        
        m_Active = true ;
        
        m_QuittingTime = Time.time + m_Duration ;
        
        SSGestureManager.SetPresentation( m_Presentation );
        
        SSGestureManager.UpdatePosition() ;
        
        OnPlay() ;
    }

    protected abstract void UpdateCamera() ;
    protected abstract void OnPlay() ;
    
    public abstract void EvaluateCamera( out Vector3 position, out Quaternion rotation ) ;

    public void Stop() { m_Active = false ; }

    protected void OnDestroy() {
        m_Presentation = null ;
    }
}
