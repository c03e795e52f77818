/*
 * Asset of tuning for a destructible object: hit points and health mode, explosion radius and
 * damage, plus the particle, sound, damaged-prefab and over-time effects it uses.
 */
using System;
using System.Collections.Generic;
using Vexe.Runtime.Extensions;
using UnityEngine;

[Serializable]
public class DestructibleObjSettings : ScriptableObject
{
    /// <summary>
    /// As a const, this value is compiled into every caller that references it.
    /// </summary>
    public const int ADAPTIVE_TICK_HEALTH = 50;

    public int Hp = 30;
    public DestructibleObjHealthMode HealthMode = DestructibleObjHealthMode.ADAPTIVE_TICK;

    public bool IsExploBurrel = false;

    /// <summary>
    /// Range only limits the inspector slider to 0–20; code can still assign values outside it.
    /// </summary>
    [Tooltip("Set zero value to prevent explosion effects (cam-shake etc.)")]
    [Range(0, 20)]
    public float ExplosionRadius;

    [Tooltip("Set zero value to prevent explosion effects (cam-shake etc.)")]
    public int Damage = 100;

    public GameObject ParticleSystem;
    public Vector3 ParticleSystemOffset;
    public AudioClip AudioClip;
    public GameObject DamagedPrefab;
    public Vector3 DamagedPrefabOffset; // in world coordinates
    public float DamagedPrefabAngleYOffset; // directed to direction of damage
    public float ImpulseToDamagedPrefab;
    public List<EffectOverTimeType> EffectsOverTime;
}
