/*
 * Extension method that runs each EventDelegate in a list, in list order.
 */
using System.Collections.Generic;

public static class EventDelegateHelper
{
	public static void Execute(this List<EventDelegate> eventDelegateList)
	{
		foreach (var eventDelegate in eventDelegateList)
		{						
			eventDelegate.Execute();		
		}
	}
}
