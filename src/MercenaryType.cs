/// <summary>
/// Mercenary kinds; MT_NONE is 0, then sniper, assault and machinegun.
/// </summary>
public enum MercenaryType
{
	MT_NONE,
	MT_SNIPER,
	MT_ASSAULT,
	MT_MACHINEGUN
}
