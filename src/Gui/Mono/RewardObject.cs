/*
 * Shows one reward as a UI tile: an armor item, a currency, experience or an energy refill.
 * Initialize must run first, because it registers the tap handler and fills the group dictionary
 * that every setter and SetSize rely on. SetReward picks a setter from the price type. Each setter
 * shows one group, writes the count label, sets the icon and hint text, and then activates the
 * object.
 */
#region using

using System.Collections.Generic;
using System.Linq;
using Gui.Panels;
using UnityEngine;
using Vexe.Runtime.Extensions;

#endregion

namespace Gui.Mono
{
    public class RewardObject : BasePanelObject<RewardObject.RewardObjectInitializeParams>
    {
        #region INNER

        public enum RewardType
        {
            ICON,
            XP,
            REFILL_ENERGY,
        }

        public class RewardObjectInitializeParams : BasePanelObjectInitializeParams
        {
        }

        #endregion

        #region MEMBERS

        /// <summary>
        /// The Inspector assigns these references. Initialize and the setters use them without null
        /// checks.
        /// </summary>
        public UISprite IconSprite;
        public UILabel CountLabel;
        public GameObject IconGroup;
        public GameObject XpGroup;
        public GameObject RefillGroup;

        public UIButton Button;

        public UIAtlas MoneyAtlas;
        public UIAtlas GearAtlas;

        /// <summary>
        /// The hint shown on tap. The most recent setter call overwrites it.
        /// </summary>
        private string _hintText;

        #endregion

        /// <summary>
        /// Maps each reward type to its group object. It stays empty until Initialize runs, so
        /// SetGroup and SetSize do nothing before then.
        /// </summary>
        private Dictionary<RewardType, GameObject> _rewardGroupDictionary = new Dictionary<RewardType, GameObject>();

        /// <summary>
        /// Price types in this list resolve to the player's armor slots.
        /// </summary>
        private static List<ArmoryPriceType> _playerGearTypes = new List<ArmoryPriceType>
        {
            ArmoryPriceType.ARM_P1,
            ArmoryPriceType.ARM_P2,
            ArmoryPriceType.ARM_P3,
            ArmoryPriceType.ARM_P4
        };

        /// <summary>
        /// Price types in this list resolve to the MERC1 owner's armor slots.
        /// </summary>
        private static List<ArmoryPriceType> _mercenaryGearTypes = new List<ArmoryPriceType>
        {
            ArmoryPriceType.ARM_M1,
            ArmoryPriceType.ARM_M2,
            ArmoryPriceType.ARM_M3,
            ArmoryPriceType.ARM_M4
        };

        #region METHODS

        public override void Initialize(RewardObjectInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            // The lambda reads _hintText when the button is clicked, not here, so it shows
            // whatever the last setter stored.
            Button.onClick.Add(new EventDelegate(() =>
            {
                var hintPanel = GuiController.Instance.GetPanel<HintPanel>();
                hintPanel.Show(_hintText, 2f);
            }));

            // Dictionary.Add throws on a duplicate key, so calling Initialize a second time fails
            // here. By then it has already added a second click handler.
            _rewardGroupDictionary.Add(RewardType.ICON, IconGroup);
            _rewardGroupDictionary.Add(RewardType.XP, XpGroup);
            _rewardGroupDictionary.Add(RewardType.REFILL_ENERGY, RefillGroup);
        }

        public void SetItem(ArmoryPriceType armorPriceType, int count)
        {
            SetGroup(RewardType.ICON);
            SetCount(count);
            // A type in neither list asks the armory for StatsOwnerType.UNKNOWN slots.
            var statsOwnerType = _playerGearTypes.Contains(armorPriceType) 
                ? StatsOwnerType.PLAYER 
                : _mercenaryGearTypes.Contains(armorPriceType) 
                ? StatsOwnerType.MERC1 
                : StatsOwnerType.UNKNOWN;
            var armorSlots = Armory.Instance.GetArmorSlots(statsOwnerType);
            // Slots are matched only by the type of their first price entry. Single throws if no
            // slot matches or if more than one does.
            var slot = armorSlots.Single(s => s.ArmorTemplate.PriceList[0].PriceType == armorPriceType);
            IconSprite.atlas = GearAtlas;
            BaseGuiController.SetSprite(IconSprite, slot.ArmorTemplate.Armor.SpriteName, 1f);
            _hintText = slot.ArmorTemplate.Armor.ArmorName;

            SetActive(true);
        }

        public void SetMoney(ArmoryPriceType priceType, int count)
        {
            SetGroup(RewardType.ICON);
            SetCount(count);
            IconSprite.atlas = MoneyAtlas;
            var spriteName = BaseGuiController.GetMoneySpriteName(priceType);
            BaseGuiController.SetSprite(IconSprite, spriteName, 1.5f);
            _hintText = BaseGuiController.GetPriceTypeText(priceType);

            SetActive(true);
        }

        public void SetXp(int count)
        {
            SetGroup(RewardType.XP);
            SetCount(count);
            _hintText = HintPanel.GetExpHint();

            SetActive(true);
        }

        public void SetRefillEnergy()
        {
            SetGroup(RewardType.REFILL_ENERGY);
            // Passing zero blanks the label, because only positive counts are displayed.
            SetCount(0);
            _hintText = HintPanel.GetEnergyRefillHint();

            SetActive(true);
        }

        public void SetReward(ArmoryPriceType priceType, int count)
        {
            // Any price type not listed changes nothing, so the tile keeps its previous content
            // and active state.
            switch (priceType)
            {
                case ArmoryPriceType.EXPERIENCE:
                    SetXp(count);
                    break;
                case ArmoryPriceType.GOLD:
                case ArmoryPriceType.DIAMONDS:
                case ArmoryPriceType.VALOR:
                    SetMoney(priceType, count);
                    break;
                case ArmoryPriceType.ARM_P1:
                case ArmoryPriceType.ARM_P2:
                case ArmoryPriceType.ARM_P3:
                case ArmoryPriceType.ARM_P4:
                case ArmoryPriceType.ARM_M1:
                case ArmoryPriceType.ARM_M2:
                case ArmoryPriceType.ARM_M3:
                case ArmoryPriceType.ARM_M4:
                    SetItem(priceType, count);
                    break;
            }
        }

        private void SetGroup(RewardType rewardType)
        {
            // Activates only the group whose key equals rewardType and deactivates every other
            // group.
            _rewardGroupDictionary.Foreach(pair => pair.Value.SetActive(pair.Key == rewardType));
        }

        private void SetCount(int count)
        {
            // For example, a count of 5 gives "5", while 0 or -3 leaves the label empty.
            CountLabel.text = count > 0
                ? count.ToString()
                : string.Empty;
        }

        public void SetActive(bool isActive)
        {
            this.gameObject.SetActive(isActive);
        }

        public void SetSize(int widgetSize, float iconScale)
        {
            var widget = this.GetComponent<UIWidget>();
            // Width and height get the same value, so the widget is always square.
            widget.width = widget.height = widgetSize;

            foreach (var value in _rewardGroupDictionary.Values)
            {
                // Every group is scaled, including hidden ones, so the scale still holds after a
                // later SetGroup switch.
                value.transform.localScale = Vector3.one * iconScale;
            }

            var widgets = this.GetComponentsInChildren<UIWidget>();
            // Anchors are refreshed after the resize so that child widgets reposition against the
            // new size. GetComponentsInChildren also returns this object's own widget.
            widgets.Foreach(w => w.UpdateAnchors());
        }

        #endregion
        
    }
}
