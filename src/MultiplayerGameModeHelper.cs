/// <summary>
/// Maps a multiplayer game mode to a translated display name, with "Unknown" for unlisted modes.
/// </summary>
public static class MultiplayerGameModeHelper {
	public static string GetGameModeName (this MultiplayerGameMode gameMode) {
		var result = "Unknown";
		switch(gameMode) {
			case MultiplayerGameMode.TWO_VS_TWO: {
				result = "2v2";
				break;
			}
		}
		return Translator.Get(result);
	}
}
