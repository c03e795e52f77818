/*
 * Price button for a pack. SetPrice stores the click action, tints the listed widgets by currency,
 * and sets the currency icon and the price text. Initialize hooks the button to whatever callback
 * the latest SetPrice stored.
 */
namespace Gui.Mono
{
    using System;
    using ArrayExtension;
    using UnityEngine;

    public class PackBuyButton : BasePanelObject<BasePanelObjectInitializeParams>
    {
        // Fields
        public UIButton Button;
        private Action _clickCallback;
        public UIWidget[] ColorizedWidgets;
        public UISprite MoneyIcon;
        public UILabel MoneyLabel;

        // Methods
        public override void Initialize(BasePanelObjectInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            this.Button.onClick.Add(new EventDelegate(() => this._clickCallback()));
        }

        public void SetActive(bool isActive)
        {
            base.gameObject.SetActive(isActive);
        }

        public void SetPrice(ArmoryPriceType priceType, int price, Action clickCallback)
        {
            this._clickCallback = clickCallback;
            Color color = Color.white;
            switch(priceType)
            {
                case ArmoryPriceType.DIAMONDS:
                    color = Color.green;
                    break;

                case ArmoryPriceType.GOLD:
                    color = Color.yellow;
                    break;
            }
            // Diamonds give green, gold gives yellow and any other type gives white, all scaled by
            // 0.75. This darkens the tint and also scales its alpha, so green (0,1,0,1) becomes
            // (0,0.75,0,0.75).
            color *= 0.75f;
            // Each widget keeps its own alpha, so only the RGB tint comes from the color.
            this.ColorizedWidgets.ForEach<UIWidget>(delegate (UIWidget widget) {
                float alpha = widget.alpha;
                widget.color = color;
                widget.alpha = alpha;
            });
            BaseGuiController.SetMoneyType(this.MoneyIcon, priceType, true);
            this.MoneyLabel.text = price.ToString();
            // The label's outline effect takes the tint but keeps its existing alpha.
            color.a = this.MoneyLabel.effectColor.a;
            this.MoneyLabel.effectColor = color;
        }
    }
}
