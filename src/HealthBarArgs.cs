/// <summary>
/// Carries the marker component that a health bar is created for.
/// </summary>
public class HealthBarArgs
{
	public HealthBarArgs(IMarkerComponent markerComponent)
	{
		MarkerComponent = markerComponent;
	}
	public IMarkerComponent MarkerComponent { get; private set; }
}
