/// <summary>
/// Next-wave modes: AUTO is 0 and CUSTOM is 1.
/// </summary>
public enum LevelWaveNextEnum
{
	AUTO,
	CUSTOM
}
