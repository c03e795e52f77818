/*
 * Shows a currency balance widget whose text, plus marker and click behaviour come from callbacks
 * in the init params. Initialize sets the currency icon, clears the label, runs UpdateInfo once
 * and wires the button to the click callback. UpdateInfo can be called again whenever the balance
 * may have changed: it hands the label to the update action and shows or hides the plus object.
 */
namespace Gui.Mono
{
    using System;
    using ArrayExtension;
    using UnityEngine;

    public class MoneyWidget : BasePanelObject<MoneyWidget.MoneyInitializeParams>
    {
        // Fields
        public UIButton Button;
        public GameObject PlusObject;
        public UISprite MoneyTypeSprite;
        public UILabel ValueLabel;

        // Methods
        public override void Initialize(MoneyInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            BaseGuiController.SetMoneyType(this.MoneyTypeSprite, initializeParams.PriceType, true);
            this.ValueLabel.text = string.Empty;
            this.UpdateInfo();
            // The callback is checked for null on each click, so a widget built without one
            // ignores clicks.
            this.Button.onClick.Add(new EventDelegate(delegate {
                if (initializeParams.ClickCallback != null)
                {
                    initializeParams.ClickCallback();
                }
            }));
            // Anchors of every child widget are refreshed once the content has been set up.
            base.GetComponentsInChildren<UIWidget>().ForEach<UIWidget>(w => w.UpdateAnchors());
        }

        public void SetActive(bool isActive)
        {
            base.gameObject.SetActive(isActive);
        }

        public void UpdateInfo()
        {
            if (base.InitParams.UpdateAction != null)
            {
                base.InitParams.UpdateAction(this.ValueLabel);
            }
            // Without a GetShowPlusFunc the plus object stays hidden.
            bool showPlus = false;
            if (base.InitParams.GetShowPlusFunc != null)
            {
                showPlus = base.InitParams.GetShowPlusFunc();
            }
            this.PlusObject.gameObject.SetActive(showPlus);
        }

        // Nested Types
        public class MoneyInitializeParams : BasePanelObjectInitializeParams
        {
            // Fields
            public Action ClickCallback;
            public Func<bool> GetShowPlusFunc;
            public ArmoryPriceType PriceType;
            public Action<UILabel> UpdateAction;

            // Methods
            public MoneyInitializeParams(ArmoryPriceType shopPriceType, Action<UILabel> updateAction, Action clickCallback, Func<bool> getShowPlusFunc)
            {
                this.PriceType = shopPriceType;
                this.UpdateAction = updateAction;
                this.ClickCallback = clickCallback;
                this.GetShowPlusFunc = getShowPlusFunc;
            }
        }
    }
}
