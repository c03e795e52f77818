/// <summary>
/// Traverse animations; Kick is 7, WinTauntStart jumps to 11, WinTauntEnd is 12.
/// </summary>
public enum TraverseAnimation
{
	None,
	JumpForward,
	JumpForward2,
	JumpHard,
	RollForward,
	FlipForward,
	SlideForward,
	Kick,
	WinTauntStart = 11,
	WinTauntEnd
}
