/*
 * Builds a strategy whose single operation moves the subject to its start destination, with the
 * move flag always set.
 */
using System;
using UnityEngine;

[Serializable]
public class AIOpponent : AI.IAIStrategyTemplate
{
    public AIOpponent()
    {
    }

    public override AI.AIStrategy Construct(AI.AIStrategyContext Context)
    {
        AI.AIStrategy strat = new AI.AIStrategy(Context);

        strat.OperationAdd(new AIOpMoveTo(Context.StartDest,true));
        return strat;
    }
}
