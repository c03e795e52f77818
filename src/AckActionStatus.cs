public enum AckActionStatus
{
    NotActive,
    InWork,
    Succeded,
    Failed,
	/// <summary>
	/// The last three values let a sequence advance within the same Update instead of waiting a
	/// frame.
	/// </summary>
	InstantNextLaunch, 	// IsWorking - сразу перейти на следующее действие, в одном Update
	SkipAction,			// IsWorking - сразу перейти на следующее действие, выполнив предыдущее
	SkipSequence		// IsWorking - сразу перейти к концу последовательности
}
