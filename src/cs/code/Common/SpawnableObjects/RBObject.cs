using System;
using UnityEngine;

// this is the default spawnable prefab for all other prefabs to derive from
// in each Start or OnSpawn of the derivative, if any component (particle, box collider, etc) must be
// reset to null values so restoration from the pool can occur. this is common courtesy.

public class RBObject : Spawnable
{
    /// <summary>
    /// These are layer masks, not layer indices: 1 selects layer 0, and 1 &lt;&lt; 30 selects layer
    /// 30.
    /// </summary>
    protected const int DEFAULT_LAYER = 1;
    protected const int STATIC_COLLISION_LAYER = 1 << 30;

    protected float m_TimeBorn;
    bool m_ListenToInput;
    bool m_LastTouchValid;
    bool m_LastTouchState;
    private float m_GravityMultiplier = 1.0f;

    Vector2 m_LastTouchPos = Vector2.zero;

    private struct DelayedMessage
    {
        public string message;
        public float time;
    }

    int m_DelayedMessagesCount = 0;

    DelayedMessage[] m_DelayedMessages = new DelayedMessage[5]; // you should only have maybe 2-3

    // returns the time window of the weapon operation in frames
    // should be overridden by derivatives if the logic owner needs more time
    // to batch touches that you want as one
    protected virtual int TouchCompensation { get { return 0; } }
    private int _touchCompensationCount = -1;

    // common sugar
    private Transform _transform;
    public Transform transform
    {
        get
        {
            if ( _transform == null )
            {
                _transform = base.transform;
            }
            return _transform;
        }
    }

    // common sugar
    private Collider _collider;
    public Collider collider
    {
        get
        {
            if ( _collider == null )
            {
                _collider = base.collider;
            }
            return _collider;
        }
    }
    
    // common sugar
    private Rigidbody _rigidbody;
    public Rigidbody rigidbody
    {
        get
        {
            if ( _rigidbody == null )
            {
                _rigidbody = base.rigidbody;
            }
            return _rigidbody;
        }
    }
    
    // common sugar
    private GameObject _gameObject;
    public GameObject gameObject
    {
        get
        {
            if ( _gameObject == null )
            {
                _gameObject = base.gameObject;
            }
            return _gameObject;
        }
    }

    // common sugar
    private TrailRenderer _trailRenderer;
    public TrailRenderer trailRenderer
    {
        get
        {
            if ( _trailRenderer == null )
            {
                _trailRenderer = base.GetComponent<TrailRenderer>();
            }
            return _trailRenderer;
        } 
    }

    // common sugar
    private FabTrail _fabTrail;
    public FabTrail fabTrail
    {
        get
        {
            if ( _fabTrail == null )
            {
                _fabTrail = base.GetComponent<FabTrail>();
            }
            return _fabTrail;
        }
    }

    // common sugar
    private GameObject _child;
    public GameObject child
    {
        get
        {
            if ( _child == null )
            {
                // This throws if the object has no children.
                _child = transform.GetChild( 0 ).gameObject;
            }
            return _child;
        }
    }

    // common sugar
    private GameObject _grandchild;
    public GameObject grandchild
    {
        get
        {
            if ( _grandchild == null )
            {
                _grandchild = transform.GetChild( 0 ).GetChild( 0 ).gameObject;
            }
            return _grandchild;
        }
    }

    private GameBase _game;
    public GameBase game
    {
        get
        {
            if ( _game == null )
            {
                // The game that owns the spawn manager comes first; a scene-wide search is the
                // fallback and runs only while nothing has been found.
                if ( m_MySpawnManager != null )
                {
                    _game = m_MySpawnManager.gameObject.GetComponent<GameBase>();
                }
                if ( _game == null )
                {
                    _game = FindObjectOfType( typeof( GameBase ) ) as GameBase;
                }
            }
            return _game;
        }
    }

    // common sugar, return the game cast as balconyshot
    public BalconyShot balconyShot
    {
        get
        {
            return game as BalconyShot;
        }
    }
    
    // common sugar, return the game's tweak as balconyshot
    private BalconyShotVariables _bstweak;
    public BalconyShotVariables bstweak
    {
        get
        {
            if ( _bstweak == null )
            {
                // This throws if the game is not a BalconyShot.
                _bstweak = this.balconyShot.tweak;
            }
            return _bstweak;
        }
    }
    
    // common sugar, return the game's sound as balconyshot
    private BalconyShotSounds _bssound;
    public BalconyShotSounds bssound
    {
        get
        {
            if ( _bssound == null )
            {
                _bssound = this.balconyShot.sound;
            }
            return _bssound;
        }
    }

    // common sugar
    private SpawnManager _spawnPool;
    public SpawnManager spawnPool
    {
        get
        {
            if ( _spawnPool == null )
            {
                _spawnPool = game.spawnPool;
            }
            return _spawnPool;
        }
    }

    public float age
    {
        // Seconds since the last OnSpawn.
        get { return time - m_TimeBorn; }
    }
    
    public float time
    {
        get { return Time.time; }
    }

    public float gravityMultiplier
    {
        get {
            return m_GravityMultiplier;
        }
        set {
            m_GravityMultiplier = value;
        }
    }

    public string Translate( string text )
    {
        return game.Translate( text );
    }

    // a generic function that calls a message at a later time
    public void SetTimer( string message, float delay )
    {
        DelayedMessage msg;
        msg.message = message;
        msg.time = time + delay;
        // Only five messages can be pending, and a sixth throws an IndexOutOfRangeException, so
        // long timer chains must be split up or cleared.
        m_DelayedMessages[ m_DelayedMessagesCount++ ] = msg;
    }

    public void RemoveDelayedMessages()
    {
        m_DelayedMessagesCount = 0;
    }

    protected void ListenToInput()
    {
        m_ListenToInput = true;
    }

    protected bool RayCastFromCamera( Vector2 screenPos, out GameObject obj, out Vector3 pos )
    {
        Ray ray = Camera.main.ScreenPointToRay( screenPos );

        RaycastHit hitInfo;
        if ( Physics.Raycast( ray, out hitInfo, Mathf.Infinity, STATIC_COLLISION_LAYER | DEFAULT_LAYER ) )
        {
            obj = hitInfo.collider.gameObject;
            pos = hitInfo.point;
            return true;
        }
        obj = null;
        pos = Vector3.zero;
        return false;
    }

    protected bool RayCastFromCameraToZPlane( Vector2 screenPos, float zPos, out Vector3 pos )
    {
        Ray ray = Camera.main.ScreenPointToRay( screenPos );
    	
    	return RayCastFromCameraToZPlane( ray, zPos, out pos );
    }
    
    protected bool RayCastFromCameraToZPlane( Ray ray, float zPos, out Vector3 pos )
    {
        // rayorigin.z + distance * raydir.z = HIT.z
        // distance = (HIT.z - rayorigin.z) / raydir.z
        // HIT = rayOrigin + distance * rayDir
        if ( ray.direction.z == 0.0f )
        {
            pos = Vector3.zero;
            return false;
        }
    	
        // The distance may be negative when the plane is behind the ray origin, and the call still
        // returns true. For example, an origin z of -10, a direction z of 0.5 and a zPos of 0 give
        // a distance of 20.
        float distance = ( zPos - ray.origin.z ) / ray.direction.z;
    	
        pos = ray.origin + distance * ray.direction;
        return true;
    }

    // called from Start
    // restore all pooled data here, necessary in all derivatives due to it amalgamating with the
    // derived Start funciton
    // **If some class is derived from this and has it's
    // own start, make sure whe have ^that being overridden
    // that way we dont' null anything making use of Start a bit silly!
    protected virtual void OnStart()
    { }

    // called from OnSpawn
    // restore all pooled data here
    // Always call parent class first
    // CAREFUL WHAT YOU USE IT FOR - IT IS CALLED FROM START TOO!
    protected override void OnSpawn()
    {
        m_TimeBorn = time;
        m_LastTouchValid = false;
        m_GravityMultiplier = 1.0f;

        // Timers queued in a previous pooled life must not fire after respawn.
        m_DelayedMessagesCount = 0;

        m_ListenToInput = false;
    }

    protected virtual void OnUpdate()
    { }

    protected virtual void OnTouchStart( Vector2 screenPos )
    { }

    protected virtual void OnTouchEnd( Vector2 screenPos )
    { }

    protected virtual void OnTouchDrag( Vector2 screenPos )
    { }

    public virtual void RegisterHit( SoccerBall ball )
    { }

    private void Start()
    {
        OnStart();
    }

    private void Update()
    {
        // Input callbacks run before OnUpdate, and timer messages run after it.
        if ( m_ListenToInput )
        {
            UpdateInput();
        }

        OnUpdate();

        UpdateDelayedMessages();
    }

    bool _useGravity = true;

    /// <summary>
    /// Each call adds one step of scaled gravity, so call it once per FixedUpdate. It switches off
    /// built-in gravity while the multiplier is not 1 and switches it back on once it returns to 1.
    /// </summary>
    protected void FixedUpdateModifiedGravity() {

        if ( rigidbody != null ) {
            if ( m_GravityMultiplier != 1f ) {
                // This tracks only what this method last set, not the rigidbody's current flag.
                if ( _useGravity ) {
                    rigidbody.useGravity = false;
                    _useGravity = false;
                }

                rigidbody.AddForce( Physics.gravity * m_GravityMultiplier, ForceMode.Acceleration );

            } else if ( !_useGravity ) {
                rigidbody.useGravity = true;
                _useGravity = true;
            }
        }
    }

    // this still calls destroy on overridden descendants
    protected override void OnDestroy()
    {
        // strip the materials, this is important because renderers are pooled, also some oder objects.
        if ( _child != null )
        {
            nullifyRendererMaterials( _child );

            GameObject.Destroy( _child );
            _child = null;
        }

        base.OnDestroy();
    }

    protected static int cube( int i ) { return i * i * i; }

    protected int d4 { get { return RandomInt( 1, 4 ); } }
    protected int d6 { get { return RandomInt( 1, 6 ); } }
    protected int d8 { get { return RandomInt( 1, 8 ); } }
    protected int d10 { get { return RandomInt( 1, 10 ); } }
    protected int d12 { get { return RandomInt( 1, 12 ); } }
    protected int d20 { get { return RandomInt( 1, 20 ); } }
    protected int d100 { get { return RandomInt( 1, 100 ); } }

    public static int RandomInt( int min, int max )
    {
        // The float range is cut down to an int, so each value from min to max inclusive gets an
        // equal share. For example, (1, 6) samples [1, 6.99) and gives 1 to 6. Because the cut
        // rounds toward zero, this holds only when min is not negative.
        return (int)UnityEngine.Random.Range( min, max + 0.99f );
    }

    public void SendMessage( string message )
    {
        // only if the object is active should we be sending this message,
        // otherwise we call inefficent dead code like UnityEngine.ColliderProxy.OnCollisionEnter 
        if ( gameObject.active)
        {
            gameObject.SendMessage( message );
        }
    }

    private void UpdateDelayedMessages()
    {
        float 
            t = time;

        // At most one message fires per frame, and only once its time is strictly earlier than
        // now, so even a zero delay waits at least one frame.
        for ( int i = 0; i < m_DelayedMessagesCount; ++i )
        {
            if ( m_DelayedMessages[ i ].time < t )
            {
                SendMessage( m_DelayedMessages[ i ].message );

                // The handler may have called RemoveDelayedMessages, which drops the count to
                // zero; then nothing is left to shift out.
                if ( i < m_DelayedMessagesCount )
                {
                    --m_DelayedMessagesCount;

                    // Shifting keeps pending messages packed at the front in the order they were
                    // queued.
                    for ( int j = i; j < m_DelayedMessagesCount; ++j )
                    {
                        m_DelayedMessages[ j ] = m_DelayedMessages[ j + 1 ];
                    }
                }

                return; // can only handle a single message per frame
            }
        }
    }

    protected virtual bool TouchInputEnabled()
    {
        return InputManager.isTouchEnabled;
    }

    protected Vector2 lastTouchPos { get { return m_LastTouchPos; } }

    protected bool touchDown { get { return m_LastTouchState; } }

    private void UpdateInput()
    {
        bool 
            touchStarted = false;

        Vector2 
            touchPos = Vector2.zero;

        m_LastTouchState = false;

        // The window starts at TouchCompensation on each single-touch frame and counts down here
        // before it is checked. With 0, a lost touch ends on the next frame. With 2, the last
        // position is held for two more frames.
        if ( _touchCompensationCount >= 0 )
        {
            _touchCompensationCount--;
        }

        if ( TouchInputEnabled() )
        {
            if ( Input.GetMouseButton( 0 ) )
            {
                touchStarted = true;
                touchPos = Input.mousePosition;
            }

            // A single touch overrides the mouse. Two or more touches count as no touch unless the
            // mouse is held.
            if ( InputManager.touchCount() == 1 )
            {
                Touch sTouch = InputManager.getTouch( 0 );
                touchStarted = true;
                touchPos = sTouch.position;
                // Only a real touch re-arms the window; mouse input never does.
                _touchCompensationCount = TouchCompensation;
            }

            if ( !touchStarted && m_LastTouchValid && _touchCompensationCount >= 0 )
            {
                touchStarted = true;
                touchPos = m_LastTouchPos;
            }

            m_LastTouchState = touchStarted;

            if ( !m_LastTouchValid )
            {
                if ( touchStarted )
                {
                    OnTouchStart( touchPos );
                }
            }
            else if ( !touchStarted )
            {
                // This frame's position is zero, so the end is reported at the last known
                // position.
                OnTouchEnd( m_LastTouchPos );
            }
            else
            {
                OnTouchDrag( touchPos );
            }
        }

        // When touch input is disabled, this clears the touch without sending OnTouchEnd.
        m_LastTouchValid = touchStarted;
        m_LastTouchPos = touchPos;
    }
}
