/// <summary>
/// Cover change input values: Void is 0, Left 1, Right 2.
/// </summary>
public enum ChangePlayerCoverInputSignal
{
	Void, 
	Left,
	Right
}
