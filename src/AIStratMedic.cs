/*
 * Builds a medic strategy that cycles between killing and trying to heal. Its action filter keeps
 * only health info, and it uses the start destination or else the stay point.
 */
using System;

using AI;

[Serializable]
public class AIStratMedic : IAIStrategyTemplate
{
    public AIStratMedic() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context,
            action => action.Data.DataType == GameEvents.CharacterActionInfo.DataType.HEALTH_INFO);

        var dest = Context.StartDest != null ? Context.StartDest : Context.Subject.StayPoint;
        var killOp = strat.OperationAdd(new AIOpKillCharacter(Context.Subject.AIBasicType, dest, false));
        strat.OperationAdd(new AIOpTryToHeal(strat, Context));
        strat.OperationAdd(new AIOpGoto(killOp));

        return strat;
    }
}
