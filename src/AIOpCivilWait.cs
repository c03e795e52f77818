/*
 * Keeps the subject idle for a random time of up to WaitTime, with its panic flag cleared for the
 * duration and restored on success. About once a second a coin flip may set panic. That ends the
 * wait with Failed and leaves panic set rather than restored.
 */
using System;
using UnityEngine;

public class AIOpCivilWait
    : AI.IAIOperation
{
    private float _waitTime;
    private float _releaseTime;
    private bool _oldPanicStatus;
    private float _boringTime;

    public AIOpCivilWait(float WaitTime)
    {
        _waitTime = WaitTime;
    }

    public override void Initialize()
    {
        float waitTime = UnityEngine.Random.value*_waitTime;
        _releaseTime = Time.time + waitTime;
        _oldPanicStatus = Context.Subject.RuntimeStates.IsPanic;
        Context.Subject.RuntimeStates.IsPanic = false;
        Context.Subject.CanSitDown = true;

        // Waits longer than 2 seconds sit and shorter ones stand. Example: WaitTime 5 and
        // Random.value 0.6 give 3 seconds, so the subject sits.
        if (waitTime > 2f)
            Context.Subject.SitDown();
        else
            Context.Subject.StandUp();

        // The next panic roll is due within one second; Invoke reschedules it the same way after
        // each roll.
        _boringTime = Time.time + UnityEngine.Random.value * 1f;
    }

    public override AI.AIOpStatus Invoke()
    {
        if (Time.time > _releaseTime)
        {
            Context.Subject.RuntimeStates.IsPanic = _oldPanicStatus;
            return AI.AIOpStatus.Succeded;
        }

        if (Time.time > _boringTime)
        {
            _boringTime = Time.time + UnityEngine.Random.value * 1f;
            if (UnityEngine.Random.value > 0.5f)
            {
                Context.Subject.RuntimeStates.IsPanic = true;
            }
        }

        if (Context.Subject.RuntimeStates.IsPanic)
        {
            return AI.AIOpStatus.Failed;
        }

        return AI.AIOpStatus.InWork;
    }
}
