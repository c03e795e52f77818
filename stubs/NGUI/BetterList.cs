// Part of the stand-in for the NGUI plug-in: its list type, read through size.
using System.Collections.Generic;

public class BetterList<T> : List<T>
{
	public int size { get { return Count; } }
}
