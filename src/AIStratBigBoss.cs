/*
 * Builds a big boss strategy that runs the phases operation and then a cover change, followed by a
 * goto back to the phases. Without a start destination it uses DestPoint and sets the phases' move
 * flag.
 */
using System;

using AI;

[Serializable]
public class AIStratBigBoss : IAIStrategyTemplate
{
    public WayPoint DestPoint;

    public AIStratBigBoss() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);

        bool needMove = Context.StartDest == null;
        WayPoint dest = needMove ? DestPoint : Context.StartDest;
        IAIOperation opPhases = strat.OperationAdd(new AIOpBigBossPhases(dest, needMove));
        
        strat.OperationAdd(new AIOpChangeCover());
        strat.OperationAdd(new AIOpGoto(opPhases));

        return strat;
    }
}
