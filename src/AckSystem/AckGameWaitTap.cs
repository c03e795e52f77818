/*
 * Locks the screen until it is unlocked elsewhere or until WaitTime passes. It can also lock and
 * unlock the advisor panel around the wait. Initialize sets the lock and the deadline, and Invoke
 * polls them.
 */
using System;
using UnityEngine;
using Gui.Panels;

namespace AckSystem
{
    public class AckGameWaitTap : BaseAckAction
    {
        public Boolean LockAdvisor = true;
        public Boolean UnlockAdvisor = true;

        public Single   WaitTime;

        private Single      m_CompleteTime;
        private GUICommonAdvisor    m_Advisor;

        public AckGameWaitTap() { }

        public override void Initialize(AckContext Context)
        {
            // Uses scaled game time. For example, WaitTime 5 at time 10 allows completion after
            // 15.
            m_CompleteTime = Time.time + WaitTime;
            GUICommonScreenLock.Lock(true);

            m_Advisor = Gui.GuiController.Instance.GetPanel<GUICommonAdvisor>();
            if (LockAdvisor)
                m_Advisor.Lock();
        }

        public override AckActionStatus Invoke()
        {
            // A WaitTime above 0.1 adds a timeout, and this branch unlocks the screen itself.
            // Otherwise the action waits only for someone else to clear the screen lock.
            if (WaitTime > 0.1f)
            {
                if (!GUICommonScreenLock.Locked || Time.time > m_CompleteTime)
                {
                    if (UnlockAdvisor)
                        m_Advisor.Unlock();
                    GUICommonScreenLock.Unlock();
                    return AckActionStatus.Succeded;
                }
                return AckActionStatus.InWork;
            }
            // On the no-timeout path the screen lock is never released here, because it is already
            // cleared when the action finishes.
            if (GUICommonScreenLock.Locked)
                return AckActionStatus.InWork;
            if (UnlockAdvisor)
                m_Advisor.Unlock();
            return AckActionStatus.Succeded;
        }
    }
}
