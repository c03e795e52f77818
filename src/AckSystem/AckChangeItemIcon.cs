/*
 * Passes this action to the static InvokeAckAction subscriber, if there is one, and succeeds
 * without waiting for it.
 */
using System;

namespace AckSystem
{
    public class AckChangeItemIcon : BaseAckAction
    {
        public Boolean Alternative;

        public static Action<AckChangeItemIcon> InvokeAckAction;

        public AckChangeItemIcon()
        {
            
        }

        public override void Initialize(AckContext Context)
        {
            if (null != InvokeAckAction)
            {
                InvokeAckAction(this);
            }
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus.Succeded;
        }
    }
}
