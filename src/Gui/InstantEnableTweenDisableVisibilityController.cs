/*
 * Shows a panel instantly but hides it with an alpha fade, deactivating it and raising
 * PostHideEvent when the fade ends. A panel fading out is still active, so IsVisible stays true
 * until the fade finishes.
 */
using UnityEngine;

namespace Gui
{
	public class InstantEnableTweenDisableVisibilityController : BasePanelVisibilityController
	{
		private TweenAlpha _tweenAlpha;
		private float _tweenDuration;

		public InstantEnableTweenDisableVisibilityController(BasePanel basePanel) : base(basePanel)
		{
			_tweenAlpha = basePanel.Panel.cachedGameObject.GetComponent<TweenAlpha>();
			if (_tweenAlpha == null)
			{
				_tweenAlpha = basePanel.Panel.cachedGameObject.AddComponent<TweenAlpha>();
				_tweenAlpha.from = 1f;
				_tweenAlpha.to = 0f;
				_tweenAlpha.duration = basePanel.TweenTime;
			}
			// The configured duration is kept because SetVisible overwrites the tween's duration
			// with 0 for INSTANT panels.
			_tweenDuration = _tweenAlpha.duration;
		}

		public override void SetVisible(bool isVisible, bool overlay = false)
		{
			// A show is not skipped while the tween is enabled, so showing a panel that is still
			// fading out cancels the fade.
			if (isVisible == IsVisible && !(isVisible && _tweenAlpha.enabled))
				return;

			GameEvent<GameEvents.EventInfo> preEvent = isVisible ? PreShowEvent : PreHideEvent;
			preEvent.Invoke(GameEvents.ZeroInfo);

			if (isVisible)
			{
				SetActive(true);
				// Resetting and then disabling holds the tween at its starting value, so the panel
				// is fully shown and its pending hide callback never runs.
				_tweenAlpha.ResetToBeginning();
				_tweenAlpha.enabled = false;
				PostShowEvent.Invoke(GameEvents.ZeroInfo);
			}
			else
			{
				// Clearing leaves only this hide's callback, so repeated hides deactivate the
				// panel once.
				_tweenAlpha.onFinished.Clear();
				_tweenAlpha.AddOnFinished(new EventDelegate(() =>
				{
					SetActive(false);
					PostHideEvent.Invoke(GameEvents.ZeroInfo);
				}));
				// A zero-length fade ends on the next tween update.
				_tweenAlpha.duration = BasePanel.AnimationType == UIPanelAnimationType.INSTANT ? 0f : _tweenDuration;
				// Plays forward, from 'from' toward 'to' (0).
				_tweenAlpha.Play(true);
			}
			if (overlay)
				BasePanel.Panel.depth = UIPanel.nextUnusedDepth;
		}

		public override bool IsVisible
		{
			get { return BasePanel.Panel.cachedGameObject.activeSelf; }
		}
	}
}
