/*
 * Plays a full-screen camera effect when invoked. Only BLOOD_SCREEN does anything; NONE just
 * succeeds.
 */
using System;
using UnityEngine;

namespace AckSystem
{
    public class AckCameraVisualEffect : BaseAckAction
    {
        public enum EffectType
        {
            NONE,
            BLOOD_SCREEN
        }

        public EffectType Effect;

        /// <summary>
        /// By default the curve runs from 1 at time 0 down to 0 at time 1.
        /// </summary>
        public AnimationCurve Curve = new AnimationCurve(new Keyframe(0,1), new Keyframe(1,0));

        public Single Time = 1.0f;

        public AckCameraVisualEffect() { }

        public override void Initialize(AckContext Context) {}

        public override AckActionStatus Invoke()
        {
            switch (Effect)
            {
                case EffectType.BLOOD_SCREEN:
                    // The panel is shown with Curve over Time seconds on every Invoke, and the
                    // action never waits for the effect to end.
                    var bloodScreen = Gui.GuiController.Instance.GetPanel<Gui.Panels.BloodScreenPanel>();
                    bloodScreen.Show(Curve, Time);
                    break;
            }

            return AckActionStatus.Succeded;
        }
    }
}
