/// <summary>
/// Scheduler time kinds: Scaled is 0 and Unscaled is 1.
/// </summary>
public enum GameSchedulerType
{
	Scaled = 0,
	Unscaled = 1,
}
