/*
 * Base for pooled projectiles. When the pool sends OnSpawned, the pool is stored and OnSpawn runs,
 * which resets the layer mask and marks the bullet active. SetParams supplies the shooter's mask
 * and hit info.
 */
using PathologicalGames;
using UnityEngine;

public abstract class BaseBulletScript : MonoBehaviour
{
    protected int m_LayerMask { get; private set; }
    protected SpawnPool m_Pool { get; private set; }

    protected WeaponHitInfo m_HitInfo;

    public DamageType DamageType;

    [System.NonSerialized]
    [HideInInspector]
    public bool disableTrail = false;

    protected bool m_IsActive;

    public virtual void SetParams(int layerMask, WeaponHitInfo hitInfo, GameObject customImpact = null)
    {
        m_LayerMask = layerMask;
        m_HitInfo = hitInfo;
    }

    protected virtual void OnSpawn()
    {
        // Runs on every spawn, so a mask passed to SetParams only holds if SetParams is called
        // after spawning.
        m_LayerMask = Layers.DefaultLayerMask | Layers.HitBoxLayerMask | Layers.EnviromentLayerMask;
        
        m_IsActive = true;
    }

    protected virtual void OnDespawn()
    {

    }

    private void OnSpawned(SpawnPool pool)
    {
        m_Pool = pool;
        OnSpawn();
    }

    private void OnDespawned(SpawnPool pool)
    {
        OnDespawn();
    }
}
