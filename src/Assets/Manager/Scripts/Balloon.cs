/*
 * A floating balloon target. It spawns small and inflates, rises under reversed gravity that flips
 * near a terminal climb speed, and gets random sideways wind pushes. A ball collision scores a
 * special hit and pops it. Otherwise it despawns after m_Lifetime with a pop tinted to its color,
 * and m_PopFXTriggered keeps it to one pop per spawn.
 */
using UnityEngine;

public class Balloon : Targetable
{
	public Color[] m_Color = new Color[] { Color.red, Color.yellow, Color.blue, Color.green, };
	private Color m_MyColor = Color.white;
	
	public float m_Lifetime = 10f; // despawn after X seconds
	
	bool m_Inflating = false;
	
	float m_TerminalVelocity = 0.25f;
	float m_InverseGravity = 0.1f;
	
	float m_Scale = 1f;
	int m_WindCounter = -1;
	
	const float m_InflationTime = 0.8f;
	const float m_MaxWind = 0.15f;
	
	bool m_PopFXTriggered = false;
	/// <summary>
	/// Set once the material has been copied, so each balloon can be tinted without changing others
	/// that share the original.
	/// </summary>
	bool m_MaterialDuped;
	
	void DupeMaterial()
	{
		if (!m_MaterialDuped) {
			DuplicateMaterial(child.renderer);
			m_MaterialDuped = true;
		}
	}
	
	protected override void OnStart()
	{
		base.OnStart();
		DupeMaterial();
	}
	
	public void DuplicateMaterial(Renderer r)
	{
		if (r == null) {
			return;
		}
		
		r.sharedMaterial = new Material(r.sharedMaterial);
	}
	
	public void SetColor(Color c)
	{
		m_MyColor = c;
		Renderer r = child.renderer;
		if (r == null) {
			return;
		}
		DupeMaterial();
		r.sharedMaterial.SetColor("_Colour", c);
	}
	
	protected override void OnSpawn()
	{
		base.OnSpawn();
		
		// A negative multiplier makes the balloon rise.
		gravityMultiplier = -m_InverseGravity;
		
		transform.localScale = Vector3.one * 0.1f;
		
		m_Inflating = true;
		
		m_Scale = 1f;
		
		// Picks a random entry from m_Color and tints the duplicated material.
		SetColor(m_Color.RandomNonNullElement<Color>());
		
		rigidbody.velocity = Vector3.zero;
		
		m_PopFXTriggered = false;
	}
	
	protected override void OnDespawn()
	{
		base.OnDespawn();
		
		// Skipped when Pop already played its own effect.
		if( !m_PopFXTriggered )
		{
			bssound.Play( "BalloonPop" );
			Spawnable newPopFX = spawnPool.Fetch( "BalloonPopNormal", transform );
			if( newPopFX.particleSystem != null )
			{
				newPopFX.particleSystem.startColor = m_MyColor;
			}
			m_PopFXTriggered = true;
		}
	}
	
	public void SetScale(float scale)
	{
		m_Scale = scale;
	}
	
	void FixedUpdate()
	{
		FixedUpdateModifiedGravity();
		
		m_WindCounter--;
		if (m_WindCounter < 0) {
			m_WindCounter = d6 + d6; // force rates between every 2 - 12 frames
			// A random velocity change of up to ±0.15 on x and z, with no vertical part.
			rigidbody.AddForce(new Vector3(Random.Range(-m_MaxWind, m_MaxWind), 0f, Random.Range(-m_MaxWind, m_MaxWind)), ForceMode.VelocityChange);
		}
	}
	
	void OnCollisionEnter(Collision info)
	{
		if (info.collider.gameObject != null) {
			SoccerBall ball = info.collider.gameObject.GetComponent<SoccerBall>();
		
			if (ball != null) {
				RegisterHit(ball);
			}
		}
	}
	
	public override void RegisterHit(SoccerBall ball)
	{
		// Ignores hits on an inactive balloon.
		if( !gameObject.active ) { return; } 
		ball.SetUseful();
		balconyShot.OnSpecialHit( BalconyShot.SpecialType.Balloon, ball, transform.position );
		Pop();
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// handle inflation
		if (m_Inflating) {
			// Scale grows from 0.1 to 1 over 0.8 s; for example, age 0.4 gives 0.1 + 0.9*0.5 =
			// 0.55, and it is clamped at 1.
			float inflation = 0.1f + 0.9f * (age / m_InflationTime);
			
			if (inflation >= 1f) {
				inflation = 1f;
				
				m_Inflating = false;
			}
			
			transform.localScale = Vector3.one * inflation * m_Scale;
		}
		
		// Above 0.25 upward speed gravity turns downward, and below it turns back to lift, so the
		// climb speed hovers near 0.25.
		if (rigidbody.velocity.y > m_TerminalVelocity) {
			if (gravityMultiplier < 0f) {
				gravityMultiplier = m_InverseGravity;
			}
		} else {
			if (gravityMultiplier >= 0f) {
				gravityMultiplier = -m_InverseGravity;
			}
		}
		
		if (age > m_Lifetime) {
			Despawn();
		}
	}
	
	void Pop()
	{
		bssound.Play( "BalloonPop" );
		spawnPool.Fetch( "BalloonPop", transform );
		m_PopFXTriggered = true;
		Despawn();
	}
}
