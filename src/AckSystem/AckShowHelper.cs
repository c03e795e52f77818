using System;
using Vexe.Runtime.Types;
namespace AckSystem
{
    /// <summary>
    /// Same handshake as AckButtonItemActiveChange. The static handler shows the tutorial hint for
    /// HelperWidget and must set AckActionStatus to finish.
    /// </summary>
    public class AckShowHelper : BaseAckAction
    {
        public HelperWidgetEnum HelperWidget;

        public static Action<AckShowHelper> InvokeAckAction;
        [DontSerialize]
        public AckActionStatus AckActionStatus { get; set; }

        public override void Initialize(AckContext Context)
        {
            AckActionStatus = AckActionStatus.InWork;

            // With no handler bound, the action succeeds at once.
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
