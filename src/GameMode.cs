/// <summary>
/// Game modes, from Lobby at 0 through DeathMatch at 3.
/// </summary>
public enum GameMode
{
	Lobby,
	RegularBattle,
	Challenge,
	DeathMatch,
};
