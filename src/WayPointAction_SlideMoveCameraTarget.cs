/*
 * Points the player's slide-move camera at LookTarget when the player reaches this waypoint; other
 * characters and players without a slide-move system are ignored.
 */
using UnityEngine;

public class WayPointAction_SlideMoveCameraTarget : IWayPointAction
{
	public Transform LookTarget;


	public override void Action(BaseCharacterController character)
	{
		if (character != CharacterManager.Player)
        {
            return;
        }

		PlayerSlideMoveSystem pSys = character.PlayerSlideMoveSystem;

		if (pSys)
		{
			pSys.LookTarget = this.LookTarget;
		}
	}
}
