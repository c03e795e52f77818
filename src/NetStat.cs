// Stand-in for the game's analytics service, which is not rebuilt: each event is written to the log.
using UnityEngine;

/// <summary>
/// Every method formats its arguments into one text line and passes it to Log; none keeps state or
/// returns anything.
/// </summary>
public static class NetStat
{
    public static void OnCreate() { Log("create"); }
    public static void OnResume() { Log("resume"); }
    public static void OnPause() { Log("pause"); }
    public static void OnExit() { Log("exit"); }
    public static void SetPlayerLevel(int level) { Log("player level " + level); }
    public static void UseItem(string item, int count) { Log("use " + item + " x" + count); }
    public static void BuyItem(string item, int count) { Log("buy " + item + " x" + count); }
    /// <summary>
    /// source is appended by string concatenation, which calls its ToString.
    /// </summary>
    public static void Bonus(string item, int count, int price, BonusSource source) { Log("bonus " + item + " x" + count + " price " + price + " from " + source); }
    public static void LevelEnd(bool success) { Log("level end, success " + success); }

    private static void Log(string text)
    {
        // The NetStat> prefix marks these entries in the Unity log.
        Debug.Log("NetStat> " + text);
    }
}
