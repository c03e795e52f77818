using System.Collections.Generic;

/// <summary>
/// What reaching a player level unlocks: the slots, the extra health and the extra item slots.
/// </summary>
public class ArmoryLevelUnlocksInfo
{
    public List<ArmorySlot> slots;
    public int health;
    public int itemSlotCount;
}
