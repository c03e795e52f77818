/*
 * Shows one price as a currency sprite chosen by PriceType and the amount as plain integer text;
 * both are fixed at initialization, and there is no refresh method.
 */
namespace Gui.Mono
{
    public class PackPriceWidget : BasePanelObject<PackPriceWidget.PackPriceWidgetInitializeParams>
    {
        public UISprite MoneyTypeSprite;
        public UILabel ValueLabel;

        public override void Initialize(PackPriceWidgetInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            BaseGuiController.SetMoneyType(MoneyTypeSprite, initializeParams.PriceType, true);
            ValueLabel.text = initializeParams.PriceValue.ToString();
        }

        public class PackPriceWidgetInitializeParams : BasePanelObjectInitializeParams
        {
            public ArmoryPriceType PriceType;
            public int PriceValue;

            public PackPriceWidgetInitializeParams(ArmoryPriceType priceType, int priceValue)
            {
                PriceType = priceType;
                PriceValue = priceValue;
            }
        }
    }
}
