/// <summary>
/// Custom idle animations; the only member is None, valued 0.
/// </summary>
public enum CustomIdleAnimation
{
	None,
}
