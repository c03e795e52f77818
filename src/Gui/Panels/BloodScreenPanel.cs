/*
 * Flashes a blood overlay when the player takes non-healing damage from a non-player source. It
 * does nothing while the player's camera is overridden.
 */
#region

using UnityEngine;

#endregion

namespace Gui.Panels
{
	public class BloodScreenPanel : BasePanel
	{
		public TweenAlpha TweenAlpha;

		public AnimationCurve HitCurve;
		public float HitTime;

		#region Overrides of BasePanel

		public override void Initialize()
		{
			base.Initialize();
			GameEvents.OnHitObject.Subscribe(GameEventFlag.Global, damageInfoArgs =>
			{
				if (CharacterManager.Player != null && CharacterManager.Player.CameraController.IsOverrided)
					return;

				if (damageInfoArgs.VictimGroup == CharacterGroup.Player &&
					damageInfoArgs.DamagerGroup != CharacterGroup.Player &&
				    damageInfoArgs.DamageType != DamageType.HEAL)
				{
					Show(HitCurve, HitTime);
				}
			});
		}

		#endregion

		public void Show(AnimationCurve curve, float time)
		{
			// The curve and duration are set before MarkVisible, so the tween that plays uses
			// them.
			TweenAlpha.animationCurve = curve;
			TweenAlpha.duration = time;

			MarkVisible(true);
		}
	}
}
