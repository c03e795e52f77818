/*
 * Represents a consumable item shop slot backed by per-stage counters in shop state. Buy adds one
 * to the Base stage counter. GrabToBattle decides how many base items go into battle.
 * ClearOverrides resets stage counters.
 */
using UnityEngine;

public class ArmorySlotItem : ArmorySlot
{
    private ItemStateInfo m_StateInfo;
    public ArmorySlotItem(ShopItemTemplate _item)
    {
        SlotType = ArmorySlotType.ITEM;
        ItemTemplate = _item;
        SlotKey = ItemTemplate.ItemType.ToString();
        m_StateInfo = MainController.GameStates.Shop.ItemSlotInfo(SlotKey);
    }

    public ShopItemTemplate ItemTemplate { get; private set; }

    public override bool IsBuyed() { return false; }

    public override bool IsUnlocked() { return MainController.Instance.GetCharacterLevel() >= GetLevelRequired(); }

    public override int GetLevelRequired() { return ItemTemplate.LevelRequired; }

    public override ShopAbstractTemplate GetShopTemplate() { return ItemTemplate; }

    public override void Buy(BonusSource source)
    {
        base.Buy(source);
        // Each purchase adds exactly one item to the Base stage, whatever the pack size elsewhere.
        m_StateInfo.AddTo(ItemsOverrideStage.Base, 1);
        NetStat.Bonus(ItemTemplate.ItemType.ToString(), 1, 0, source);
    }

    public bool IsPvP()
    {
        return ItemTemplate.ItemType.IsPvP();
    }

    public int GetBuyedCount() { return m_StateInfo.VisibleCount; }

    public int GetBattleCount() { return m_StateInfo.BattleCount; }

    public void GrabToBattle(bool isEquiped, int max)
    {
        // Takes at most max items from the Base counter, and only if the item is equipped or is a
        // PvP item; otherwise none are taken. For example, 5 owned with max 3 takes 3.
        m_StateInfo.BaseTakenToBattle = (isEquiped || IsPvP()) ? Mathf.Min(max, m_StateInfo.Counters[(int)ItemsOverrideStage.Base]) : 0;
    }

    public void ClearOverrides(ItemsOverrideStage stage)
    {
        if (stage == ItemsOverrideStage.CLEAR_ALL)
        {
            // CLEAR_ALL zeroes every counter from index 1 upward and leaves index 0 as it is.
            for (int i = 1; i < m_StateInfo.Counters.Length; ++i)
            {
                m_StateInfo.Counters[i] = 0;
            }
        }
        else
        {
            m_StateInfo.Counters[(int)stage] = 0;
        }
    }
}
