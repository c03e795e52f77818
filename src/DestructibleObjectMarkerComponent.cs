/*
 * Marks a destructible object as a target, placed at the object plus Offset and reporting the
 * object's own health factor.
 */
using UnityEngine;

public class DestructibleObjectMarkerComponent : IMarkerComponent
{
    private DestructibleObjScript m_Object;

    public Vector3 Offset;

    public override float GetHealthFactor()
    {
        return m_Object.HealthFactor;
    }

    public override Vector3 GetShowPosition()
    {
        return m_Object.transform.position + Offset;
    }

    public override MarkerType GetMarkerType()
    {
        return MarkerType.TARGET;
    }

    /// <summary>
    /// Fills the object reference that the other methods read.
    /// </summary>
    public void Awake()
    {
        m_Object = GetComponent<DestructibleObjScript>();
    }
}
