using System;

/// <summary>
/// Moves the tracer lines of all flying bullets in the physics step in which the bullets move.
/// </summary>
[Serializable]
public class BulletTrailManager
{
    public void Initialize()
    {
        BulletTrail.Active.Clear();
    }

    public void FixedUpdate()
    {
        BulletTrail.Active.RemoveAll(trail => trail == null);
        foreach (var trail in BulletTrail.Active)
        {
            trail.UpdateTrail();
        }
    }
}
