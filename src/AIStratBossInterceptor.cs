/*
 * Builds a boss strategy holding an interceptor phases operation between FrontPoint and BackPoint,
 * followed by a goto pointing back at it.
 */
using System;

using AI;

[Serializable]
public class AIStratBossInterceptor : IAIStrategyTemplate
{
    public WayPoint FrontPoint;

    public WayPoint BackPoint;

    public AIStratBossInterceptor() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);

        IAIOperation opPhases = strat.OperationAdd(new AIOpBossInterceptorPhases(strat, Context, FrontPoint, BackPoint));
        strat.OperationAdd(new AIOpGoto(opPhases));

        return strat;
    }
}
