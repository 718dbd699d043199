/*
 * A spawned splat whose size and opacity follow two curves over the time since spawn, multiplied
 * by m_Rate; it despawns when either curve reports it has ended. The first SetAlpha moves the
 * renderer, and its first child if there is one, onto private copies of their materials so fading
 * leaves the shared material alone. Update only stores the alpha, and LateUpdate writes it into
 * the copies while keeping each original color's RGB.
 */
using UnityEngine;

public class AirPaintSplat : Spawnable
{
	public TweakableAnimationCurve m_Scale;
	public TweakableAnimationCurve m_Alpha;
	
	public float m_Rate = 1.0f;
	
	float m_RandomScale = 1.0f;
	
	float m_BirthTime;
	
	Material m_OriginalMaterial;
	Material m_Material;
	
	Material m_ChildOriginalMaterial;
	Material m_ChildMaterial;
	
	Transform m_ChildTransform;
	
	Quaternion DEFAULT_ROTATION
	{
		get
		{
			return Quaternion.Euler(90, 0, 0) * Quaternion.Euler(90, 0, 0);
		}
	}
	
	protected override void OnSpawn ()
	{
        base.OnSpawn();
		
        // Starts at zero size until the first Update applies the curve.
        transform.localScale = Vector3.zero;
		
		SetAlpha(1.0f);
		
        m_BirthTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () 
    {
        float deltaTime = Time.time - m_BirthTime;

        deltaTime *= m_Rate;
		
	    // Without both curves the splat keeps its spawn state and never despawns.
	    if ( m_Scale == null || m_Alpha == null) 
			return;
			
	    float scale = m_Scale.m_Curve.Evaluate( deltaTime ) * m_RandomScale;
		
	    float alpha = m_Alpha.m_Curve.Evaluate( deltaTime ) ;

        if ( m_Scale.HasEnded(deltaTime) || m_Alpha.HasEnded(deltaTime))
        {
            Despawn();
        }
        else
        {
            // Y and Z are negated, mirroring the splat on those axes; the child gets the same size
            // without the flip.
            transform.localScale = new Vector3(1f, -1f, -1f) * scale;

            if( m_ChildTransform != null )
                m_ChildTransform.localScale = Vector3.one * scale;
				
		    SetAlpha( alpha );
        }
	}
	
	float m_AlphaValue = 1;
	
	void LateUpdate()
	{
		if ( m_OriginalMaterial != null )
		{
			Color c; 
			
			c = m_OriginalMaterial.color;
			c.a = m_AlphaValue;
			m_Material.color = c;
			
			if ( m_ChildOriginalMaterial != null )
			{
				c = m_ChildOriginalMaterial.color;
				c.a = m_AlphaValue;
				m_ChildMaterial.color = c;
			}
		}
	}
	
	void SetAlpha(float alpha)
	{
		// Copies are made only while m_OriginalMaterial is null, so at most once per instance.
		if (m_OriginalMaterial == null)
		{
			m_OriginalMaterial = renderer.sharedMaterial;
			renderer.sharedMaterial = new Material( renderer.sharedMaterial );
			m_Material = renderer.sharedMaterial;
			
			if (transform.childCount >= 1)
			{
					GameObject child = transform.GetChild(0).gameObject;
					m_ChildOriginalMaterial = child.renderer.sharedMaterial;
					child.renderer.sharedMaterial = new Material( child.renderer.sharedMaterial );
					m_ChildMaterial = child.renderer.sharedMaterial;
					m_ChildTransform = child.transform;
			}
		}
		
		m_AlphaValue = alpha;
	}
}
