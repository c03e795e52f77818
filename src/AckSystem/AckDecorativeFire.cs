/*
 * Starts a decorative laser firing at Targets with the configured beam settings. Invoke can wait
 * for the laser to stop processing.
 */
using Vexe.Runtime.Types;

namespace AckSystem
{
    public class AckDecorativeFire : BaseAckAction
	{
		public DecorativeLaser Laser;
		public UnityEngine.Transform[] Targets;
		public bool Smooth;
		/// <summary>
		/// UpdateLaser is shown only when Smooth is off, and RandomType only when RandomRadius is
		/// not zero.
		/// </summary>
		[VisibleWhen("!Smooth")]
		public bool UpdateLaser;
		public bool RandomTarget;
		public int BeamsCount = -1;
		public float BeamTime = 1f;
		public float BeamsInterval;
		public float RandomRadius;
		[VisibleWhen("!RandomRadius=0")]
		public DecorativeLaser.RandomType RandomType;
		public bool WaitForTheEnd;

		public override void Initialize(AckContext Context)
		{
			this.Laser.StartFiring(this.Targets, this.Smooth, this.UpdateLaser, this.RandomTarget, this.BeamsCount, this.BeamTime, this.BeamsInterval, this.RandomRadius, this.RandomType);
		}

		public override AckActionStatus Invoke()
		{
			AckActionStatus result;
			// Waiting happens only for a positive BeamsCount with WaitForTheEnd set. The default
			// BeamsCount of -1, or 0, succeeds at once.
			if (this.BeamsCount > 0)
			{
				if (this.WaitForTheEnd)
				{
					result = (this.Laser.InProcessing ? AckActionStatus.InWork : AckActionStatus.Succeded);
				}
				else
				{
					result = AckActionStatus.Succeded;
				}
			}
			else
			{
				result = AckActionStatus.Succeded;
			}
			return result;
		}
	}
}
