/*
 * Builds a hostage strategy with one cover operation, aimed at the start destination or, if none
 * is set, the subject's stay point.
 */
using System;

using AI;

[Serializable]
public class AIStratHostage : IAIStrategyTemplate
{
    public AIStratHostage() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);

        WayPoint pointToCover = (Context.StartDest == null) ? Context.Subject.StayPoint : Context.StartDest; 
        strat.OperationAdd(new AIOpHostageCover(pointToCover));

        return strat;
    }
}
