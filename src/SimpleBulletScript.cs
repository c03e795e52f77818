/*
 * Implements a hitscan bullet. SetParams raycasts at once, applies damage and over-time effects to
 * the first hitbox hit, chooses an impact effect, and shortens the lifetime so the visible flight
 * ends at the hit point. FixedUpdate then only moves the bullet; when the lifetime runs out, it
 * snaps the bullet to the hit point and returns it to the pool. OnDespawn spawns the impact effect
 * with a random impact sound, and a static counter shared by all bullets caps how many such sounds
 * play at once. Subclasses replace the movement step and the end-of-life step.
 */
using System.Collections;
using ArrayExtension;
using PathologicalGames;
using UnityEngine;

public class SimpleBulletScript : BaseBulletScript
{
	public const float TRAIL_SOUND_MAXDISTANCE = 4;
	const int MAX_IMPACT_SOUND_COUNT = 2; // Максимально одновременное воспроизведение шума ударов пули.
	
	public float Speed = 400.0f;
	public float LifeTime = 2f;
    public GameObject OverridedImpactEffect;
	
	/// <summary>
	/// Seconds of flight left; after a hit, this equals the distance to the hit point divided by
	/// Speed.
	/// </summary>
	protected float m_CurrentLifeTime;
	protected string m_CurrentImpactTag;
	protected GameObject m_ImpactPrefab;
	protected Vector3 m_HitNormal;
	protected Vector3 m_HitPosition;
	protected BulletTrail m_Trail;

    /// <summary>
    /// Shared across all bullets; a slot is given back when its impact sound has finished.
    /// </summary>
    private static int m_GlobalImpactCount = 0;

	public override void SetParams(int layerMask, WeaponHitInfo hitInfo, GameObject customImpact = null)
	{
		base.SetParams(layerMask, hitInfo);

        var ray = new Ray(hitInfo.SrcPoint, hitInfo.Direction);
        RaycastHit hit;

        // A separate cast on the character layers only: the first character in the line of fire
        // has its HitboxBody turned on for LifeTime before the damage cast below.
        if (Physics.Raycast(ray, out hit, Speed * LifeTime, Layers.CharacterLayerMask) && hit.collider)
        {            
            var controller = hit.collider.GetComponent<BaseCharacterController>();
            if (controller)
            {
                controller.HitboxBody.TurnOn(LifeTime);
            }
        }

        m_ImpactPrefab = null;
        if (OverridedImpactEffect != null)
        {
            m_ImpactPrefab = OverridedImpactEffect;
        }

	    bool CheckSpark = false;

        if (Physics.Raycast(ray, out hit, Speed * LifeTime, layerMask) && hit.collider)
		{
            if (OverridedImpactEffect == null && MainController.Instance)
            {
                // Impact effect priority is OverridedImpactEffect, then customImpact, then the
                // effect configured for the hit object; with no hit, the prefab stays null unless
                // an override is set.
                m_ImpactPrefab = customImpact
									 ? customImpact
									 : MainController.Instance.BattleController.ImpactEffectsSettings.GetImpactPrefabByGameObject(hit.collider.gameObject);
            }
			
			m_CurrentImpactTag = hit.collider.gameObject.tag;
			m_HitNormal = hit.normal;
			m_HitPosition = hit.point;

			m_HitInfo.DestPoint = hit.point;
			var delta = hit.point - transform.position;
			
			// A hit 100 units away at Speed 400 leaves 0.25 s of flight.
			m_CurrentLifeTime = delta.magnitude / Speed;				
			transform.forward = delta.normalized;
			
			if (DamageType == DamageType.BULLET)
			{
                var hitBox = hit.collider.GetComponent<HitBox>();
				if(hitBox) 
				{
					m_HitInfo.HitBox = hitBox;
					hitBox.GetDamage(m_HitInfo);							
					if (hitBox.OwnerCharacterController != null)
					{
                        foreach (EffectOverTimeType Effect in hitInfo.EffectList)
						{
                            if (hitBox.OwnerCharacterController.EffectsManager.IsDamageTypeApplicable(Effect.EffectType)) 
                            {
                                var effect = hitBox.OwnerCharacterController.EffectsManager.ApplyEffectOverTime(Effect, hitInfo.WeaponType, hitInfo.Initiator);
                                        								
                                //Если эффект начал действовать первый раз, то можно применить повреждения
                                effect.ApplyWeaponDamage(hitInfo.Damage);
                            }							
						}						
					}

					// The spark sound check follows only hits on something other than the player,
					// or hits on a collider with no hitbox.
					CheckSpark = hitBox.OwnerCharacterController != CharacterManager.Player;
				}
                else
                {
                    CheckSpark = true;
                }
			}
		}

        if (CharacterManager.Player != null && CheckSpark && Random.value < 0.15f)
        {
			// The ray direction is normalized, so the cross product's length is the player's
			// distance from the bullet's line; a squared length below 16 means within 4 units, and
			// then a 15% chance plays a trail sound at that offset from the player.
			var delt = Vector3.Cross(ray.direction, CharacterManager.Player.transform.position - ray.origin);
			float sqrDist = delt.sqrMagnitude;
            if( sqrDist < 16 && MainController.Instance)
            {
				var sc = MainController.Instance.SoundController;
				SoundController.Play3DRandomSound(sc.BulletAirTrails,CharacterManager.Player.transform.position + delt ,0.2f);
            }
        }
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();

        // These defaults apply when SetParams finds nothing: full lifetime, end point at maximum
        // range, and an impact normal facing back along the flight.
        m_CurrentLifeTime = LifeTime;
        m_HitNormal = transform.forward*-1;
        m_HitPosition = transform.position + transform.forward*Speed*LifeTime;

        if (!disableTrail)
        {
            m_Trail = GetComponent<BulletTrail>();
            if (m_Trail != null)
            {
                m_Trail.OnBulletSpawn();
            }           
        }        
    }

	protected override void OnDespawn()
	{
		base.OnDespawn();


        if (m_Trail != null)
        {
            m_Trail.OnBulletDespawn();
        }
        if(m_ImpactPrefab)
		{
	        var instance =  PoolManager.Pools[PoolName.POOLS[PoolTypes.DecorativePool]].Spawn(m_ImpactPrefab.transform, transform.position, Quaternion.LookRotation(m_HitNormal));
            if (instance)
			{
				var soundController = SoundController.Instance;
				var impactSounds = soundController.DispatchImpactSounds(m_CurrentImpactTag);

				if (impactSounds.IsNonEmpty())
				{
					var audioSource = instance.GetComponent<AudioSource>();
					// At most MAX_IMPACT_SOUND_COUNT impact sounds play at once across all
					// bullets; an impact over the cap still spawns its effect, but silently.
					if (audioSource && m_GlobalImpactCount < MAX_IMPACT_SOUND_COUNT)
					{
						audioSource.clip = impactSounds[Random.Range(0, impactSounds.Length)];
						audioSource.pitch = Random.Range(0.9f, 1.1f);
						audioSource.Play();

						++m_GlobalImpactCount;
						// The slot is freed in unscaled time after the clip's real duration, which
						// is its length divided by pitch: a 1.2 s clip at pitch 1.1 frees its slot
						// after about 1.09 s.
						GameScheduler.RegisterEvent(GameSchedulerType.Unscaled, audioSource.clip != null ? audioSource.clip.length / audioSource.pitch : 0f, () => --m_GlobalImpactCount);
					}
				}
			}
		}			
	}
	
	protected virtual void UpdateMovement()
	{
		transform.Translate(transform.forward*Speed*Time.fixedDeltaTime, Space.World);
	}
	
	protected virtual void OnLifetimeExpired()
	{			
        StartCoroutine(MoveToDestroy(m_HitPosition));
	}
	
	private void FixedUpdate()
	{
		// MoveToDestroy sets this to false, which stops movement and keeps OnLifetimeExpired from
		// firing again.
		if (!m_IsActive) return;
		
		UpdateMovement();
		
		m_CurrentLifeTime -= Time.fixedDeltaTime;
		if (m_CurrentLifeTime <= 0f)
		{
			m_CurrentLifeTime = 0;
			OnLifetimeExpired();
			return;
		}
	}

    IEnumerator MoveToDestroy(Vector3 _endPoint)
    {
        m_IsActive = false;

        transform.position = _endPoint;
        
        // The bullet stays at its end point for one frame before it is despawned.
        yield return null;
        
        m_Pool.Despawn(transform);
    }
}
