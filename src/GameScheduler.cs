/*
 * Runs callbacks once a delay has passed, on the unscaled clock or, for any other timer type, on
 * the scaled game clock. RegisterEvent turns the delay into an absolute target time and keeps each
 * clock's list sorted by it. Update fires and unlinks every due entry from the front of each list,
 * and Disarm unlinks a pending entry.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Assertions;

public static class GameScheduler
{
	public class ScheduledEvent
	{
		public System.Action			Callback;
		public GameSchedulerType 	ScheduleTimerType { get; private set; }
		public bool							Processed;
		public float						TargetTime { get; private set; }

		public ScheduledEvent		(GameSchedulerType timerType, float time, System.Action callback)
		{
			ScheduleTimerType 	= timerType;
			Callback						= callback;
			TargetTime					= time;
		}
	};

	private static LinkedList<ScheduledEvent>	ScaledScheduledEvents = new LinkedList<ScheduledEvent>();
	private static LinkedList<ScheduledEvent>	UnscaledScheduledEvents = new LinkedList<ScheduledEvent>();

	/// <summary>
	/// Insertion walks past every entry whose target is not later, so equal times fire in
	/// registration order. For example, targets 1, 2, 2, 5 plus a new 2 become 1, 2, 2, new 2, 5.
	/// </summary>
	public static ScheduledEvent RegisterEvent	(GameSchedulerType timerType, float time, System.Action callback)
	{
		LinkedList<ScheduledEvent>	events;
		float												realTime;

		switch (timerType)
		{
			case GameSchedulerType.Unscaled:
				events 		= UnscaledScheduledEvents;
				realTime 	= Time.unscaledTime + time;
				break;
			default:
				events 		= ScaledScheduledEvents;
				realTime 	= Time.time + time;
				break;
		}

		if (events.Count > 0)
		{
			LinkedListNode<ScheduledEvent>	node = events.First;
			while (node != null &&
					   node.Value.TargetTime <= realTime)
			{
					node = node.Next;
			}
			
			if (node == null)
			{
				return events.AddLast(new ScheduledEvent(timerType, realTime, callback)).Value;
			}
			else
			{
				return events.AddBefore(node, new ScheduledEvent(timerType, realTime, callback)).Value;
			}
		}
		else
			return events.AddFirst(new ScheduledEvent(timerType, realTime, callback)).Value;
	}

	public static void Update()
	{
		if (ScaledScheduledEvents.Count > 0)
		{
			LinkedListNode<ScheduledEvent>	node = ScaledScheduledEvents.First;
			// Because the list is sorted, the first entry not yet due ends the pass. A callback
			// that registers a zero delay lands after its own still-linked node and fires in this
			// same pass.
			while (node != null)
			{
				if (Time.time >= node.Value.TargetTime)
				{
					node.Value.Processed = true;
					// The callback runs while its node is still linked. The next node is read only
					// after it returns, so a callback may disarm later events; Processed is set
					// first, so callers skip disarming this one (AIStratAllyDrone).
					node.Value.Callback();
					LinkedListNode<ScheduledEvent>	tmp = node;
					node = node.Next;
					ScaledScheduledEvents.Remove(tmp);
				}
				else
				{
					break;
				}
			}
		}

		if (UnscaledScheduledEvents.Count > 0)
		{
			LinkedListNode<ScheduledEvent>	node = UnscaledScheduledEvents.First;
			while (node != null)
			{
				if (Time.unscaledTime >= node.Value.TargetTime)
				{
					node.Value.Processed = true;
					node.Value.Callback();
					LinkedListNode<ScheduledEvent>	tmp = node;
					node = node.Next;
					UnscaledScheduledEvents.Remove(tmp);
				}
				else
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Removes by value from the list matching the entry's timer type. An entry that has already
	/// fired is no longer there, and LinkedList.Remove then just returns false.
	/// </summary>
	public static void Disarm	(ScheduledEvent e)
	{
		switch (e.ScheduleTimerType)
		{
			case GameSchedulerType.Unscaled:	UnscaledScheduledEvents.Remove(e);	break;
			default:		ScaledScheduledEvents.Remove(e);		break;
		}
	}
};
