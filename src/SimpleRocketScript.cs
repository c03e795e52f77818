/*
 * Flies like a plain bullet, but at the end point it explodes through Explosions.SimpleExplosion
 * and waits two seconds before returning to the pool; the override exists so that its own
 * MoveToDestroy runs.
 */
using System.Collections;
using UnityEngine;

public class SimpleRocketScript : SimpleBulletScript
{	
	public float Radius;

	public GameObject Particles;
	public AudioClip AudioClip;
	
	protected override void OnLifetimeExpired()
    {
        StartCoroutine(MoveToDestroy(m_HitPosition));
    }

    IEnumerator MoveToDestroy(Vector3 _endPoint)
    {
        m_IsActive = false;
        transform.position = _endPoint;


        Explosions.SimpleExplosion(transform.position, Radius, m_HitInfo.Damage, Layers.AIAllyTargetsMask | Layers.AIEnemyTargetsMask, Particles, AudioClip, m_HitInfo.Initiator,m_HitInfo.DamagerGroup, WeaponType.ROCKET_LAUNCHER);

        yield return new WaitForSeconds(2);

		// Cleared so that OnDespawn adds no bullet impact effect.
		m_ImpactPrefab = null;
        
        m_Pool.Despawn(transform);
    }
}
