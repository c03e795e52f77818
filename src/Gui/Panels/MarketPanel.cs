/*
 * Builds the market's type toggles (here a single pack toggle that shows or hides
 * MarketPackPanel). On each show it adds itself to the top panel stack, sets the render panel
 * animation and replays every toggle's change handler.
 */
using System;
using System.Collections.Generic;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class MarketPanel : BasePanel
    {
        public GameObject MarketTypeButtonParent;

        private List<ModeToggle> _marketTypeButtonList = new List<ModeToggle>();

        public override void Initialize()
        {
            base.Initialize();

            AddSubPanel(BaseGuiController.GetPanel<BackgroundPanel>());

            var toggleGroup = 1;

            // Starts active in toggle group 1. Its value goes straight to MarkVisible, so turning
            // it on shows the pack panel instantly and turning it off hides it instantly.
            CreateMarketTypeButton("market\\pack", "marketType_pack", GuiController.DefaultModeToggleColor, toggleGroup, true,
                value =>
                {
                    BaseGuiController.GetPanel<MarketPackPanel>()
                        .MarkVisible(value, animationType: UIPanelAnimationType.INSTANT);
                }, () =>
                {
                    return false;
                });

            MarketTypeButtonParent.GetComponent<BaseGrid>().Reposition();

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                var topPanel = BaseGuiController.GetPanel<TopPanel>();
                topPanel.AddPanelToStack(this);

                var playerRenderPanel = BaseGuiController.GetPanel<PlayerRenderPanel>();
                playerRenderPanel.SetAnimationParametrs(playerRenderPanel.MarketAnimationParametrs, instantAnimation: false);
            });

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // Replaying onChange applies each toggle's current value again, so the pack
                // panel's visibility follows the toggle every time the market opens.
                _marketTypeButtonList.ForEach(button => EventDelegateHelper.Execute(button.Toggle.onChange));
            });
        }

        #region UI creating

        /// <summary>
        /// getLockMesFunc defaults to null, and the pack toggle passes none.
        /// </summary>
        private void CreateMarketTypeButton(string buttonName, string iconSpriteName, Color mainColor,
            int toggleGroup, bool isStartActive, Action<bool> valueChangeCallback, Func<bool> getLockFunc, Func<string> getLockMesFunc = null)
        {
            var modeToggle = NGUITools.AddChild<ModeToggle>(MarketTypeButtonParent, GuiController.Instance.GuiPrefabHolder.ModeToggle.gameObject);
            modeToggle.Initialize(new ModeToggle.ModeToggleInitializeParams(buttonName, iconSpriteName, mainColor, toggleGroup,
                isStartActive, valueChangeCallback, getLockFunc, getLockMesFunc));
            _marketTypeButtonList.Add(modeToggle);
        }

        #endregion
    }
}
