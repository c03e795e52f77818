/*
 * Builds a civilian's panic behaviour as a labelled loop of conditional jumps. Each pass first
 * checks for another character within 2 units and, if one is found, sits and cries. Otherwise it
 * waits with even odds, or else runs to a random point within PanicRadius if the subject is
 * panicking. Every branch, and the case where none applies, jumps back to the loop start.
 */
using System;
using ArrayExtension;
using UnityEngine;

[Serializable]
public class AIStratCivilPanic : AI.IAIStrategyTemplate
{
    public float PanicRadius;

    public AIStratCivilPanic() { }

    public override AI.AIStrategy Construct(AI.AIStrategyContext Context)
    {
        AI.AIStrategy strat = new AI.AIStrategy(Context);
        // Labels are created before they are added, so the conditional jumps can target sections
        // placed later in the list.
        AIOpLabel cp_LoopBegin = new AIOpLabel();
        AIOpLabel cp_Sit = new AIOpLabel();
        AIOpLabel cp_Panic = new AIOpLabel();
        AIOpLabel cp_Wait = new AIOpLabel();

        strat.OperationAdd(cp_LoopBegin);

        strat.OperationAdd(
            new AIOpGotoIf(cp_Sit, () =>
                                       {
                                           Collider[] characters =
                                               Physics.OverlapSphere(Context.Subject.transform.position, 2f,
                                                                     Layers.CharacterLayerMask);
                                           // The overlap also returns the subject's own colliders,
                                           // so only a collider on another game object counts as a
                                           // nearby character.
                                           if (characters.IsEmpty())
                                               return false;

                                           bool res = false;
                                           for (int i = 0; i < characters.Length; i++)
                                               if (characters[i].gameObject != Context.Subject.gameObject)
                                               {
                                                   res = true;
                                                   break;
                                               }
                                           return res;
                                       }));

        // With even odds the subject waits, so the panic check below is reached on only about half
        // of the passes without a nearby character.
        strat.OperationAdd(
            new AIOpGotoIf(cp_Wait, () => UnityEngine.Random.value > .5f));

        strat.OperationAdd(
            new AIOpGotoIf(cp_Panic, () => Context.Subject.RuntimeStates.IsPanic));
        strat.OperationAdd(new AIOpGoto(cp_LoopBegin));

        strat.OperationAdd(cp_Sit);
        strat.OperationAdd(new AIOpCivilSitAndCry());
        strat.OperationAdd(new AIOpGoto(cp_LoopBegin));

        strat.OperationAdd(cp_Wait);
        // The wait may fail early if a panic roll fires; either way, control returns to the loop
        // start.
        strat.OperationAdd(new AIOpCivilWait(5));
        strat.OperationAdd(new AIOpGoto(cp_LoopBegin));

        strat.OperationAdd(cp_Panic);
        strat.OperationAdd(new AIOpCivilCircleRun(PanicRadius));

        strat.OperationAdd(new AIOpGoto(cp_LoopBegin));
        return strat;
    }
}
