/*
 * Gives an object health, lets its child HitBoxes damage it, and on death plays an explosion or
 * decor effect, shows a debris prefab and deactivates itself. It works in one of two modes. If an
 * AICharacterController is found on this object or a parent, hits are forwarded to that host, Hp
 * is copied from the host every physics step, and destruction follows the host's OnDeath event.
 * Otherwise Hp comes from ObjectSettings, hits subtract from it, and FixedUpdate starts
 * destruction once Hp reaches zero. Awake must run before any hit arrives, because it is what
 * connects the HitBoxes to the handler.
 */
using System.Linq;
using UnityEngine;
using ArrayExtension;

/// <summary>
/// Сценарий для объекта-коробки. Позволяет получать урон и разваливаться, а также взрываться.
/// </summary>
[AddComponentMenu("Game/Destructible Obj")]
public class DestructibleObjScript : MonoBehaviour
{
    /// <summary>
    /// When null, Awake turns CanReceiveDamage off, so a standalone object without settings never
    /// loses Hp.
    /// </summary>
    public DestructibleObjSettings ObjectSettings;          //Настройки

	/// <summary>
	/// Cleared on death so that later hits cost no Hp and FixedUpdate does not start destruction
	/// again.
	/// </summary>
	[System.NonSerialized] public bool CanReceiveDamage = true;  //Флаг входящего урона
	
	/// <summary>
	/// Made once in Awake and kept hidden until death; a hosted object reuses it after every
	/// respawn.
	/// </summary>
	GameObject m_DamagedPrefabInstance;                     //Модель разрушенного объекта
	AICharacterController m_Host;                           //Хост
	/// <summary>
	/// Paired with m_LastAttackGroup so that repeated hits from one attack count only once.
	/// </summary>
	BaseCharacterController m_LastHitInitiator;             //Последний наносивший урон
    /// <summary>
    /// Set in Awake only if it is still null, so a subclass can assign it before that.
    /// </summary>
    protected Transform m_Transform;                        //Трансформ объекта
	
	/// <summary>
	/// A null or empty array accepts every damage type.
	/// </summary>
	public DamageType[] AccessibleDamageTypes;              //Доступные типы урона
	public CharacterGroup[] AccessibleDamagerGroups;        //Доступные наносящие урон

    //Информация об элементе разрушенного объекта
    class PartInfo
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }
    /// <summary>
    /// Local poses of the debris rigidbodies, captured in Awake only for hosted objects, used to
    /// reassemble the debris before it is shown again.
    /// </summary>
    PartInfo[] m_PartDefaults;

    /// <summary>
    /// Set after the debris is first thrown, so each later death resets the parts before throwing
    /// them again.
    /// </summary>
    bool m_PartsInvalidated;                                //Флаг невалидности элементов

    byte m_LastAttackGroup;                                 //Указатель на последнюю группу-наносящую урон

    public int ElementOfWave = -1;

    /// <summary>
    /// Доля здоровья
    /// </summary>
    public float HealthFactor
    {
        // Uses float division, so when MaxHp is zero the result is NaN or infinity and no
        // exception is raised.
        get { return (float)Hp / (float)MaxHp; }
    }

    /// <summary>
    /// Количество здоровья
    /// </summary>
    public int Hp { get; private set; }

    /// <summary>
    /// Количество здоровья максимальное
    /// </summary>
    public int MaxHp { get; private set; }

    /// <summary>
    /// Режим обработки здоровья
    /// </summary>
    public DestructibleObjHealthMode HealthMode { get; private set; }

    /// <summary>
    /// Инициализация свойств
    /// </summary>
    protected virtual void Awake()
    {
		// GetComponentInParent also searches this object itself, not just its ancestors.
		m_Host = GetComponentInParent<AICharacterController>();

	    if (m_Transform == null)
            m_Transform = transform;

        // These defaults stay in place when there are neither settings nor a host.
        Hp = 0;
        MaxHp = 0;
        HealthMode = DestructibleObjHealthMode.DEFAULT;

		// Every child HitBox reports to the virtual handler, so an override in a subclass receives
		// the hits.
		var hitBoxes = GetComponentsInChildren<HitBox>();
		foreach (var hitBox in hitBoxes)
			hitBox.GetDamageAction = GetDamageHandler;

		if (ObjectSettings)
        {
            // The instance check makes sure a second Awake does not create a second debris copy.
            if (ObjectSettings.DamagedPrefab && !m_DamagedPrefabInstance)
            {
                m_DamagedPrefabInstance = Instantiate(ObjectSettings.DamagedPrefab, m_Transform.position, m_Transform.rotation);
                m_DamagedPrefabInstance.SetActive(false);
                
                if (m_Host != null)
                    m_DamagedPrefabInstance.transform.SetParent(m_Host.transform);
            }

            Hp = ObjectSettings.Hp;
            MaxHp = Hp;
            HealthMode = ObjectSettings.HealthMode;
            // Example: settings Hp 120 becomes 120/50 = 2, and Hp 30 becomes 0, which is raised to
            // 1. Each tick hit then removes about one point.
            if (HealthMode == DestructibleObjHealthMode.ADAPTIVE_TICK)
            {
                Hp /= 50;
                if (Hp < 1)
                {
                    Hp++;
                }
                MaxHp = Hp;
            }
        } else
        {
            // With no settings the object ignores damage, though a host can still destroy it
            // through OnDeath.
            CanReceiveDamage = false;
        }
				
		if (m_Host != null)
        {
            // The host's values replace any values that came from the settings.
            Hp = m_Host.CharacteristicsController.CurrentHp;
            MaxHp = m_Host.CharacteristicsController.GetMaxHp();

            // On respawn, hide the debris again and register again, because OnKillByDamage
            // unregistered the object.
            m_Host.OnSpawn.Subscribe(GameEventFlag.Battle, e =>
            {
                if (m_DamagedPrefabInstance)
                    m_DamagedPrefabInstance.SetActive(false);

                DestructibleObjectsManager.Register(this);
            });
            m_Host.OnDeath.Subscribe(GameEventFlag.Battle, e =>
            {
                OnKillByDamage();
            });

            if (m_DamagedPrefabInstance)
            {
                // The true argument includes inactive children, which is needed because the debris
                // instance was deactivated above.
                var rigidbodys = m_DamagedPrefabInstance.GetComponentsInChildren<Rigidbody>(true);
                m_PartDefaults = new PartInfo[rigidbodys.Length];
                for (var i = 0; i < rigidbodys.Length; i++)
                {
                    m_PartDefaults[i] = new PartInfo { Position = rigidbodys[i].transform.localPosition, Rotation = rigidbodys[i].transform.localRotation };
                }
            }
        }
        // Every object registers here; hosted objects also register again on each respawn.
        DestructibleObjectsManager.Register(this);
        if (MainController.Instance != null) {
            MainController.Instance.BattleController.RageController.RegisterMaterials(GetComponentsInChildren<Renderer>().SelectMany(renderer => renderer.materials).ToArray());
        }
    }
	
    /// <summary>
    /// Функция-обработчик смерти
    /// </summary>
	protected void OnKillByDamage()
    {
		// Cleared first so that hits during the explosion cannot reduce Hp or start destruction a
		// second time.
		CanReceiveDamage = false;
        DestructibleObjectsManager.Unregister(this);
		
		var settings = ObjectSettings;

		if (settings != null)
        {
            if (settings.IsExploBurrel)
            {
                BattleController.LevelStats.ExploBurrels++;
            }
			//Взрыв вокруг объекта, отсчет эфектов, присланых в настройках
			if (settings.ExplosionRadius > 0 && settings.Damage > 0)
            {
				// The last hitter is passed as the explosion's initiator, and the configured
				// over-time effects go with the blast.
				Explosions.SimpleExplosion(m_Transform.position + settings.ParticleSystemOffset, settings.ExplosionRadius, settings.Damage, Layers.CharacterLayerMask | Layers.EnviromentLayerMask, settings.ParticleSystem, settings.AudioClip, m_LastHitInitiator, CharacterGroup.None, WeaponType.NATURAL_POWER, settings.EffectsOverTime.ToArray());
			}
            else
            {
				// With no radius or no damage, only the particle and sound effect is played, and
				// nothing is damaged.
				Explosions.DecorExplosion(m_Transform.position + settings.ParticleSystemOffset, settings.ParticleSystem, settings.AudioClip, false);
			}
			
			if (m_DamagedPrefabInstance)
			{
                //Отображение разрушенного объекта и применение к его элементам силы взрыва
				var rigids = m_DamagedPrefabInstance.GetComponentsInChildren<Rigidbody>(true);
                // Parts are reset only after an earlier throw, and only if the rigidbody count
                // still matches the saved poses.
                if (m_PartsInvalidated && rigids.Length == m_PartDefaults.GetLength())
                {
                    for (var i = 0; i < rigids.Length; i++)
                    {
                        rigids[i].transform.localPosition = m_PartDefaults[i].Position;
                        rigids[i].transform.localRotation = m_PartDefaults[i].Rotation;
                        rigids[i].velocity = Vector3.zero;
                        rigids[i].angularVelocity = Vector3.zero;
                    }
                }

				m_DamagedPrefabInstance.SetActive(true);
				Transform t = m_DamagedPrefabInstance.transform;
				t.position = m_Transform.position + settings.DamagedPrefabOffset;
				// Right-multiplying applies the extra yaw of DamagedPrefabAngleYOffset degrees
				// around the object's own up axis.
				t.rotation = m_Transform.rotation * Quaternion.AngleAxis(settings.DamagedPrefabAngleYOffset, new Vector3(0,1,0));

                Vector3 speed = Vector3.zero;
                if (m_Host != null)
                {
                    // A jet host's velocity is added to each push direction, so debris keeps
                    // moving roughly the way the vehicle was going.
                    var jetMovementSystem = m_Host.MovementSystem as JetVehicleMovementSystem;
                    if (jetMovementSystem != null)
                        speed = jetMovementSystem.Speed;
                }

                foreach (var rigidbody in rigids)
                {
                    // Each part is pushed with strength ImpulseToDamagedPrefab, away from the
                    // object's centre (plus any host speed), at a point jittered up to 0.25 from
                    // its centre of mass so it also spins. Example: a part one unit to the right
                    // with zero speed is pushed straight right.
                    rigidbody.AddForceAtPosition((rigidbody.worldCenterOfMass - m_Transform.position + speed).normalized * settings.ImpulseToDamagedPrefab, rigidbody.worldCenterOfMass + Random.insideUnitSphere * 0.25f);
                }

                m_PartsInvalidated = true;
            }
		}

		// A standalone object hides itself; a hosted one hides the host's whole root.
		if (m_Host == null)
            gameObject.SetActive(false);
        else
            m_Host.Root.SetActive(false);
	}
		
    /// <summary>
    /// Обработчик получения урона
    /// </summary>
    /// <param name="hitInfo"></param>
	protected virtual void GetDamageHandler(WeaponHitInfo hitInfo)
    {
		// In hosted mode only the damage-type filter applies. The host takes the damage, and no
		// last-hitter record or HitObject event is made here.
		if (m_Host != null)
        {
			if (AccessibleDamageTypesFilter(hitInfo))
            {
				m_Host.GetDamage(hitInfo.Damage, hitInfo);
			}
			return;
		}
		
        if (AccessibleDamagerGroupsFilter(hitInfo) == false || 
            AccessibleDamageTypesFilter(hitInfo) == false) return;

        // A hit from the same initiator with the same non-zero AttackGroup as the previous hit is
        // not subtracted; an AttackGroup of 0 is never treated as a repeat.
        bool cashedDamage = hitInfo.AttackGroup != 0 && m_LastHitInitiator == hitInfo.Initiator && m_LastAttackGroup == hitInfo.AttackGroup;
		
		if (cashedDamage == false && CanReceiveDamage)
        {
			switch (HealthMode)
            {
				case DestructibleObjHealthMode.TICK:
                case DestructibleObjHealthMode.ADAPTIVE_TICK:
                    // Example: an explosion of 120 removes 2 points, an explosion of 30 removes 1
                    // (after clamping), and any other type removes 1.
                    var damage = hitInfo.DamageType == DamageType.EXPLOSION ? hitInfo.Damage / 50 : 1;
                    if (damage < 1)
                        damage = 1;
                    Hp -=damage;
                    break;
                default:
					// The full damage is subtracted, so Hp can go below zero.
					Hp -= hitInfo.Damage;
					break;
			}
		}

	    // The attacker is recorded even when the damage was skipped, so the repeat check always
	    // compares with the latest hit.
	    m_LastHitInitiator = hitInfo.Initiator;
	    m_LastAttackGroup = hitInfo.AttackGroup;

        // Raised for every hit that passes the filters, including repeated hits and hits after
        // death.
        GameEvents.HitObject(new GameEvents.DamageInfo(hitInfo.Damage, gameObject, CharacterGroup.None, hitInfo.DamagerGroup, hitInfo.Direction, BodyPart.BODY, hitInfo.DestPoint, hitInfo.DamageType, hitInfo.Initiator));
	}

    /// <summary>
    /// Обновление данных
    /// </summary>
    public virtual void FixedUpdate()
    {
		// A hosted object only mirrors the host's Hp; its death arrives through OnDeath.
		if (m_Host != null)
        {
			Hp = m_Host.CharacteristicsController.CurrentHp;
		}
        else
        if (Hp <= 0 && CanReceiveDamage)
        {
            OnKillByDamage();
		}
	}

    /// <summary>
    /// Визуальная окраска радиуса взрывы в виде сферы
    /// </summary>
	private void OnDrawGizmos() 
	{
		// The sphere is drawn around the explosion centre, which is the object position plus the
		// particle offset.
		if (ObjectSettings && ObjectSettings.ExplosionRadius > 0f) {
			Gizmos.DrawWireSphere(transform.position + ObjectSettings.ParticleSystemOffset, ObjectSettings.ExplosionRadius);
		}
	}
	
    /// <summary>
    /// Фильтр по наносивщим урон группам
    /// </summary>
    /// <param name="hitInfo"></param>
    /// <returns></returns>
    bool AccessibleDamagerGroupsFilter(WeaponHitInfo hitInfo)
    {
        // A null or empty list accepts every damager group; otherwise the hit's group has to be
        // listed.
        if (AccessibleDamagerGroups != null && AccessibleDamagerGroups.Count() > 0)
        {
            if (AccessibleDamagerGroups.Exists(g => g == hitInfo.DamagerGroup))
                return true;
        }
        else return true;

        return false;
    }

    /// <summary>
    /// Фильтр по принимаемым типам урона
    /// </summary>
    /// <param name="hitInfo"></param>
    /// <returns></returns>
    bool AccessibleDamageTypesFilter(WeaponHitInfo hitInfo)
    {
        // Works like the group filter: no entries means every damage type passes.
        if (AccessibleDamageTypes != null && AccessibleDamageTypes.Count() > 0)
        {
            if (AccessibleDamageTypes.Exists(t => t == hitInfo.DamageType))
                return true;
        }
        else return true;

        return false;
    }
}
