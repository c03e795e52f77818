using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Сценарий, реализующий фунционал накладывания эфектов постепенного действия Effect over time на объект и взаимодействие с ними
/// </summary>
public class EffectOverTimeManager : MonoBehaviour
{
    [Tooltip("Zero means all damage types are accessible")]
    public List<DamageType> AccessibleDamageTypes;

    List<EffectOverTimeObject> EffectsOverTime = new List<EffectOverTimeObject>();

    HitBox hitBox;                                                  //Коллайдер получения урона
    CharacterGroup damagerRelationGroup;                            //Группа наносящих урон

    //Кости
    Transform m_Hips;

    //Типы урона неиспользующие эфекты постепенного действия
    static DamageType[] NoDamageList = new DamageType[] {
        DamageType.POWERUP_ATTACK, DamageType.POWERUP_PROTECTION
    };

    /// <summary>
    /// Инициализация данных
    /// </summary>
    public void Start()
    {
        m_Hips = null;
        foreach (var t in GetComponentsInChildren<Transform>(true))
        {
            // The first transform named "Hips", including inactive ones, becomes the anchor that
            // the effect particles follow.
            if (t.name.Equals("Hips"))
            {
                m_Hips = t;
                break;
            }
        }

        hitBox = GetComponent<HitBox>();
        if (!hitBox)
        {
            hitBox = GetComponentInChildren<HitBox>();
            // Without its own HitBox, a child HitBox is used. The component stays enabled only
            // when some HitBox is found.
            enabled = hitBox != null;
        }
        DestructibleObjScript script = GetComponentInChildren<DestructibleObjScript>();
        if (script != null && script)
        {
            // This overwrites the child destructible's filter with a copy of this list. Later
            // edits to the list do not reach the child.
            script.AccessibleDamageTypes = AccessibleDamageTypes.ToArray();
        }
    }

    /// <summary>
    /// Очищение списка эфектов
    /// </summary>
    public void Initialize()
    {
        EffectsOverTime.Clear();
    }

    /// <summary>
    /// Применение эфекта
    /// </summary>
    /// <param name="obj"></param>
    void OnTick(EffectOverTimeObject obj)
    {
        EffectOverTimeType eot = obj.EffectType;
        // Powerup effect types never deal damage.
        if (NoDamageList.Contains(eot.EffectType)) return;

        //Проверка является ли тип урона доступным
        if (IsDamageTypeApplicable(eot.EffectType))
        {
            // Mathf.RoundToInt rounds halves to even. For example, 0.4 gives 0, which is skipped,
            // and 2.5 gives 2.
            var damage = Mathf.RoundToInt(obj.TickDamage);
            if (damage != 0)
            {
                hitBox.GetDamage(new WeaponHitInfo {
                                                        Damage = damage,
                                                        DamageType = eot.EffectType,  
                                                        Initiator = obj.Caster,
                                                        DamagerGroup = damagerRelationGroup,
                                                        WeaponType = obj.SourceWeaponType,
                                                        DestPoint = hitBox.OwnerCharacterController.TopPos});
            }
        }
    }

    /// <summary>
    /// Обновление данных
    /// </summary>
    public void FixedUpdate()
    {
        // Finished effects stay in the list until Initialize clears it. The lookups below skip
        // them by checking Finished.
        foreach (EffectOverTimeObject eobj in EffectsOverTime)
        {
            eobj.UpdateEffect(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Привязка частиц для эфекта к позиции костей объекта
    /// </summary>
    public void Update()
    {
        if (m_Hips)
        {
            foreach(var item in EffectsOverTime)
            {
                var v = item.ParticlesTransform.position;
                // Only X and Z follow the hips, so the particles keep their own height.
                item.ParticlesTransform.position = new Vector3(m_Hips.position.x, v.y, m_Hips.position.z);
            }
        }
    }
    
    /// <summary>
    /// Проверка является ли данный тип урона доступным для получения
    /// </summary>
    /// <param name="damageType"></param>
    /// <returns></returns>
    public bool IsDamageTypeApplicable(DamageType damageType)
    {
        // An empty list accepts every damage type.
        return AccessibleDamageTypes.Count == 0 || AccessibleDamageTypes.Contains(damageType);
    }

    /// <summary>
    /// Создание объекта эфекта постепенного действия
    /// </summary>
    /// <param name="eot"></param>
    /// <returns></returns>
    public EffectOverTimeObject ApplyEffectOverTime(EffectOverTimeType eot, WeaponType weaponType = WeaponType.NATURAL_POWER, BaseCharacterController caster = null)
    {
        // The effect calls OnTick whenever it deals its tick damage.
        var eobj = new EffectOverTimeObject(eot, OnTick, transform, weaponType, caster);
        EffectsOverTime.Add(eobj);
        return eobj;
    }

    public EffectOverTimeType GetEffect(DamageType type)
    {
        // Returns the first unfinished effect of this type, or null if there is none.
        var item = EffectsOverTime.Find(x => x.EffectType.EffectType == type && !x.Finished);
        if (item != null)
        {
            return item.EffectType;
        }
        return null;
    }

    public EffectOverTimeType GetEffect(BaseCharacterController caster)
    {
        var item = EffectsOverTime.Find(x => x.Caster == caster && !x.Finished);
        if (item != null)
        {
            return item.EffectType;
        }
        return null;
    }

    public EffectOverTimeType GetEffect(DamageType type, BaseCharacterController caster)
    {
        var item = EffectsOverTime.Find(x => x.EffectType.EffectType == type && x.Caster == caster && !x.Finished);
        if (item != null)
        {
            return item.EffectType;
        }
        return null;
    }

    public void FinishEffects()
    {
        // Marks every effect finished. The entries stay in the list.
        EffectsOverTime.ForEach(e => e.Finish());
    }

    public void FinishEffects(BaseCharacterController caster)
    {
        EffectsOverTime.ForEach(e =>
        {
            if (e.Caster == caster)
            {
                e.Finish();
            }
        });
    }
}
