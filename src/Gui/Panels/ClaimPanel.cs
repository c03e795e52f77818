/*
 * Claim button panel shown over the claim panels. A click runs ClickCallback once, clears it, then
 * hides the panel. Each PreShow raises the panel to the next unused depth so it draws above the
 * panels that already exist.
 */
using System;

namespace Gui.Panels
{
    public class ClaimPanel : BasePanel
    {
        public UILabel ButtonLabel;
        public UIButton ClaimButton;

        public Action ClickCallback;


        public override void Initialize()
        {
            base.Initialize();

            ClaimButton.onClick.Add(new EventDelegate(() =>
            {
                if (ClickCallback != null)
                {
                    ClickCallback();
                }
                ClickCallback = null;
            }));
            ClaimButton.onClick.Add(new EventDelegate(() =>
            {
                MarkVisible(false);
            }));


            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                Panel.depth = UIPanel.nextUnusedDepth;
            });
        }
    }
}
