/*
 * Supplies fixed string keys through static read-only properties, so callers share one spelling of
 * each key instead of repeating literals. Every getter returns a constant and keeps no state.
 */
namespace AlienServer.Common
{
    public class BlockKeys
    {
        /// <summary>
        /// The returned string, not the property name, is the key. For example, CurrentPosition
        /// yields "cnt_pos", so renaming a property is harmless, but editing a literal changes the
        /// key for every caller.
        /// </summary>
        public static string CurrentPosition
        {
            get { return "cnt_pos"; }
        }

        public static string NextPlayerSpawnPointer
        {
            get { return "next_player_spawn_pointer"; }
        }

        public static string PlayerReadyState
        {
            get { return "player_ready"; }
        }

        public static string PlayerMatchStartData
        {
            get { return "player_match_start_data"; }
        }

        public static string Reserved1
        {
            get { return "Reserved1"; }
        }

        public static string Reserved2
        {
            get { return "Reserved2"; }
        }

        public static string Reserved3
        {
            get { return "Reserved3"; }
        }

        public static string Reserved4
        {
            get { return "Reserved4"; }
        }

        public static string Reserved5
        {
            get { return "Reserved5"; }
        }

        public static string CharacterStatePacket
        {
            get { return "Reserved6"; }
        }
    }
}
