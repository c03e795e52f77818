/// <summary>
/// PvP item ids are 256 plus the base id, e.g. PVP_AID_KIT is 259.
/// </summary>
public enum ItemEnum
{
	NONE = 0,
	GRENADE = 1,
	UNKNOWN_UNUSED = 2,
	AID_KIT = 3,
	DRONE = 4,
	ROCKET_LAUNCHER = 5,
	MOLOTOV = 6,

	PVP_GRENADE = 257,
	PVP_AID_KIT = 257 + 2,
	PVP_ROCKET_LAUNCHER = 257 + 4,
}
