public enum AIOpStatus
{
	NotActive,
	AwaitingStart,
	InWork,
	Succeded,
	Failed
}
