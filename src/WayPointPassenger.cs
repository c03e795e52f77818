/*
 * Inspector data for a passenger, a name and an idle animation; the extension's ToAnimationName
 * returns an empty string for every value.
 */
using UnityEngine;

public class WayPointPassenger : MonoBehaviour
{
	public string Name;
	public CustomIdleAnimation IdleAnimation;
}

public static class CustomIdleAnimationExtension
{
	public static string ToAnimationName(this CustomIdleAnimation res)
	{
		return string.Empty;
	}
}
