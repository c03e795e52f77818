/*
 * Builds a strategy that alternates a kill operation with cover changes. Whenever the subject's
 * IShouldGo state is true, it jumps instead to a block that uses each of the subject's skills in
 * order and then returns to the kill operation.
 */
using System;

using AI;

[Serializable]
public class AIStratSkillsUser : IAIStrategyTemplate
{
    public WayPoint DestPoint;

    public AIStratSkillsUser() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);

        bool needMove = Context.StartDest == null;
        WayPoint dest = needMove ? DestPoint : Context.StartDest;
        IAIOperation killOp = strat.OperationAdd(new AIOpKillCharacter(Context.Subject.AIBasicType, dest, needMove));

        AIOpLabel LabelUseSkill = new AIOpLabel();
        strat.OperationAdd(new AIOpGotoIf(LabelUseSkill, () => LabelUseSkill != null && Context.Subject.RuntimeStates.IShouldGo));
        strat.OperationAdd(new AIOpChangeCover());
        strat.OperationAdd(new AIOpGoto(killOp));

        // The skill block follows the unconditional goto, so it is reached only through the
        // conditional jump above.
        strat.OperationAdd(LabelUseSkill); // label !

        // One operation is added per skill at build time; with no skills, the label leads straight
        // back to the kill operation.
        foreach(CharacterSkill skill in Context.Subject.Skills)
            strat.OperationAdd(new AIOpUseSkill(strat,skill, true));

        strat.OperationAdd(new AIOpGoto(killOp));
        return strat;
    }
}
