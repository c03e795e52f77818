/*
 * Marks an AI character. The marker sits at the character's top position plus a configurable
 * Offset, and health, specialization and level come from the character and its characteristics
 * controller.
 */
using UnityEngine;

public class BaseCharacterMarkerComponent : IMarkerComponent
{
    private AICharacterController m_Character;

    public Vector3 Offset;

    private AICharacterController Character
    {
        get
        {
            // Looks up the AI character component on first access and reuses it afterwards.
            return m_Character ?? (m_Character = GetComponent<AICharacterController>());
        }
    }

    public override float GetHealthFactor()
    {
        return Character.CharacteristicsController.HealthFactor;
    }

    public override Vector3 GetShowPosition()
    {
        return Character.TopPos + Offset;
    }

    public override MarkerType GetMarkerType()
    {
        return MarkerType.GENERAL_ENEMY;
    }

    public virtual AICharacterController.AISpecializationType GetAiSpecializationType()
    {
        return Character.Specialization;
    }

    public virtual int GetLevel()
    {
        return Character.CharacteristicsController.Level;
    }
}
