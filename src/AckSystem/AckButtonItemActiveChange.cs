/*
 * Hands a hide, block or operator-mode request for button items to the static InvokeAckAction
 * subscriber. The subscriber reports completion by setting AckActionStatus, which Invoke returns
 * unchanged.
 */
using System;
using Vexe.Runtime.Types;
namespace AckSystem
{
    public class AckButtonItemActiveChange : BaseAckAction
    {
        public enum ButtonActionType
        {
            HIDE,
            BLOCK,
            OPERATOR_MODE,
        }

        public ButtonActionType ActionType;
        public Boolean  State;

        public static Action<AckButtonItemActiveChange> InvokeAckAction;
        /// <summary>
        /// Runtime-only status: it is excluded from serialization and set by Initialize and by the
        /// handler.
        /// </summary>
        [DontSerialize]
        public AckActionStatus AckActionStatus { get; set; }
        public AckButtonItemActiveChange()
        {
            
        }

        public override void Initialize(AckContext Context)
        {
            // InWork holds the action until the handler changes the status. Without a subscriber,
            // the status falls through to Succeded.
            AckActionStatus = AckActionStatus.InWork;

            if (null != InvokeAckAction)
            {
                InvokeAckAction.Invoke(this);
                return;
            }

            AckActionStatus = AckActionStatus.Succeded;
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus;
        }
    }
}
