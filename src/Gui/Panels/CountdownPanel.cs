/*
 * Shows a pre-round countdown: Show records an end time on the unscaled clock, fills the round and
 * team labels and opens the panel, and Update then rewrites the timer label once per whole second
 * until it reaches zero, replaying the label's tweens on each change.
 */
namespace Gui.Panels
{
    using ArrayExtension;
    using UnityEngine;

    public class CountdownPanel : BasePanel
    {
        private float _endTime;
        private int _lastTime;
        public UILabel RoundLabel;
        public UILabel TeamLabel;
        private bool _enableTimer;
        public UILabel TimerLabel;

        private void SetTimerValue(string text)
        {
            this.TimerLabel.text = text;
            this.TimerLabel.GetComponents<UITweener>().ForEach<UITweener>(delegate (UITweener tweener) {
                tweener.ResetToBeginning();
                tweener.enabled = true;
            });
        }

        /// <summary>
        /// Unscaled time keeps the countdown running even when Time.timeScale is changed or set to
        /// zero.
        /// </summary>
        private float Time
        {
            get
            {
                return UnityEngine.Time.unscaledTime;
            }
        }

        private void Update()
        {
            if (this._enableTimer)
            {
                int secondsLeft = Mathf.CeilToInt(this._endTime - this.Time);
                // Example for time 3: a remaining 2.4 ceils to 3, so nothing changes; at 1.99 it
                // ceils to 2, which is below 3, so "2" is shown; any remaining value in (-1, 0]
                // ceils to 0, which shows the fight text and stops the timer.
                if (secondsLeft < this._lastTime)
                {
                    this._lastTime = secondsLeft;
                    string text = (this._lastTime > 0) ? this._lastTime.ToString() : Translator.Get("battle\\countdown\\fight");
                    this.SetTimerValue(text);
                    if (this._lastTime <= 0)
                    {
                        this._enableTimer = false;
                    }
                }
            }
        }

        public void Show(int time, int round, NetClient.Core.NetPlayerRace race)
        {
            this._endTime = this.Time + ((float) time);
            this.RoundLabel.text = $"{Translator.Get("battle\\countdown\\round")} {round + 1}";
            this.TeamLabel.text = $"{Translator.Get("battle\\countdown\\you_are")} {race}";
            this._lastTime = time;
            this._enableTimer = true;
            this.SetTimerValue(time.ToString());
            this.BaseGuiController.OpenPanel<CountdownPanel>(true, false);
        }
    }
}
