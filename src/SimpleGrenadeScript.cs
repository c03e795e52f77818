/*
 * Replaces straight flight with an arc. The grenade moves from its spawn point toward the hit
 * point found by the base SetParams, rising on a sine curve, and on expiry it explodes there
 * through Explosions.SimpleExplosion instead of spawning a bullet impact. OnSpawn must run before
 * SetParams, because SetParams measures from the spawn position.
 */
using System.Collections;
using UnityEngine;

public class SimpleGrenadeScript : SimpleBulletScript
{
	const float HEIGHT_AT_DISTANCE = 0.05f;
	
	public float Radius;
	
	public GameObject Particles;
	public AudioClip AudioClip;
	
	private float m_SpawnTime;
	private float m_LifeTime;
	private Vector3 m_SpawnPos;
	private Vector3 m_Direction;
	private float m_Dist;

	public override void SetParams(int _layerMask, WeaponHitInfo _hitInfo, GameObject _customImpact = null)
	{
		base.SetParams(_layerMask, _hitInfo, _customImpact);
		
		m_Direction = (m_HitPosition - m_SpawnPos);
		m_Dist = m_Direction.magnitude;
		m_LifeTime = m_Dist / Speed;
	}

    protected override void OnSpawn()
    {
        base.OnSpawn();

        m_SpawnTime = Time.time;
        m_SpawnPos = transform.position;
    }
		
	protected override void UpdateMovement()
	{
		float t = (Time.time - m_SpawnTime) / m_LifeTime;
		
		// t runs from 0 to 1, so the height peaks at t = 0.5 at m_Dist × HEIGHT_AT_DISTANCE; a
		// 20-unit throw rises 1 unit above the spawn height.
		float height = Mathf.Sin(Mathf.PI * t);
		
		Vector3 prevPos = transform.position;
		
		var pos = new Vector3(
			m_SpawnPos.x + m_Direction.x * t,
			m_SpawnPos.y + height * m_Dist * HEIGHT_AT_DISTANCE,
			m_SpawnPos.z + m_Direction.z * t
		);
		var delta = pos - prevPos;
        transform.rotation = Quaternion.Euler((Mathf.PI - Mathf.Atan2(delta.y, delta.z)) * Mathf.Rad2Deg, 0f, 0f);
		
		transform.position = pos;
	}
	
	/// <summary>
	/// Overridden so that this class's own MoveToDestroy runs instead of the base one.
	/// </summary>
	protected override void OnLifetimeExpired()
    {
        StartCoroutine(MoveToDestroy(m_HitPosition));
    }

    IEnumerator MoveToDestroy(Vector3 _endPoint)
    {
        m_IsActive = false;
        transform.position = _endPoint;


        Explosions.SimpleExplosion(transform.position, Radius, m_HitInfo.Damage, Layers.AIAllyTargetsMask | Layers.AIEnemyTargetsMask, Particles, AudioClip, m_HitInfo.Initiator,m_HitInfo.DamagerGroup, WeaponType.GRENADE);

        yield return null;

		// Cleared so that OnDespawn spawns no impact effect on top of the explosion.
		m_ImpactPrefab = null; // сброс эффекта удара.
        
        m_Pool.Despawn(transform);
    }
}
