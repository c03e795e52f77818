/*
 * Removes an arriving character either at once or after Delay seconds. A silent death raises
 * OnDeath and despawns it to its pool; otherwise it takes damage equal to its maximum HP.
 */
using UnityEngine;

public class WayPointAction_SelfDestroy : IWayPointAction
{
	public bool SilentDeath = true;
	public float Delay;

	/// <summary>
	/// Only one pending character is held, so a second arrival during the delay replaces the first,
	/// which is then not destroyed.
	/// </summary>
	private BaseCharacterController m_Character;
	private float m_TimeToDestroy;

	public override void Action(BaseCharacterController character)
	{
		this.m_Character = character;

		if (this.Delay == 0)
		{
			this.DoDestroy();
		}
		else
		{
			// An arrival at Time.time 12 with Delay 2 is destroyed on the first Update after 14.
			this.m_TimeToDestroy = Time.time + this.Delay;
		}
	}

	private void DoDestroy()
	{
		if (this.SilentDeath)
		{
			this.m_Character.SilentDeath = true;
			this.m_Character.OnDeath.Invoke(GameEvents.ZeroInfo);
			this.m_Character.OwnerPool.Despawn(this.m_Character.transform);
		}
		else
		{
			CharacteristicsController ch = this.m_Character.CharacteristicsController;
			ch.GetDamage(ch.GetMaxHp(), null);
		}

		// Clearing the character stops Update from destroying it again.
		this.m_Character = null;
	}

	private void Update()
	{
		if (this.m_Character != null && this.Delay != 0 && Time.time > this.m_TimeToDestroy)
		{
			this.DoDestroy();
		}
	}
}
