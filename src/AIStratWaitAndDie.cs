/*
 * Builds a strategy with one self-destruct operation that receives the configured Time and a true
 * flag.
 */
using System;

using AI;

[Serializable]
public class AIStratWaitAndDie : IAIStrategyTemplate
{
    public float Time;

    public AIStratWaitAndDie() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);
        strat.OperationAdd(new AIOpSelfDestruct(Time,true));
        return strat;
    }
}
