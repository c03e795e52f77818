/*
 * Fades a panel in and out with one alpha tween, played forward to show and in reverse to hide.
 * The post event fires when the tween ends, and a hide also deactivates the panel then. IsVisible
 * also requires the tween to point forward, so a panel fading out counts as hidden while still
 * active.
 */
namespace Gui
{
	public class TweenDisableVisibilityController : BasePanelVisibilityController
	{
		private TweenAlpha _tweenAlpha;
		private float _tweenDuration;

		public TweenDisableVisibilityController(BasePanel basePanel) : base(basePanel)
		{
			_tweenAlpha = basePanel.Panel.cachedGameObject.GetComponent<TweenAlpha>();
			if (_tweenAlpha == null)
			{
				_tweenAlpha = basePanel.Panel.cachedGameObject.AddComponent<TweenAlpha>();
				// A tween added here fades 0 to 1, so playing forward reveals the panel and
				// reverse hides it.
				_tweenAlpha.from = 0f;
				_tweenAlpha.to = 1f;
				_tweenAlpha.duration = basePanel.TweenTime;
			}
			// Kept because SetVisible sets the duration to 0 for INSTANT panels and must restore
			// it later.
			_tweenDuration = _tweenAlpha.duration;
		}

		public override void SetVisible(bool isVisible, bool overlay = false)
		{
			if (isVisible == IsVisible)
				return;

			GameEvent<GameEvents.EventInfo> preEvent, postEvent;

			if (isVisible)
			{
				preEvent = PreShowEvent;
				postEvent = PostShowEvent;
				// Activated before the fade so the fade-in can be seen.
				SetActive(true);
			}
			else
			{
				preEvent = PreHideEvent;
				postEvent = PostHideEvent;
			}

			// A zero-length fade ends on the next tween update.
			_tweenAlpha.duration = BasePanel.AnimationType == UIPanelAnimationType.INSTANT ? 0f : _tweenDuration;
			preEvent.Invoke(GameEvents.ZeroInfo);
			// SetOnFinished replaces the previous callback, so interrupting a fade drops its
			// pending post event and deactivation; the lambda captures this call's isVisible.
			_tweenAlpha.SetOnFinished(new EventDelegate(() =>
			{
				postEvent.Invoke(GameEvents.ZeroInfo);
				if (!isVisible)
					SetActive(false);
			}));
			_tweenAlpha.Play(isVisible);
			if (overlay)
				BasePanel.Panel.depth = UIPanel.nextUnusedDepth;
		}

		public override bool IsVisible
		{
			get { return BasePanel.Panel.cachedGameObject.activeSelf && _tweenAlpha.direction == AnimationOrTween.Direction.Forward; }
		}
	}
}
