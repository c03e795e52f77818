/*
 * Shows a short text hint near the current touch, kept on screen horizontally, and hides it after
 * a delay in unscaled time. Show sets the deadline and position, Update hides the panel once the
 * deadline has passed, and empty text hides it at once.
 */
using ArrayExtension;
using Common.CustomExtensions.Unity;
using UnityEngine;

namespace Gui.Panels
{
    public class HintPanel : BasePanel
    {
        public UILabel TextLabel;

        private float _hideTime;
        private UIWidget[] _widgets;

        private float Time
        {
            get { return UnityEngine.Time.unscaledTime; }
        }

        public override void Initialize()
        {
            base.Initialize();

            _widgets = GetComponentsInChildren<UIWidget>();
        }

        void Update()
        {
            // _hideTime already includes one TweenTime, so a hint stays up for time plus two tween
            // times. Example: Show at 10 with time 2 and TweenTime 0.3 gives a _hideTime of 12.3,
            // and hiding starts after 12.6.
            if (Time > _hideTime + TweenTime)
                MarkVisible(false, false);
        }

        public void Show(string text, float time = 2f)
        {
            if (string.IsNullOrEmpty(text))
            {
                MarkVisible(false, false);
                return;
            }

            _hideTime = Time + time + TweenTime;
            TextLabel.text = text;

            float adjustment = UIRoot.GetPixelSizeAdjustment(gameObject);

            Vector2 touchPos = BaseGuiController.GetTouchPosition(UICamera.currentTouchID);

            // This is half of the label width plus 40, in screen pixels. Example: a 200-wide label
            // at adjustment 1 gives 120. On a 1000-wide screen a touch at x 950 moves to 880, and
            // a touch at x 50 moves to 170.
            int width = Mathf.RoundToInt((TextLabel.width + 40) / 2 / adjustment);

            if (touchPos.x + width > Screen.width)
            {
                touchPos.x = Screen.width - width;
            }
            if (touchPos.x - width < 0)
            {
                touchPos.x = touchPos.x + width;
            }

            TextLabel.cachedTransform.position = UICamera.currentCamera.ScreenToWorldPoint(touchPos);
            _widgets.ForEach(w => w.UpdateAnchors());
            MarkVisible(true, true);
        }

        public static string GetExpHint()
        {
            return Translator.Get("menu\\xp_full");
        }

        public static string GetEnergyRefillHint()
        {
            return Translator.Get("menu\\energy_refill");
        }
    }
}
