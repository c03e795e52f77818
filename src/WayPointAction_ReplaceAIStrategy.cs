/*
 * Replaces an arriving AI character's active strategy with one built from the IAIStrategyTemplate
 * found on this object in Awake.
 */
using UnityEngine;

public class WayPointAction_ReplaceAIStrategy : IWayPointAction
{
    private IAIStrategyTemplate m_AI;
    public override void Action(BaseCharacterController character)
	{
        AICharacterController AIController = character as AICharacterController;
        // Non-AI characters and a missing template leave the current strategy in place.
        if (!AIController || !m_AI)
            return;
        
        AIController.ActiveAIStrategy = m_AI.Construct(new AIStrategyContext(
            AIController, null, null));
	}

    void Awake()
    {
        m_AI = GetComponent<IAIStrategyTemplate>();
    }
}
