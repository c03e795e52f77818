/*
 * Shows one purchasable currency slot: its name, icon, amount and price, tinted green, with a
 * button that buys it. Initialize fills the widgets from the slot's currency template. It then
 * wires the button so that a purchase through Armory opens the reward panel on success and plays
 * feedback for every result. UpdateInfo sets the price text from the template's first price entry,
 * or from the purchaser's price string when the template names a store product.
 */
#region

using System;
using System.Collections.Generic;
using ArrayExtension;
using UnityEngine;

#endregion

namespace Gui.Mono
{
    public class BuyDiamondObject : BasePanelObject<BuyDiamondObject.BuyDiamondObjectInitializeParams>
    {
        public UILabel NameLabel;
        public UISprite IconSprite;
        public UISprite MoneyTypeSprite;
        public UILabel CountLabel;
        public CenteredGrid Grid;
        public UILabel PriceLabel;
        public UIWidget[] ColorizedWidgets;
        public UIButton Button;

        public UIAtlas CreditsAtlas;
        public UIAtlas DiamondsAtlas;

        /// <summary>
        /// Static, so every instance shares it. It is built once, from the atlases of the first
        /// instance initialized, and later instances reuse it. Only GOLD and DIAMONDS have entries,
        /// so any other currency makes the lookup below throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<ArmoryPriceType, UIAtlas> _atlasDictionary;

        public override void Initialize(BuyDiamondObjectInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);


            if (_atlasDictionary == null)
            {
                _atlasDictionary = new Dictionary<ArmoryPriceType, UIAtlas>
                {
                    {ArmoryPriceType.GOLD, CreditsAtlas},
                    {ArmoryPriceType.DIAMONDS, DiamondsAtlas}
                };
            }

            ShopCurrencyTemplate shopCurrencyTemplate = initializeParams.ArmorySlotCurrency.CurrencyTemplate;
            NameLabel.text = Translator.Get(shopCurrencyTemplate.NameKey);
            IconSprite.atlas = _atlasDictionary[shopCurrencyTemplate.Currency];
            BaseGuiController.SetSprite(IconSprite, shopCurrencyTemplate.SpriteName, 1.1f);
            BaseGuiController.SetMoneyType(MoneyTypeSprite, shopCurrencyTemplate.Currency, true);
            CountLabel.text = shopCurrencyTemplate.Count.ToString();

            // Runs after the name, icon and count are set, so the grid lays out the updated
            // widgets.
            Grid.Reposition();

            Color color = Color.green;
            // Multiplying a Color by a float also scales alpha: green (0, 1, 0, 1) becomes (0,
            // 0.75, 0, 0.75). That is why each widget's own alpha is saved and put back after the
            // tint.
            color *= 0.75f;
            ColorizedWidgets.ForEach(widget =>
            {
                float alpha = widget.alpha;
                widget.color = color;
                widget.alpha = alpha;
            });

            // The label's effect colour takes the same tint but keeps its existing alpha instead
            // of 0.75.
            color.a = PriceLabel.effectColor.a;
            PriceLabel.effectColor = color;


            Button.onClick.Add(new EventDelegate(() =>
            {
                Armory.Instance.BuySlot(initializeParams.ArmorySlotCurrency,
                    (result, pricePair, slot) =>
                    {
                        // Only a successful purchase opens the reward panel, listing the
                        // template's currency and count; the sound feedback below runs for every
                        // result.
                        if (result == ArmoryOpResult.OK_SUCCESS)
                        {
                            Panels.ReceiveRewardClaimPanel panel = GuiController.Instance.GetPanel<Panels.ReceiveRewardClaimPanel>();
                            panel.Show(new[]
                            {
                                new Panels.ReceiveRewardClaimPanel.ReceiveInfo(InitParams.ArmorySlotCurrency.CurrencyTemplate.Currency, InitParams.ArmorySlotCurrency.CurrencyTemplate.Count)
                            }, "OK");
                        }
                        result.Feedback(SoundSample.BuySound, SoundSample.DefaultError, pricePair);
                    });
            }));

            UpdateInfo();
        }

        public void UpdateInfo()
        {
            string moneyText = string.Empty;
            string productText = InitParams.ArmorySlotCurrency.CurrencyTemplate.StoreProductName;

            // Slots without a store product name show the first entry of the template's price
            // list, so that list is expected to have at least one entry.
            if (string.IsNullOrEmpty(productText))
            {
                ShopSlotPricePair pricePair = InitParams.ArmorySlotCurrency.CurrencyTemplate.PriceList[0];
                moneyText = pricePair.Price.ToString();
            }
            else
            {
                moneyText = Armory.Instance.Purchaser.GetProductPrice(productText);
            }

            PriceLabel.text = moneyText;
        }

        public class BuyDiamondObjectInitializeParams : BasePanelObjectInitializeParams
        {
            public ArmorySlotCurrency ArmorySlotCurrency;

            public BuyDiamondObjectInitializeParams(ArmorySlotCurrency armorySlotCurrency)
            {
                ArmorySlotCurrency = armorySlotCurrency;
            }
        }
    }
}
