/*
 * Base for AckSystem actions: Initialize receives the shared AckContext, Invoke reports an
 * AckActionStatus, and ManualCall is a per-action flag.
 */
using Vexe.Runtime.Types;

namespace AckSystem
{
    abstract public class BaseAckAction : BetterBehaviour
    {
        public bool ManualCall;

        abstract public void Initialize(AckContext Context);
        abstract public AckActionStatus Invoke();
    }
}
