/*
 * Shows the assigned boss's health as stacked colour bands. The panel is added to the HUD on
 * assignment and removed again on the boss's death or on level clean-up.
 */
#region

using UnityEngine;

#endregion

namespace Gui.Panels
{
	public class BossHealthPanel : BasePanel
	{
		public Color[] HealthColors =
		{
			Color.red,
			Color.Lerp(Color.red, Color.yellow, 0.5f),
			Color.yellow,
			Color.green,
		};

		private readonly Color _invisible = new Color(0.5f, 0.5f, 0.5f, 0.2f);
		public UIProgressBar ProgressBar;

		private BaseCharacterController _bossController;
		private float _colorFactor;

		#region Overrides of BasePanel

		public override void Initialize()
		{
			base.Initialize();

			// The width of one colour band as a fraction of total health. With the four default
			// colours this is 0.25.
			_colorFactor = 1f / HealthColors.Length;

			GameEvents.OnLevelCleanUp.Subscribe(GameEventFlag.Global, info =>
			{
				_bossController = null;
				BaseGuiController.GetPanel<HudPanel>().RemoveSubPanel(this);
				MarkVisible(false);
			});
		}

		#endregion

		public void BossAssign(BaseCharacterController bossCharacterController)
		{
			_bossController = bossCharacterController;
			_bossController.OnHealthChanged.Subscribe(GameEventFlag.Battle, info => UpdateHealth());
			_bossController.OnDeath.Subscribe(GameEventFlag.Battle, info =>
			{
				_bossController = null;
				BaseGuiController.GetPanel<HudPanel>().RemoveSubPanel(this);
				MarkVisible(false);
			});

			UpdateHealth();

			BaseGuiController.GetPanel<HudPanel>().AddSubPanel(this);
			MarkVisible(true);
		}

		private void UpdateHealth()
		{
			if (_bossController == null)
				return;

			float factor = _bossController.CharacteristicsController.HealthFactor;
			// For example, a health factor of 0.6 gives band 2 (yellow) and 1.0 gives 4, clamped
			// to 3 (green).
			int   index  = Mathf.Clamp(Mathf.FloorToInt(factor/_colorFactor), 0, HealthColors.Length - 1);

			// Reduces the factor to its position within the band. For 0.6 this leaves 0.1, so the
			// bar shows 0.1 / 0.25 = 0.4. Full health stops at 0.25 and shows 1.
			while (factor > _colorFactor)
				factor -= _colorFactor;

			ProgressBar.value                       = factor/_colorFactor;
			ProgressBar.foregroundWidget.color      = HealthColors[index];
			// Behind the current band is the next lower band's colour, or translucent grey for the
			// lowest band.
			ProgressBar.backgroundWidget.color      = index > 0 ? HealthColors[index - 1] : _invisible;
		}
	}
}
