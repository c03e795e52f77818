/// <summary>
/// Loud sound kinds: Regular is 0 and RocketLaunch is 1.
/// </summary>
public enum LoudSoundType
{
	Regular,
	RocketLaunch
}
