/*
 * Turns the player's camera to this waypoint's yaw when any character arrives, keeping only the Y
 * Euler angle of the point's rotation.
 */
using UnityEngine;

public class WayPointAction_WeaponUpdateAngles : IWayPointAction
{
	public override void Action(BaseCharacterController character)
	{
		if (CharacterManager.Player == null)
		{
			return;
		}
		// Expects a WayPoint on the same object as this action.
		WayPoint point = this.GetComponent<WayPoint>();

		Vector3 camRot = point.transform.rotation.eulerAngles;
		camRot.x = 0;
		camRot.z = 0;

		CharacterManager.Player.CameraController.SetCameraRotation(camRot);
	}
}
