/// <summary>
/// Stats owner kinds: UNKNOWN is 0, PLAYER 1, then MERC1 to MERC3.
/// </summary>
public enum StatsOwnerType
{
	UNKNOWN,
	PLAYER,
	MERC1,
	MERC2,
	MERC3,
};
