/*
 * Displays one map reward next to a count: experience as a text name, or a currency as an icon.
 * Initialize hides it. Each setter switches which of the name label and icon is active, writes the
 * count, re-lays out the row through its CenteredGrid component and then shows it.
 */
namespace Gui.Mono
{
    public class MapRewardInfo : BasePanelObject<MapRewardInfo.MapRewardInfoInitializeParams>
    {
        // Fields
        public UILabel RewardCountLabel;
        public UISprite RewardIconSprite;
        public UILabel RewardNameLabel;

        // Methods
        public override void Initialize(MapRewardInfo.MapRewardInfoInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            this.SetVisible(false);
        }

        public void SetExpReward(int count, bool showPlus = false)
        {
            this.RewardNameLabel.gameObject.SetActive(true);
            this.RewardIconSprite.gameObject.SetActive(false);
            // With showPlus the count gets a leading plus sign, so 5 becomes "+5"; otherwise it is
            // just "5".
            this.RewardCountLabel.text = showPlus ? $"+{count}" : count.ToString();
            this.RewardNameLabel.text = "Exp";
            // Repositioning runs after the children are toggled and the text is set, so the layout
            // matches the final contents.
            base.gameObject.GetComponent<CenteredGrid>().Reposition();
            this.SetVisible(true);
        }

        public void SetReward(ArmoryPriceType priceType, int count, bool showPlus = false)
        {
            this.RewardNameLabel.gameObject.SetActive(false);
            this.RewardIconSprite.gameObject.SetActive(true);
            this.RewardCountLabel.text = showPlus ? $"+{count}" : count.ToString();
            BaseGuiController.SetMoneyType(this.RewardIconSprite, priceType, true);
            base.gameObject.GetComponent<CenteredGrid>().Reposition();
            this.SetVisible(true);
        }

        public void SetVisible(bool isVisible)
        {
            base.gameObject.SetActive(isVisible);
        }

        // Nested Types
        public class MapRewardInfoInitializeParams : BasePanelObjectInitializeParams
        {
            // Methods
            public MapRewardInfoInitializeParams()
            {
            }
        }
    }
}
