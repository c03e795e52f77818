/*
 * Shakes the player's camera when Invoke runs. It reports Failed if there is no player.
 */
using System;
using UnityEngine;

namespace AckSystem
{
    public class AckCameraShake : BaseAckAction
    {
        public  Boolean  HugeShake;
        public  Single   Time;

        public AckCameraShake()
        {
            Time = 0.8f;
        }

        public override void Initialize(AckContext Context)
        {

        }

        public override AckActionStatus Invoke()
        {
            // The shake is started here rather than in Initialize, so each Invoke call starts a
            // new shake.
            if (CharacterManager.Player!=null)
            {
                CharacterManager.Player.CameraController.CameraShake(HugeShake,Time);
                return AckActionStatus.Succeded;
            }

            return AckActionStatus.Failed;
        }
    }
}
