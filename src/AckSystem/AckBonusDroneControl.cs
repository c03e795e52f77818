/*
 * Calls or recalls the bonus holder through the battle's BonusController. Initialize first applies
 * the auto-launch setting; if a holder already exists, it cancels that holder and flags a
 * relaunch. Invoke reports InWork until the holder's state matches the command.
 */
using ArrayExtension;
using Vexe.Runtime.Types;
namespace AckSystem
{
    public class AckBonusDroneControl : BaseAckAction
    {
        public enum DroneCommand
        {
            Call,
            Recall,
        }

        public AckBonusDroneControl.DroneCommand Command;
        public bool DisableAutoCall = true;
        /// <summary>
        /// The value 0 is DroneCommand.Call, so these fields appear only for a call.
        /// </summary>
        [VisibleWhen( "Command=0" ) ]
        public float ShowTime = 300f;
        [VisibleWhen( "Command=0" )]
        public BonusNodeSettings[] BonusSettings;

        private  BonusController m_BC;
        private bool m_WaitRecall;

        public override void Initialize(AckContext Context)
        {
            m_BC = MainController.Instance.BattleController.BonusController;
            m_BC.AutoLaunchEnabled = !DisableAutoCall;
            // For both commands, an existing holder is cancelled first. A Call then waits in
            // Invoke for the old holder to go before launching the new one.
            if (m_BC.BonusHolder != null)
            {
                m_WaitRecall = true;
                m_BC.CancelBonusHolder();
                return;
            }
            m_WaitRecall = false;
            if (Command == DroneCommand.Call)
                m_BC.LaunchBonusHolder(ShowTime, BonusSettings);
        }

        public override AckActionStatus Invoke()
        {
            switch (this.Command)
            {
                case AckBonusDroneControl.DroneCommand.Recall:
                    {
                        // A Recall with no holder present succeeds on its first Invoke.
                        return this.m_BC.BonusHolder == null ? AckActionStatus.Succeded : AckActionStatus.InWork;
                    }
                case AckBonusDroneControl.DroneCommand.Call:
                    {
                        if (this.m_WaitRecall)
                        {
                            // The relaunch happens once the cancelled holder is gone, and this
                            // call still returns InWork. A later call succeeds when the new holder
                            // exists.
                            if (this.m_BC.BonusHolder == null)
                            {
                                this.m_BC.LaunchBonusHolder(this.ShowTime, this.BonusSettings);
                                this.m_WaitRecall = false;
                            }
                        }
                        else
                        {
                            return this.m_BC.BonusHolder == null ? AckActionStatus.InWork : AckActionStatus.Succeded;
                        }
                        break;
                    }
            }
            return AckActionStatus.InWork;
        }
    }
}
