/*
 * Points the player's camera at a chosen target. Initialize resolves the target to a fixed
 * transform or to a character, then calls the camera's LookTo once. Invoke returns
 * InstantNextLaunch without waiting for the blend.
 */
using System;
using UnityEngine;
using Vexe.Runtime.Types;

namespace AckSystem
{
    public class AckCameraLookTo : BaseAckAction
    {
        public enum LookToEnum
        {
            Point,
            ContextEnemy,
            CustomTarget,
            Player,
            TagedEnemy
        }

        public AckCameraLookTo.LookToEnum Target;
        /// <summary>
        /// The VisibleWhen numbers match LookToEnum values: 0 is Point, 2 is CustomTarget and 4 is
        /// TagedEnemy.
        /// </summary>
        [VisibleWhen("Target=0")]
        public Transform                Point;
        [VisibleWhen("Target=2")]
        public IEnemySource             CustomTarget;
        public Vector3                  Offset;
        public Single                   BlendTime;
        public Boolean                  AimControl;
        [VisibleWhen("Target=4")]
        public string                   Tag;

        public AckCameraLookTo() { }

        public override void Initialize(AckContext Context)
        {
            BaseCharacterController target = null;

            if (CharacterManager.Player != null)
            {
                switch (Target)
                {
                    case LookToEnum.Point:
                        // A Point target calls LookTo directly and leaves target null, so the
                        // character branch below is skipped. AimControl is passed negated as the
                        // fourth argument.
                        CharacterManager.Player.CameraController.LookTo(Point, Offset, BlendTime, !AimControl);
                        break;

                    case LookToEnum.ContextEnemy:
                        target = Context.LastSubject;
                        break;

                    case LookToEnum.CustomTarget:
                        if (CustomTarget != null)
                            target = CustomTarget.ExtractEnemyPointer();
                        break;

                    case LookToEnum.Player:
                        target = CharacterManager.Player;
                        break;
                    case LookToEnum.TagedEnemy:
                        // Picks the first enemy whose spawner is set and whose SpawnTag equals
                        // Tag. The inner break leaves only the foreach, and if nothing matches, no
                        // look is done.
                        foreach (AICharacterController controller in CharacterManager.Enemies)
                        {
                            if (controller.SpawnedBy != null && controller.SpawnedBy.SpawnTag.Equals(Tag))
                            {
                                target = controller;
                                break;
                            }
                        }
                        break;
                }
                if (null != target)
                {
                    // A character is looked at through its head bone when it has one, and through
                    // its root transform otherwise.
                    if (null == target.HeadBone)
                        CharacterManager.Player.CameraController.LookTo(target.transform, Offset, BlendTime, !AimControl);
                    else
                        CharacterManager.Player.CameraController.LookTo(target.HeadBone, Offset, BlendTime, !AimControl);
                }
            }
        }

        public override AckActionStatus Invoke()
        {
            return AckActionStatus.InstantNextLaunch;
        }
    }
}
