/*
 * When this object is pressed, it restarts every tween found on it and its children. Each time the
 * object is enabled, those tweens are rewound and stopped so they wait for the next press.
 */
using UnityEngine;

public class PlayTweenScript : MonoBehaviour
{
    private UITweener[] _tweeners;

    private void Awake()
    {
        // The tween list is collected once. By default GetComponentsInChildren skips inactive
        // children, so tweens on children that are inactive at this point are never controlled.
        _tweeners = GetComponentsInChildren<UITweener>();
    }

    /// <summary>
    /// Only the press-down edge restarts the tweens; releasing does nothing.
    /// </summary>
    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            foreach (var t in _tweeners)
            {
                t.ResetToBeginning();
                t.enabled = true;
            }
        }
    }

    private void OnEnable()
    {
        foreach (var t in _tweeners)
        {
            t.ResetToBeginning();
            t.enabled = false;
        }
    }
}
