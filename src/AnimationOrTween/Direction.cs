/*
 * Play directions; Reverse is -1, so Toggle is 0 and Forward 1.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward,
	}
};
