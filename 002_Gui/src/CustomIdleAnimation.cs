public enum CustomIdleAnimation
{
	None,
}
