/*
 * Links a scene object to its BSEnvironmentStatsAsset and drops the reference on destroy.
 */
using UnityEngine;

public class BSEnvironmentStats : MonoBehaviour
{
    public BSEnvironmentStatsAsset m_Asset;

    protected void OnDestroy()
    {
        m_Asset = null;
    }
}
