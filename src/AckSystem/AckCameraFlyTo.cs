/*
 * Starts a camera move to Point over BlendTime when a player exists. It does not wait for the move
 * to finish.
 */
using UnityEngine;

namespace AckSystem
{
    public class AckCameraFlyTo : BaseAckAction
    {
        public  Transform   Point;
        public  float       BlendTime;

        public AckCameraFlyTo()
        {
            Point       = null;
            BlendTime   = 0;
        }

        public override void Initialize(AckContext Context)
        {
            if (CharacterManager.Player!=null) CharacterManager.Player.CameraController.MoveTo(Point, BlendTime);
        }

        public override AckActionStatus Invoke()
        {
            // Returned on every call without checking whether the camera has reached Point.
            return AckActionStatus.InstantNextLaunch;
        }
    }
}
