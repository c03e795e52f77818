/*
 * Static helpers that animate UI values over time by running coroutines on the scene's
 * MainController, which is found on first use and then cached. Every value tween goes through
 * TweenValue, which passes a factor from 0 to 1 to a callback each frame. The wrappers turn that
 * factor into progress bar fills, rounded label numbers or experience levels.
 */
using System;
using System.Collections;
using UnityEngine;

public static class TweenValueChange
{
    private static MainController _mainController;
    private static MainController MainController
    {
        // FindObjectOfType runs only while the cache is null. The coroutines run on that object
        // and stop if it is destroyed or disabled.
        get { return _mainController ?? (_mainController = UnityEngine.Object.FindObjectOfType<MainController>()); }
    }

    private static void StartCoroutine(IEnumerator enumerator)
    {
        MainController.StartCoroutine(enumerator);
    }

    public static void EnableColliderDelay(Collider2D collider, float delay)
    {
        StartCoroutine(EnableColliderDelayCoroutine(collider, delay));
    }

    /// <summary>
    /// Disables the collider at once and re-enables it after delay seconds of scaled time, since
    /// WaitForSeconds follows Time.timeScale.
    /// </summary>
    private static IEnumerator EnableColliderDelayCoroutine(Collider2D collider, float delay)
    {
        collider.enabled = false;
        yield return new WaitForSeconds(delay);
        collider.enabled = true;
    }


    public static void TweenProgressBar(UIProgressBar progressBar, float start, float target, float time,
        float delay = 0)
    {
        TweenValue(factor => { progressBar.value = Mathf.Lerp(start, target, factor); }, time, delay);
    }

    public static void TweenProgressBarEx(UIProgressBarEx progressBar, float start, float target, float startEx, float targetEx,
        float time,
        float delay = 0)
    {
        TweenValue(factor =>
        {
            progressBar.value = Mathf.Lerp(start, target, factor);
            progressBar.valueEx = Mathf.Lerp(startEx, targetEx, factor);
        }, time, delay);
    }

    public static void TweenExpValue(UIProgressBar expProgressbar, UILabel currentLevelLabel, UILabel nextLevelLabel, int start, int target, float time,
                float delay = 0)
    {
        ExpTableData expTableData = StaticData.Instance.ExpTableData;
        TweenValue(factor =>
        {
            // Level is re-derived from the interpolated exp on every frame. With the level
            // starting at 100 exp and the next at 200, exp 150 fills the bar to 0.5.
            int exp = Mathf.RoundToInt(Mathf.Lerp(start, target, factor));
            ushort level = expTableData.GetLevel(exp);
            int currentLevelExp = expTableData.GetExp(level);
            int nextLevelExp = expTableData.GetExp((ushort)(level + 1));
            currentLevelLabel.text = string.Format("{0} {1}", Translator.Get("menu\\lvl"), level);
            nextLevelLabel.text = string.Format("{0} {1}", Translator.Get("menu\\lvl"), level + 1);
            expProgressbar.value = (float)(exp - currentLevelExp) / (nextLevelExp - currentLevelExp);
        }, time, delay);

    }
    public static void TweenExpValue(UILabel playerLevelLabel, UILabel expLabel, UIProgressBar expProgressbar, int start, int target, float time,
               float delay = 0)
    {
        ExpTableData expTableData = StaticData.Instance.ExpTableData;
        TweenValue(factor =>
        {
            int exp = Mathf.RoundToInt(Mathf.Lerp(start, target, factor));
            ushort level = expTableData.GetLevel(exp);
            int currentLevelExp = expTableData.GetExp(level);
            int nextLevelExp = expTableData.GetExp((ushort)(level + 1));
            playerLevelLabel.text = string.Format("{0} {1}", Translator.Get("menu\\lvl"), level);
            // Shows progress inside the current level, for example 50/100 for the numbers above.
            expLabel.text = (exp - currentLevelExp) + "/" + (nextLevelExp - currentLevelExp);
            expProgressbar.value = (float)(exp - currentLevelExp) / (nextLevelExp - currentLevelExp);
        }, time, delay);
    }

    public static void TweenIntLabelValue(UILabel label, int start, int target, float time, float delay = 0)
    {
        // Tweening from 0 to 10, factor 0.26 gives 2.6, which is shown as 3.
        TweenValue(factor => { label.text = Mathf.RoundToInt(Mathf.Lerp(start, target, factor)).ToString(); }, time,
            delay);
    }

    public static void TweenValue(Action<float> changeAction, float time, float delay = 0)
    {
        StartCoroutine(TweenValueCoroutine(changeAction, time, delay));
    }

    private static IEnumerator TweenValueCoroutine(Action<float> changeAction, float time, float delay)
    {
        // The start value is applied before the delay, so it shows while waiting.
        changeAction(0);
        yield return new WaitForSeconds(delay);
        // The duration uses unscaled time, so the tween runs even when Time.timeScale is zero. The
        // delay before it uses scaled time.
        float endTime = Time.unscaledTime + time;

        while (Time.unscaledTime < endTime)
        {
            // Example with time 2: half a second in, 1.5 s remain, so the factor is 1 - 0.75 =
            // 0.25. With time 0 the loop never runs.
            float factor = 1f - (endTime - Time.unscaledTime)/time;
            changeAction(factor);
            yield return null;
        }

        // The final call lands exactly on the target, since the last loop frame normally stops
        // short of factor 1.
        changeAction(1);
    }
}
