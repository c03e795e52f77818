/*
 * Turns the player's camera to face Target, either along Target's own rotation or toward Target's
 * position, keeping only the yaw. It then resets the look axes chosen by ResetLookX and
 * ResetLookY.
 */
using System;
using UnityEngine;

namespace AckSystem
{
    public class AckCameraRotation : BaseAckAction
    {
        public Transform Target;
        public Boolean ByDirection;
        public Boolean ResetLookX;
        public Boolean ResetLookY;

        public AckCameraRotation()
        {
            Target    = null;
            ByDirection = false;
            ResetLookY  = false;
            ResetLookX  = false;
        }

        public override void Initialize(AckContext Context)
        {
            if (CharacterManager.Player==null) return;

            var ccom = CharacterManager.Player.CameraController;
            // With ByDirection the yaw comes from the camera root toward Target. For example, a
            // target due +X of the root gives a y angle of 90.
            var result = ByDirection ? Quaternion.LookRotation(Target.position - ccom.RootTransform.position).eulerAngles: Target.rotation.eulerAngles;
            // Zeroing pitch and roll leaves only the yaw for SetCameraRotation.
            result.x = 0f;
            result.z = 0f;
            ccom.SetCameraRotation(result);
            ccom.SetLookDefault(ResetLookX,ResetLookY);
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus.Succeded;
        }
    }
}
