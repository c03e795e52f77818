/*
 * Shows an advisor message with an avatar for a given time, measured in unscaled time so a paused
 * game does not freeze it. ShowText sets the text and deadline. Update starts hiding early enough
 * for the hide tween to finish near the deadline, unless Lock holds the panel open.
 */
using ArrayExtension;
using UnityEngine;
using Common.CustomExtensions.Unity;

namespace Gui.Panels
{
    public class GUICommonAdvisor : BasePanel
    {
        public UILabel TextLabel;
        public UISprite AvatarSprite;

        private float m_HideTime = 0;
        private bool m_Locked = false;
        private UIWidget[] _widgets;

        public override void Initialize()
        {
            base.Initialize();

            _widgets = Panel.GetComponentsInChildren<UIWidget>(true);
        }

        public void ShowText(string text, float time, EAdvisorType AdvisorType)
        {
            TextLabel.text = text;
            m_HideTime = UnityEngine.Time.unscaledTime + time;
            BaseGuiController.SetAdvisorAvatar(AvatarSprite, AdvisorType);
            _widgets.ForEach(w => w.UpdateAnchors());
            MarkVisible(true, false);
        }

        public void Lock()
        {
            m_Locked = true;
        }

        public void Unlock()
        {
            m_Locked = false;
            // Gives a fresh deadline just past the hide lead time, so the panel starts hiding on
            // the first frame after unlocking.
            m_HideTime = UnityEngine.Time.unscaledTime + TweenTime + 0.1f;
        }

        void Update()
        {
            if (m_Locked)
                return;

            // Example: ShowText at time 10 with time 3 gives a deadline of 13; with a TweenTime of
            // 0.5, hiding begins after 12.4.
            if (UnityEngine.Time.unscaledTime > m_HideTime - TweenTime - 0.1f)
                MarkVisible(false, false);
        }
    }
}
