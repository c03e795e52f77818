/// <summary>
/// A source of debug output, handed to the listeners of GameEvents.OnDebugOutput.
/// </summary>
public class DebugMonitor
{
}
