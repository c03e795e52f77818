/// <summary>
/// Enumerates seven character states, numbered from 0 in declaration order.
/// </summary>
public enum CharacterStateEnum
{
	DEF,
	AIM,
	COVER,
	MOVE,
	DEAD,
	USE_OBJECT,
	USE_OBJECT_AIM
}
