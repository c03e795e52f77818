/// <summary>
/// Destructible health modes: DEFAULT 0, TICK 1 and ADAPTIVE_TICK 2.
/// </summary>
public enum DestructibleObjHealthMode
{
	DEFAULT,
	TICK,
	ADAPTIVE_TICK,
}
