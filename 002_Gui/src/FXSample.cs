public enum FXSample
{
	SlowMotion,
}
