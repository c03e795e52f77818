using System;

namespace AckSystem
{
    /// <summary>
    /// Matches a character's arrival at Point, as told by its move events: the move that leaves
    /// the point, or ends on it, starts there. PlayerOnly leaves out every other character.
    /// </summary>
    [Serializable]
    public class WayPointEnterFilter
    {
        public WayPoint Point;
        public bool PlayerOnly = true;

        public bool IsValid(GameEvents.CharacterActionInfo info)
        {
            var move = info.Data as GameEvents.CharacterActionInfo.MovementInfoDataType;
            return move != null && Point != null && move.MoveFrom == Point
                && (!PlayerOnly || info.Character == CharacterManager.Player);
        }
    }
}
