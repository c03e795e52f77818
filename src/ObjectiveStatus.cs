/*
 * Objective results, combinable objective flags, and a delegate that yields an objective's status;
 * for example, Reversed | FailAtStageEnd is 5.
 */
using System;

public enum ObjectiveStatus
{
	Pending,
	Succeeded,
	Failed
};

[Flags]
public enum ObjectiveFlags
{
	None				= 0,

	Reversed			= 1 << 0,
	FailAtMissionEnd	= 1 << 1,
	FailAtStageEnd		= 1 << 2,
	SuccAtStageEnd		= 1 << 3,
}

public delegate ObjectiveStatus ObjectiveStatusFunc(ObjectiveController.Objective objective);
