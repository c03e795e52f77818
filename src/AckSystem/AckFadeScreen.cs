/*
 * Fades the screen through CameraFader using Curve stretched by LengthFactor. With WaitTillStop
 * set, Invoke stays InWork until the curve's scaled length has passed in unscaled time.
 */
using System;
using UnityEngine;

namespace AckSystem
{
    public class AckFadeScreen : BaseAckAction
    {
        public Boolean          WaitTillStop;
        public AnimationCurve   Curve;
        public Single LengthFactor = 1f;

        private Single          m_EndTime;

        public AckFadeScreen() { }

        public override void Initialize(AckContext Context)
        {
            // The end time is now plus the last key's time times LengthFactor. For example, a last
            // key at 2 s with factor 1.5 ends 3 s later. An empty curve leaves m_EndTime
            // unchanged.
            if (Curve.length > 0)
                m_EndTime = Time.unscaledTime + Curve[Curve.length - 1].time * LengthFactor;

			if (CameraFader.Instance)
			{
				CameraFader.Instance.Fade(Curve, LengthFactor);
			}
        }

        public override AckActionStatus Invoke()
        {
            if (!WaitTillStop)
                return AckActionStatus.Succeded;

            // Unscaled time keeps the wait running while the game's time scale is changed.
            return Time.unscaledTime > m_EndTime ? AckActionStatus.Succeded : AckActionStatus.InWork;
        }
    }
}
