using System.Collections.Generic;
using UnityEngine;

public class WPMaterialSwap : MonoBehaviour
{

    private const int PROJECTED_OBJECT_LAYER = 11;

    public Material OutlineMaterial;

    private List<Material> m_OriginalMaterials;

    private List<SkinnedMeshRenderer> m_MeshRenderers = new List<SkinnedMeshRenderer>();

    // Use this for initialization
    void Start()
    {
        FindMeshRendersInLayer(PROJECTED_OBJECT_LAYER);
        // Materials are stored in FindMeshRendersInLayer before the outline is applied. Reversing
        // these calls would record the outline as the original.
        SetMaterials(OutlineMaterial);
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnPreRender()
    {
        // Runs only for the camera on this GameObject. That camera renders the stored materials,
        // and every other camera sees the outline.
        ResetMaterials();
    }

    void OnPostRender()
    {
        SetMaterials(OutlineMaterial);

    }

    /// <summary>
    /// Find all the objects in the scene that are in a perticular layer.
    /// Then for each object store all the materials.
    /// </summary>
    /// <param name="layer">Layer to be searched</param>
    private void FindMeshRendersInLayer(int layer)
    {
        m_MeshRenderers.Clear();
        // Only renderers that are active at Start are collected. Renderers that appear later are
        // never swapped.
        SkinnedMeshRenderer[] skinnedMeshRenderers = FindObjectsOfType(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer[];
        foreach (SkinnedMeshRenderer renderer in skinnedMeshRenderers)
        {
            if (renderer.gameObject.layer == layer)
            {
                m_MeshRenderers.Add(renderer);
            }
        }
        StoreMaterials();
    }

    /// <summary>
    /// Loop though all the existing meshes and swap their material.
    /// </summary>
    /// <param name="material">The new material to be used on the MeshRenderers</param>
    private void SetMaterials(Material material)
    {
        foreach (SkinnedMeshRenderer meshRenderer in m_MeshRenderers)
        {
            meshRenderer.material = material;
        }
    }

    private void StoreMaterials()
    {
        m_OriginalMaterials = new List<Material>();
        foreach (SkinnedMeshRenderer meshRenderer in m_MeshRenderers)
        {
            // Reading .material gives each renderer its own instance.
            m_OriginalMaterials.Add(meshRenderer.material);
        }
    }

    private void ResetMaterials()
    {
        for (int i = 0; i < m_MeshRenderers.Count; i++)
        {
            SkinnedMeshRenderer renderer = m_MeshRenderers[i];
            // Relies on m_OriginalMaterials staying index-aligned with m_MeshRenderers, as
            // StoreMaterials builds it.
            Material material = m_OriginalMaterials[i];
            renderer.material = material;
        }
    }

    protected void OnDestroy()
    {
        OutlineMaterial = null;

        if (m_OriginalMaterials != null)
        {
            for (int i = m_OriginalMaterials.Count - 1; i >= 0; i--)
            {
                m_OriginalMaterials[i] = null; }
            }

        m_OriginalMaterials = null;

        if (m_MeshRenderers != null)
        {
            for (int i = m_MeshRenderers.Count - 1; i >= 0; i--)
            {
                m_MeshRenderers[i] = null; }
            }

        m_MeshRenderers = null;
    }
}
