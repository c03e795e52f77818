/*
 * Initializes a PVP table row. After the base setup it refreshes the anchors of every UIRect
 * beneath it, inactive ones included, and shows the glow sprite only when the init params ask for
 * it.
 */
using ArrayExtension;
using Gui.Panels;
using UnityEngine;

namespace Gui.Mono
{
    public class PvpTableItem : BasePanelObject<PvpTableItem.PvpTableItemInitializeParams>
    {
        public class PvpTableItemInitializeParams : BasePanelObjectInitializeParams
        {
            public bool EnableGlow;

            public PvpTableItemInitializeParams(bool enableGlow)
            {
                EnableGlow = enableGlow;
            }
        }

        public UILabel RankLabel;
        public UILabel NameLabel;
        public UILabel PointsLabel;
        public UILabel WinsLabel;
        public UILabel LossesLabel;
        public UISprite GlowSprite;

        public override void Initialize(PvpTableItemInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            // The true argument includes inactive children, so rows hidden at this point are
            // re-anchored too.
            var rects = GetComponentsInChildren<UIRect>(true);
            //fix for NGUI reset stage size when change screen resolution in runtime
            rects.ForEach(rect => rect.UpdateAnchors());

            GlowSprite.gameObject.SetActive(initializeParams.EnableGlow);
        }
    }
}
