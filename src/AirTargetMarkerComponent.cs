/*
 * Marks an air target at its own transform position, caching the transform on first use, and
 * always reports a health factor of zero.
 */
using UnityEngine;

public class AirTargetMarkerComponent : IMarkerComponent
{
    private Transform _transform;

    public override float GetHealthFactor()
    {
        return 0;
    }

    public override Vector3 GetShowPosition()
    {
        if (_transform == null)
        {
            _transform = transform;
        }

        return _transform.position;
    }

    public override MarkerType GetMarkerType()
    {
        return MarkerType.AIR_TARGET;
    }
}
