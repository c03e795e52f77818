/*
 * Builds a mercenary strategy that cycles between a kill operation and trigger-driven moves,
 * filtering actions to move info. It falls back to the subject's stay point when no start
 * destination is set.
 */
using System;
using AI;

[Serializable]
public class AIStratAllyMercenary : IAIStrategyTemplate
{
    public AIStratAllyMercenary() {}

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context,
            action => action.Data.DataType == GameEvents.CharacterActionInfo.DataType.MOVE_INFO);

        var dest = Context.StartDest != null ? Context.StartDest : Context.Subject.StayPoint;
        var killOp = strat.OperationAdd(new AIOpKillCharacter(Context.Subject.AIBasicType, dest, false));
        strat.OperationAdd(new AIOpOnTriggerMove(strat));
        strat.OperationAdd(new AIOpGoto(killOp));

        return strat;
    }
}
