/// <summary>
/// Battle buttons: FIRE, COVER and RELOAD, numbered 0 to 2.
/// </summary>
public enum BattleButtonEnum
{
	FIRE,
	COVER,
	RELOAD
}
