using System;

using AI;

/// <summary>
/// Returns a strategy for the subject with no operations added.
/// </summary>
[Serializable]
public class AIStratWeaponOperator : IAIStrategyTemplate
{
    public AIStratWeaponOperator() { }

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);
        return strat;
    }
}
