/*
 * Tracks a character's health, armor, level-based damage factor, fury and kill combo. Damage
 * arrives through GetDamage, which uses the protection factor and splits the hit between armor and
 * health. In a network game it also reports the player's hits to the game server, while
 * SetNetworkHealthStatus brings the local values in line with the server's. Update runs timed
 * healing, cools fury and applies delayed server increases. HitEnemy and NetworkPlayerDeath feed
 * fury, the combo count and the combo panel. Initialize must run before the other methods, because
 * the maximum values read the host's NetPlayer.
 */
using System;
using System.Collections.Generic;
using EqualUtils;
using Gui;
using Gui.Panels;
using NetClient.Core;
using NetClient.Packets.GameServer;
using UnityEngine;

[Serializable]
public class CharacteristicsController : BaseController
{
    #region Statics

    private const float ARMOR_ABSORB_COEF = 0.75f; //коэфициет поглощения урона броней

    #endregion
    public int BaseHp = 60;
    [NonSerialized] //рассчитывается в рантайме в зависимости от оружия и бонусов
    public int BaseArmor; //базовая броня
    [NonSerialized]
    public int CurrentArmor;
    public bool IgnoreAllDamage; //не получать урон
    public float HealthFactorPerLvl; //коэффициент увеличения здоровья за каждый левл
    public float DamageFactorPerLvl; //коэффициент увеличения урона за каждый левл
    public float VipStatusHpMultiplier = 1f; //множитель здоровья в зависимости от вип статуса
    public float BonusArmorFactor = 1f; //переодически устанавливается в рантайме
    public float BaseDamageFactor = 1f; //коэффициент базового урона
    public float MaxFury; //максимально количество ярости
    public float FuryByKill; //ярость за убийство игрока\монстра
    public float FuryDamageFactor; //ярость получаемая за урон
    public float CoolSpeed; //остывание ярости в секунду
    public float RampageTime; //время действия эффекта ярости
    public int MaxCombo; //максимальный комбо
    public float TimeBetweenCombo; //время сброса комбо
    public float HardModeHealthFactor = 1f; //множитель здоровья в сложном уровне
    [NonSerialized]
    public float DamageFactor = 1f; //фактор множителя урона где 1-норма
    private float _timeToEndCombo; //время до сброса комбо
    [NonSerialized] //может меняться эффектами в рантайме
    public float ProtectionFactor;

    public System.Action<int, WeaponHitInfo> GetDamageAction; //действие на получение урона
    public System.Action<int> GetHealAction; //действие на получение хп
    public System.Action<float> ChageFuryAction; //действие на изменение ярости
    public System.Action<bool> RampageAction; //действие на активацию\деактивацию эффекта ярости
    public bool IgnoreNextDamage;

    public GameEvent<GameEvents.EventInfo> OnPreReceiveDamage = new GameEvent<GameEvents.EventInfo>(false);
    public GameEvent<GameEvents.EventInfo> OnReceiveDamage = new GameEvent<GameEvents.EventInfo>(false);
    /// <summary>
    /// Holds the client ids of players this character has hit in a DeathMatch; NetworkPlayerDeath
    /// reads it and removes the victim's id.
    /// </summary>
    private readonly List<ulong> _hitPlayerList = new List<ulong>(); //список игроков, которым был нанесен урон

    /// <summary>
    /// Health still owed by the current timed heal, its rate per second, and the fractional health
    /// gathered but not yet applied.
    /// </summary>
    private float m_LongHealAmount;
    private float m_LongHealSpeed;
    private float m_HealAcc;

    public int CurrentHp { get; private set; } //текущее здоровье
    
    public bool IsFullArmored 
    { 
        get { return CurrentArmor == GetMaxArmor(); } 
    }

    public InvuriableStateType InvuriableState { get; private set; } //в случае не-DEFAULT не получает урон

    public WeaponHitInfo LastHitInfo { get; private set; }

    public float HealthFactor
    {
        get { return (float) CurrentHp/GetMaxHp(); }
    }
    public bool IsHealthy { get { return CurrentHp == GetMaxHp(); } }
    public bool IsDead { get { return CurrentHp <= 0; } }
    public bool CanBeHealed { get { return !IsDead && !IsHealthy; } }
    public bool IsRampage { get; private set; } //в состоянии ярости
    public int CurrentCombo { get; private set; } //текущий комбо
    public ushort Level { get; private set; } //уровень
    public float TotalDamageFactor { get; private set; } //общий множитель урона учитывающий левл
    public float CurrentFury { get; private set; } //текущая ярость

    private BaseCharacterController m_Host; //носитель компонента
    /// <summary>
    /// A nonzero PossibleErrorsCheckTime marks a pending server increase of health or armor; it
    /// holds the unscaled time at which Update applies it.
    /// </summary>
    private float PossibleErrorsCheckTime = 0;
    private int HealthPossibleError = 0;
    private int ArmorPossibleError = 0;

    private ShopSkillLevel[] m_Skills;

    /// <summary>
    /// движковый метод для обработки ярости и эффектов хп
    /// </summary>
    public void Update()
    {
        // During bonus feed time everything here pauses: timed healing, fury cooling and the
        // pending server check.
        if (BattleController.IsBonusFeedTime()) return;

        //1. длительное лечение
        if (m_LongHealAmount != 0)
        {
            var dealta = m_LongHealSpeed * Time.deltaTime;
            if (dealta > m_LongHealAmount)
            {
                dealta = m_LongHealAmount;
                m_LongHealAmount = 0;
            }
            else
            {
                m_LongHealAmount -= dealta;
            }
            // Healing is applied only in whole points, and the fraction is carried over. At 10 per
            // second and 0.05 s frames, each frame adds 0.5, so one point lands every second
            // frame.
            m_HealAcc += dealta;
            if (m_HealAcc >= 1)
            {
                var integer = (int)(m_HealAcc);
                CurrentHp = Mathf.Clamp(CurrentHp + integer, 0, GetMaxHp());
                GetHealAction(integer);
                m_HealAcc %= 1;
            }
        }

        //2. остывание ярости
        ChangeFury(-CoolSpeed * Time.deltaTime);

        // Applies a server increase only if no status at or below the local values arrived within
        // one second. It raises each value only when the pending one is still higher.
        if (MainController.IsNetworkGame && PossibleErrorsCheckTime > 0 && Time.unscaledTime > PossibleErrorsCheckTime)
        {
            PossibleErrorsCheckTime = 0;
            if (HealthPossibleError > CurrentHp)
            {
                CurrentHp = HealthPossibleError;
                HealthPossibleError = 0;
            }
            if (ArmorPossibleError > CurrentArmor)
            {
                CurrentArmor = ArmorPossibleError;
                ArmorPossibleError = 0;
            }
            OnReceiveDamage.Invoke(GameEvents.ZeroInfo);
        }
    }

    //инициализация компонента
    public void Initialize(BaseCharacterController host, int baseHealth, int baseArmor)
    {
        // The host is set first, because SetLevel calls GetMaxHp, which reads the host's
        // NetPlayer.
        m_Host = host;

        Initialize();
        //устанавливаем 1 левл, что инициализирует все характеристики. 
        SetLevel(1);

        LastHitInfo = null;
        InvuriableState = InvuriableStateType.REGULAR;
        CurrentArmor = baseArmor;
        BaseArmor = baseArmor;

        if (baseHealth != 0)
        {
            BaseHp = baseHealth;
        }

        // Passive skills are applied last, so they act on the base stats just set.
        m_Skills = Armory.Instance.GetSkillsFor(host);
        foreach (var skill in m_Skills)
        {
            skill.PassiveSkill.Apply(host, skill.SkillLevel);
        }
    }

    public void InitiateHealth(float healthPercent, float armorPercent)
    {
        // The percentages are fractions of the current maximums; for example, 0.5 of a 120 maximum
        // gives 60.
        CurrentHp = Mathf.RoundToInt(GetMaxHp() * healthPercent);
        CurrentArmor = Mathf.RoundToInt(GetMaxArmor() * armorPercent);
    }

    //сброс характеристик
    public override void Reset()
    {
        base.Reset();
        //устанавливаем 1 левл, что инициализирует все характеристики. 
        SetLevel(1);

        LastHitInfo = null;
        CurrentFury = 0;
        CurrentCombo = 0;
        InvuriableState = InvuriableStateType.REGULAR;

        PossibleErrorsCheckTime = 0;
        HealthPossibleError = 0;
        ArmorPossibleError = 0;

        _hitPlayerList.Clear();
    }

    //максимальное количество хп
    public int GetMaxHp()
    {
        // A network player's maximum comes from its NetPlayer. Otherwise, with BaseHp 60,
        // HealthFactorPerLvl 0.1, level 1 and both multipliers at 1, the result is 60 + 6 = 66.
        if (m_Host.NetPlayer)
        {
            return m_Host.NetPlayer.MaxHealth;
        }
        else
        {
            float result = (BaseHp + BaseHp*HealthFactorPerLvl*Level)*VipStatusHpMultiplier;
            if (MainController.GameStates.Levels.IsHardMode)
            {
                result *= HardModeHealthFactor;
            }
            return Mathf.RoundToInt(result);
        }
    }

    //максимальное количество брони
    public int GetMaxArmor()
    {
        if (m_Host.NetPlayer)
        {
            return m_Host.NetPlayer.MaxArmor;
        }
        else
        {
            return BaseArmor;
        }
    }

    // факторы в зависимости от уровня
    public void SetLevel(ushort level)
    {
        Level = level;
        // A level change refills health to the new maximum.
        CurrentHp = GetMaxHp();
        RecalculateCharacteristics();
    }

    // пересчет характеристик в зависимости от уровня
    public void RecalculateCharacteristics()
    {
        // For example, with BaseDamageFactor 1, DamageFactorPerLvl 0.2, level 3 and DamageFactor
        // 1, the result is 1 + 0.6 = 1.6.
        TotalDamageFactor = (BaseDamageFactor + BaseDamageFactor*DamageFactorPerLvl*Level)*DamageFactor;
    }

    public void SetInvuriable(InvuriableStateType value)
    {
        InvuriableState = value;
    }

    public void Kill()
    {
        // Does nothing if already dead. Otherwise it reports 0 damage with no hit info so
        // listeners still run.
        if (CurrentHp <= 0) return;
        CurrentHp = 0;
        CurrentArmor = 0;
        GetDamageAction(0, null);
        OnReceiveDamage.Invoke(GameEvents.ZeroInfo);
    }

    public void GetDamage(int damage, WeaponHitInfo hitInfo = null)
    {
        // In a network game the local player's hits on a player's body (a dead one is detached from
        // its player) are reported to the server first. Without hit
        // info the call does nothing at all, and the local value changes below only predict the
        // server's result. The local hero's own health follows the server's NSHealthStatus alone:
        // a hit on him is shown but takes nothing.
        if (MainController.IsNetworkGame)
        {
            if (hitInfo == null) return;
            if (hitInfo.Initiator == CharacterManager.Player && m_Host.NetPlayer)
            {
                var request = new NCDamageEvent();
                request.TargetBattlePlayerId = m_Host.NetPlayer.BattlePlayerId;
                request.Damage = damage;
                request.BodyPart = (byte) hitInfo.BodyPart;
                request.NetSlotId = hitInfo.NetSlotId == 0
                    ? Armory.Instance.GetNetSlotForWeaponType(hitInfo.WeaponType)
                    : hitInfo.NetSlotId;
                MainController.Instance.Network.GameServer.SendRequest(request, null, false, true);
            }
            if (m_Host == CharacterManager.Player) damage = 0;
        }

        // A hit on an invulnerable, dead or damage-ignoring character stops here and leaves
        // LastHitInfo and the events unchanged.
        if (InvuriableState == InvuriableStateType.INVARIABLE || CurrentHp <= 0 || IgnoreAllDamage)
        {
            return;
        }

        // LastHitInfo is set before the pre-event, so listeners can read the hit. A listener can
        // also set IgnoreNextDamage to drop this one hit.
        LastHitInfo = hitInfo;

        OnPreReceiveDamage.Invoke(GameEvents.ZeroInfo);

        if (IgnoreNextDamage)
        {
            IgnoreNextDamage = false;
            return;
        }

        var actualDamage = 0;
        // Explosion hits, and grenade hits of exactly 10, skip ProtectionFactor. Other hits are
        // cut by it, so a factor of 0.25 turns 20 into 15.
        if (hitInfo != null && (hitInfo.DamageType == DamageType.EXPLOSION || (hitInfo.WeaponType == WeaponType.GRENADE && damage == 10)))
        {
            actualDamage = damage;
        }
        else
        {
            actualDamage = (int)(damage - damage*ProtectionFactor);
        }
        // Armor takes 75% and any overflow goes to health. With 20 damage and 10 armor, delt is 15
        // and taken is 5, leaving armor at -5. Health then loses (5 + 5) * BonusArmorFactor = 10,
        // and armor is clamped to 0.
        if (CurrentArmor > 0)
        {
            int delt = Mathf.RoundToInt(actualDamage*ARMOR_ABSORB_COEF);
            int taken = actualDamage - delt;
            CurrentArmor -= delt;
            int hpDamage = (int)((taken - Math.Min(CurrentArmor, 0))*BonusArmorFactor);
            CurrentHp = Mathf.Clamp(CurrentHp - hpDamage, 0, GetMaxHp());
            CurrentArmor = Mathf.Clamp(CurrentArmor, 0, BaseArmor);
        }
        else
        {
            CurrentHp = Mathf.Clamp(CurrentHp - (int) (actualDamage*BonusArmorFactor), 0, GetMaxHp());
        }

        // In a network game, or while DEATH_PROTECTED, this path never drops health below 1; only
        // Kill or server status can bring it to zero.
        if (MainController.IsNetworkGame || InvuriableState == InvuriableStateType.DEATH_PROTECTED)
            CurrentHp = Math.Max(1, CurrentHp);

        // Listeners get the damage after protection but before the armor split.
        GetDamageAction(actualDamage, hitInfo);
        OnReceiveDamage.Invoke(GameEvents.ZeroInfo);
    }

    public void GetHeal(int heal)
    {
        // Health is clamped to the maximum, but the action still reports the requested amount.
        CurrentHp = Mathf.Clamp(CurrentHp + heal, 0, GetMaxHp());
        GetHealAction(heal);
    }

    public void RepairArmor(int amount)
    {
        CurrentArmor = Mathf.Clamp(CurrentArmor + amount, 0, GetMaxArmor());
    }

    public bool IsDamaged()
    {
        return CurrentHp != GetMaxHp() || CurrentArmor != GetMaxArmor();
    }

    public void RestoreHealthy()
    {
        CurrentHp = GetMaxHp();
        CurrentArmor = GetMaxArmor();
    }

    public void GetLongHeal(float healthAmount, float time)
    {
        // Replaces any timed heal still running. A time within 0.01 of zero heals at once,
        // dropping the fraction. Otherwise 30 health over 3 seconds runs at 10 per second in
        // Update.
        m_LongHealAmount = healthAmount;
        if (FloatEquals.isZero(time, 0.01f))
        {
            m_LongHealAmount = 0;
            GetHeal((int)healthAmount);
        }
        else
        {
            m_LongHealSpeed = healthAmount / time;
        }
    }

    public void HitEnemy(GameEvents.DamageInfo damageInfo)
    {
        // Counts only hits on enemies that are dealt by the player group or started by the player
        // character.
        if ((damageInfo.DamagerGroup != CharacterGroup.Player && damageInfo.Initiator != CharacterManager.Player) ||
            damageInfo.VictimGroup != CharacterGroup.Enemy)
            return;

        ChangeFury(damageInfo.Damage * FuryDamageFactor);
        var enemy = damageInfo.DamagebleObject.GetComponent<BaseCharacterController>();
        if (enemy != null)
        {
            if (enemy.CharacteristicsController.CurrentHp <= 0)
            {
                ChangeFury(FuryByKill);
                // A kill within TimeBetweenCombo of the last one extends the combo; otherwise the
                // combo restarts at 1. With a 3 second window, kills at 10 s and 12 s give combo
                // 2, and a kill at 16 s gives 1.
                CurrentCombo = Time.time > _timeToEndCombo ? 1 : ++CurrentCombo;
                _timeToEndCombo = Time.time + TimeBetweenCombo;
                var cmb = GuiController.Instance.GetPanel<BattleComboPanel>();
                cmb.Combo(CurrentCombo, damageInfo.DamageType, damageInfo.BodyPart == BodyPart.HEAD, false);
            }

            if (MainController.GameMode == GameMode.DeathMatch && !_hitPlayerList.Contains(enemy.NetPlayer.ClientId))
            {
                _hitPlayerList.Add(enemy.NetPlayer.ClientId);
            }
        }
    }

    public void CancelRampage()
    {
        if (IsRampage)
        {
            IsRampage = false;
            // IsRampage is cleared first, because ChangeFury ignores changes during rampage; this
            // call then empties fury.
            ChangeFury(-MaxFury);
            RampageAction(false);
        }
    }

    private void ChangeFury(float delta)
    {
        // A MaxFury of 0 turns fury off and also keeps the ratio below from dividing by zero.
        if (MaxFury == 0)
            return;

        if (AckSystem.AckDisableFX.DisableRage)
            return;

        // Fury is frozen while rampage is active. Reaching MaxFury starts rampage and turns on
        // explosive bullets for RampageTime.
        if (!IsRampage)
        {
            CurrentFury = Mathf.Clamp(CurrentFury + delta, 0, MaxFury);

            if (ChageFuryAction != null)
                ChageFuryAction(CurrentFury/MaxFury);

            if (CurrentFury >= MaxFury)
            {
                IsRampage = true;
                MainController.Instance.BattleController.BonusController.ActivateFromDefault(BonusType.ExploBullets,
                    RampageTime);
                RampageAction(true);
            }
        }
    }

    public void SetNetworkHealthStatus(int health, int armor)
    {
        // Higher server values are not applied at once. They are stored, and the one second timer
        // starts again only when they differ from the values already pending; Update applies them
        // if nothing lower arrives first.
        if (health > CurrentHp || armor > CurrentArmor)
        {
            if (HealthPossibleError != health || ArmorPossibleError != armor)
            {
                PossibleErrorsCheckTime = Time.unscaledTime + 1;
                HealthPossibleError = health;
                ArmorPossibleError = armor;
            }
            return;
        }
        // A status at or below the local values cancels any pending increase.
        PossibleErrorsCheckTime = 0;
        HealthPossibleError = 0;
        ArmorPossibleError = 0;

        // Health and armor losses are added into one delta; local 50/20 and server 40/20 give a
        // damage report of 10.
        var delta = CurrentHp - health + CurrentArmor - armor;
        if (delta == 0) return;
        CurrentHp = health;
        CurrentArmor = armor;
        if (delta > 0)
        {
            GetDamageAction(delta, null);
            OnReceiveDamage.Invoke(GameEvents.ZeroInfo);
        }
        else
        {
            GetHealAction(delta);
        }
    }

    public void NetworkPlayerDeath(GameEvents.NetworkPlayerKillInfo killInfo)
    {
        // The local player's own death is ignored here.
        var me = MainController.Instance.Network.Game.MyPlayer;
        var victimId = killInfo.Victim.NetPlayer.ClientId;
        if (victimId == me.ClientId) return;

        var hittedEnemy = false;
        if (killInfo.Killer.NetPlayer.ClientId == me.ClientId)
        {
            // The local player's own kills always add to the combo here, without the time window
            // that HitEnemy uses.
            ++CurrentCombo;
        }
        else
        {
            hittedEnemy = _hitPlayerList.Contains(victimId);
        }
        // The victim leaves the hit list whether or not it counted, so a later death of the same
        // player needs a new hit.
        if (_hitPlayerList.Contains(victimId))
        {
            _hitPlayerList.Remove(victimId);
        }
        var damageType = DamageType.BULLET;
        // Only an ITEM slot is shown as an explosion; every other slot type counts as a bullet.
        switch (killInfo.Slot.SlotType)
        {
            case ArmorySlotType.ITEM:
                damageType = DamageType.EXPLOSION;
                break;
        }
        
        if (killInfo.Killer.NetPlayer.ClientId == me.ClientId || hittedEnemy)
        {
            var cmb = GuiController.Instance.GetPanel<BattleComboPanel>();
            cmb.Combo(CurrentCombo, damageType, killInfo.IsHeadshot, hittedEnemy);
        }
    }
}
