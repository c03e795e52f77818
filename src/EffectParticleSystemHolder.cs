using UnityEngine;

/// <summary>
/// Caches the particle systems of a pooled effect so their emission can be switched per spawn.
/// </summary>
public class EffectParticleSystemHolder : MonoBehaviour
{
    public ParticleSystem[] ParticleComponents;

    void Awake()
    {
        ParticleComponents = GetComponentsInChildren<ParticleSystem>(true);
    }
}
