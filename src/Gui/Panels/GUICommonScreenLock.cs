/*
 * A full-screen input blocker driven through static members. The first instance to initialize
 * becomes the shared one that Lock and Unlock act on. Locked and HideByTap record the current
 * state. With hideByTap, the tap hint shows and a button click unlocks; otherwise, only a call to
 * Unlock removes the blocker.
 */
using UnityEngine;

namespace Gui.Panels
{
    public class GUICommonScreenLock : BasePanel
    {
        public UILabel TapLabel;
        public UIButton Button;

        private static GUICommonScreenLock m_Instance = null;
        public static bool Locked { get; private set; }
        public static bool HideByTap { get; private set; }

        public override void Initialize()
        {
            base.Initialize();

            Locked = false;

            // Later instances leave the first one as the target. The static Lock and Unlock need
            // Initialize to have run on some instance first.
            if (m_Instance == null)
            {
                m_Instance = this; 
            }

            Button.onClick.Add(new EventDelegate(() =>
            {
                // A click while unlocked, or while locked without hideByTap, does nothing.
                if (Locked && HideByTap)
                {
                    Unlock();
                }
            }));
        }

        public static void Lock(bool hideByTap = true)
        {
            Locked = true;
            HideByTap = hideByTap;
            m_Instance.TapLabel.gameObject.SetActive(hideByTap);
            m_Instance.MarkVisible(true, true);
        }

        public static void Unlock()
        {
            Locked = false;
            m_Instance.MarkVisible(false, false);
        }
    }
}
