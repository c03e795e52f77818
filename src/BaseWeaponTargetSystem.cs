/*
 * Abstract contract for target tracking: subclasses keep Target and TargetLocked and implement aim
 * checks, locking, release and reset.
 */
using UnityEngine;

public abstract class BaseWeaponTargetSystem : MonoBehaviour
{
    public Transform Target { get; protected set; }
    public bool TargetLocked { get; protected set; }

    public abstract void Reset();

    public abstract bool IsTargetAimed();

    public abstract bool IsTargetFree();

    public abstract void SetTarget(Transform target);

    public abstract void LockTarget();

    public abstract void ReleaseTarget(bool instant = false);
}
