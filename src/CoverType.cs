/// <summary>
/// Cover positions: NoCover is 0, then left, center and right.
/// </summary>
public enum CoverType
{
	NoCover,
	CoverLeft,
	CoverCenter,
	CoverRight,
}
