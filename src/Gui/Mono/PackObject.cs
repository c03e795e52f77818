/*
 * Shows a weapon pack's name, icon, glow colour and one price widget per sell price. The buy
 * button does not purchase anything itself; it hands the pack to the case-opening panel through
 * SetReward.
 */
#region

using ArrayExtension;

#endregion

namespace Gui.Mono
{
    public class PackObject : BasePanelObject<PackObject.PackObjectInitializeParams>
    {
        public UILabel NameLabel;

        public UISprite IconSprite;
        public UISprite GlowSprite;

        public UnityEngine.GameObject PriceParent;
        public UIButton BuyButton;

        public override void Initialize(PackObjectInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            ShopWeaponPackTemplate packTemplate = initializeParams.WeaponPack.PackTemplate;
            NameLabel.text = packTemplate.PackName;

            // Each sell price adds a new child widget under PriceParent, so the number of widgets
            // matches the length of the price list.
            initializeParams.WeaponPack.GetSellPrices().ForEach(price => CreatePriceWidget(price.PriceType, price.Price));

            IconSprite.spriteName = packTemplate.IconSpriteName;
            GlowSprite.color = packTemplate.GlowColor;

            BuyButton.onClick.Add(new EventDelegate(() =>
            {
                Panels.OpenCasePanel panel = GuiController.Instance.GetPanel<Panels.OpenCasePanel>();
                panel.SetReward(initializeParams.WeaponPack);
            }));
        }

        private void CreatePriceWidget(ArmoryPriceType priceType, int priceValue)
        {
            // AddChild clones the prefab's GameObject under PriceParent and returns its
            // PackPriceWidget component, which is then given the currency and amount.
            var child = NGUITools.AddChild<PackPriceWidget>(PriceParent, GuiController.Instance.GuiPrefabHolder.PackPriceWidget.gameObject);
            child.Initialize(new PackPriceWidget.PackPriceWidgetInitializeParams(priceType, priceValue));
        }

        public class PackObjectInitializeParams : BasePanelObjectInitializeParams
        {
            public ArmorySlotWeaponPack WeaponPack;

            public PackObjectInitializeParams(ArmorySlotWeaponPack armoryWeaponPack)
            {
                WeaponPack = armoryWeaponPack;
            }
        }
    }
}
