/*
 * Builds a loop that keeps moving the subject randomly within an area given by three corner points
 * at height baseY. It self-destructs once the subject panics.
 */
using System;
using UnityEngine;

[Serializable]
public class AIStratBonusHolder : AI.IAIStrategyTemplate
{
    public Vector2 leftDownCorner;
    public Vector2 rightDownCorner;
    public Vector2 righUpCorner;
    public float baseY;

    public AIStratBonusHolder()
    {
    }

    public override AI.AIStrategy Construct(AI.AIStrategyContext Context)
    {
        AI.AIStrategy strat = new AI.AIStrategy(Context);
        AI.IAIOperation loopBegin = strat.OperationAdd(new AIOpLabel());
        strat.OperationAdd(new AIOpRandomMove(leftDownCorner, rightDownCorner,righUpCorner, baseY));
        // The loop repeats while the subject is not in panic or is still moving; only a panicking
        // subject that has stopped falls through to self-destruction.
        strat.OperationAdd(new AIOpGotoIf(loopBegin,() => !Context.Subject.RuntimeStates.IsPanic || Context.Subject.MovementSystem.MoveState == MoveStateEnum.Moving));
        strat.OperationAdd(new AIOpSelfDestruct(0,true));

        return strat;
    }
}
