/*
 * Serializable tuning data for AI characters: AimParams holds aiming, seeking and burst timings,
 * and AIProbabilityVector holds chances and health thresholds that AICharacterController and
 * AIRuntimeStates compare against Random.value or health.
 */
using System;

using UnityEngine;

[Serializable]
public class AimParams
{
    public float DirtyAimBaseTime = 0.4f;
    public float DirtyAimRandomTime = 0.4f;
    public float AccurateAimBaseTime = 1f;
    public float AccurateAimRandomTime = 2f;
    public float SeekTime = 3;
    public float FindTargetNextTryTime = 2;
    public float BurstFireBaseTime = 1;
    public float BurstFireRandomTime = 1;
}

[Serializable]
public class AIProbabilityVector
{
    /// <summary>
    /// Fraction of max HP; at 0 the health panic check passes only for negative HP.
    /// </summary>
    [Range(0, 1)]
    public float CriticalHP = 0f;

    [Range(0, 1)]
    public float ToUseItem = 0f;

    [Range(0, 1)]
    public float ToCover = 0.5f;

    [Range(0, 1)]
    public float RunAttackOnReload = 0f;

    [Range(0, 1)]
    public float PanicByShot = 0.05f;

    [Range(0, 1)]
    public float PanicByHealth = 0.5f;

    [Range(0, 1)]
    public float ChangeCoverOnReload = 0.05f;

    [Range(0, 1)]
    public float CallMedicByHealthFactor = 0.7f;

    /// <summary>
    /// Minimum Time.time gap between medic calls.
    /// </summary>
    [Range(0, 100)]
    public float CallMedicDelay = 15f;
}
