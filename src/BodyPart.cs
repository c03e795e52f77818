/// <summary>
/// Body parts BODY, HEAD, ARM and LEG, valued 0 to 3.
/// </summary>
public enum BodyPart
{
	BODY,
	HEAD,
	ARM,
	LEG,
}
