/*
 * Hides every loading screen panel and fades the HUD in Initialize. If ShowHud is set, Invoke
 * makes the HUD visible again before succeeding.
 */
using System;
using UnityEngine;
using Gui.Panels;

namespace AckSystem
{
    public class AckHideLoadingScreen : BaseAckAction
    {
        public Boolean ShowHud;

        public AckHideLoadingScreen() { }

        public override void Initialize(AckContext Context)
        {
			Gui.GuiController.Instance.GetPanel<HudPanel>().Fade(false);
            Gui.GuiController.Instance.GetPanel<LoadingScreenPanel>().MarkVisible(false);
            Gui.GuiController.Instance.GetPanel<PvPLoadingScreenPanel>().MarkVisible(false);
            Gui.GuiController.Instance.GetPanel<TutorialLoadScreenPanel>().MarkVisible(false);
        }

        public override AckActionStatus Invoke()
        {
            if (ShowHud)
            {
                var hud = Gui.GuiController.Instance.GetPanel<HudPanel>();

                // Passing this action as the first argument ties the visibility request to this
                // instance.
                hud.HudController.SetVisibleHud(this, true);
            }

            return AckActionStatus.Succeded;
        }
    }
}
