/*
 * Shows a timed boss warning when a boss hazard warning fires. The HUD is hidden while the warning
 * is up and restored after it hides.
 */
#region

using UnityEngine;

#endregion

namespace Gui.Panels
{
	public class BossWarningPanel : BasePanel
	{
		public float ShowTime;

		private float _hideTime;

		#region Overrides of BasePanel

		public override void Initialize()
		{
			base.Initialize();

			GameEvents.OnHazardWarning.Subscribe(GameEventFlag.Global, info =>
			{
				if (info.HazardType == HazardType.BOSS)
					MarkVisible(true);
			});

			HudPanel hudPanel = BaseGuiController.GetPanel<HudPanel>();
			PreShowEvent.Subscribe(GameEventFlag.Global, info =>
			{
				hudPanel.HudController.SetVisibleHud(this, false);
				// Unscaled time keeps the countdown running even when the game's time scale is
				// changed.
				_hideTime = Time.unscaledTime + ShowTime;
			});
			PostHideEvent.Subscribe(GameEventFlag.Global, info => hudPanel.HudController.SetVisibleHud(this, true));
		}

		#endregion

		private void Update()
		{
			if (Time.unscaledTime > _hideTime)
				MarkVisible(false);
		}
	}
}
