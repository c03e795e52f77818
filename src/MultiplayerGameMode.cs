/// <summary>
/// Multiplayer modes with explicit values: TWO_VS_TWO 1, DOMINATION 2, PVE 99.
/// </summary>
public enum MultiplayerGameMode
{
   TWO_VS_TWO = 1,
   DOMINATION = 2,

   PVE = 99,
}
