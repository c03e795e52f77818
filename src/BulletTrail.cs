using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracer line behind a flying bullet, from at most Length back to the bullet; BulletTrailManager
/// moves it each physics step.
/// </summary>
public class BulletTrail : MonoBehaviour
{
    public static readonly List<BulletTrail> Active = new List<BulletTrail>();

    public LineRenderer Line;
    public float Length = 3f;

    [System.NonSerialized]
    public Color Color = Color.white;

    private Vector3 m_Origin;

    public void OnBulletSpawn()
    {
        m_Origin = transform.position;
        Active.Add(this);
        UpdateTrail();
        Line.enabled = true;
    }

    public void OnBulletDespawn()
    {
        Line.enabled = false;
        Active.Remove(this);
    }

    public void UpdateTrail()
    {
        var head = transform.position;
        var tail = Vector3.MoveTowards(head, m_Origin, Length);
        Line.SetPosition(0, tail);
        Line.SetPosition(1, head);
        Line.SetColors(new Color(Color.r, Color.g, Color.b, 0f), Color);
    }
}
