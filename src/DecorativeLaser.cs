/*
 * Drives a cosmetic laser that fires a series of timed beams at a list of target transforms. It
 * aims an optional weapon transform, stretches the laser transform to the aim point and places an
 * optional impact transform there. StartFiring stores the settings and resets the internal state,
 * and Update then runs the whole sequence each frame until the beam count is reached or the player
 * is gone. In smooth mode the aim point slides from one target to the next over each beam;
 * otherwise it jumps to a new target on each beam. GetNextTargetIndex picks targets in order or at
 * random, and GetTargetPosition can add random jitter around the chosen target.
 */
using UnityEngine;

// Декоративные лазерные лучи на боссе.
public class DecorativeLaser : MonoBehaviour
{
	/// <summary>
	/// Selects how GetTargetPosition jitters a target: Full offsets each world axis independently,
	/// while the other two offset along a single direction built from the target's own axes.
	/// </summary>
	public enum RandomType
	{
		Full,
		Vertical,
		Horizontal
	}

	public Transform Weapon;
	public Transform Laser;
	public Transform LaserFlash;
	public Transform LaserImpact;
	
	private Transform[] m_Targets;
	
	private bool m_Smooth; // Ровно перемешаться (Smooth)
	private bool m_UpdateLaser; // Менять эффекты? (UpdateLaser)
	private bool m_RandomTarget; // менять цель на случайную? (RandomTargets)
	
	private int m_BeamsCount; // Количество Beam
	private float m_BeamTime; // Длительность Beam
	private float m_BeamsInterval; // Интервал между Beam
	private float m_RandomRadius; // Случайный радиус
	private RandomType m_RandomType; // Тип случайности (вертикаль, горизонталь, полная)
	
	// внутренние параметры
	private int m_NextTargetIndex; // следующий индекс цели
	private Vector3 m_Step; //шаг
	private Vector3 m_CurrentTarget; // Текущая цель
	private int m_CurrentBeam; // Текущий Beam
	private int m_TargetIndex; // индекс текущей цели
	private float m_BeamDuration; // Длительность Beam
	private float m_NextBeamTime; // интервал между Beams
	
	/// <summary>
	/// True from StartFiring until the sequence ends, and cleared by Update as soon as the player
	/// is missing.
	/// </summary>
	private bool m_InProcessing;

    public bool InProcessing { get {return m_InProcessing;} }
	
	private void Update()
	{
        // Also stops the sequence when there is no player, because UpdateLaserParams reads the
        // player's camera.
        if (!m_InProcessing || CharacterManager.Player == null)
		{
			m_InProcessing = false;
			return;
		}
		
		// m_BeamDuration is the end time of the current beam; once it has passed, the laser is
		// hidden for the gap before m_NextBeamTime, but only if that gap is positive.
		if (Time.time > m_BeamDuration) // невыполнение Beam
		{
			if (m_NextBeamTime > m_BeamDuration) // интервал между Beam
			{
				SetObjectsActiveStatus(false);
			}
		
			// A beam count of zero or less never matches here, so the sequence then keeps firing
			// beams.
			if (m_BeamsCount > 0 && m_CurrentBeam == m_BeamsCount)
			{
				SetObjectsActiveStatus(false);
				m_InProcessing = false;
				return;
			}
		}
		
		// StartFiring zeroes both times, so the first Update after it starts a beam at once.
		if (Time.time > m_NextBeamTime) // Новый Beam
		{
			SetObjectsActiveStatus(true);
		
			m_CurrentBeam++;
		
			if (m_Smooth)
			{
				
				if (m_TargetIndex == -1) // Первый запуск: цель - первый элемент массива
				{
					m_TargetIndex = GetNextTargetIndex();
					m_CurrentTarget = GetTargetPosition(m_TargetIndex);
				}
				else // всегда следующий после m_NextTarget
				{
					// m_CurrentTarget is not reset here, so the new slide starts from wherever the
					// previous slide left the aim point.
					m_TargetIndex = m_NextTargetIndex;
				}
				
				// следующая цель от следующего таргета
				m_NextTargetIndex = GetNextTargetIndex();
				
				Vector3 nextTargetPos = GetTargetPosition(m_NextTargetIndex);
				
				// вычисление шага
				Vector3 dirToNextTarget = nextTargetPos - m_CurrentTarget;
				// The step is the velocity that covers the distance in m_BeamTime seconds: targets
				// 10 units apart with a beam time of 2 give 5 units per second.
				m_Step = dirToNextTarget.normalized * (dirToNextTarget.magnitude / m_BeamTime);
			}
			else
			{
				// сделать новый таргет
				m_TargetIndex = GetNextTargetIndex();
				m_CurrentTarget = GetTargetPosition(m_TargetIndex);
			}
		
			// обновить эффекты
			UpdateLaserParams();
		
			// установить время
			m_BeamDuration = Time.time + m_BeamTime;
			// With a 1.5 s beam and a 0.5 s interval, a new beam starts every 2 s.
			m_NextBeamTime = m_BeamDuration + m_BeamsInterval;
		}
		
		if (m_Smooth) // плавный переход
		{
			// The slide keeps advancing on every Update, including the gap between beams, because
			// nothing here checks the beam window.
			if (m_TargetIndex != -1)
			{
				m_CurrentTarget += m_Step * Time.deltaTime;
				UpdateLaserParams();
			}
		}
		else if (m_UpdateLaser) // не плавный переход
		{
			UpdateLaserParams();
		}
	}
	
	public void StartFiring
	(
		Transform[] targets,
		bool smooth,
		bool updateLaser,
		bool randomTarget, 
		int beamsCount,
		float beamTime, 
		float beamsInterval,
		float randomRadius,
		RandomType randomType
	)
	{
		m_Targets = targets;
		
		m_Smooth = smooth;
		m_UpdateLaser = updateLaser;
		m_RandomTarget = randomTarget;
		
		m_BeamsCount = beamsCount;
		m_BeamTime = beamTime;
		m_BeamsInterval = beamsInterval;
		m_RandomRadius = randomRadius;
		m_RandomType = randomType;
		
		m_NextTargetIndex = -1;
		m_Step = Vector3.zero;
		m_CurrentTarget = Vector3.zero;
		
		m_CurrentBeam = 0;
		m_TargetIndex = -1;
		
		m_BeamDuration = 0;
		m_NextBeamTime = 0;
		
		m_InProcessing = true;
	}
	
	private void UpdateLaserParams()
	{
		if (Weapon != null)
		{
			Weapon.rotation = Quaternion.LookRotation(m_CurrentTarget - Weapon.position);
		}
		
		Vector3 dif = m_CurrentTarget - Laser.position;
		// The direction toward the camera is the up hint, so the beam is rolled around its own
		// axis to lean its local up toward the camera.
		Laser.rotation = Quaternion.LookRotation(dif, CharacterManager.Player.CameraController.transform.position-Laser.position);
		// The z scale is set to the distance to the aim point, which stretches the beam along its
		// forward axis.
		Laser.localScale = new Vector3(Laser.localScale.x, Laser.localScale.y, dif.magnitude);
		
		if (LaserImpact != null)
		{
			LaserImpact.position = m_CurrentTarget;
		}
	}
	
	private Vector3 GetTargetPosition(int index)
	{
		Transform t = m_Targets[index];
		
		Vector3 output = t.position;
		
		// A radius of zero or less returns the target's position unchanged.
		if (m_RandomRadius > 0)
		{
			Vector3 dir = Vector3.zero;
			
			switch (m_RandomType)
			{
				case RandomType.Full:
					dir.Set
					(
						Random.Range(-1f, 1f) * m_RandomRadius, 
						Random.Range(-1f, 1f) * m_RandomRadius, 
						Random.Range(-1f, 1f) * m_RandomRadius
					);
					break;
				case RandomType.Vertical:
					dir = (t.right + t.up).normalized * Random.Range(-1f, 1f) * m_RandomRadius;
					break;
				case RandomType.Horizontal:
					dir = (t.forward+t.forward).normalized * Random.Range(-1f, 1f) * m_RandomRadius;
					break;
			}
			
			output += dir;
		}
		
		return output;
	}
	
	/// <summary>
	/// The result is relative to m_TargetIndex, which is -1 right after StartFiring, so sequential
	/// mode starts at index 0.
	/// </summary>
	private int GetNextTargetIndex()
	{
		int output;
		
		if (m_RandomTarget) // Случайный таргет
		{
			// With one target, the random branch always returns 0.
			if (m_Targets.Length < 2)
			{
				output = 0;
			}
			else
			{
				// Выбрать случайный
				output = Random.Range(0, m_Targets.Length);
				
				// если совпадает с предыдущим, то выберем следующий или предыдущий от текущего
				if (output == m_TargetIndex)
				{
					if (Random.value > 0.5f)
					{
						output = (m_TargetIndex + 1 < m_Targets.Length) ? (m_TargetIndex + 1) : 0;
					}
					else
					{
						output = (m_TargetIndex - 1 >= 0) ? (m_TargetIndex - 1) : (m_Targets.Length - 1);
					}
				}
			}
		}
		else // Цикл по очереди
		{
			// With 3 targets the order runs -1→0, 0→1, 1→2, 2→0.
			output = (m_TargetIndex + 1 < m_Targets.Length) ? (m_TargetIndex + 1) : 0;
		}
		
		return output;
	}
	
	/// <summary>
	/// Calls SetActive only when the state differs, and skips any effect transform that is not
	/// assigned.
	/// </summary>
	private void SetObjectsActiveStatus(bool active) // Активировать/деактивировать эфекты
	{
		if (Laser != null && Laser.gameObject.activeSelf != active) 
		{
			Laser.gameObject.SetActive(active);
		}
		if (LaserFlash != null && LaserFlash.gameObject.activeSelf != active) 
		{
			LaserFlash.gameObject.SetActive(active);
		}
		if (LaserImpact != null && LaserImpact.gameObject.activeSelf != active) 
		{
			LaserImpact.gameObject.SetActive(active);
		}
	}
}
