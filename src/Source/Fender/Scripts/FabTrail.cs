/*
 * Controls a trail and a camera-facing glow made of two quads. Init runs at Start, or earlier on
 * the first SetMaterial or EnableTrail call. It fetches the renderers and gives the filter a new
 * two-submesh mesh. Each LateUpdate rebuilds both quads in the camera's view plane, spinning in
 * opposite directions with sizes pulsing 180 degrees apart.
 */
using UnityEngine;

public class FabTrail : MonoBehaviour {
	
	private TrailRenderer trail;
	
	private MeshRenderer meshRenderer;
	
	private MeshFilter filter;
	
	private bool m_TrailEnabled = false;
	
	private bool m_Init = false;
	
	public Material[] m_HaloMaterial = new Material[0];
	public Material[] m_TrailMaterial = new Material[0];
	
	float m_QuadSize = 0.43f;
	float m_RotationFactor = 0.2f;
	float m_ScaleFactor = 3.0f;
	float m_ScaleAmount = 0.012f;
	
	// re-use for mesh gen
	int[] indices = new int[4];
	Vector3[] verts = new Vector3[8];
	Vector2[] uvs = new Vector2[8];
	
	void Start()
	{
		Init();
	}
	
	/// <summary>
	/// Guarded so the public setters work even when called before Start.
	/// </summary>
	void Init()
	{
		if (m_Init) {
			return;
		}
		
		m_Init = true;
		
		trail = GetComponent<TrailRenderer>();
		
		// Create a quad mesh for the glow
		filter = GetComponent<MeshFilter>();
		
		filter.sharedMesh = new Mesh();
		filter.sharedMesh.subMeshCount = 2;
		
		meshRenderer = GetComponent<MeshRenderer>();
		
		SetMaterial(0);
		// Reapplies the stored enable state to the freshly fetched renderers.
		EnableTrail(m_TrailEnabled);
	}

	// Update is called once per frame
	void LateUpdate () {
		
		// calculate scale and rotation
		float pulseFactorA = Mathf.Sin(Time.time * m_RotationFactor);
		float pulseFactorB = Mathf.Cos(Time.time * m_RotationFactor);
		// scale amount 
		float scalePulseFactor = Mathf.Sin(Time.time * m_ScaleFactor) * m_ScaleAmount;
		
		Mesh mesh = filter.sharedMesh;
		for (int i = 0; i < 2; i++) {
		
			// Three viewport corners at depth 100 give the screen plane's axes, which are then
			// moved into local space.
			Vector3 v0 = Camera.main.ViewportToWorldPoint(new Vector3(0f, 1f, 100f));
			Vector3 v1 = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0f, 100f));
			Vector3 v2 = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 100f));

			v0 = transform.InverseTransformPoint(v0);
			v1 = transform.InverseTransformPoint(v1);
			v2 = transform.InverseTransformPoint(v2);
			
			// calculate quad axis
			Vector3 v3 = Vector3.Normalize(v0 - v2);
			Vector3 v4 = Vector3.Normalize(v1 - v2);

			// Rotates those axes by Time.time*0.2 radians.
			Vector3 v5 = v3 * pulseFactorB + v4 * pulseFactorA;
			Vector3 v6 = v4 * pulseFactorB - v3 * pulseFactorA;
			
			mesh = Utility.MakeCenteredMesh(mesh, i, m_QuadSize + scalePulseFactor, v5, v6, indices, verts, uvs);
			
			// The second quad uses the negated angle, so it spins the other way.
			pulseFactorA = Mathf.Sin(Time.time * m_RotationFactor * -1.0f);
			pulseFactorB = Mathf.Cos(Time.time * m_RotationFactor * -1.0f);
			
			// Just make it pulse 180 degrees out of phase.  Hacky, but way less costly if we want to pulse with a quad span.
			scalePulseFactor = -scalePulseFactor;
			
		}
		filter.sharedMesh = mesh;
	}
	
	public void SetMaterial(int index)
	{
		Init();
		
		// Both submeshes get the same halo material; index must be valid in both arrays.
		meshRenderer.materials = new Material[] { m_HaloMaterial[index], m_HaloMaterial[index] };
		trail.sharedMaterial = m_TrailMaterial[index];
	}
	
	public void EnableTrail(bool enable)
	{
		Init();
		
		// Stored so a later Init applies the same state.
		m_TrailEnabled = enable;
		
		meshRenderer.enabled = enable;
		trail.enabled = enable;
	}
	
	protected void OnDestroy()
	{
		m_HaloMaterial = null;
		m_TrailMaterial = null;
		trail = null;
		meshRenderer = null;
		filter = null;
		indices = null;
		verts = null;
		uvs = null;
	}
}
