/*
 * Builds a runner that loops a kill operation with cover changes. Without a start destination it
 * uses DestPoint and sets the kill operation's move flag.
 */
using System;

using AI;

[Serializable]
public class AIStratDummyRunner : IAIStrategyTemplate
{
    public WayPoint DestPoint;

    public AIStratDummyRunner() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);

        bool needMove = Context.StartDest == null;
        WayPoint dest = needMove ? DestPoint : Context.StartDest;
        IAIOperation killOp = strat.OperationAdd(new AIOpKillCharacter(Context.Subject.AIBasicType, dest, needMove));
        strat.OperationAdd(new AIOpChangeCover());
        strat.OperationAdd(new AIOpGoto(killOp));

        return strat;
    }
}
