/*
 * Shows an amount of one currency. The icon is fixed at Initialize from the PriceType in the init
 * params and the panel starts hidden. SetValue later writes the number and re-lays out the grid.
 */
namespace Gui.Mono
{
    public class MoneyReward : BasePanelObject<MoneyReward.MoneyRewardInitializeParams>
    {
        // Fields
        public CenteredGrid Grid;
        public UISprite MoneyTypeSprite;
        public UILabel ValueLabel;

        // Methods
        public override void Initialize(MoneyReward.MoneyRewardInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            BaseGuiController.SetMoneyType(this.MoneyTypeSprite, base.InitParams.PriceType, true);
            this.SetActive(false);
        }

        public void SetActive(bool isActive)
        {
            base.gameObject.SetActive(isActive);
        }

        public void SetValue(int value)
        {
            this.ValueLabel.text = value.ToString();
            // The label width can change with the number of digits, so the grid is repositioned
            // after each new value.
            this.Grid.Reposition();
        }

        // Nested Types
        public class MoneyRewardInitializeParams : BasePanelObjectInitializeParams
        {
            // Fields
            public ArmoryPriceType PriceType;

            // Methods
            public MoneyRewardInitializeParams(ArmoryPriceType priceType)
            {
                this.PriceType = priceType;
            }
        }
    }
}
