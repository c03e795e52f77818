/*
 * Changes cover settings for a character sliding along cover as it passes this point, using the
 * left or right set according to the slide direction. It updates the slide system's cover type,
 * the character's stand token, the animation pose and the IsOnlyStand flag of the character's
 * StayPoint. For the player it also sets the camera offset.
 */
using UnityEngine;

public class WayPointAction_SlideMoveCoverStates : IWayPointAction
{
	public bool IsLeftOnlyStand;
	public Vector3 LeftCamOffset;
	public CoverType LeftCoverType = CoverType.CoverCenter;
	public bool IsRightOnlyStand;
	public Vector3 RightCamOffset;
	public CoverType RightCoverType = CoverType.CoverCenter;

	public override void Action(BaseCharacterController character)
	{
		PlayerSlideMoveSystem pSys = character.PlayerSlideMoveSystem;

		if (pSys)
		{
			// Other slide states change nothing here, but the IK check below still runs.
			switch (pSys.SlideState)
			{
				case PlayerSlideMoveSystem.SlideStateEnum.MovingLeft:
					pSys.CurrentCoverType = this.LeftCoverType;
					character.StandCoverToken = this.IsLeftOnlyStand;
					character.AnimationController.ToCover(this.LeftCoverType);
					// This writes to the character's current StayPoint rather than to this
					// action's own waypoint, and later characters at that point see the change.
					character.StayPoint.IsOnlyStand = this.IsLeftOnlyStand;
					if (character == CharacterManager.Player)
					{
						var curCov = pSys.StayCover;
						// The offset is written to the current stay cover and then applied to the
						// camera.
						curCov.CamLocalOffset = this.LeftCamOffset;
						CharacterManager.Player.CameraController.SetCameraOffset(curCov.CamLocalOffset);
					}
					break;
				case PlayerSlideMoveSystem.SlideStateEnum.MovingRight:
					pSys.CurrentCoverType = this.RightCoverType;
					character.StandCoverToken = this.IsRightOnlyStand;
					character.AnimationController.ToCover(this.RightCoverType);
					character.StayPoint.IsOnlyStand = this.IsRightOnlyStand;
					if (character == CharacterManager.Player)
					{
						var curCov = pSys.StayCover;
						curCov.CamLocalOffset = this.RightCamOffset;
						CharacterManager.Player.CameraController.SetCameraOffset(curCov.CamLocalOffset);
					}
					break;
			}
			// Whenever the stand token is off afterwards, IK is released, even if the slide state
			// matched neither case.
			if (!character.StandCoverToken)
			{
				character.AnimationController.ReleaseIK();
			}
		}
	}
}
