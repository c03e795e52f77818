// дополнять по необходимости
public enum CharacterMovementSystemEnum
{
	Ground,
	Hover,
	Vehicle,
	JetPack,
	JetVehicle
}
