/// <summary>
/// Marker kinds, from GENERAL_ENEMY at 0 to AIR_TARGET at 4.
/// </summary>
public enum MarkerType
{
	GENERAL_ENEMY,
	VIP,
	TARGET,
	PVP,
	AIR_TARGET
}
