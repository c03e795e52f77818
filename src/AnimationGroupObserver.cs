/*
 * Stores an array of tween animation groups and a foldout flag, also active in edit mode.
 */
using Gui.Mono;
using UnityEngine;

[ExecuteInEditMode]
public class AnimationGroupObserver : MonoBehaviour
{
    public TweenAnimationGroup[] AnimationGroups;
    public bool ListFoldout;
}
