/*
 * Represents a mercenary shop slot whose bought, active, challenge-death and custom-name flags
 * live in saved shop state. Buy sets both the bought and active flags. Name falls back to the
 * template name when no custom name is stored.
 */
using UnityEngine;

public class ArmorySlotMercenary : ArmorySlot
{
    public ArmorySlotMercenary(ShopMercenaryTemplate mercenary)
    {
        SlotType = ArmorySlotType.MERCENARY;
        MercenaryTemplate = mercenary;
        SlotKey = MercenaryTemplate.MercenaryType.ToString();
        m_StateInfo = MainController.GameStates.Shop.MercenarySlotInfo(SlotKey);
    }

    public ShopMercenaryTemplate MercenaryTemplate { get; private set; }

    private MercenaryStateInfo m_StateInfo;

    public override bool IsBuyed() { return m_StateInfo.Buyed; }

    public void SetChallengeDeathState(bool value)
    {
        m_StateInfo.ChallengeDeathAffected = value;
    }

    public bool IsChallengeDeathAffected()
    {
        return m_StateInfo.ChallengeDeathAffected;
    }

    /// <summary>
    /// A mercenary can be bought but inactive; both flags must be set.
    /// </summary>
    public bool IsBuyedAndActive()
    {
        return m_StateInfo.Buyed && m_StateInfo.Active;
    }

    public override bool IsUnlocked() { return MainController.Instance.GetCharacterLevel() >= GetLevelRequired(); }

    public override int GetLevelRequired() { return MercenaryTemplate.LevelRequired; }

    public override ShopAbstractTemplate GetShopTemplate() { return MercenaryTemplate; }

    public override void Buy(BonusSource source)
    {
        base.Buy(source);
        // Buying also activates the mercenary, so a fresh purchase counts as bought-and-active
        // straight away.
        m_StateInfo.Buyed = true;
        m_StateInfo.Active = true;
    }

    public WeaponInfoContainer GetDefaultWeaponInfoContainer()
    {
        return MercenaryTemplate.DefaultWeapon;
    }

    public void EnhanceArmorSingle()
    {
    }

    public string Name
    {
        get
        {
            // A null or empty stored name shows the template name, so setting an empty string
            // restores the default name.
            return string.IsNullOrEmpty(m_StateInfo.Name) ? MercenaryTemplate.Name : m_StateInfo.Name;
        }
        set
        {
            m_StateInfo.Name = value;
        }
    }
}
