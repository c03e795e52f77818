/*
 * Builds one MoneyReward per currency type given at initialization. SetMoneyRewards hides them
 * all, then shows and fills those named by the pack's currency slots, and finally lays out the
 * grid again.
 */
using System.Collections.Generic;
using ArrayExtension;
using Vexe.Runtime.Extensions;

namespace Gui.Mono
{
    public class MoneyListReward : BasePanelObject<MoneyListReward.MoneyListRewardInitializeParams>
    {
        public UnityEngine.GameObject MoneyRewardParent;
        /// <summary>
        /// There is one entry per price type; a duplicate in PriceTypes makes Add throw during
        /// Initialize.
        /// </summary>
        private readonly Dictionary<ArmoryPriceType, MoneyReward> _moneyRewardDictionary = new Dictionary<ArmoryPriceType, MoneyReward>();

        public override void Initialize(MoneyListRewardInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            // create money rewards
            InitParams.PriceTypes.ForEach(CreateMoneyReward);
        }

        private void CreateMoneyReward(ArmoryPriceType type)
        {
            var moneyReward = NGUITools.AddChild<MoneyReward>(MoneyRewardParent, GuiController.Instance.GuiPrefabHolder.MoneyReward.gameObject);

            moneyReward.Initialize(new MoneyReward.MoneyRewardInitializeParams(type));

            _moneyRewardDictionary.Add(type, moneyReward);
        }

        public void SetMoneyRewards(ShopPackTemplate pack)
        {
            // Everything is hidden first so that currencies missing from this pack do not keep
            // values from an earlier call.
            _moneyRewardDictionary.Values.Foreach(moneyReward => moneyReward.SetActive(false));

            var slots = pack.SlotTemplates;
            slots.ForEach(slot =>
            {
                // The as-cast yields null for non-currency slots, which are skipped.
                var currencySlot = slot.Element as ShopCurrencyTemplate;

                if(currencySlot != null)
                {
                    // A pack currency missing from PriceTypes throws KeyNotFoundException. If two
                    // slots share a currency, the last count wins.
                    var moneyReward = _moneyRewardDictionary[currencySlot.Currency];

                    moneyReward.SetValue(currencySlot.Count);
                    moneyReward.SetActive(true);
                }
            });

            // The grid is laid out again after visibility changes.
            MoneyRewardParent.GetComponent<UIGrid>().Reposition();
        }

        public class MoneyListRewardInitializeParams : BasePanelObjectInitializeParams
        {
            public ArmoryPriceType[] PriceTypes;

            /// <summary>
            /// params lets callers list the currencies inline.
            /// </summary>
            public MoneyListRewardInitializeParams(params ArmoryPriceType[] priceTypes)
            {
                PriceTypes = priceTypes;
            }
        }
    }
}
