/*
 * Adds an extension method that sets a particle system's emission rate over time through its
 * emission module.
 */
using UnityEngine;

namespace ParticleSystemExtension
{
    public static class ParticleSystemEmission
    {
        public static void SetEmissionRate(this ParticleSystem particleSystem, float rate)
        {
            var emission = particleSystem.emission;
            emission.rateOverTime = rate;
        }
    }
}
