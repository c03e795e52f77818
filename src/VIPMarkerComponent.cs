/*
 * Marks a VIP character at its top position plus Offset, reading health, specialization and level
 * from the character fetched in Awake; MarkerScript shows the level next to a hazard sprite.
 */
using UnityEngine;

public class VIPMarkerComponent : IMarkerComponent
{
    private AICharacterController m_Character;

    public Vector3 Offset;

    public override float GetHealthFactor()
    {
        return m_Character.CharacteristicsController.HealthFactor;
    }

    public override Vector3 GetShowPosition()
    {
        return m_Character.TopPos + Offset;
    }

    public override MarkerType GetMarkerType()
    {
        return MarkerType.VIP;
    }

    public virtual AICharacterController.AISpecializationType GetAiSpecializationType()
    {
        return m_Character.Specialization;
    }

    public virtual int GetLevel()
    {
        return m_Character.CharacteristicsController.Level;
    }

    public void Awake()
    {
        m_Character = GetComponent<AICharacterController>();
    }
}
