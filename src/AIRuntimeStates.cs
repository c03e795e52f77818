/*
 * Mutable per-life AI flags owned by one AICharacterController, created during its Initialize and
 * reset on each character Reset.
 */
using UnityEngine;

public class AIRuntimeStates
{
    public bool IsPanic;
    public bool IShouldGo;
    public bool IsHealthPanicChecked;

    public bool InDeployZone;
    public bool IsDeployed;

    public bool CanChangeCover;
    public bool IsForcedToUseItem;

    public TraverseLinkType ChangePositionType;

    AICharacterController m_Host;

    public AIRuntimeStates(AICharacterController host)
    {
        m_Host = host;
        Reset();
    }

    /// <summary>
    /// Panic always wins; otherwise succeeds with probability ToCover.
    /// </summary>
    public bool RollCoverChance()
    {
        return IsPanic || Random.value < m_Host.AIParams.ToCover;
    }

    public void Reset()
    {
        IsPanic = false;
        IShouldGo = false;
        // Cleared so the health panic roll can happen again in the next life.
        IsHealthPanicChecked = false;
        InDeployZone = false;
        IsDeployed = false;
        IsForcedToUseItem = false;

        ChangePositionType = TraverseLinkType.ChangeCover;
    }
}
