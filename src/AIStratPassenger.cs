/*
 * Builds a strategy with one operation that waits for deployment from UVS, handing it
 * BackupStrategy.
 */
using System;

using AI;

[Serializable]
public class AIStratPassenger : IAIStrategyTemplate
{
    public AIStratPassenger() { }

    public AIStrategy BackupStrategy;
    public UndockVehicleSystem UVS;

    public override AIStrategy Construct(AIStrategyContext Context)
    {
        AIStrategy strat = new AIStrategy(Context);

        strat.OperationAdd(new AIOpPassengerWaitDeploy(UVS, BackupStrategy));

        return strat;
    }
}
