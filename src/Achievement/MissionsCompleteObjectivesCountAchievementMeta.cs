/*
 * Achievement asset variant that adds a mission count and a completed-objective count.
 */
namespace Achievement
{
    public class MissionsCompleteObjectivesCountAchievementMeta : AchievementMeta
    {
        public int MissionCount;

        public int MissionObjectveCompleted;
    }
}
