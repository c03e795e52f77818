/// <summary>
/// Basic extension methods for ItemEnum 
/// </summary>
public static class ItemEnumExtension
{
    /// <summary>
    /// Bit set on an ItemEnum value to mark the PvP variant of the base item.
    /// </summary>
    public const int PVP_FLAG = 0x100;
    
    /// <summary>
    /// remove PvP flag if it is
    /// </summary>
    /// <param name="res"></param>
    /// <returns></returns>
    public static ItemEnum BaseType(this ItemEnum res)
    {
        // Clears only the PvP bit; other bits are kept.
        return res & ~((ItemEnum) PVP_FLAG);
    }

    /// <summary>
    /// Is the type item valid for the game mode?
    /// For example resource for network game has flag PvP set and is not a base type resource
    /// </summary>
    /// <param name="res"></param>
    /// <param name="isNetwork">is network game?</param>
    /// <returns></returns>
    public static bool IsValidFor(this ItemEnum res, bool isNetwork)
    {
        // Network games accept only flagged values and offline games only unflagged ones.
        var isPvPRes = ((res & (ItemEnum) PVP_FLAG) != 0);
        return isNetwork ? isPvPRes : !isPvPRes;
    }

    /// <summary>
    /// Is the enum value has PvP flag set?
    /// </summary>
    /// <param name="res"></param>
    /// <returns></returns>
    public static bool IsPvP(this ItemEnum res)
    {
        return ((res & (ItemEnum) PVP_FLAG) != 0);
    }

    /// <summary>
    /// Convert base type to PvP if it is network game
    /// </summary>
    /// <param name="res"></param>
    /// <returns></returns>
    public static ItemEnum ConsiderNetwork(this ItemEnum res)
    {
        // Adds the flag only while MainController.IsNetworkGame is true; flagged input stays
        // flagged.
        return MainController.IsNetworkGame ? (res | (ItemEnum) PVP_FLAG) : res;
    }

    /// <summary>
    /// Strips the flag from lhs only, so rhs must be an unflagged base value to match.
    /// </summary>
    public static bool IsEqualBase(this ItemEnum lhs, ItemEnum rhs)
    {
        return (lhs & ~((ItemEnum) PVP_FLAG)) == rhs;
    }
}
