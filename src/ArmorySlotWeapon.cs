/*
 * Represents a weapon shop slot that keeps bought, enhance-level and blueprint-level state. It
 * computes power by interpolating between base and max power over the enhance levels. The damage,
 * accuracy, fire-rate and reload-time values are normalised to 0..1 for display, along with how
 * much one enhance changes each of them. EnhanceSingle and AccumulateBlueprintSingle advance the
 * levels up to the template's counts.
 */
using UnityEngine;
using System;
using System.Linq;

public class ArmorySlotWeapon : ArmorySlot
{
    /// <summary>
    /// Scale limits that divide raw weapon stats to produce the 0..1 values below.
    /// </summary>
    private const int STATS_DAMAGE_MAX = 500;
    private const float STATS_ACCURACY_MAX = 4.0f;
    private const float STATS_FIRERATE_MAX = 16.0f;
    private const float STATS_RELOADTIME_MAX = 4.0f;
    private WeaponStateInfo m_StateInfo;
    public ArmorySlotWeapon(ShopWeaponTemplate weapon, bool isNetworkInstance = false)
    {
        SlotKey = weapon.Weapon.WeaponName;
        SlotType = ArmorySlotType.WEAPON;
        WeaponTemplate = weapon;
        m_StateInfo = isNetworkInstance ?  new WeaponStateInfo() : MainController.GameStates.Shop.WeaponSlotInfo(SlotKey);
        // The weapon is hidden from the market if any daily reward pack contains it, unless the
        // player already bought it.
        ShowInMarket = !StaticData.Instance.DailyRewardData.Container.Days.Any(rewardItem => rewardItem.Pack.SlotTemplates.Any(template => template.Element.Equals(weapon))) || m_StateInfo.Buyed;
    }

    public ShopWeaponTemplate WeaponTemplate { get; private set; }

    public bool ShowInMarket
    {
        get;
        set;
    }

    public override bool IsBuyed() { return m_StateInfo.Buyed; }

    public override bool IsUnlocked() { return MainController.Instance.GetCharacterLevel() >= GetLevelRequired(); }

    public override int GetLevelRequired() { return WeaponTemplate.LevelRequired; }

    public override ShopAbstractTemplate GetShopTemplate() { return WeaponTemplate; }

    public override void Buy(BonusSource source)
    {
        base.Buy(source);
        m_StateInfo.Buyed = true;
        NetStat.Bonus("Weapon_" + WeaponTemplate.Weapon.WeaponName, 1, 0, source);
    }

    public bool IsBlueprint()
    {
        return WeaponTemplate.BlueprintLevelsCount > 0;
    }

    public int GetBlueprintLevel()
    {
        return m_StateInfo.BlueprintLevel;
    }
    public int GetBlueprintLevelMax()
    {
        return WeaponTemplate.BlueprintLevelsCount;
    }
    public int GetBasePower() { return WeaponTemplate.BasePower; }

    public int GetPower()
    {
        var basePower = WeaponTemplate.BasePower;
        var maxPower = WeaponTemplate.MaxPower;
        // Power is interpolated linearly by enhance progress. For example, base 100, max 200 and
        // enhance 3 of 10 give 100 + 0.3 × 100 = 130.
        return basePower + (int)((float)GetEnhanceLevel() / WeaponTemplate.EnhanceLevelsCount * (maxPower - basePower));
    }

    public int GetMaxPower() { return WeaponTemplate.MaxPower; }

    public bool IsEnhanceable() { return m_StateInfo.EnhanceLevel < GetEnhanceLevelMax(); }

    public int GetEnhanceLevel() { return m_StateInfo.EnhanceLevel; }

    public int GetEnhanceLevelMax()
    {
        return  WeaponTemplate.EnhanceLevelsCount;
    }

    public float GetDamage()
    {
        // For example, damage 100 plus 2 enhances of 25 gives 150 / 500 = 0.3.
        return Mathf.Clamp01((WeaponTemplate.Weapon.Damage + GetEnhanceLevel() * WeaponTemplate.EnhanceSettings.DamagePerEhnance) / (float)STATS_DAMAGE_MAX);
    }

    public float GetDamagePerEnhance()
    {
        return Mathf.Clamp01(WeaponTemplate.EnhanceSettings.DamagePerEhnance / (float)STATS_DAMAGE_MAX);
    }

    public float GetDamageMax()
    {
        return STATS_DAMAGE_MAX;
    }

    public float GetAccuracy()
    {
        // Each enhance shrinks the error angle by a fraction, and a smaller angle gives a higher
        // value. For example, angle 2, 0.1 per enhance and level 1 give 1 − (0.9 × 2 / 4) = 0.55.
        return Mathf.Clamp01(1.0f - Mathf.Clamp01((1.0f - GetEnhanceLevel() * WeaponTemplate.EnhanceSettings.AccuracyPerEhnance) * WeaponTemplate.Weapon.MaxErrorAngle / STATS_ACCURACY_MAX));
    }

    public float GetAccuracyPerEnhance()
    {
        return Mathf.Clamp01(WeaponTemplate.EnhanceSettings.AccuracyPerEhnance * WeaponTemplate.Weapon.MaxErrorAngle / STATS_ACCURACY_MAX);
    }

    public float GetAccuracyMax()
    {
        return 100.0f;
    }

    public float GetFireRate()
    {
        // FireRate is inverted before scaling, so a smaller value rates higher. For example, 0.1
        // with no enhance gives (1 / 0.1) / 16 = 0.625.
        return Mathf.Clamp01(1.0f / (WeaponTemplate.Weapon.FireRate + GetEnhanceLevel() * WeaponTemplate.EnhanceSettings.FireRatePerEhnance) / STATS_FIRERATE_MAX);
    }
    private float GetFireRateEx(int enhanceLevel)
    {
        return Mathf.Clamp01(1.0f / (WeaponTemplate.Weapon.FireRate + enhanceLevel * WeaponTemplate.EnhanceSettings.FireRatePerEhnance) / STATS_FIRERATE_MAX);
    }

    public float GetFireRatePerEnhance()
    {
        // The gain from the first enhance, measured between levels 0 and 1. If an enhance would
        // lower the rated value, the clamp reports 0.
        return Mathf.Clamp01(GetFireRateEx(1) - GetFireRateEx(0));
    }

    public float GetFireRateMax()
    {
        return STATS_FIRERATE_MAX;
    }

    public float GetReloadTime()
    {
        // Shorter reloads rate higher. For example, a reload of 2 gives (4 − 2) / 4 = 0.5, and
        // reloads of 4 or more give 0.
        return Mathf.Clamp01((STATS_RELOADTIME_MAX - (WeaponTemplate.Weapon.ReloadTime + GetEnhanceLevel() * WeaponTemplate.EnhanceSettings.ReloadTimePerEhnance)) / STATS_RELOADTIME_MAX);
    }

    public float GetReloadTimePerEnhance()
    {
        // Only a negative per-enhance reload change gives a nonzero value; a positive change
        // clamps to 0.
        return Mathf.Clamp01((0.0f - WeaponTemplate.EnhanceSettings.ReloadTimePerEhnance) / STATS_RELOADTIME_MAX);
    }

    public float GetReloadTimeMax()
    {
        return 40.0f;
    }

    public void EnhanceSingle()
    {
        // Stops at EnhanceLevelsCount, so calls at the cap do nothing.
        if (IsEnhanceable()) { ++m_StateInfo.EnhanceLevel; }
    }

    public void AccumulateBlueprintSingle()
    {
        // Blueprint progress stops at BlueprintLevelsCount in the same way.
        if(m_StateInfo.BlueprintLevel < WeaponTemplate.BlueprintLevelsCount) { ++m_StateInfo.BlueprintLevel; }
    }
}
