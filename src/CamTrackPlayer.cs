/*
 * Plays camera-track animation states on this object's Animator and moves it between parents,
 * returning it under Owner before every game mode change or, when asked, after the started state's
 * length.
 */
using UnityEngine;

public class CamTrackPlayer : MonoBehaviour
{
    public Transform CamPos;
    public Transform CamLook;

    [System.NonSerialized]
    public Animator Animator;

    [System.NonSerialized]
    public Transform Owner;

    void Awake()
    {
        Animator = GetComponent<Animator>();

        GameEvents.OnPreChangeGameMode.Subscribe(GameEventFlag.Global, e =>
        {
            transform.SetParent(Owner, false);
        });
    }

    public void Play(int trackHash)
    {
        Animator.Play(trackHash, 0, 0);
    }

    public void Play(int trackHash, Transform parent, bool returnToOwner = false)
    {
        transform.SetParent(parent, false);
        // The object then sits on the parent's origin and axes, so the track plays relative to
        // that parent.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        Animator.Play(trackHash, 0, 0);

        if(returnToOwner)
        {
            GameScheduler.RegisterEvent(GameSchedulerType.Scaled, Animator.GetCurrentAnimatorStateInfo(0).length, () => { transform.SetParent(Owner); });
        }
    }
}
