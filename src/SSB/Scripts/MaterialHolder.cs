/*
 * Holds one material reference and clears it when the component is destroyed.
 */
using UnityEngine;

public class MaterialHolder : MonoBehaviour 
{
    public Material m_Material = null;

    protected void OnDestroy()
    {
        m_Material = null;
    }
}
