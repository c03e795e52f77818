/*
 * Shows a shop item with its name, description, icon, owned count and first sell price, and buys
 * it through Armory on click. UpdateInfo runs at start, after a successful purchase, and whenever
 * the global items-changed event fires. Besides refreshing the count, it equips owned non-PvP
 * items and tints the icon by whether the item counts as equipped.
 */
#region


#endregion

namespace Gui.Mono
{
    public class ItemObject : BasePanelObject<ItemObject.ItemObjectInitializeParams>
    {
        public UILabel NameLabel;
        public UILabel DescriptionLabel;
        public UISprite ItemIconSprite;
        public UILabel CountLabel;
        public UISprite MoneyTypeSprite;
        public UILabel PriceLabel;
        public UIButton BuyButton;

        public UnityEngine.Color UnequippedColor;

        public ItemEnum ItemType
        {
            get {return InitParams.SlotItem.ItemTemplate.ItemType;}
        }
        public override void Initialize(ItemObject.ItemObjectInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            // global:: is needed because, inside this class, the bare name ItemObject resolves to
            // this class rather than the static-data item type.
            global::ItemObject itemObject = StaticData.Instance.ItemObjectData.GetItemObject(InitParams.SlotItem.ItemTemplate.ItemType);
            NameLabel.text = itemObject.ItemName;
            DescriptionLabel.text = itemObject.Description;
            BaseGuiController.SetSprite(ItemIconSprite, itemObject.SpriteName, 1f);

            // Only the first sell price is shown, and it is the one passed to the not-enough-money
            // check below.
            ShopSlotPricePair price = InitParams.SlotItem.GetSellPrices()[0];
            BaseGuiController.SetMoneyType(MoneyTypeSprite, price.PriceType, true);
            PriceLabel.text = price.Price.ToString();

            BuyButton.onClick.Add(new EventDelegate(() =>
            {
                Armory.Instance.BuySlot(InitParams.SlotItem, ((opRes, pricePair, slot) =>
                {
                    if (opRes == ArmoryOpResult.OK_SUCCESS)
                    {
                        UpdateInfo();
                    }
                    else
                    {
                        GUICommonGodVoice.ShowText(opRes.ToString(), 2.5f);
                    }

                    opRes.Feedback(SoundSample.BuySound, SoundSample.DefaultError, pricePair);
                    // These calls run for every result, and the equip step after them also runs
                    // whether or not the purchase succeeded.
                    Panels.NotEnoughMoneyPanel.Error(opRes, pricePair, price.Price);
                    if (!Armory.Instance.IsEquipped(InitParams.SlotItem))
                        Armory.Instance.EquipItem(InitParams.SlotItem);
                }));
            }));

            GameEvents.OnItemsChanged.Subscribe(GameEventFlag.Global, info => {
                UpdateInfo();
            });
            UpdateInfo();
        }

        public void UpdateInfo()
        {
            CountLabel.text = InitParams.SlotItem.GetBuyedCount().ToString();
            bool isEquipped = false;
            // PvP items count as equipped as soon as one is owned and are never equipped here.
            // Other items are equipped through Armory when owned but not yet equipped.
            if (InitParams.SlotItem.IsPvP())
            {
                isEquipped = InitParams.SlotItem.GetBuyedCount() > 0;
            }
            else
            {
                if (InitParams.SlotItem.GetBuyedCount() > 0)
                {
                    if (!Armory.Instance.IsEquipped(InitParams.SlotItem))
                        Armory.Instance.EquipItem(InitParams.SlotItem);
                    isEquipped = true;
                }
            }
            // Equipped items show the icon untinted; others use UnequippedColor.
            ItemIconSprite.color = isEquipped ? UnityEngine.Color.white : UnequippedColor;
        }

        public class ItemObjectInitializeParams : BasePanelObjectInitializeParams
        {
            public ArmorySlotItem SlotItem;

            public ItemObjectInitializeParams(ArmorySlotItem slotItem)
            {
                SlotItem = slotItem;
            }
        }
    }
}
