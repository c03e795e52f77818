/*
 * Shows how an armor slot's enhancement would change level, health and armor, and buys the next
 * enhancement. Initialize builds three rows whose from and to delegates read _slot at update time,
 * so each row gives 0 until Show sets a slot. Show stores the slot, fills the header and icon, and
 * calls UpdateInfo; UpdateInfo reads _slot with no null check, so it runs only after Show. A
 * successful purchase refreshes this panel and any visible mercenary or inventory panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gui.Mono;

namespace Gui.Panels
{
    public class GearUpgradePanel : BasePanel
    {
        public UILabel HeadLabel;
        public GameObject UpgradeInfoParent;
        public UIButton UpgradeButton;
        public UIButton CloseButton;
        public UISprite GearIconSprite;
        public UILabel GearCountLabel;

        private ArmorySlotArmor _slot;
        private List<GearUpgradeInfo> _upgradeInfoList = new List<GearUpgradeInfo>();

        public override void Initialize()
        {
            base.Initialize();
            // The level is shown 1-based: an enhance level of 2 shows as 3 moving to 4.
            CreateUpgradeInfo("menu\\level", () => _slot != null ? (_slot.GetEnhanceLevel() + 1) : 0, () => _slot != null ? (_slot.GetEnhanceLevel() + 2) : 0);
            CreateUpgradeInfo("gear\\hp", () =>
            {
                if (_slot == null) return 0;
                var owner = _slot.ArmorTemplate.ArmorOwner;
                var current = Armory.Instance.GetHealth(owner);
                return current;
            }, () =>
            {
                if (_slot == null) return 0;
                var owner = _slot.ArmorTemplate.ArmorOwner;
                var current = Armory.Instance.GetHealth(owner);
                // The owner's total health, plus the slot's gain at the next level. For example,
                // with a total of 500 and a slot that gives 100 now and 130 next, the row shows
                // 500 then 530.
                return current + _slot.GetHealth(_slot.GetEnhanceLevel() + 1) - _slot.GetHealth();
            });
            CreateUpgradeInfo("gear\\armor", () =>
            {
                if (_slot == null) return 0;
                var owner = _slot.ArmorTemplate.ArmorOwner;
                var current = Armory.Instance.GetArmor(owner);
                return current;
            }, () =>
            {
                if (_slot == null) return 0;
                var owner = _slot.ArmorTemplate.ArmorOwner;
                var current = Armory.Instance.GetArmor(owner);
                // Works like the health row, using the owner's total armor and the slot's armor at
                // the current and next enhance levels.
                return current + _slot.GetArmor(_slot.GetEnhanceLevel() + 1) - _slot.GetArmor();
            });
            UpgradeInfoParent.GetComponent<UIGrid>().Reposition();

            CloseButton.onClick.Add(new EventDelegate(() =>
            {
                MarkVisible(false);
            }));

            UpgradeButton.onClick.Add(new EventDelegate(() =>
            {
                // The callback refreshes panels only on OK_SUCCESS, but it plays sound feedback
                // for every result, errors included.
                Armory.Instance.BuySlot(_slot, (result, pricePair, slot) =>
                {
                    if (result == ArmoryOpResult.OK_SUCCESS)
                    {
                        UpdateInfo();
                        var mercenaryPanel = BaseGuiController.GetPanel<MercenaryPanel>();
                        if (mercenaryPanel.IsVisible)
                        {
                            mercenaryPanel.UpdateInfo();
                        }
                        var inventoryPanel = BaseGuiController.GetPanel<InventoryPanel>();
                        if (inventoryPanel.IsVisible)
                        {
                            inventoryPanel.UpdateInfo();
                        }
                    }
                    result.Feedback(SoundSample.BuySound, SoundSample.DefaultError, pricePair);
                });
            }));
        }

        private void CreateUpgradeInfo(string nameKey, Func<int> getFromValueFunc, Func<int> getToValueFunc)
        {
            var upgradeInfo = NGUITools.AddChild<GearUpgradeInfo>(UpgradeInfoParent, GuiController.Instance.GuiPrefabHolder.GearUpgradeInfo.gameObject);
            upgradeInfo.Initialize(new GearUpgradeInfo.GearUpgradeInfoInitializeParams(nameKey, getFromValueFunc, getToValueFunc));
            _upgradeInfoList.Add(upgradeInfo);
        }

        public void Show(ArmorySlotArmor slotArmor)
        {
            _slot = slotArmor;
            HeadLabel.text = string.Format("{0} {1}", Translator.Get("menu\\upgrade"), slotArmor.ArmorTemplate.Armor.ArmorName);
            GuiController.SetSpriteByHeight(GearIconSprite, slotArmor.ArmorTemplate.Armor.SpriteName);
            UpdateInfo();
            MarkVisible(true);
        }

        private void UpdateInfo()
        {
            _upgradeInfoList.ForEach(upgradeInfo =>
            {
                upgradeInfo.UpdateInfo();
            });

            var fromLevel = _slot.GetEnhanceLevel();
            // Fetches the price of the next enhance level, the same level that the to-value rows
            // show.
            var pricePair = _slot.GetCurrentPricePair(fromLevel + 1);
            var itemCount = MainController.GameStates.Player.Funds[pricePair.PriceType];
            // The ratio of owned currency to price chooses the progress colour; for example, 30
            // owned against a price of 60 gives 0.5.
            var lerpValue = (float)itemCount/pricePair.Price;
            var resultColor = GuiController.ColorMasLerp(GuiController.GearProgressiveColors, lerpValue);

            // Uses NGUI colour tags: the owned count appears in the progress colour and "/price"
            // in the default gear text colour.
            GearCountLabel.text = string.Format("[{2}]{0}[-][{3}]/{1}[-]", itemCount, pricePair.Price, NGUIText.EncodeColor(resultColor), NGUIText.EncodeColor(GuiController.GearTextDefaultColor));
        }
    }
}
