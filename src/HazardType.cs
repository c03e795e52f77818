/// <summary>
/// Hazard kinds; NONE is 0, then rocket launcher, grenade, boss.
/// </summary>
public enum HazardType
{
	NONE,
	ROCKET_LAUNCHER,
	GRENADE,
	BOSS
}
