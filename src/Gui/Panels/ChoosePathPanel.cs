/*
 * Hides the HUD while the path-choice panel is shown and restores it when the panel starts hiding.
 */
namespace Gui.Panels
{
	public class ChoosePathPanel : BasePanel
	{
		#region Overrides of BasePanel

		public override void Initialize()
		{
			base.Initialize();

			HudPanel hudPanel = BaseGuiController.GetPanel<HudPanel>();
			PreShowEvent.Subscribe(GameEventFlag.Global, info => hudPanel.HudController.SetVisibleHud(this, false));
			PreHideEvent.Subscribe(GameEventFlag.Global, info => hudPanel.HudController.SetVisibleHud(this, true));
		}

		#endregion
	}
}
