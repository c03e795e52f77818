/*
 * Toggles the panel's active state at once with no animation, raising the matching pre event
 * before and post event after; a request for the current state does nothing.
 */
using UnityEngine;

namespace Gui
{
	public class InstantDisableVisibilityController : BasePanelVisibilityController
	{
		public InstantDisableVisibilityController(BasePanel basePanel) : base(basePanel)
		{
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
			}
			else
			{
				preEvent = PreHideEvent;
				postEvent = PostHideEvent;
			}

			preEvent.Invoke(GameEvents.ZeroInfo);
			SetActive(isVisible);
			// nextUnusedDepth puts the panel above the others.
			if (overlay)
				BasePanel.Panel.depth = UIPanel.nextUnusedDepth;
			postEvent.Invoke(GameEvents.ZeroInfo);
		}

		public override bool IsVisible
		{
			get { return BasePanel.Panel.cachedGameObject.activeSelf;}
		}
	}
}
