/*
 * Shows a prompt when a purchase fails for lack of gold or diamonds. Error filters the failure and
 * works out the shortfall. Show fills in the labels and colour for that currency and remembers its
 * type, so that OK opens the matching shop panel. Both close buttons just hide the panel.
 */
using System.Collections.Generic;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class NotEnoughMoneyPanel : BasePanel
    {
        public UILabel HeadLabel;
        public UILabel MoneyLabel;
        public UISprite MoneySprite;
        public UILabel DescLabel;
        public CenteredGrid Grid;

        public UIButton TopCloseButton;
        public UIButton CloseButton;
        public UIButton OkButton;

        public Color CreditsColor;
        public Color DiamondsColor;

        private ArmoryPriceType _priceType;
        /// <summary>
        /// Only GOLD and DIAMONDS have a shop action here, which matches the currencies that Error
        /// lets through.
        /// </summary>
        private Dictionary<ArmoryPriceType, System.Action> _priceActionDictionary = new Dictionary<ArmoryPriceType, System.Action>
        {
            {ArmoryPriceType.GOLD, () => GuiController.Instance.OpenPanel<BuyCreditsPanel>(true, false)},
            {ArmoryPriceType.DIAMONDS, () => GuiController.Instance.OpenPanel<BuyDiamondsPanel>(true, false)}
        };

        public override void Initialize()
        {
            base.Initialize();
            TopCloseButton.onClick.Add(new EventDelegate(() =>
            {
                MarkVisible(false, false);
            }));

            CloseButton.onClick.Add(new EventDelegate(() =>
            {
                MarkVisible(false, false);
            }));

            OkButton.onClick.Add(new EventDelegate(() =>
            {
                // Opens the shop for the currency that the last Show call stored.
                _priceActionDictionary[_priceType].Invoke();
            }));
        }

        public void Show(int money, ArmoryPriceType moneyType)
        {
            _priceType = moneyType;
            var moneyTypeText = BaseGuiController.GetPriceTypeText(moneyType);

            // The head and description text is built from translated phrases plus the currency
            // name.
            HeadLabel.text = string.Format("{0} {1}.", Translator.Get("nem\\not_enough"), moneyTypeText);
            MoneyLabel.color = GetColor(moneyType);
            MoneyLabel.text = money.ToString();
            BaseGuiController.SetMoneyType(MoneySprite, moneyType, true);
            DescLabel.text = string.Format("{0} {1}?", Translator.Get("nem\\buy_more"), moneyTypeText);

            // The grid is repositioned after the labels change, so its layout fits the new text
            // widths.
            Grid.Reposition();

            MarkVisible(true, true);
        }

        private Color GetColor(ArmoryPriceType moneyType)
        {
            // Any currency other than gold or diamonds keeps white.
            Color moneyColor = Color.white;
            switch (moneyType)
            {
                case ArmoryPriceType.GOLD:
                    moneyColor = this.CreditsColor;
                    break;

                case ArmoryPriceType.DIAMONDS:
                    moneyColor = this.DiamondsColor;
                    break;
            }
            return moneyColor;
        }

        public static void Error(ArmoryOpResult result, ArmoryPriceType priceType, int price)
        {
            // && binds tighter than ||, so this returns unless the result is
            // ERR_NOT_ENOUGH_CURRENCY and the currency is DIAMONDS or GOLD.
            if (result != ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY || priceType != ArmoryPriceType.DIAMONDS && priceType != ArmoryPriceType.GOLD)
            {
                return;
            }
            var panel = GuiController.Instance.GetPanel<NotEnoughMoneyPanel>();

            // Shows the shortfall, not the full price. For example, a price of 500 with 320 in
            // funds shows 180.
            var needMoney = price - MainController.GameStates.Player.Funds[priceType];
            panel.Show(needMoney, priceType);
        }
    }
}
