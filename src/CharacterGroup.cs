/// <summary>
/// Character groups; None is 0, then Player, Enemy, Civil and Ally.
/// </summary>
public enum CharacterGroup
{
	None,
	Player,
	Enemy,
	Civil,
	Ally
}
