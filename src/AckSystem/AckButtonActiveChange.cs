/*
 * Hands a button activity change to whoever subscribes to the static InvokeAckAction. The
 * subscriber sets AckActionStatus on this instance, and Invoke keeps returning that status.
 */
using System;
using Vexe.Runtime.Types;
namespace AckSystem
{
    public class AckButtonActiveChange : BaseAckAction
    {
        public BattleButtonEnum Button;
        public Boolean          IsActive;

        public static Action<AckButtonActiveChange> InvokeAckAction;

        [DontSerialize]
        public AckActionStatus AckActionStatus { get; set; }

        public AckButtonActiveChange()
        {
            
        }

        public override void Initialize(AckContext Context)
        {
            // The status starts at InWork and stays there until the handler sets it, so the action
            // waits for the handler to finish.
            AckActionStatus = AckActionStatus.InWork;

            if (null != InvokeAckAction)
            {
                InvokeAckAction(this);
                return;
            }

            // With no subscriber nothing can handle the change, so the action succeeds
            // immediately.
            AckActionStatus = AckActionStatus.Succeded;
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus;
        }
    }
}
