/*
 * Hands an arriving AI character to the UndockVehicleSystem that GetComponentInChildren finds
 * under UndockHolder. It does nothing for a missing or childless holder, a non-AI character, or
 * when no system is found.
 */
using UnityEngine;

public class WayPointAction_AttachUndocker : IWayPointAction
{
	public Transform UndockHolder;

	public override void Action(BaseCharacterController character)
	{
		if (this.UndockHolder == null)
		{
			return;
		}

		if (this.UndockHolder.childCount == 0)
		{
			return;
		}

		if (!(character is AICharacterController))
		{
			return;
		}

		UndockVehicleSystem system = this.UndockHolder.GetComponentInChildren<UndockVehicleSystem>();

		if (system != null)
		{
			system.AttachTo(character as AICharacterController);
		}
	}
}
