/// <summary>
/// Special SpawnSequence.AutoLaunch values. Disable matches no wave, so such a sequence is only
/// launched by its owner.
/// </summary>
public enum LaunchType
{
	Disable = -1
}
