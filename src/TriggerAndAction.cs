/*
 * Pairs a trigger waypoint with the waypoint to move to, plus whether the trigger fires on
 * departure or arrival.
 */
using UnityEngine;
using System;

[Serializable]
public class TriggerAndAction
{
    [Tooltip("'StartMove' = true - handle when character with selected 'Group' started moving to 'Trigger'\n'StartMove' = false - handle when character with selected 'Group' came to 'Trigger'")]
    public bool StartMove;
    public WayPoint Trigger;
    public WayPoint MoveTo;
}
