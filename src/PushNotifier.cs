// Stand-in for the device's local notifications, which are not rebuilt: each call is written to the log.
using UnityEngine;

public static class PushNotifier
{
    public static void Show(int seconds, string statusBar, string title, string text)
    {
        Debug.Log("PushNotifier> in " + seconds + " s: " + statusBar + " | " + title + " | " + text);
    }

    public static void Clear()
    {
        Debug.Log("PushNotifier> clear");
    }
}
