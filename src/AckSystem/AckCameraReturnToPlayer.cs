/*
 * Returns the camera to the player over BlendTime. It then resets the camera rotation to the
 * player's own facing or, when the player is in cover, the cover's facing, and reapplies cover
 * input. It succeeds at once.
 */
using System;
using UnityEngine;

namespace AckSystem
{
    public class AckCameraReturnToPlayer : BaseAckAction
    {
        public Single BlendTime;

        public AckCameraReturnToPlayer()
        {
            BlendTime = 0f;
        }

        public override void Initialize(AckContext Context)
        {
            MainCharacterController character = CharacterManager.Player;
            if (null != character)
            {
                character.CameraController.ReturnToPlayer(BlendTime);
                // Using the cover's rotation while in cover keeps the camera aligned with the
                // cover object rather than with the character's current turn.
                var properRotation = character.CurrentCover == null
                                         ? character.transform.rotation.eulerAngles
                                         : character.CurrentCover.transform.rotation.eulerAngles;
                character.CameraController.SetupInitialRotation(properRotation);
                character.CoverInput();
            }
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus.Succeded;
        }
    }
}
