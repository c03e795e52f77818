/*
 * Achievement states; CLAIMED is 0, ahead of IN_PROGRESS and COMPLETED.
 */
namespace Achievement
{
	public enum AchievementStatusEnum
	{
		IN_PROGRESS = 1,
		COMPLETED = 2,
		CLAIMED = 0,
	}
}
