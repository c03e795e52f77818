/*
 * Applies area damage for explosions. SimpleExplosion raises an explosion game event, plays
 * decorative effects and scales grenade and rocket damage by the attacker's level. It then finds
 * hitboxes inside a sphere and passes each distinct owning character or destructible object once
 * to MakeExplosionDamage. That method applies any over-time effects through the owner's
 * EffectOverTimeManager, then gives one explosion hit to the HitBox on the owner's own object.
 * DecorExplosion handles only sound and a pooled particle system and can also be called on its
 * own.
 */
using UnityEngine;

public static class Explosions
{
    public static void MakeExplosionDamage(GameObject gameObj, Vector3 position, float radius, int damage, int layerMask, BaseCharacterController initiator,CharacterGroup relationGroup, WeaponType weaponType, EffectOverTimeType[] Effects = null)
    {
        if (gameObj != null)
        {
            if (Effects != null)
            {
                // Searched on the object and its parents; an object without a manager gets no
                // effects but can still take the direct hit below.
                EffectOverTimeManager effectOverTimeManager = gameObj.GetComponentInParent<EffectOverTimeManager>();
                if (effectOverTimeManager)
                {
                    foreach (EffectOverTimeType Effect in Effects)
                    {
                        if (effectOverTimeManager.IsDamageTypeApplicable(Effect.EffectType))
                        {
                            // Effects are applied as NATURAL_POWER whatever weaponType the
                            // explosion carries, and each returned effect then also receives the
                            // explosion damage.
                            var effect = effectOverTimeManager.ApplyEffectOverTime(Effect, WeaponType.NATURAL_POWER, initiator);

                            //Если эффект начал действовать первый раз, то можно применить повреждения
                            effect.ApplyWeaponDamage(damage);
                        }
                    }
                }
            }

            // The HitBox is looked up on gameObj itself, not on its children; SimpleExplosion
            // passes the owner's object, so only an owner that carries its own HitBox takes this
            // hit.
            HitBox hitBox = gameObj.GetComponent<HitBox>();
            if (hitBox)
            {
				// DestPoint is the hitbox's own position, and the explosion centre and radius are
				// passed along with the hit for the receiver to use.
				hitBox.GetDamage(new WeaponHitInfo()
				{
					Damage = damage,
					WeaponType = weaponType,
					DamageType = DamageType.EXPLOSION,
					ExplosionPosition = position,
					ExplosionRadius = radius,
                    Initiator = initiator,
					DamagerGroup = relationGroup,
					DestPoint = hitBox.transform.position
				});
            }
        }
    }

	// Взрыв с уроном, декоративные эфекты, звук.
    public static void SimpleExplosion(Vector3 position, float radius, int damage, int layerMask,
                                       GameObject particleSystem, AudioClip audioClip, BaseCharacterController initiator, CharacterGroup relationGroup, WeaponType weaponType, EffectOverTimeType[] effects = null)
    {

        // The event is raised here once, so DecorExplosion is called with its flag off to avoid
        // raising a second event.
        GameEvents.Explosion(false);

        // Декоративные эфекты
        DecorExplosion(position, particleSystem, audioClip, false);

        //--- Различаем урон в зависимости от игрок или ии использует бомбу/ракету
        if (relationGroup == CharacterGroup.Player && CharacterManager.Player != null)
        {
            if (weaponType == WeaponType.GRENADE || weaponType == WeaponType.ROCKET_LAUNCHER)
            {
                // Player grenades and rockets gain 5% per player level, compounded: 100 damage at
                // level 10 becomes round(100 × 1.05^10 ≈ 162.9) = 163.
                damage = Mathf.RoundToInt(damage * Mathf.Pow(1.05f, CharacterManager.Player.CharacteristicsController.Level));
            }
        }
        else if (relationGroup == CharacterGroup.Enemy && initiator != null)
        {
            if (weaponType == WeaponType.GRENADE || weaponType == WeaponType.ROCKET_LAUNCHER)
            {
                // Enemy scaling compounds the initiator's own per-level factor over its level; all
                // other weapon types and groups keep the base damage.
                damage = Mathf.RoundToInt(damage * Mathf.Pow(1 + initiator.CharacteristicsController.DamageFactorPerLvl, initiator.CharacteristicsController.Level));
            }
        }

        // запомним ссылки на объекты
        System.Collections.Generic.List<GameObject> targets = new System.Collections.Generic.List<GameObject>();

        Collider[] colliders = Physics.OverlapSphere(position, radius, layerMask);

        foreach (Collider col in colliders)
        {
            HitBox hitBox = col.GetComponent<HitBox>();
            if (hitBox != null)
            {
                // A hitbox with a character owner is handled as that character, even if it also
                // has a destructible owner.
                if (hitBox.OwnerCharacterController != null &&
                    !targets.Contains(hitBox.OwnerCharacterController.gameObject))
                {
                    MakeExplosionDamage(hitBox.OwnerCharacterController.gameObject, position, radius, damage, layerMask, initiator, relationGroup,weaponType, effects);
                    targets.Add(hitBox.OwnerCharacterController.gameObject);
                }
                else if (hitBox.OwnerDestructibleObject != null &&
                         !targets.Contains(hitBox.OwnerDestructibleObject.gameObject))
                {
                    MakeExplosionDamage(hitBox.OwnerDestructibleObject.gameObject, position, radius, damage, layerMask, initiator,relationGroup, weaponType, effects);
                    targets.Add(hitBox.OwnerDestructibleObject.gameObject);
                }
            }
        }
    }

    public static void DecorExplosion(Vector3 explosionPosition, GameObject explosionParticleSystem, AudioClip explosionAudioClip, bool NeedShake = true)
    {
        if (NeedShake)
        {
            GameEvents.Explosion(false);
        }

        if (explosionAudioClip != null)
        {
            AudioSource.PlayClipAtPoint(explosionAudioClip, explosionPosition);
        }
        if (explosionParticleSystem != null)
        {
            // Spawned from the decorative pool with its forward axis pointing straight up.
            PathologicalGames.PoolManager.Pools[PoolName.POOLS[PoolTypes.DecorativePool]].Spawn(explosionParticleSystem.transform, explosionPosition, Quaternion.LookRotation(Vector3.up));
        }         
    }

}
