/*
 * Shows and hides a panel by playing the tween animation groups found under it, sorted at
 * construction into show groups and hide groups. SetVisible stops every tweener in both lists,
 * raises the pre event and then plays the groups for the requested state. The group with the
 * longest play time carries the finish callbacks, so the post event (and, for a hide,
 * deactivation) fires when it ends; with no groups they fire at once. While a hide plays,
 * _animationHideIsPlaying makes IsVisible report false even though the game object is still
 * active.
 */
using System.Collections.Generic;
using ArrayExtension;
using Gui.Mono;

namespace Gui
{
	public class AnimationVisibilityController : BasePanelVisibilityController
	{
		private readonly List<TweenAnimationGroup> _showTweenGroups = new List<TweenAnimationGroup>();
		private readonly List<TweenAnimationGroup> _hideTweenGroups = new List<TweenAnimationGroup>();
        /// <summary>
        /// True from the start of a hide until its finish callback, so a panel that is fading out
        /// already counts as hidden and a new show request is not skipped.
        /// </summary>
        private bool _animationHideIsPlaying;
		
		public AnimationVisibilityController(BasePanel basePanel) : base(basePanel)
		{
			// The true argument includes inactive children, so groups on currently hidden objects
			// are registered too.
			TweenAnimationGroup[] animationGroup = basePanel.GetComponentsInChildren<TweenAnimationGroup>(true);
			animationGroup.ForEach(AddAnimationGroup);
		}

		public override void SetVisible(bool isVisible, bool overlay = false)
		{
			if (IsVisible == isVisible)
				return;

			// Stops any half-played show or hide before the new one starts, so the two sets of
			// tweeners never run against each other.
			_showTweenGroups.ForEach(g => g.TweenerInfos.ForEach(t => t.Tweener.enabled = false));
			_hideTweenGroups.ForEach(g => g.TweenerInfos.ForEach(t => t.Tweener.enabled = false));
		    _animationHideIsPlaying = false;

			GameEvent<GameEvents.EventInfo> preEvent, postEvent;
			List<TweenAnimationGroup> groups;
			EventDelegate finishDelegate;
		    System.Action enableAction;
			if (isVisible)
			{
				preEvent = PreShowEvent;
				postEvent = PostShowEvent;
				groups = _showTweenGroups;
			    enableAction = () => SetActive(true);
                finishDelegate = new EventDelegate(() => {});
			}
			else
			{
				preEvent = PreHideEvent;
				postEvent = PostHideEvent;
				groups = _hideTweenGroups;
                // A hide leaves the object active while it animates; only the flag changes here,
                // and deactivation waits for finishDelegate.
                enableAction = () => _animationHideIsPlaying = true;
				finishDelegate = new EventDelegate(() =>
				{
				    SetActive(false);
                    _animationHideIsPlaying = false;
				})	{	oneShot = true	};
			}

			preEvent.Invoke(GameEvents.ZeroInfo);
            enableAction();
			TweenAnimationGroup finishGroup = GetMaxTimeAnimationGroup(groups);
			// Если нет группы с максимальным временем, значит нечего проигрывать, сразу вызываем все евенты
			if (finishGroup != null)
			{
				// SetOnFinished replaces the group's earlier callbacks, dropping any left by an
				// interrupted call; the post event is added after it, so for a hide the panel is
				// deactivated before PostHideEvent fires.
				finishGroup.SetOnFinished(finishDelegate);
				finishGroup.AddOnFinished(new EventDelegate(() => { postEvent.Invoke(GameEvents.ZeroInfo); }) { oneShot = true });
			}
			else
			{
				// With no groups to wait for, the finish delegate runs at once, so a hide with no
				// hide groups deactivates immediately.
				EventDelegate.Execute(new List<EventDelegate> { finishDelegate });
				postEvent.Invoke(GameEvents.ZeroInfo);
			}
			PlayAnimationGroups(groups);
		}

		public override bool IsVisible
		{
            get { return BasePanel.gameObject.activeSelf && !_animationHideIsPlaying; }
		}

		public void AddAnimationGroup(TweenAnimationGroup animationGroup)
		{
			if(animationGroup.IsShowGroup)
				_showTweenGroups.Add(animationGroup);
			else
				_hideTweenGroups.Add(animationGroup);
		}

		/// <summary>
		/// Returns the first group with the strictly greatest GetMaxPlayTime, or null for an empty
		/// list; with times 0.5, 1.2 and 1.2 the second group wins because a tie does not replace
		/// it.
		/// </summary>
		private TweenAnimationGroup GetMaxTimeAnimationGroup(List<TweenAnimationGroup> tweenAnimationGroups)
		{
			TweenAnimationGroup maxTimeAnimationGroup = null;
			float maxTime = 0f;
			tweenAnimationGroups.ForEach(tweenGroup =>
			{
				if (maxTimeAnimationGroup == null)
				{
					maxTimeAnimationGroup = tweenGroup;
					maxTime = tweenGroup.GetMaxPlayTime();
				}
				else
				{
					float currentTime = tweenGroup.GetMaxPlayTime();
					if (currentTime > maxTime)
					{
						maxTimeAnimationGroup = tweenGroup;
						maxTime = currentTime;
					}
				}
			});
			return maxTimeAnimationGroup;
		}

		private void PlayAnimationGroups(List<TweenAnimationGroup> groups)
		{
			groups.ForEach(group =>
			{
				// Resetting before Play makes every run start from the first frame rather than
				// from where an earlier run stopped.
				group.ResetToBeginning();
				group.Play();
			});
		}
    }
}
