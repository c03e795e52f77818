/// <summary>
/// Action status stages, from NotActive at 0 to Finished at 4.
/// </summary>
public enum ActionStatus
{
	NotActive,
	AwaitingStart,
	InWork,
	AwaitingFinish,
	Finished
}
