/*
 * Achievement asset variant that adds an item type and a required use count.
 */
namespace Achievement
{
    public class ItemTypeUsedCountAchievementMeta : AchievementMeta
    {
        public ItemEnum ItemType;
        public int UseCount;
    }
}
