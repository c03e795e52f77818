/*
 * Shows a hazard warning icon when a hazard-warning event arrives, setting the icon from the
 * hazard type first; the types NONE and BOSS hide the panel instead.
 */
namespace Gui.Panels
{
    using ArrayExtension;
    using JetBrains.Annotations;
    using System;

    public class HazardPanel : BasePanel
    {
        [NotNull]
        public UISprite IconSprite;

        public override void Initialize()
        {
            base.Initialize();
            GameEvents.OnHazardWarning.Subscribe(GameEventFlag.Global, delegate (GameEvents.HazardActionInfo hazardInfo) {
                Gui.BaseGuiController.SetHazard(this.IconSprite, hazardInfo.HazardType);
                if ((hazardInfo.HazardType == HazardType.NONE) || (hazardInfo.HazardType == HazardType.BOSS))
                {
                    this.MarkVisible(false, false);
                }
                else
                {
                    // Widget anchors are refreshed before the panel becomes visible, so the layout
                    // is recomputed for the newly set icon.
                    UIWidget[] componentsInChildren = this.Panel.GetComponentsInChildren<UIWidget>();
                    componentsInChildren.ForEach<UIWidget>(delegate (UIWidget widget) {
                        widget.UpdateAnchors();
                    });
                    this.MarkVisible(true, false);
                }
            });
        }
    }
}
