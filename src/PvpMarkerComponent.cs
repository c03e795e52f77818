/*
 * Marks a networked player's character. GetName and IsEnemy compare the player's team with the
 * local player's team from MainController, and the character is looked up in Awake before the
 * other methods read it.
 */
using NetClient.Core;
using UnityEngine;

public class PvpMarkerComponent : IMarkerComponent
{
    private AICharacterController m_Character;

    /// <summary>
    /// Must be assigned before GetName or IsEnemy is called.
    /// </summary>
    public NetPlayer NetPlayer;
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
        return MarkerType.PVP;
    }

    public string GetName()
    {
        var color = NetPlayer.TeamID == MainController.Instance.Network.Game.MyPlayer.TeamID
            ? Color.green
            : Color.red;

        // Prefixes the name with an NGUI colour tag: green for a teammate, red otherwise.
        return string.Format("[{0}]{1}", NGUIText.EncodeColor(color), NetPlayer.Name);
    }

    public bool IsEnemy
    {
        get { return NetPlayer.TeamID != MainController.Instance.Network.Game.MyPlayer.TeamID; }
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
