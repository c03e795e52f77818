/*
 * Answers per-animation questions about a TraverseAnimation value: whether it needs physics,
 * whether it plays and holds, whether to face the target, and which animator state name plays it.
 * Callers use these extension methods instead of switching on the enum themselves.
 */
using UnityEngine;

public static class TraverseAnimationExtension
{
	/// <summary>
	/// Only JumpHard reports that it needs physics; every other value returns false.
	/// </summary>
	public static bool NeedPhysic(this TraverseAnimation res)
	{
		switch (res)
		{
			case TraverseAnimation.JumpHard:
				return true;
		}
		return false;
	}

	/// <summary>
	/// True only for the two win-taunt values.
	/// </summary>
	public static bool PlayAndHold(this TraverseAnimation res)
	{
		switch (res)
		{
			case TraverseAnimation.WinTauntStart:
			case TraverseAnimation.WinTauntEnd:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Returns true for every value.
	/// </summary>
	public static bool NeedFaceTo(this TraverseAnimation res)
	{
		return true;
	}

	public static string ToAnimationName(this TraverseAnimation res)
	{
		switch (res)
		{
			case TraverseAnimation.JumpForward: return "JumpForward";
			case TraverseAnimation.JumpForward2: return "JumpForward2";
			case TraverseAnimation.JumpHard: return "JumpHard";
			case TraverseAnimation.RollForward: return "RollForward";
			case TraverseAnimation.FlipForward: return "FlipForward";
			case TraverseAnimation.SlideForward: return "SlideForward";
			case TraverseAnimation.Kick: return "Kick";
			case TraverseAnimation.WinTauntStart: return "Win_Taunt";
			case TraverseAnimation.WinTauntEnd: return "Win_Taunt2";
		}

		// Values without a case, such as None, map to an empty string.
		return string.Empty;
	}
}
