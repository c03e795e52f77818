namespace DummySwimmer
{
	/// <summary>
	/// One currency amount of the player's pocket, held by reference so the pocket hands out its
	/// cells.
	/// </summary>
	public class Int
	{
		public int Val;

		public Int(int value)
		{
			Val = value;
		}
	}
}
