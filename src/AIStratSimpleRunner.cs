/*
 * Builds a strategy with a single run operation. Without a start destination it runs to DestPoint
 * with the move flag set, and SitAtTheEnd is passed through.
 */
using System;

using AI;

[Serializable]
public class AIStratSimpleRunner : IAIStrategyTemplate
{
    public WayPoint DestPoint;
    public bool SitAtTheEnd;

    public AIStratSimpleRunner() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);

        bool needMove = Context.StartDest == null;
        WayPoint dest = needMove ? DestPoint : Context.StartDest;

        strat.OperationAdd(new AIOpSimpleRun(Context, dest, needMove, SitAtTheEnd));

        return strat;
    }
}
