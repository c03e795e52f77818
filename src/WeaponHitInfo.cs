/*
 * Data for one hit, passed to bullets by WeaponController.Fire, which fills most fields; BodyPart,
 * HitBox, DamageType and the explosion fields keep their defaults there, and WeaponType defaults
 * to NATURAL_POWER.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponHitInfo
{
    public BaseCharacterController Initiator;
    public CharacterGroup DamagerGroup;
    public WeaponType WeaponType = WeaponType.NATURAL_POWER;
    public DamageType DamageType;
    public BodyPart BodyPart;
    public float ImpactForce;
    public Vector3 SrcPoint;
    public Vector3 DestPoint;
    public Vector3 Direction;
    public int Damage;
    public Vector3 ExplosionPosition;
    public float ExplosionRadius;
    public HitBox HitBox;
    public byte NetSlotId;
    public List<EffectOverTimeType> EffectList = new List<EffectOverTimeType>();
    public byte AttackGroup;
}
