/*
 * On start, sets a mipmap bias of -1.5 on the main textures of shared materials on this object's
 * and its children's renderers, favouring sharper mip levels.
 */
using UnityEngine;

public class AdjustMipmapBias : MonoBehaviour
{
	private float m_Bias = -1.5f;

	private void Start()
	{
		Renderer[] components = transform.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in components)
		{
			foreach (Material m in r.sharedMaterials)
			{
				if (m.mainTexture != null)
					m.mainTexture.mipMapBias = m_Bias;
			}
		}
	}
}
