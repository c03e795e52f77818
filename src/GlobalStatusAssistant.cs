/*
 * Each frame, decides whether play should be locked and keeps the game pause flag and the waiting
 * and splash panels in step with that decision. Start caches both panels, and Update uses them.
 */
using UnityEngine;

using Gui.Panels;

public class GlobalStatusAssistant : MonoBehaviour
{
    private bool            m_LastLocked;
    private WaitResponsePanel	m_GuiLockPanel;
    private SplashPanel         m_GuiSplashPanel;

    public static bool		Locked
    {
        get
        {
            // True only when the tutorial is complete, the level is Finished or NotActive, and the
            // game is either not connected to the master or the armory is not synchronized.
            return MainController.IsTutorialComplete() && !(MainController.Instance.Network.IsConnectedToMaster && Armory.Instance.IsSynchronized) && (MainController.Instance.BattleController.LevelStatus == ActionStatus.Finished || MainController.Instance.BattleController.LevelStatus == ActionStatus.NotActive);
        }
    }

    void Start()
    {
        m_GuiLockPanel = Gui.GuiController.Instance.GetPanel<WaitResponsePanel>();
        m_GuiSplashPanel = Gui.GuiController.Instance.GetPanel<SplashPanel>();
    }

    void Update()
    {
        bool    current = Locked;
        // The pause is switched only when the locked state changes, so SetCodePause is not
        // repeated every frame. m_LastLocked starts false, so a locked first frame still pauses.
        if ( current != m_LastLocked)
        {
            MainController.SetCodePause( current );
        }
        m_LastLocked = current;

        if ( current )
        {
            m_GuiLockPanel.Show("Preparing...", true);
            m_GuiLockPanel.WaitConnection();
            if (m_GuiSplashPanel.IsVisible)
                m_GuiSplashPanel.WaitConnection();
        }
        else
        {
            m_GuiLockPanel.MarkVisible(false, false);
            if (m_GuiSplashPanel.IsVisible)
                m_GuiSplashPanel.PlayMode();
        }
    }
}
