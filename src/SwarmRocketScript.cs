/*
 * Flies a rocket that steers toward a randomly scattered target point. An invisible ghost point
 * travels and turns toward the target, and the visible rocket circles around it with an amplitude
 * that swells mid-flight and shrinks again near the target. The rocket explodes through
 * Explosions.SimpleExplosion when it drops below the target height, passes the target, or outlives
 * three times its straight-line flight time.
 */
using System.Collections;
using UnityEngine;

public class SwarmRocketScript : BaseBulletScript
{
	public float Speed=9;
	public float Radius=3;
	public float Spread = 1;
	
	public GameObject RocketBody;

    public GameObject Particles;
    public AudioClip AudioClip;
	
	protected Vector3 m_HitPosition;
	
	protected BulletTrail m_Trail;
	
	private Vector3 m_GhostPosition;
	private Vector3 m_GhostDir;
	private Vector3 m_GhostTargetDir;
	private Vector3 m_GhostRight;
	private Vector3 m_GhostUp;
	
	private float m_GhostSqrDist;
	private float m_DirCorrectorWeight;
	private float m_CriticalTimeToDie;
	
	private float m_RandomRotSpeed;
	private float m_RandomRotAmp;
	
	public override void SetParams(int layerMask, WeaponHitInfo hitInfo, GameObject customImpact = null)
	{
		base.SetParams(layerMask, hitInfo);
		
		RocketBody.SetActive(true);
		m_GhostPosition = transform.position;
		
		// Random scatter on the XZ plane, within Spread of the requested point.
		Vector2 offets = Random.insideUnitCircle * Spread;
		
		m_HitPosition = hitInfo.DestPoint;
		m_HitPosition.x+=offets.x;
		m_HitPosition.z+=offets.y;
		
		m_DirCorrectorWeight = 0.05f;
		
		m_RandomRotAmp = Random.Range(0.5f, 3);
		m_RandomRotSpeed = Random.Range(1f, 10f);
		if (Random.value > 0.5f) m_RandomRotSpeed = -m_RandomRotSpeed;
		
		RaycastHit hit;
		var ray = new Ray(hitInfo.SrcPoint, m_HitPosition-hitInfo.SrcPoint);
		
		// Aims at the scattered point; if nothing is hit, a short downward cast from the original
		// point only adjusts the target height.
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
		{
			m_HitPosition = hit.point;
		} 
		else 
		{
			ray = new Ray(hitInfo.DestPoint, Vector3.down);
			if (Physics.Raycast(ray, out hit, 1.0f, layerMask))
			{
				m_HitPosition.y = hit.point.y;
			}
		}
		
		m_GhostSqrDist = (m_GhostPosition - m_HitPosition).sqrMagnitude;
		
		// The circling plane is built from the straight line to the target, while the flight
		// itself starts along the weapon's direction.
		m_GhostDir = (m_HitPosition - transform.position).normalized;
		transform.forward = m_GhostDir;
		m_GhostRight = transform.right;
		m_GhostUp = transform.up;
		
		m_GhostDir = hitInfo.Direction;
		transform.forward = m_GhostDir;
		m_GhostTargetDir = m_GhostDir;
		
		// 30 units at Speed 9 gives a 10 s limit.
		m_CriticalTimeToDie = Time.time + 3 * Mathf.Sqrt(m_GhostSqrDist)/Speed;
	}
	
	private void FixedUpdate()
	{
		if (!m_IsActive) return;
		
		UpdateMovement();
		
		if (Time.time > m_CriticalTimeToDie)
		{
			StartCoroutine(DoDestroy());
		}
	}
	
	IEnumerator DoDestroy()
	{
		m_IsActive = false;
		RocketBody.SetActive(false);

        Explosions.SimpleExplosion(transform.position, Radius, m_HitInfo.Damage, Layers.AIAllyTargetsMask | Layers.AIEnemyTargetsMask, Particles, AudioClip, m_HitInfo.Initiator,m_HitInfo.DamagerGroup, WeaponType.ROCKET_LAUNCHER);

        yield return new WaitForSeconds(2);
		
		m_Pool.Despawn(transform);
	}
	
	protected void UpdateMovement()
	{
		m_GhostPosition+=m_GhostDir*Speed*Time.deltaTime;		
		
		// k is the fraction of squared distance covered, folded above 0.5, so the circling is zero
		// at launch, largest when k reaches 0.5, and small again near the target.
		float k = 1 - (m_GhostPosition-m_HitPosition).sqrMagnitude/m_GhostSqrDist;

		if (k > 0.5f) k = 1 - k;
		
		Vector3 prevPos = transform.position;
		
		Vector3 off = m_GhostRight * Mathf.Sin(Time.time * m_RandomRotSpeed) +
						m_GhostUp * Mathf.Cos(Time.time * m_RandomRotSpeed);
		transform.position = m_GhostPosition + off*k*m_RandomRotAmp;
		transform.forward = transform.position-prevPos;
		
		var prevTargetDir = m_GhostTargetDir;
		m_GhostTargetDir = (m_HitPosition-m_GhostPosition).normalized;
		
		// If the previous frame's target direction now points against the current heading, the
		// ghost has passed the target.
		if (transform.position.y < m_HitPosition.y || Vector3.Dot(prevTargetDir, m_GhostDir) < 0)
		{
			StartCoroutine(DoDestroy());
			return;
		}

		m_GhostDir = Vector3.MoveTowards(m_GhostDir, m_GhostTargetDir, Time.deltaTime*m_DirCorrectorWeight*Speed);
		// The steering weight starts at 0.05 and grows toward 1 at a rate proportional to itself,
		// so the turning gets sharper as the flight goes on.
		m_DirCorrectorWeight = Mathf.MoveTowards(m_DirCorrectorWeight, 1, Time.deltaTime*m_DirCorrectorWeight);
	}
}
