/*
 * Builds a horse boss strategy that repeats its phases operation. Without a start destination it
 * targets DestPoint and sets the move flag.
 */
using System;

using AI;

[Serializable]
public class AIStratHorseBoss : IAIStrategyTemplate
{
    public WayPoint DestPoint;

    public AIStratHorseBoss() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);

        bool needMove = Context.StartDest == null;
        WayPoint dest = needMove ? DestPoint : Context.StartDest;
        IAIOperation opPhases = strat.OperationAdd(new AIOpHorseBossPhases(dest, needMove));
        
        strat.OperationAdd(new AIOpGoto(opPhases));

        return strat;
    }
}
