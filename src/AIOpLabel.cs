/*
 * No-op marker whose Id serves as a jump target for AIOpGoto and AIOpGotoIf; it always succeeds.
 */
using UnityEngine;

public class AIOpLabel : IAIOperation
{
    public override AIOpStatus Invoke()
    {
        return AIOpStatus.Succeded;
    }
}
