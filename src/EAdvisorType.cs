/// <summary>
/// Advisor kinds: DefaultGirl is 0 and PoliceMan is 1.
/// </summary>
public enum EAdvisorType 
{
	DefaultGirl,
	PoliceMan
}
