/*
 * Sends a car past the player over and over. Each pass lasts a random 10 to 30 seconds and starts
 * half a pass behind the car's scene position, moving along its local rotation, so the car crosses
 * that position halfway through. Each pass also picks a new body colour. Update spins the tires to
 * match the distance covered and plays a zoom and a honk once per pass when the car nears the
 * player along x. Speed and warning time come from the BalconyShot tweak values, and ball
 * collisions are reported through HitCar.
 */
using UnityEngine;

public class Car : MonoBehaviour {

	private const float m_DistanceToPlaySound = 0.3968f;
	
	public Color[] m_Colors = new Color[] {new Color(0.6627451f, 0.011764706f, 0.011764706f),
											 new Color(1, 0.9843137f, 0),
											 new Color(0.37254903f, 0.007843138f, 0.047058824f),
											 new Color(0.03529412f, 0.019607844f, 0.3647059f),
											 new Color(0.92941177f, 0.92941177f, 0.92941177f),
											 new Color(0.023529412f, 0.39215687f, 0.40784314f),
											 new Color(0.10980392f, 0.26666668f, 0.07450981f)};
	public GameObject[] m_Tires = new GameObject[0];
	
	private float m_IterationTime;
    private float m_RepeatTime = 20f;
	private Vector3 m_IterationStartPosition;
	private Vector3 m_StartPosition;
	
	private float m_StartTime;

	private bool m_bCarSoundPlayed;
	private bool m_bHonked;
	
	private BalconyShotVariables _bstweak = null;
	
	private BalconyShotSounds _sounds = null;
	private BallLauncher _player = null;

	/// <summary>
	/// m_CarSpeed is treated as km/h, and 0.2778 converts it to m/s along local -Z.
	/// </summary>
	private Vector3 m_Velocity
	{
		get { 
			if (bstweak == null)
			{
				// there's an assumption here in that the original 'default' speed of 50kph is 13.89 m/s
				return new Vector3(0.0f, 0.0f, -50.0f * 0.2778f);
			}
			return new Vector3(0.0f, 0.0f, -bstweak.m_CarSpeed * 0.2778f);
		}
	}
	
	private Vector3 m_DirectedVelocity
	{
		get { return transform.localRotation * m_Velocity; } 
	}
	
	/// <summary>
	/// Found once through the scene's BalconyShot and then cached. While no BalconyShot exists, it
	/// stays null and is searched for again on each access.
	/// </summary>
	public BalconyShotVariables bstweak
	{
		get {
			if (_bstweak == null)
			{
				BalconyShot bs = GameObject.FindObjectOfType(typeof(BalconyShot)) as BalconyShot;
				if (bs != null)
					_bstweak = bs.tweak;
			}
			return _bstweak; 
		}
	}
	
	public BalconyShotSounds sounds
	{
		get {
			if (_sounds == null)
			{
				BalconyShot bs = GameObject.FindObjectOfType(typeof(BalconyShot)) as BalconyShot;
				if (bs != null)
					_sounds = bs.sound;
			}
			return _sounds; 
		}
	}

	public BallLauncher player
	{
		get {
			if (_player == null)
			{
				BallLauncher bl = GameObject.FindObjectOfType(typeof(BallLauncher)) as BallLauncher;
				if (bl != null)
					_player = bl;
			}
			return _player;
		}
	}

	// Use this for initialization
	void Start () {
		m_StartPosition = transform.localPosition;
		ResetTime();
	}
	
	void ResetTime()
	{
		m_IterationTime = Random.Range(0.5f,1.5f) * m_RepeatTime;
		m_StartTime = Time.time;
		// Example: a 20 s pass at 13.89 m/s starts 138.9 units back along the path and crosses
		// m_StartPosition at 10 s.
		m_IterationStartPosition = m_StartPosition + -0.5f * m_IterationTime * m_DirectedVelocity;
		transform.localPosition = m_IterationStartPosition;
		
		//Get a random color
		float randRange = Random.Range(0.0f, m_Colors.Length - 1 + 0.99f);
		// Truncating a float drawn up to Length - 1 + 0.99 reaches every index from 0 to Length -
		// 1; with 7 colours, 0 to 6.99 gives 0 to 6.
		Color colorToUse = m_Colors[(int)randRange];
		
		//Desaturate that color
		colorToUse = Utility.Desaturate(colorToUse, 0.2f);
		
		//set the kit to the color.
		renderer.materials[1].SetColor("_Colour", colorToUse);
	}
	
	// Update is called every frame
	void Update () {
		float deltaTime = Time.time - m_StartTime;
		
		//Rotate the wheels
		float vel = m_Velocity.magnitude;
		float distance = Time.deltaTime * vel;
		
		foreach(GameObject wheel in m_Tires)
		{
			Renderer r = wheel.renderer;
			if(r != null)
			{
				// The renderer's z extent is taken as the tire diameter. Example: at 13.89 m/s and
				// a 0.02 s frame the car covers about 0.28 units, which turns a 0.6-wide tire
				// (circumference about 1.88) by about -53 degrees.
				float tireCircumference = r.bounds.size.z * Mathf.PI;
				float degrees = distance / tireCircumference * -360.0f;
				wheel.transform.localRotation = wheel.transform.localRotation * Quaternion.Euler(degrees, 0.0f, 0.0f);
			}
		}
		//End rotate the tires
		
		if (deltaTime > m_IterationTime)
		{
			// A finished pass restarts with a new length and colour, and both sounds are re-armed.
			ResetTime();
			m_bCarSoundPlayed = false;
            m_bHonked = false;
		}
		else
		{
			// Position is recomputed from elapsed time rather than added up frame by frame, so
			// frame timing cannot make the car drift.
			transform.localPosition = m_IterationStartPosition + deltaTime * m_DirectedVelocity;
			
			//Play the sound as the car comes past us
			if (!m_bCarSoundPlayed && player !=null && bstweak != null)
			{
				float distanceToPlayer = Mathf.Abs(player.transform.position.x - transform.position.x);
				// The trigger distance grows with speed; at 50 km/h it is 0.3968 * 50 = 19.84
				// units along x.
				float distanceToSound = m_DistanceToPlaySound * bstweak.m_CarSpeed; //speed varies
				if (distanceToPlayer <= distanceToSound && sounds != null)
				{
					sounds.Play("CarZoom");
					m_bCarSoundPlayed = true;
				}
			}
			
			if(!m_bHonked && player != null && bstweak != null)
			{
				float distanceToPlayer = Mathf.Abs(player.transform.position.x - transform.position.x);
				// The honk distance is the warning time times the speed in m/s; for example, 2 s
				// at 50 km/h gives about 27.8 units.
				float distanceToWarn = bstweak.m_CarWarningTime * bstweak.m_CarSpeed * 0.2778f; //speed varies
				if(distanceToPlayer <= distanceToWarn && sounds != null)
				{
					sounds.Play("CarHonk");
					m_bHonked = true;
				}
			}
		}
	}
	
	void OnCollisionEnter(Collision info)
	{
		if (info.collider != null && info.collider.gameObject != null)
		{
			SoccerBall ball = info.collider.gameObject.GetComponent<SoccerBall>();
			if (ball != null)
			{
				ball.HitCar ();
			}
		}
	}

    protected void OnDestroy()
    {
        m_Colors = null;
        m_Tires = null;
        _bstweak = null;
        _sounds = null;
        _player = null;
    }
}
