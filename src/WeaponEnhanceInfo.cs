/*
 * Per-level increments, set in the inspector, for a weapon's damage, accuracy, fire interval and
 * reload time; the tooltips note that the time values are usually negative.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponEnhanceInfo
{
    [Tooltip("Pure damage points per enhance level")]
    public int DamagePerEhnance;

    [Tooltip("Additional amount of accuracy. Result (sum) value will be used as multiplier.")]
    public float AccuracyPerEhnance;

    [Tooltip("Time interval in seconds between bullet emission. Generally negative.")]
    public float FireRatePerEhnance;

    [Tooltip("Time in seconds. Generally negative.")]
    public float ReloadTimePerEhnance;
}
