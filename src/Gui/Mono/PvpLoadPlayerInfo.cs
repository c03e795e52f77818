/*
 * Sets up one player slot on the PvP loading screen and later fills it with a player's name. For
 * enemy slots Initialize mirrors the prefab layout horizontally by changing sprite flips,
 * positions, pivots and anchors, and tints widgets with EnemyColor. Friendly slots keep the layout
 * as authored. SetPlayer then names the slot and makes it visible.
 */
namespace Gui.Mono
{
    using ArrayExtension;
    using NetClient.Core;
    using System;
    using UnityEngine;

    public class PvpLoadPlayerInfo : BasePanelObject<PvpLoadPlayerInfo.PvpLoadPlayerInfoInitializeParams>
    {
        public UILabel PlayerNameLabel;
        public UISprite[] FlipSprites;
        public UIWidget[] FlipPositionWidgets;
        public UIWidget[] FlipAnchoringWidgets;
        public UIWidget[] ColorizedWidgets;
        public Color FriendColor;
        public Color EnemyColor;

        public PvpLoadPlayerInfo()
        {
        }

        public override void Initialize(PvpLoadPlayerInfoInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            // Friendly slots return here unchanged; for enemy slots the steps below negate and
            // swap values, so a second call would turn positions and pivots back.
            if (!initializeParams.IsEnemy)
                return;
            // Clears whatever flip the prefab gave these sprites.
            this.FlipSprites.ForEach<UISprite>(new Action<UISprite>((UISprite sprite) => sprite.flip = UIBasicSprite.Flip.Nothing));
            this.FlipPositionWidgets.ForEach<UIWidget>(new Action<UIWidget>((UIWidget widget) =>
            {
                Vector3 position = widget.cachedTransform.localPosition;
                // Mirrors about the parent's origin, so an x of 120 becomes -120.
                position.x *= -1f;
                if (widget.pivot != UIWidget.Pivot.Center)
                {
                    // Only Left and Right are swapped; any other non-centre pivot, such as
                    // TopLeft, ends up as Center.
                    UIWidget.Pivot pivot = UIWidget.Pivot.Center;
                    switch (widget.pivot)
                    {
                        case UIWidget.Pivot.Left:
                            pivot = UIWidget.Pivot.Right;
                            break;
                        case UIWidget.Pivot.Right:
                            pivot = UIWidget.Pivot.Left;
                            break;
                    }
                    widget.pivot = pivot;
                }
                widget.cachedTransform.localPosition = position;
            }));
            this.FlipAnchoringWidgets.ForEach<UIWidget>(new Action<UIWidget>((UIWidget widget) =>
            {
                // Saved first because the left offset is overwritten before the right one is set.
                int leftAbsolute = widget.leftAnchor.absolute;
                // Both edges are anchored to the target's right side with the offsets mirrored, so
                // left 10 and right 200 become left -200 and right -10.
                widget.leftAnchor.relative = 1f;
                widget.leftAnchor.absolute = -widget.rightAnchor.absolute;
                widget.rightAnchor.relative = 1f;
                widget.rightAnchor.absolute = -leftAbsolute;
            }));
            this.ColorizedWidgets.ForEach<UIWidget>(new Action<UIWidget>((UIWidget widget) => widget.color = this.EnemyColor));
            return;
        }

        public void SetPlayer(NetPlayer player)
        {
            this.PlayerNameLabel.text = player.Name;
            this.SetActive(true);
            return;
        }

        public void SetActive(bool isActive)
        {
            this.gameObject.SetActive(isActive);
            return;
        }

        public class PvpLoadPlayerInfoInitializeParams : BasePanelObjectInitializeParams
        {
            public bool IsEnemy;

            public PvpLoadPlayerInfoInitializeParams(bool isEnemy) : base()
            {
                this.IsEnemy = isEnemy;
                return;
            }
        }
    }
}
