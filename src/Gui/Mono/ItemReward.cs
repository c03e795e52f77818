/*
 * Shows one item reward as an icon and a count. Initialize hides the panel, SetRewardItem fills it
 * from the static item table, and SetActive shows it again.
 */
namespace Gui.Mono
{
    using UnityEngine;

    public class ItemReward : BasePanelObject<ItemReward.ItemRewardInitializeParams>
    {
        // Fields
        public UILabel CountLabel;
        public UISprite IconSprite;

        // Methods
        public override void Initialize(ItemReward.ItemRewardInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            this.SetActive(false);
        }

        public void SetActive(bool isActive)
        {
            base.gameObject.SetActive(isActive);
        }

        public void SetRewardItem(ItemEnum item, int count)
        {
            // Looks up the item's display record in the shared static data to get the sprite name
            // for the icon.
            global::ItemObject itemObject = StaticData.Instance.ItemObjectData.GetItemObject(item);
            BaseGuiController.SetSprite(this.IconSprite, itemObject.SpriteName, 1f);
            this.CountLabel.text = count.ToString();
        }

        // Nested Types
        public class ItemRewardInitializeParams : BasePanelObjectInitializeParams
        {
            // Methods
            public ItemRewardInitializeParams()
            {
            }
        }
    }
}
