/*
 * Shows a popup for each achievement that has become claimable but is not yet claimed, one popup
 * at a time. Updates from the global event go into a first-in, first-out queue. CheckQueue fills
 * the labels and shows the panel only while no entry is current. The post-hide handler clears the
 * current entry and pulls the next one, so popups appear in the order the updates arrived.
 */
using Achievement;
using UnityEngine;
using Common.CustomExtensions.Unity;
using System.Collections.Generic;

namespace Gui.Panels
{
    public class AchievementCompletePanel : BasePanel
    {
        public UILabel NameLabel;
        public UILabel DescriptionLabel;

        private Queue<GameEvents.AchievementUpdateEventInfo> _achievementQueue = new Queue<GameEvents.AchievementUpdateEventInfo>();

        private GameEvents.AchievementUpdateEventInfo _currentInfo = null;

        public override void Initialize()
        {
            base.Initialize();

            GameEvents.OnAchievementUpdate.Subscribe(GameEventFlag.Global, info =>
            {
                if (info.AchievementUpdate.Achievement.CanClaim && !info.AchievementUpdate.Achievement.Claimed)
                {
                    // No duplicate check is made, so two qualifying updates for the same
                    // achievement give two popups.
                    _achievementQueue.Enqueue(info);
                    CheckQueue();
                }
            });

            PostShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // The panel is asked to hide as soon as its show completes, so a popup does not
                // wait for any input.
                MarkVisible(false, false);
            });

            PostHideEvent.Subscribe(GameEventFlag.Global, info =>
            {
                _currentInfo = null;
                CheckQueue();
            });
        }

        private void CheckQueue()
        {
            // A non-null _currentInfo means a popup is on screen; new entries wait in the queue
            // until the post-hide handler resets it.
            if (_achievementQueue.Count > 0 && _currentInfo == null)
            {
                _currentInfo = _achievementQueue.Dequeue();
                Achievement.BaseAchievementInfo achievement = AchievementManager.Instance.GetAchievementInfo(_currentInfo.AchievementUpdate.Achievement.AchievementId);
                NameLabel.text = achievement.Name;
                DescriptionLabel.text = achievement.Description;
                MarkVisible(true, true);
            }
        }
    }
}
