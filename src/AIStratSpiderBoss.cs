/*
 * Builds a boss strategy holding an AIOpSpiderBossPhases operation between FrontPoint and
 * BackPoint, followed by a goto pointing back at it.
 */
using System;

using AI;

[Serializable]
public class AIStratSpiderBoss : IAIStrategyTemplate
{
    public WayPoint FrontPoint;

    public WayPoint BackPoint;

    public AIStratSpiderBoss() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);

        IAIOperation opPhases = strat.OperationAdd(new AIOpSpiderBossPhases(strat, Context, FrontPoint, BackPoint));
        strat.OperationAdd(new AIOpGoto(opPhases));

        return strat;
    }
}
