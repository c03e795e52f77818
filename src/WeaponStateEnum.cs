/// <summary>
/// Weapon states IDLE, FIRE, RELOAD and SWITCH, valued 0 to 3.
/// </summary>
public enum WeaponStateEnum
{
	IDLE,
	FIRE,
	RELOAD,
	SWITCH
}
