/// <summary>
/// Effect samples; SlowMotion is the single member, valued 0.
/// </summary>
public enum FXSample
{
	SlowMotion,
}
