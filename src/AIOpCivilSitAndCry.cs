/*
 * Allows sitting, makes the subject sit down and succeeds in the same call.
 */
using UnityEngine;

public class AIOpCivilSitAndCry
    : AI.IAIOperation
{
    public AIOpCivilSitAndCry()
    {
    }

    public override AI.AIOpStatus Invoke()
    {
        Context.Subject.CanSitDown = true;
        Context.Subject.SitDown();
        return AI.AIOpStatus.Succeded;
    }
}
