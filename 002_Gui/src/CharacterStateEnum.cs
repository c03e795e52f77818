public enum CharacterStateEnum
{
	AIM,
	COVER,
	MOVE,
	DEAD,
	USE_OBJECT,
	USE_OBJECT_AIM
}
