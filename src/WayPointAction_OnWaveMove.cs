/*
 * Sends an AI character on to MoveTo when a chosen wave starts or ends, but only if it is still
 * standing at this waypoint. Action records the arriving character, the wave event sets
 * m_EventHandled, and FixedUpdate attempts the move once both are present.
 */
using UnityEngine;

public class WayPointAction_OnWaveMove : IWayPointAction
{
	public int WaveNumber;
	public WayPoint MoveTo;
	public bool OnWaveStart = true;

	private AICharacterController m_Character;
	private WayPoint BasePoint;
	private bool m_EventHandled = false;

	public void Start()
	{
		if(OnWaveStart)
			GameEvents.OnWaveStart.Subscribe(GameEventFlag.Battle, this.OnWaveHandler);
		else
			GameEvents.OnWaveEnd.Subscribe(GameEventFlag.Battle, this.OnWaveHandler);

		// BasePoint is the WayPoint on this object; TryAct compares it with the character's
		// StayPoint.
		BasePoint = gameObject.GetComponent<WayPoint>();
	}

	public override void Action(BaseCharacterController character)
	{
		if (character is AICharacterController)
		{
			m_Character = character as AICharacterController;
		}
	}

	private void OnWaveHandler(GameEvents.WaveInfo info)
	{
		// WaveNumber counts from 1, so WaveNumber 3 matches Wave.Index 2.
		if (info.Wave.Index == WaveNumber - 1)
		{
			// On the first matching event m_EventHandled is still false, so TryAct returns false
			// here, the flag is set, and the move happens in FixedUpdate.
			if (!TryAct())
				m_EventHandled = true;
		}
	}

	public void FixedUpdate()
	{
		if (m_Character != null && m_EventHandled)
		{
			TryAct();
			// The character is cleared after one attempt; m_EventHandled stays true, so later
			// arrivals are tried on the next FixedUpdate.
			m_Character = null;
		}
	}

	private bool TryAct()
	{
		if (m_EventHandled && m_Character != null && MoveTo != null && m_Character.StayPoint != null && m_Character.StayPoint == BasePoint)
		{
			m_Character.MovementSystem.FollowToPoint(MoveTo, false);
			return true;
		}
		return false;
	}
}
