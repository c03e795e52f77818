/*
 * Achievement repeat kinds: ONCE is 0 and DAILY is 1.
 */
namespace Achievement
{
	public enum AchievementTimeType 
	{
		ONCE = 0,
		DAILY = 1
	}
}
