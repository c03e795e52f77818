/*
 * Builds a strategy with one move operation. Without a start destination it targets DestPoint with
 * the move flag set; HoldPosition is not read here.
 */
using System;

using AI;

[Serializable]
public class AIStratTransport : IAIStrategyTemplate
{
    public WayPoint DestPoint;
    public bool HoldPosition;

    public AIStratTransport() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);

        bool needMove = Context.StartDest == null;
        WayPoint dest = needMove ? DestPoint : Context.StartDest;
        strat.OperationAdd(new AIOpMoveTo(dest, needMove));
        
        return strat;
    }
}
