/*
 * Creates a bottom row of navigation buttons. Three of them open the market, inventory and
 * mercenary panels. Two open the achievements panel, filtered to daily or one-time achievements.
 * Buttons are stored in creation order and the Get methods return them by fixed index, so that
 * order must be kept. Each PreShow asks every button to refresh, which re-evaluates its attention
 * function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Achievement;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class BottomNavigationPanel : BasePanel
    {
        public GameObject NavigationButtonsParent;

        private readonly List<NavigationButton> _navigationButtonList = new List<NavigationButton>();

        public override void Initialize()
        {
            base.Initialize();


            CreateNavigationButton("icon_market", "bottom\\shop", () =>
            {
                BaseGuiController.OpenPanel<MarketPanel>(true);
            });

            CreateNavigationButton("icon_inventory", "bottom\\inventory", () =>
            {
                BaseGuiController.OpenPanel<InventoryPanel>(true);
            });

            CreateNavigationButton("icon_squad", "bottom\\comrades", () =>
            {
                BaseGuiController.OpenPanel<MercenaryPanel>(true);
            });

            CreateAchievementNavigationButton("icon_daily", "bottom\\daily", AchievementTimeType.DAILY);
            CreateAchievementNavigationButton("icon_achievement", "bottom\\achievements", AchievementTimeType.ONCE);

            NavigationButtonsParent.GetComponent<BaseGrid>().Reposition();


            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                _navigationButtonList.ForEach(button => button.UpdateInfo());
            });
        }

        /// <summary>
        /// Index 0 is the market button because it is created first in Initialize. The inventory
        /// button is index 1 and the mercenary button is index 2.
        /// </summary>
        public NavigationButton GetMarketNavigationButton()
        {
            return _navigationButtonList[0];
        }

        public NavigationButton GetMercenaryNavigationButton()
        {
            return _navigationButtonList[2];
        }

        public NavigationButton GetInventoryNavigationButton()
        {
            return _navigationButtonList[1];
        }

        private void CreateNavigationButton(string spriteName, string textKey, Action clickAction, Func<bool> showAttentionFunc = null)
        {
            // Buttons created without an attention function get one that always returns false, so
            // NavigationButton never receives null here.
            showAttentionFunc = showAttentionFunc ?? (() => false);

            NavigationButton button =
                NGUITools.AddChild<NavigationButton>(NavigationButtonsParent,
                    GuiController.Instance.GuiPrefabHolder.NavigationButton.gameObject);

            button.Initialize(new NavigationButton.NavigationButtonInitializeParams(spriteName, textKey, clickAction, showAttentionFunc));

            _navigationButtonList.Add(button);
        }

        private void CreateAchievementNavigationButton(string spriteName, string textKey, AchievementTimeType achievementTimeType)
        {
            // The panel is looked up once, when the button is created, and is captured by the
            // click handler.
            AchievementsPanel achievementPanel = BaseGuiController.GetPanel<AchievementsPanel>();

            // The click shows the achievements panel for this time type. The attention function is
            // true while any achievement of that type has status COMPLETED, and it is checked
            // again whenever the buttons refresh.
            CreateNavigationButton(spriteName, textKey, () =>
            {
                achievementPanel.Show(achievementTimeType);
            },
            () => AchievementManager.Instance.GetAchievementInfos().Any(achievement => achievement.AchievementTimeType == achievementTimeType && achievement.Status == AchievementStatusEnum.COMPLETED));
        }
    }
}
