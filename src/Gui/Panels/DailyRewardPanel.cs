/*
 * Builds the daily-reward screen: one toggle object per configured day, a money widget for gold
 * and diamonds, and pools of item and weapon widgets that share RewardParent. Initialize creates
 * the day toggles first, then the reward widgets, then wires the Claim button and the background.
 * When a day's toggle turns on, its callback calls SelectReward, which fills the pools from that
 * day's pack and hides the entries it does not use. Claim hides the panel and opens the lobby once
 * the hide animation has had time to play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using ArrayExtension;
using Gui.Mono;

namespace Gui.Panels
{
    public class DailyRewardPanel : BasePanel
    {
        public GameObject DailyRewardParent;
        /// <summary>
        /// Holds the money, item and weapon reward widgets; CenteredGrid lays them out again after
        /// every selection.
        /// </summary>
        public GameObject RewardParent;
        public UILabel DayRewardLabel;
        public UIButton ClaimButton;
        public TweenAnimationGroup ShowPanelAnimationGroup;
        public TweenAnimationGroup StartHideAnimationGroup;
        public TweenAnimationGroup HidePanelAnimationGroup;

        private MoneyListReward _moneyListReward;
        /// <summary>
        /// Day objects in configuration order, so the last entry is the last day.
        /// </summary>
        private readonly List<DailyRewardObject> _dailyRewardObjectList = new List<DailyRewardObject>();
        private readonly List<ItemReward> _itemRewardList = new List<ItemReward>();
        /// <summary>
        /// Pool sizes are fixed in Initialize and are never changed by SelectReward, which only
        /// shows or hides entries.
        /// </summary>
        private readonly List<InventoryWeaponObject> _weaponObjectList = new List<InventoryWeaponObject>();

        public override void Initialize()
        {
            base.Initialize();
            // The same group number is passed to every day object, so all of them share one toggle
            // group.
            var groupIndex = 1;
            var rewards = StaticData.Instance.DailyRewardData.Container.Days;
            for (var rewardIndex = 0; rewardIndex < rewards.Count; ++rewardIndex)
            {
                // A fresh local is made on each pass, so each callback captures its own day and
                // not the loop counter.
                var dailyReward = rewards[rewardIndex];
                // The day whose reward was given starts active (the armory has already moved
                // DailyRewardDay past it); that may trigger the callback and the first SelectReward
                // during Initialize.
                CreateDailyReward(groupIndex, rewardIndex == MainController.GameStates.Player.DailyRewardDay - 1, rewardIndex, value =>
                {
                    if (value)
                    {
                        SelectReward(dailyReward);
                    }
                });
            }
            // Runs once, after every day object has been added, so the grid positions all of them
            // in a single pass.
            DailyRewardParent.GetComponent<UIGrid>().Reposition();

            // Day animations start after the whole show group has finished, plus 0.1 s; for
            // example, a 0.5 s group gives a delay of 0.6 s.
            var showDelay = ShowPanelAnimationGroup.GetMaxPlayTime() + 0.1f;
            _dailyRewardObjectList.ForEach(dailyReward => dailyReward.InitializeAnimation(showDelay));

            var dailyRewardObject = _dailyRewardObjectList[_dailyRewardObjectList.Count - 1];
            // Single requires the last day object to have exactly one TweenAnimationGroup that is
            // not a show group; otherwise it throws.
            StartHideAnimationGroup.SetAnchorAnimationGroup(
                new AnchorAnimationGroupInfo(dailyRewardObject.GetComponents<TweenAnimationGroup>().Single(ag => !ag.IsShowGroup), 1f, 0.1f));

            CreateMoneyListReward(ArmoryPriceType.GOLD, ArmoryPriceType.DIAMONDS);
            // Pools are sized to the largest count over all days; they must exist before
            // SelectReward, which indexes into them.
            CreateRewardListByTemplate<ShopItemTemplate>(rewards, CreateItemReward);
            CreateRewardListByTemplate<ShopWeaponTemplate>(rewards, CreateWeaponReward);

            ClaimButton.onClick.Add(new EventDelegate(() =>
            {
                // The guard ignores clicks once MarkVisible(false) has run, so OpenLobby cannot be
                // queued a second time while the panel hides.
                if (IsVisible)
                {
                    OpenLobby();
                }
            }));

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                BaseGuiController.GetPanel<BackgroundPanel>().MarkVisible(true);
            });
        }

        private void OpenLobby()
        {
            MarkVisible(false);
            // The lobby opens after the longest tween in the hide group, so it appears only when
            // the hide animation is complete.
            BaseGuiController.OpenPanelWithDelay<LobbyPanel>(HidePanelAnimationGroup.GetMaxPlayTime());
        }

        private void CreateDailyReward(int toggleGroup, bool isStartActive, int index, Action<bool> onToggleChange)
        {
            var dailyRewardObject = NGUITools.AddChild<DailyRewardObject>(DailyRewardParent, GuiController.Instance.GuiPrefabHolder.DailyRewardObject.gameObject);
            dailyRewardObject.Initialize(new DailyRewardObject.DailyRewardObjectInitializeParams(toggleGroup, isStartActive, index, onToggleChange));
            _dailyRewardObjectList.Add(dailyRewardObject);
            // Each animation group of the day object is registered with the panel through
            // AddAnimationGroup.
            dailyRewardObject.GetComponents<TweenAnimationGroup>().ForEach(AddAnimationGroup);
        }

        private void CreateMoneyListReward(params ArmoryPriceType[] priceTypes)
        {
            _moneyListReward = NGUITools.AddChild<MoneyListReward>(RewardParent, GuiController.Instance.GuiPrefabHolder.MoneyListReward.gameObject);
            _moneyListReward.Initialize(new MoneyListReward.MoneyListRewardInitializeParams(priceTypes));
        }

        private void CreateItemReward()
        {
            var itemReward = NGUITools.AddChild<ItemReward>(RewardParent, GuiController.Instance.GuiPrefabHolder.ItemReward.gameObject);
            itemReward.Initialize(new ItemReward.ItemRewardInitializeParams());
            _itemRewardList.Add(itemReward);
        }

        private void CreateWeaponReward()
        {
            var inventoryWeapon = NGUITools.AddChild<InventoryWeaponObject>(RewardParent, GuiController.Instance.GuiPrefabHolder.InventoryWeaponObject.gameObject);
            inventoryWeapon.Initialize(new InventoryWeaponObject.InventoryWeaponObjectInitializeParams(0, false, null));
            // Disabling the collider stops the weapon preview from receiving clicks or hover.
            inventoryWeapon.GetComponent<Collider2D>().enabled = false;
            _weaponObjectList.Add(inventoryWeapon);
        }

        private void SelectReward(DailyRewardContainer.DailyRewardItem rewardItem)
        {
            var rewards = StaticData.Instance.DailyRewardData.Container.Days;
            for (var dayIndex = 0; dayIndex < rewards.Count; dayIndex++)
            {
                // Days are matched with Equals, and the 1-based position becomes the label; for
                // example, index 2 shows day 3. If several days are equal, the last one wins.
                if (rewards[dayIndex].Equals(rewardItem))
                {
                    DayRewardLabel.text = string.Format("{0} {1}", Translator.Get("dr\\day_x"), dayIndex + 1);
                }
            }

            _moneyListReward.SetMoneyRewards(rewardItem.Pack);
            // Each item slot in the pack fills the next item widget with its type and count; item
            // widgets left over are hidden.
            SetActiveRewardsByTemplate<ShopItemTemplate, ItemReward>(rewardItem, (itemReward, template, count) =>
            {
                itemReward.SetRewardItem(template.ItemType, count);
                itemReward.SetActive(true);
            }, _itemRewardList, itemReward =>
            {
                itemReward.SetActive(false);
            });

            SetActiveRewardsByTemplate<ShopWeaponTemplate, InventoryWeaponObject>(rewardItem, (weaponObject, template, count) =>
            {
                // The weapon widget shows an armory slot built from the template; the slot count
                // is not used here.
                weaponObject.SetWeapon(template.ConstructArmorySlot(Armory.Instance) as ArmorySlotWeapon);
                weaponObject.SetActive(true);
            }, _weaponObjectList, weaponObject =>
            {
                weaponObject.SetActive(false);
            });

            // Repositions after the active flags change, so hidden entries take no space in the
            // centred row.
            RewardParent.GetComponent<CenteredGrid>().Reposition();
        }

        private void CreateRewardListByTemplate<T>(List<DailyRewardContainer.DailyRewardItem> days, Action createAction) where T : ShopAbstractTemplate
        {
            // For example, if the days hold 2, 0 and 3 templates of type T, then 3 widgets are
            // created.
            var maxElementCount =
                days.Max(reward => reward.Pack.SlotTemplates.Count(template => template.Element is T));
            for (var index = 0; index < maxElementCount; index++)
            {
                createAction();
            }
        }

        /// <summary>
        /// The n-th slot template of type T in the pack goes to list[n], and every remaining list
        /// entry is deselected. For example, with a pool of 3 and one match, list[0] is set and
        /// list[1] and list[2] are hidden. The pool is large enough because
        /// CreateRewardListByTemplate sized it from the same days.
        /// </summary>
        private void SetActiveRewardsByTemplate<T, T1>(DailyRewardContainer.DailyRewardItem rewardItem, Action<T1, T, int> setAction, List<T1> list, Action<T1> deselectAction) where T : ShopAbstractTemplate
        {
            var rewardIndex = 0;
            rewardItem.Pack.SlotTemplates.ForEach(template =>
            {
                if (template.Element is T)
                {
                    setAction(list[rewardIndex], template.Element as T, template.Count);
                    ++rewardIndex;
                }
            });

            for (; rewardIndex < list.Count; ++rewardIndex)
            {
                deselectAction(list[rewardIndex]);
            }
        }
    }
}
