/*
 * Coroutine that waits a delay in real time, yielding once per frame, so it still finishes when
 * Time.timeScale is zero.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineUtilities
{
    public static IEnumerator WaitForRealTime(float delay)
    {
        while (true)
        {
            // The outer loop runs only once, because of the break after the wait.
            float pauseEndTime = Time.realtimeSinceStartup + delay;
            while (Time.realtimeSinceStartup < pauseEndTime)
            {
                yield return 0;
            }
            break;
        }
    }
}
