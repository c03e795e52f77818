/*
 * Kills a weapon system once, then optionally hands control to a follow-up action. The first
 * Invoke picks OnFailed when the system already has no HP, or calls Death and picks OnSucceded
 * otherwise. When a follow-up exists, that call and later ones return the follow-up's status.
 */
using Vexe.Runtime.Types;

namespace AckSystem
{
    public class AckDestroyWeaponSystem : BaseAckAction
    {
        public WeaponSystem WeaponSystem;
        public  BaseAckAction   OnSucceded;
        public  BaseAckAction   OnFailed;

        private bool m_Destroyed;
        private BaseAckAction ActiveAction;
        private AckContext m_Context;

        public AckDestroyWeaponSystem()
        {

        }

        public override void Initialize(AckContext Context)
        {
            // Resetting the flag lets one instance run again. The context is kept for initializing
            // the follow-up later.
            m_Destroyed = false;
            m_Context = Context;
        }

        public override AckActionStatus Invoke()
        {
            if (!m_Destroyed)
            {
                m_Destroyed = true;
                // The check runs before Death, so a system already at zero HP is not killed again
                // and takes the OnFailed branch.
                if (WeaponSystem.CurrentHp <= 0)
                {
                    if(OnFailed!=null)
                    {
                        ActiveAction = OnFailed;
                        ActiveAction.Initialize(m_Context);
                    }
                    else return AckActionStatus.Succeded;
                }
                else 
                {
                    WeaponSystem.Death();
                    if(OnSucceded!=null)
                    {
                        ActiveAction = OnSucceded;
                        ActiveAction.Initialize(m_Context);
                    }
                    else return AckActionStatus.Succeded;
                }
            }
            
            return ActiveAction.Invoke();
        }
    }
}
