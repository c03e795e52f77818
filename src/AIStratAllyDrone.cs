/*
 * Builds an ally drone strategy that alternates killing and staying close. Its action filter
 * accepts only move info from player-group characters. It also schedules the drone's
 * self-destruction 10 scaled seconds after construction.
 */
using System;
using UnityEngine;


[Serializable]
public class AIStratAllyDrone
    : AI.IAIStrategyTemplate
{
    public AIStratAllyDrone()
    {
    }

    public override AI.AIStrategy Construct(AI.AIStrategyContext Context)
    {
        AI.AIStrategy strat = new AI.AIStrategy(Context,
            action => action.Data.DataType == GameEvents.CharacterActionInfo.DataType.MOVE_INFO 
                && action.Character.Relations.Group == CharacterGroup.Player);

        AI.IAIOperation killOp = strat.OperationAdd(new AIOpKillCharacter(Context.Subject.AIBasicType));
        strat.OperationAdd(new AIOpStayClose(strat, Context));
        strat.OperationAdd(new AIOpGoto(killOp));

        // The callback builds a fresh AIOpSelfDestruct that shares the strategy context and runs
        // Initialize and Invoke directly, outside the strategy's operation list.
        var selfKiller = GameScheduler.RegisterEvent(GameSchedulerType.Scaled, 10f, () =>
        {
            AIOpSelfDestruct selfDestruct = new AIOpSelfDestruct(0f, false);
            selfDestruct.Context = strat.Context;
            selfDestruct.Initialize();
            selfDestruct.Invoke();
        });

        // If the subject dies before the event has been processed, the event is disarmed so the
        // self-destruct callback is cancelled.
        Context.Subject.OnDeath.Subscribe(GameEventFlag.BattleOneCall, e =>
        {
            if(!selfKiller.Processed)
                GameScheduler.Disarm(selfKiller);
        });

        return strat;
    }
}
