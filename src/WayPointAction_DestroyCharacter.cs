/*
 * Two actions that turn a character's IgnoreAllDamage flag off or on when the character reaches
 * the waypoint.
 */
using UnityEngine;

class WayPointAction_IgnoreAllDamageOff : IWayPointAction
{
	public override void Action(BaseCharacterController character)
	{
		character.CharacteristicsController.IgnoreAllDamage = false;
	}
}

class WayPointAction_IgnoreAllDamageOn : IWayPointAction
{
	public override void Action(BaseCharacterController character)
	{
		character.CharacteristicsController.IgnoreAllDamage = true;
	}
}
