/*
 * Represents a multi-level skill slot whose purchased level is kept in shop state. Each Buy adds
 * one level until the template's level list is used up, and the skill then counts as bought.
 * Unlocking requires the character level for the next level and, if one is set, a bought parent
 * skill.
 */
using UnityEngine;

public class ArmorySlotSkill : ArmorySlot
{
    public ArmorySlotSkill(ShopSkillTemplate skillTemplate)
    {
        SlotType = ArmorySlotType.SKILL;
        SkillTemplate = skillTemplate;
        // The key joins the template's object name with its ToString value.
        SlotKey = SkillTemplate.name.ToString() + "." + SkillTemplate.ToString();
        m_StateInfo = MainController.GameStates.Shop.SkillSlotInfo(SlotKey);
    }

    public ShopSkillTemplate SkillTemplate { get; private set; }

    private SkillStateInfo m_StateInfo;

    /// <summary>
    /// A skill counts as bought only when every level has been purchased, not after its first
    /// purchase.
    /// </summary>
    public override bool IsBuyed() { return !IsEnhanceable(); }

    public override bool IsUnlocked()
    {
        var parentSkillSlot = Armory.Instance.GetSlotByShopTemplate(SkillTemplate.SkillRequired);
        // A null parent slot means there is no prerequisite skill.
        return MainController.Instance.GetCharacterLevel() >= GetLevelRequired()
            && (parentSkillSlot == null || parentSkillSlot.IsBuyed());
    }

    /// <summary>
    /// The current level is the index of the next level to buy. At level 0 the requirement of
    /// Levels[0] applies, and a maxed skill reports 1.
    /// </summary>
    public override int GetLevelRequired() { return IsEnhanceable() ? SkillTemplate.Levels[GetEnhanceLevel()].LevelRequired : 1; }

    public override ShopAbstractTemplate GetShopTemplate() { return SkillTemplate; }

    public override void Buy(BonusSource source)
    {
        base.Buy(source);
        EnhanceSingle();
    }

    public int GetEnhanceLevel() { return m_StateInfo.Level; }

    public bool IsEnhanceable() { return m_StateInfo.Level < SkillTemplate.Levels.Count; }

    private void EnhanceSingle()
    {
        if (IsEnhanceable()) { ++m_StateInfo.Level; }
    }
}
