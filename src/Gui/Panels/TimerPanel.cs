/*
 * Drives the battle timer and score header. Before each show it picks, by game mode, between a
 * plain timer group, a survival wave and score group, and a deathmatch team score group. Update
 * runs every frame: it rewrites the wave label, redraws both timer labels when the whole-second
 * value changes and recolors the team scores from the local player's race. In deathmatch, clicking
 * the header opens the team table, whose UpdateInfo pushes scores back through
 * MultiplayerChangeScore.
 */
using System;
using NetClient.Core;
using UnityEngine;

namespace Gui.Panels
{
    using Gui.Panels;

    public class TimerPanel : BasePanel
    {
        public GameObject TimerGroupObject;
        public UILabel TimeLabel;

        public GameObject SurviveGroup;
        public UILabel WaveLabel;
        public UILabel ScoreLabel;

        public GameObject MultiplayerGroup;
        public UILabel YourScoreLabel;
        public UILabel EnemyScoreLabel;
        public UILabel FragLimitLabel;
        public UILabel MultiplayerTimerLabel;
        public UIEventTrigger EventTrigger;

        /// <summary>
        /// The whole seconds last written to the timer labels, used to skip rewriting them on
        /// frames where the second has not changed.
        /// </summary>
        private int _lastSeconds;

        public override void Initialize()
        {
            base.Initialize();

            EventTrigger.onClick.Add(new EventDelegate(() =>
            {
                if (MainController.GameMode != GameMode.DeathMatch)
                    return;
                var table = GuiController.Instance.GetPanel<MultiplayerTablePanel>();
                table.MarkVisible(true, true);
            }));

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // Each group is toggled only when it is assigned.
                if (TimerGroupObject != null)
                {
                    TimerGroupObject.SetActive(MainController.GameMode != GameMode.DeathMatch);
                }

                if (SurviveGroup != null)
                {
                    SurviveGroup.SetActive(MainController.GameMode == GameMode.Challenge);
                }

                if (MultiplayerGroup != null)
                {
                    MultiplayerGroup.SetActive(MainController.GameMode == GameMode.DeathMatch);
                }

                WaveLabel.text = string.Format("{0}: {1}", Translator.Get("surv\\wave"), MainController.GameStates.Levels.ChallengeWave);
                ScoreLabel.text = string.Format("{0}: {1}", Translator.Get("surv\\score"), MainController.GameStates.Levels.ChallengeScore);
            });
        }

        void Update()
        {
            WaveLabel.text = string.Format("{0}: {1}", Translator.Get("surv\\wave"), MainController.GameStates.Levels.ChallengeWave);
            // Truncating to int makes the labels change once per second: 125.7 and 125.2 both give
            // 125, which shows as 02:05.
            var currentSeconds = (int) BattleController.Objectives.MainTimer;
            if (_lastSeconds != currentSeconds)
            {
                _lastSeconds = currentSeconds;
                var span = TimeSpan.FromSeconds(BattleController.Objectives.MainTimer);
                // Yellow marks a paused objective timer or a paused game; both timer labels always
                // get the same color and text.
                TimeLabel.color = MultiplayerTimerLabel.color = BattleController.Objectives.Paused || MainController.Paused
                      ? Color.yellow
                      : Color.white;
                TimeLabel.text = MultiplayerTimerLabel.text = string.Format("{0}:{1}", span.Minutes.ToString("00"), span.Seconds.ToString("00"));
            }

            SetTeamColor();
        }

        public void ChangeScore(int score)
        {
            ScoreLabel.text = string.Format("{0}: {1}", Translator.Get("surv\\score"), score);
        }

        public void MultiplayerChangeScore(int yourTeamScore, int enemyTeamScore)
        {
            YourScoreLabel.text = yourTeamScore.ToString();
            EnemyScoreLabel.text = enemyTeamScore.ToString();
        }

        private void SetTeamColor()
        {
            var yourColor = MainController.Instance.Network.Game.MyPlayer.Race;
            // Only two races are handled: the enemy is Human when the local player is Alien, and
            // Alien in every other case.
            var enemyColor = yourColor == NetPlayerRace.Alien
                                 ? NetPlayerRace.Human
                                 : NetPlayerRace.Alien;

            YourScoreLabel.color = BaseGuiController.GetMultiplayerRaceColor(yourColor);
            EnemyScoreLabel.color = BaseGuiController.GetMultiplayerRaceColor(enemyColor);
        }

        public void SetFragLimit(int fragLimit)
        {
            FragLimitLabel.text = fragLimit.ToString();
        }
    }
}
