/*
 * Builds the side navigation icon buttons once, each tied to the panel it opens or to null for
 * mail, friends and VIP. While this panel is shown, the top panel's dropdown arrow is flipped
 * vertically.
 */
using System;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class SideNavigationPanel : BasePanel
    {
        public GameObject NavigationButtonParent;
    
        public override void Initialize()
        {
            base.Initialize();

            CreateNavigationButton(new SideNavigationButton.SideNavigationButtonInitializeParams("icon_settings", BaseGuiController.GetPanel<SettingsPanel>()));
            CreateNavigationButton(new SideNavigationButton.SideNavigationButtonInitializeParams("icon_mail", null));
            CreateNavigationButton(new SideNavigationButton.SideNavigationButtonInitializeParams("icon_friends", null));
            CreateNavigationButton(new SideNavigationButton.SideNavigationButtonInitializeParams("icon_vip", null));
            CreateNavigationButton(new SideNavigationButton.SideNavigationButtonInitializeParams("icon_statistic", BaseGuiController.GetPanel<ProfilePanel>()));

            // Repositioned after all buttons are added, so the layout is computed once.
            NavigationButtonParent.GetComponent<UIGrid>().Reposition();

            var topPanel = BaseGuiController.GetPanel<TopPanel>();
        
            var arrowSprite = topPanel.DropDownArrowSprite;

            // Needs TopPanel to be available when this panel initializes, since the arrow sprite
            // is captured here.
            PreShowEvent.Subscribe(GameEventFlag.Global, info => arrowSprite.flip = UIBasicSprite.Flip.Vertically);
            PreHideEvent.Subscribe(GameEventFlag.Global, info => arrowSprite.flip = UIBasicSprite.Flip.Nothing);
        }

        private void CreateNavigationButton(SideNavigationButton.SideNavigationButtonInitializeParams initializeParams)
        {
            // Each button is instantiated from the shared prefab as a child of the button parent.
            SideNavigationButton navigationButton = NGUITools.AddChild<SideNavigationButton>(NavigationButtonParent, GuiController.Instance.GuiPrefabHolder.SideNavigationButton.gameObject);
            navigationButton.Initialize(initializeParams);
        }
    }
}
