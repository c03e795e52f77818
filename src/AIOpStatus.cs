// The AI core types live in namespace AI; every other file reaches them unqualified.
global using AI;

namespace AI;

public enum AIOpStatus
{
	NotActive,
	AwaitingStart,
	InWork,
	Succeded,
	Failed
}
