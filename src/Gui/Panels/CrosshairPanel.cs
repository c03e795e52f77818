/*
 * Drives the player's crosshair. It scales the crosshair widget between a minimum and maximum size
 * from an accuracy factor, flashes a hit marker when the player damages a civilian or enemy, and
 * counts down a reload label on the unscaled clock. Each time the panel is about to show, the
 * reload label's visibility is recomputed from the stored end time and the sprites are reset to
 * white.
 */
namespace Gui.Panels
{
    using ArrayExtension;
    using JetBrains.Annotations;
    using System;
    using UnityEngine;

    public class CrosshairPanel : BasePanel
    {
        public int MaxCrosshairSize;
        public int MinCrosshairSize;
        private float _reloadEndTime;
        [NotNull]
        public TweenAlpha HitMarkerTweenAlpha;
        [NotNull]
        public UISprite[] CrosshairSprites;
        [NotNull]
        public UILabel ReloadTimeLabel;
        public UIWidget CrosshairWidget;

        public override void Initialize()
        {
            base.Initialize();
            GameEvents.OnHitObject.Subscribe(GameEventFlag.Global, delegate (GameEvents.DamageInfo info) {
                CharacterGroup[] groupArray1 = new CharacterGroup[] { CharacterGroup.Civil, CharacterGroup.Enemy };
                if ((info.DamagerGroup == CharacterGroup.Player) && groupArray1.Contains<CharacterGroup>(info.VictimGroup))
                {
                    this.Hit();
                }
            });
            PreShowEvent.Subscribe(GameEventFlag.Global, delegate (GameEvents.EventInfo info) {
                this.SetActiveReloadTimeLabel(this.Time < this._reloadEndTime, this._reloadEndTime);
                this.SetCrosshairColor(Color.white);
            });
        }

        private void Update()
        {
            if (this.Time < this._reloadEndTime)
            {
                // The text stops updating once the end time passes, and hiding the label is left
                // to SetActiveReloadTimeLabel; for example, an end of 12.0 at a time of 10.76
                // gives "1.2".
                this.ReloadTimeLabel.text = (this._reloadEndTime - this.Time).ToString("F1");
            }
        }

        private void ChageCrosshairSize(int newSize)
        {
            int clampedSize = Mathf.Clamp(newSize, this.MinCrosshairSize, this.MaxCrosshairSize);
            this.CrosshairWidget.width = this.CrosshairWidget.height = clampedSize;
            this.CrosshairSprites.ForEach<UISprite>(delegate (UISprite sprite) {
                sprite.UpdateAnchors();
            });
        }

        private void ChageCrosshairSizeByDelta(int sizeDelta)
        {
            int width = this.CrosshairWidget.width;
            width = Mathf.Clamp(width + sizeDelta, this.MinCrosshairSize, this.MaxCrosshairSize);
            this.CrosshairWidget.width = this.CrosshairWidget.height = width;
        }

        private void Hit()
        {
            // Hits that land while the panel is hidden are dropped rather than replayed.
            if (base.IsVisible)
            {
                this.HitMarkerTweenAlpha.ResetToBeginning();
                this.HitMarkerTweenAlpha.PlayForward();
            }
        }

        [PublicAPI]
        public void SetActiveReloadTimeLabel(bool isActive, float reloadEndTime = 0f)
        {
            this._reloadEndTime = reloadEndTime;
            this.ReloadTimeLabel.gameObject.SetActive(isActive);
        }

        [PublicAPI]
        public void SetCrosshairColor(Color color)
        {
            foreach (UISprite sprite in this.CrosshairSprites)
            {
                sprite.color = color;
            }
        }

        [PublicAPI]
        public void SetErrorAngle(float accuracyFactor)
        {
            // A factor of 0 gives MinCrosshairSize and 1 gives MaxCrosshairSize; with 20 and 60, a
            // factor of 0.5 gives 40, and 0.33 gives 20 + 13 = 33 because the int cast truncates
            // 13.2; values outside 0 to 1 are clamped in ChageCrosshairSize.
            this.ChageCrosshairSize(this.MinCrosshairSize + ((int) ((this.MaxCrosshairSize - this.MinCrosshairSize) * accuracyFactor)));
        }

        [PublicAPI]
        public void SetReloadEndTime(float reloadEndTime)
        {
            this._reloadEndTime = reloadEndTime;
        }

        private float Time =>
            UnityEngine.Time.unscaledTime;
    }
}
