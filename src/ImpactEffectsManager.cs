using System;
using UnityEngine;

/// <summary>
/// Bullet impact effect per surface tag (mat_Concrete, mat_Flesh, ...), with a default for other
/// surfaces.
/// </summary>
[Serializable]
public class ImpactEffectsManager
{
    [Serializable]
    public class ImpactEffect
    {
        public string Tag;
        public GameObject Prefab;
    }

    public ImpactEffect[] Impacts = new ImpactEffect[0];
    public GameObject DefaultImpact;

    public GameObject GetImpactPrefabByGameObject(GameObject hit)
    {
        foreach (var impact in Impacts)
        {
            if (hit.tag == impact.Tag)
            {
                return impact.Prefab;
            }
        }
        return DefaultImpact;
    }
}
