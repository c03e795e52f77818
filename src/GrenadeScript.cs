/*
 * Moves a pooled grenade from where it stood at the throw to a target point along an arc, then
 * explodes it at the target FuseTime seconds after the throw and despawns it. OnSpawned leaves it
 * idle until SetParams starts the flight, so SetParams has to come after the spawn.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Hand grenade (or molotov) from the pool: flies an arc to the destination and explodes FuseTime
/// seconds after the throw, with the effects over time of its kind.
/// </summary>
public class GrenadeScript : MonoBehaviour
{
    const float HEIGHT_AT_DISTANCE = 0.2f;

    public float Speed = 15f;
    public float FuseTime = 3f;
    public float Radius = 4f;
    public int Damage;
    public GameObject Particles;
    public AudioClip AudioClip;
    public List<EffectOverTimeType> Effects = new List<EffectOverTimeType>();

    public int LayerMask
    {
        set { m_LayerMask = value; }
    }

    private SpawnPool m_Pool;
    private BaseCharacterController m_Host;
    private CharacterGroup m_Group;
    private int m_LayerMask;
    private Vector3 m_From;
    private Vector3 m_Dest;
    private float m_ThrowTime;
    private float m_FlightTime;
    private bool m_Active;

    public void SetParams(BaseCharacterController host, CharacterGroup group, Vector3 dest)
    {
        m_Host = host;
        m_Group = group;
        m_From = transform.position;
        m_Dest = dest;
        m_ThrowTime = Time.time;
        // Flight time is distance over Speed, capped at the fuse: 30 units at 15 gives 2 seconds,
        // so the grenade lands and then waits 1 second; 60 units would need 4 seconds and is
        // capped to 3.
        m_FlightTime = Mathf.Min((dest - m_From).magnitude / Speed, FuseTime);
        m_Active = true;
    }

    private void OnSpawned(SpawnPool pool)
    {
        m_Pool = pool;
        m_Active = false;
    }

    private void Update()
    {
        if (!m_Active)
        {
            return;
        }

        var time = Time.time - m_ThrowTime;
        // A zero flight time, when the target is the start point, skips the division and puts the
        // grenade straight at t = 1.
        var t = m_FlightTime > 0f ? Mathf.Clamp01(time / m_FlightTime) : 1f;
        // The arc peaks at t = 0.5 at 0.2 of the throw distance, so a 30-unit throw rises 6 units
        // above the straight line.
        transform.position = Vector3.Lerp(m_From, m_Dest, t) + Vector3.up * Mathf.Sin(Mathf.PI * t) * (m_Dest - m_From).magnitude * HEIGHT_AT_DISTANCE;

        if (time >= FuseTime)
        {
            m_Active = false;
            Explosions.SimpleExplosion(m_Dest, Radius, Damage, m_LayerMask, Particles, AudioClip, m_Host, m_Group, WeaponType.GRENADE, Effects.ToArray());
            m_Pool.Despawn(transform);
        }
    }
}
