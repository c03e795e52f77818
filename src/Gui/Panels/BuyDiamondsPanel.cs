/*
 * Shared base for the shops that sell a currency for real money. It creates one BuyDiamondObject
 * per armory currency slot that sells the subclass's PriceType, and refreshes all of them on each
 * PreShow. The two subclasses differ only in PriceType: GOLD for credits and DIAMONDS for
 * diamonds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gui.Mono;
using UnityEngine;
using Vexe.Runtime.Extensions;
using Object = UnityEngine.Object;

namespace Gui.Panels
{
    public abstract class BaseBuyPanel : BasePanel
    {
        public GameObject BuyParent;

        protected List<BuyDiamondObject> BuyDiamondList = new List<BuyDiamondObject>();

        protected abstract ArmoryPriceType PriceType { get; }

        public override void Initialize()
        {
            base.Initialize();


            AddSubPanel(BaseGuiController.GetPanel<BackgroundPanel>());

            // A slot qualifies only when its currency matches PriceType and the first entry of its
            // price list is priced in REAL. Later price entries are not checked.
            IEnumerable<ArmorySlotCurrency> slots = Armory.Instance.GetCurrencySlots().Where(slot => slot.CurrencyTemplate.Currency == PriceType &&
                                                                                                     slot.CurrencyTemplate.PriceList[0].PriceType == ArmoryPriceType.REAL);
            slots.Foreach(CreateDiamondObject);

            BuyParent.GetComponent<UIGrid>().Reposition();


            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                TopPanel topPanel = BaseGuiController.GetPanel<TopPanel>();
                BasePanel topPeekPanel = topPanel.GetPeekPanel();
                // Moving from one buy panel to another does not push a second entry onto the top
                // panel's stack.
                if (!(topPeekPanel is BaseBuyPanel))
                {
                    topPanel.AddPanelToStack(this);
                }

                BuyDiamondList.ForEach(buyDiamond => buyDiamond.UpdateInfo());
            });
        }

        private void CreateDiamondObject(ArmorySlotCurrency slot)
        {
            BuyDiamondObject diamondObject = NGUITools.AddChild<BuyDiamondObject>(BuyParent, GuiController.Instance.GuiPrefabHolder.BuyDiamondObject.gameObject);
            diamondObject.Initialize(new BuyDiamondObject.BuyDiamondObjectInitializeParams(slot));

            BuyDiamondList.Add(diamondObject);
        }
    }


    public class BuyCreditsPanel : BaseBuyPanel
    {
        protected override ArmoryPriceType PriceType { get { return ArmoryPriceType.GOLD; } }
    }

    public class BuyDiamondsPanel : BaseBuyPanel
    {
        protected override ArmoryPriceType PriceType { get { return ArmoryPriceType.DIAMONDS; } }
    }
}
