/*
 * Collects interface prefabs assigned in the Inspector into one serializable object. GetPrefabs
 * turns every slot except MapObjectObjective into the game object its component sits on, giving
 * one flat array of the whole set. No state is shared beyond these fields, and the method only
 * reads them.
 */
using System;
using Gui.Mono;
using UnityEngine;

/// <summary>
/// Inspector slots for the interface prefabs; each must be assigned, because GetPrefabs reads every
/// listed one and throws on an empty slot.
/// </summary>
[Serializable]
public class GuiPrefabHolder
{
    /// <summary>
    /// Unity stores Inspector assignments by field name, so renaming any field here drops its
    /// assigned prefab from existing scenes and assets.
    /// </summary>
    public GameModeButton GameModeButton;
    public MoneyWidget MoneyWidget;
    public NavigationButton NavigationButton;
    public SideNavigationButton SideNavigationButton;
    public MissionPageButton MissionPageButton;
    public PosibleRewardInfo PosibleRewardInfo;
    public RewardObject RewardObject;
    public ObjectiveInfo ObjectiveInfo;
    public MapObject MapObject;
    /// <summary>
    /// MapObjectObjective and MoneyWidget... MapObjectObjective is not in the GetPrefabs array, so
    /// it is not part of that set.
    /// </summary>
    public GameObject MapObjectObjective;
    public PackObject PackObject;
    public PackPriceWidget PackPriceWidget;
    public PackBuyButton PackBuyButton;
    public PlayerWeaponSlot PlayerWeaponSlot;
    public WeaponCharacteristicInfo WeaponCharacteristicInfo;
    public Gui.Mono.WeaponInfoContainer WeaponInfoContainer;
    public WeaponTypeToggle WeaponTypeToggle;
    public InventoryWeaponObject InventoryWeaponObject;
    public StatWidget StatWidget;
    public GearObject GearObject;
    public GearUpgradeInfo GearUpgradeInfo;
    public ModeToggle ModeToggle;
    public UILabel ProfileStatLabel;
    public BuyDiamondObject BuyDiamondObject;
    public LeagueInfoWidget LeagueInfoWidget;
    public LeagueInfoStatWidget LeagueInfoStatWidget;
    public Gui.Mono.ItemObject ItemObject;
    /// <summary>
    /// The field name differs from its type, PvpTableItem; GetPrefabs reads it by this field name.
    /// </summary>
    public PvpTableItem TableItemObject;
    public TeamResultContainer TeamResultContainer;
    public PlayerResultInfo PlayerResultInfo;
    public PvpLoadPlayerInfo PvpLoadPlayerInfo;
    public DailyRewardObject DailyRewardObject;
    public MoneyListReward MoneyListReward;
    public MoneyReward MoneyReward;
    public ItemReward ItemReward;
    public KillMessageInfo KillMessageInfo;
    /// <summary>
    /// This field holds a MapRewardInfo under the name PvpRewardInfo, and GetPrefabs reads it under
    /// that name.
    /// </summary>
    public MapRewardInfo PvpRewardInfo;
    public MultiplayerBattleStatisticWidget MultiplayerBattleStatisticWidget;
    public AchievementObject AchievementObject;
    public SettingsTabToggle SettingsTabToggle;
    /// <summary>
    /// DebugButton is also read by GetPrefabs, so even this slot must be filled, or building the
    /// array fails.
    /// </summary>
    public UIButton DebugButton;

    /// <summary>
    /// Returns the listed prefabs' game objects; the order differs from the field order, so callers
    /// should not rely on position.
    /// </summary>
    public GameObject[] GetPrefabs()
    {
        // The array has 40 entries for the 41 fields, because only MapObjectObjective is left out.
        // A field added above is not returned until it is also listed here. Each entry is read
        // through the component's gameObject, so the array holds GameObjects rather than the
        // component types the fields declare.
        return new GameObject[]
            {
                GameModeButton.gameObject,
                MoneyWidget.gameObject,
                NavigationButton.gameObject,
                SideNavigationButton.gameObject,
                MissionPageButton.gameObject,
                PosibleRewardInfo.gameObject,
                ObjectiveInfo.gameObject,
                MapObject.gameObject,
                PackObject.gameObject,
                PackPriceWidget.gameObject,
                PackBuyButton.gameObject,
                PlayerWeaponSlot.gameObject,
                WeaponCharacteristicInfo.gameObject,
                WeaponInfoContainer.gameObject,
                WeaponTypeToggle.gameObject,
                InventoryWeaponObject.gameObject,
                ModeToggle.gameObject,
                ProfileStatLabel.gameObject,
                BuyDiamondObject.gameObject,
                LeagueInfoStatWidget.gameObject,
                ItemObject.gameObject,
                TableItemObject.gameObject,
                TeamResultContainer.gameObject,
                PlayerResultInfo.gameObject,
                PvpLoadPlayerInfo.gameObject,
                DailyRewardObject.gameObject,
                MoneyListReward.gameObject,
                MoneyReward.gameObject,
                ItemReward.gameObject,
                KillMessageInfo.gameObject,
                PvpRewardInfo.gameObject,
                MultiplayerBattleStatisticWidget.gameObject,
                StatWidget.gameObject,
                GearObject.gameObject,
                GearUpgradeInfo.gameObject,
                RewardObject.gameObject,
                LeagueInfoWidget.gameObject,
                AchievementObject.gameObject,
                SettingsTabToggle.gameObject,
                DebugButton.gameObject,
            };
    }
}
