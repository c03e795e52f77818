/*
 * Makes a railgun shot hit everything along its path rather than only the first collider.
 * SetParams first runs the single-hit bullet logic. It then casts through characters and
 * environment to switch on character hitboxes and damage each environment object once. Finally it
 * casts against the impulse target mask and damages every hitbox found, letting each character
 * take only one hit per shot by raising its IgnoreAllDamage flag during the pass and restoring it
 * at the end.
 */
using System.Collections.Generic;
using UnityEngine;

public class RailgunBulletScript : SimpleBulletScript
{
	public GameObject fxImpulseBullet;

	/// <summary>
	/// Keyed by the object hit: the first pass uses it as a visited set, and the second stores each
	/// character's original IgnoreAllDamage value.
	/// </summary>
	private Dictionary<Object, bool> m_StopList = new Dictionary<Object, bool>(10);

	public override void SetParams(int _layerMask, WeaponHitInfo _hitInfo, GameObject _customImpact = null)
	{
		base.SetParams(_layerMask, _hitInfo, _customImpact);

		var ray = new Ray(_hitInfo.SrcPoint, _hitInfo.Direction);

		RaycastHit[] castHits;
		//--- Set handler only for hitboxbodys
		m_StopList.Clear();
		// The range is the distance the bullet can travel in its lifetime.
		castHits = Physics.RaycastAll(ray, Speed*LifeTime, Layers.CharacterLayerMask | Layers.EnviromentLayerMask);
		foreach (RaycastHit hit in castHits)
		{
			var hitCollider = hit.collider;

			//--- Hitbox body on time
			var controller = hitCollider.GetComponent<BaseCharacterController>();
			if (controller)
			{
				controller.HitboxBody.TurnOn(LifeTime);
			}

			//--- Damage for destructible object
			var hitGo = hitCollider.gameObject;
			if (hitGo.layer == Layers.EnviromentObjectLayer)
			{
				if (!m_StopList.ContainsKey(hitGo))
				{
					m_StopList.Add(hitGo, false);

					var hitBox = hit.collider.GetComponent<HitBox>();
					if(hitBox) 
					{
						_hitInfo.HitBox = hitBox;
						hitBox.GetDamage(_hitInfo);					
					}
				}
			}
		}

		//--- impulse damge
		m_StopList.Clear();
		castHits = Physics.RaycastAll(ray, Speed*LifeTime, Layers.PlayerImpulseTargetsMask);
		foreach (RaycastHit hit in castHits)
		{
			// These values are overwritten on every hit, so the impact effect, end point and
			// remaining lifetime come from whichever hit is processed last.
			m_ImpactPrefab = fxImpulseBullet;
			m_HitNormal = hit.normal;
			m_HitPosition = hit.point;
			_hitInfo.DestPoint = hit.point;
			var delta = hit.point - transform.position;
			m_CurrentLifeTime = delta.magnitude / Speed;
			transform.forward = delta.normalized;

			if (DamageType == DamageType.BULLET)
			{
				var hitBox = hit.collider.GetComponent<HitBox>();
				if(hitBox) 
				{
					_hitInfo.HitBox = hitBox;
					
					hitBox.GetDamage(_hitInfo);							
					if (hitBox.OwnerCharacterController != null)
					{
						if (!m_StopList.ContainsKey(hitBox.OwnerCharacterController))
						{
							m_StopList.Add(hitBox.OwnerCharacterController, hitBox.OwnerCharacterController.CharacteristicsController.IgnoreAllDamage);
															
							foreach (EffectOverTimeType Effect in _hitInfo.EffectList)
							{
								if (hitBox.OwnerCharacterController.EffectsManager.IsDamageTypeApplicable(Effect.EffectType)) 
								{
									var effect = hitBox.OwnerCharacterController.EffectsManager.ApplyEffectOverTime(Effect, _hitInfo.WeaponType, null);
										
									//Если эффект начал действовать первый раз, то можно применить повреждения
									effect.ApplyWeaponDamage(_hitInfo.Damage);
								}
							}
						}
						
						// Set after the first hitbox's damage, so further hitboxes of the same
						// character on this ray are ignored; over-time effects are likewise
						// applied once per character.
						hitBox.OwnerCharacterController.CharacteristicsController.IgnoreAllDamage = true;
					}
				}
			}
		}

		// Restores each character's flag to the value it had before this shot.
		foreach (var pair in m_StopList)
		{
			(pair.Key as BaseCharacterController).CharacteristicsController.IgnoreAllDamage = pair.Value;
		}	
	}
}
