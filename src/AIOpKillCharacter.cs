/// <summary>
/// Wraps an attack operation chosen by enemy type, optionally preceded by a move to a waypoint.
/// Sniper and Drone get a separate AIOpMoveTo run first, while JetTroop and all other types pass
/// the destination to their own attack operation. Each child gets this operation's Context just
/// before it is initialized. While the move runs this always reports InWork; once the move stops,
/// the attack is initialized and its status is returned from then on.
/// </summary>
public class AIOpKillCharacter : IAIOperation
{
    IAIOperation m_AttackOperation;
    IAIOperation m_MoveOperation;

    public AIOpKillCharacter(AICharacterController.AIBasicTypeEnum EnemyType)
    {
        m_MoveOperation = null;
        switch (EnemyType)
        {
            case AICharacterController.AIBasicTypeEnum.Sniper:
                m_AttackOperation = new AIOpAttackSniper();
                break;
            case AICharacterController.AIBasicTypeEnum.Drone:
                m_AttackOperation = new AIOpAttackDrone();
                break;
            case AICharacterController.AIBasicTypeEnum.JetTroop:
                m_AttackOperation = new AIOpAttackJet();
                break;
            default:
                m_AttackOperation = new AIOpAttackRegular();
                break;
        }
    }

    /// <summary>
    /// toTheEnd is passed unchanged to whichever operation receives the destination.
    /// </summary>
    public AIOpKillCharacter(AICharacterController.AIBasicTypeEnum EnemyType, WayPoint dest, bool toTheEnd = true)
    {
        switch (EnemyType)
        {
            case AICharacterController.AIBasicTypeEnum.Sniper:
                m_MoveOperation = new AIOpMoveTo(dest, toTheEnd);
                m_AttackOperation = new AIOpAttackSniper();
                break;
            case AICharacterController.AIBasicTypeEnum.Drone:
                m_MoveOperation = new AIOpMoveTo(dest, toTheEnd);
                m_AttackOperation = new AIOpAttackDrone();
                break;
            case AICharacterController.AIBasicTypeEnum.JetTroop:
                m_MoveOperation = null;
                m_AttackOperation = new AIOpAttackJet(dest, toTheEnd);
                break;
            default:
                m_MoveOperation = null;
                m_AttackOperation = new AIOpAttackRegular(dest, toTheEnd);
                break;
        }
    }

    public override void Initialize()
    {
        // Only the first stage is initialized here; when a move stage exists, the attack is
        // initialized later, at hand-over.
        if (m_MoveOperation == null)
        {
            m_AttackOperation.Context = Context;
            m_AttackOperation.Initialize();
        }
        else
        {
            m_MoveOperation.Context = Context;
            m_MoveOperation.Initialize();
        }
    }

    public override AIOpStatus Invoke()
    {
        if (m_MoveOperation != null)
        {
            var stat = m_MoveOperation.Invoke();
            // Any status other than InWork, including Failed, hands over to the attack. This call
            // still returns InWork, and the attack is first invoked on the next call.
            if (stat != AIOpStatus.InWork)
            {
                m_MoveOperation = null;
                m_AttackOperation.Context = Context;
                m_AttackOperation.Initialize();
            }

            return AIOpStatus.InWork;
        }
        
        return m_AttackOperation.Invoke();
    }
}
