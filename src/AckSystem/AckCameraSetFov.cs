/*
 * Sets the player camera's field of view to Fov over BlendTime and moves straight on.
 */
using System;
using UnityEngine;

namespace AckSystem
{
    public class AckCameraSetFov : BaseAckAction
    {
        public Single   Fov;
        public Single   BlendTime;

        public AckCameraSetFov()
        {
            
        }

        public override void Initialize(AckContext Context)
        {
            if (CharacterManager.Player!=null)
            {
                // The flag is cleared only around this call and is left true afterwards, whatever
                // its value was before.
                CharacterManager.Player.CameraController.IgnoreFovSetInvoke = false;
                CharacterManager.Player.CameraController.SetNewFov(Fov,BlendTime);
                CharacterManager.Player.CameraController.IgnoreFovSetInvoke = true;
            }
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus.InstantNextLaunch;
        }
    }
}
