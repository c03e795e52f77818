/*
 * Flashes a panel: a show request activates it, raises the show events and starts an alpha fade
 * whose end marks the panel hidden, deactivates it and raises PostHideEvent. Only a show request
 * starts anything; the whole show-then-fade-out cycle runs from it.
 */
namespace Gui
{
	public class BloodScreenVisibilityController : BasePanelVisibilityController
	{
		private TweenAlpha _tweenAlpha;

		public BloodScreenVisibilityController(BasePanel basePanel) : base(basePanel)
		{
			// If the panel has no TweenAlpha, one is added that fades from 1 to 0 over the panel's
			// TweenTime.
			_tweenAlpha = basePanel.Panel.cachedGameObject.GetComponent<TweenAlpha>();
			if (_tweenAlpha == null)
			{
				_tweenAlpha = basePanel.Panel.cachedGameObject.AddComponent<TweenAlpha>();
				_tweenAlpha.from = 1f;
				_tweenAlpha.to = 0f;
				_tweenAlpha.duration = basePanel.TweenTime;
			}
		}

		public override void SetVisible(bool isVisible, bool overlay = false)
		{
			if (isVisible == IsVisible)
				return;

			PreShowEvent.Invoke(GameEvents.ZeroInfo);
			if (isVisible)
			{
				SetActive(true);
				PostShowEvent.Invoke(GameEvents.ZeroInfo);
				// Clearing first keeps repeated flashes from stacking one finish callback per
				// show.
				_tweenAlpha.onFinished.Clear();
				_tweenAlpha.AddOnFinished(new EventDelegate(() =>
				{
					BasePanel.MarkVisible(false, false);
					SetActive(false);
					PostHideEvent.Invoke(GameEvents.ZeroInfo);
				}));
				PreHideEvent.Invoke(GameEvents.ZeroInfo);
				_tweenAlpha.ResetToBeginning();
				_tweenAlpha.enabled = true;
			}
			if (overlay)
				BasePanel.Panel.depth = UIPanel.nextUnusedDepth;
		}

		public override bool IsVisible
		{
			get { return BasePanel.Panel.cachedGameObject.activeSelf;}
		}
	}
}
