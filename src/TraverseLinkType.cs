/// <summary>
/// Traverse link kinds, from Link at 0 to SlideMove at 6.
/// </summary>
public enum TraverseLinkType
{
	Link,
	ChangeCover,
	Fallback,
	Attack,
	BackLink,
	PossibleUndock,
	SlideMove
}
