/// <summary>
/// State kinds: REGULAR is 0, INVARIABLE 1 and DEATH_PROTECTED 2.
/// </summary>
public enum InvuriableStateType
{
	REGULAR,
	INVARIABLE,
	DEATH_PROTECTED
}
