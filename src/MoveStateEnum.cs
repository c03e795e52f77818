/// <summary>
/// Movement states Idle, Moving, Stucked and Finished, valued 0 to 3.
/// </summary>
public enum MoveStateEnum
{
	Idle,
	Moving,
	Stucked,
	Finished
}
