using System;
using UnityEngine;

/// <summary>
/// Settings of an effect over time: TicksCount ticks of Power each, TickDuration seconds apart.
/// For POWERUP_ATTACK and POWERUP_PROTECTION, Power is added to the damage or protection factor
/// for the whole duration instead.
/// </summary>
[Serializable]
public class EffectOverTimeType
{
    public DamageType EffectType;
    public float Power;
    public float TickDuration;
    public int TicksCount;
    public GameObject Particles;
    public bool Visible;
}
