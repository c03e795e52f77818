/*
 * Moves the player's league standing, leaderboard rows and per-mode PvP totals through a stream as
 * untagged field sequences, using the same ProtocolParser calls as the other shared types. Each
 * Deserialize builds its object with an initializer whose assignments run top to bottom, so the
 * reads happen in the order written and must match the order Serialize emits. LeaderbordPos is the
 * one record of variable length, since its nick travels as a byte block.
 */
namespace NetClient.SharedTypes
{
    using System.IO;
    using SilentOrbit.ProtocolBuffers;

    /// <summary>
    /// The player's rating in the league mode, the rating of the week before, and whether that
    /// week's reward can be claimed.
    /// </summary>
    public class LeagueStat
    {
        public int Rating { get; set; }
        public int PreRating { get; set; }
        public bool CanClaim { get; set; }

        public static void Serialize(Stream stream, LeagueStat instance)
        {
            // Rating and PreRating go through uint casts and back, so a negative rating
            // round-trips unchanged in the default unchecked context.
            ProtocolParser.WriteUInt32(stream, (uint)instance.Rating);
            ProtocolParser.WriteUInt32(stream, (uint)instance.PreRating);
            ProtocolParser.WriteBool(stream, instance.CanClaim);
        }

        public static LeagueStat Deserialize(Stream stream)
        {
            return new LeagueStat { Rating = (int)ProtocolParser.ReadUInt32(stream), PreRating = (int)ProtocolParser.ReadUInt32(stream), CanClaim = ProtocolParser.ReadBool(stream) };
        }
    }

    public class LeaderbordPos
    {
        public int Rank { get; set; }
        public string Nick { get; set; }
        public int Win { get; set; }
        public int Lose { get; set; }

        public static void Serialize(Stream stream, LeaderbordPos instance)
        {
            ProtocolParser.WriteUInt32(stream, (uint)instance.Rank);
            // Nick must not be null, since Encoding.UTF8.GetBytes throws ArgumentNullException on
            // null; the bytes go out through WriteBytes, come back through ReadBytes, and are
            // decoded as UTF-8.
            ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Nick));
            ProtocolParser.WriteUInt32(stream, (uint)instance.Win);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Lose);
        }

        public static LeaderbordPos Deserialize(Stream stream)
        {
            return new LeaderbordPos { Rank = (int)ProtocolParser.ReadUInt32(stream), Nick = System.Text.Encoding.UTF8.GetString(ProtocolParser.ReadBytes(stream)), Win = (int)ProtocolParser.ReadUInt32(stream), Lose = (int)ProtocolParser.ReadUInt32(stream) };
        }
    }

    /// <summary>
    /// The player's totals in one PvP mode (ModeId as in the leagues data, 1 for 2x2).
    /// </summary>
    public class ModeStats
    {
        /// <summary>
        /// A signed byte, written with WriteInt8, so mode ids range from -128 to 127.
        /// </summary>
        public sbyte ModeId { get; set; }
        public int Rank { get; set; }
        public int Kill { get; set; }
        public int Death { get; set; }
        public int Win { get; set; }
        public int Lose { get; set; }
        public int Shot { get; set; }
        public int Hit { get; set; }
        public int ItemsUsed { get; set; }
        public int TotalReward { get; set; }
        public int MaxLevel { get; set; }
        public int HeadShot { get; set; }

        public static void Serialize(Stream stream, ModeStats instance)
        {
            ProtocolParser.WriteInt8(stream, instance.ModeId);
            // The array fixes the write order of the eleven counters; adding or moving one here
            // needs the same change in Deserialize, where they are read in the same listed order.
            foreach (int value in new[] { instance.Rank, instance.Kill, instance.Death, instance.Win, instance.Lose, instance.Shot, instance.Hit, instance.ItemsUsed, instance.TotalReward, instance.MaxLevel, instance.HeadShot })
                ProtocolParser.WriteUInt32(stream, (uint)value);
        }

        public static ModeStats Deserialize(Stream stream)
        {
            return new ModeStats
            {
                ModeId = ProtocolParser.ReadInt8(stream),
                Rank = (int)ProtocolParser.ReadUInt32(stream),
                Kill = (int)ProtocolParser.ReadUInt32(stream),
                Death = (int)ProtocolParser.ReadUInt32(stream),
                Win = (int)ProtocolParser.ReadUInt32(stream),
                Lose = (int)ProtocolParser.ReadUInt32(stream),
                Shot = (int)ProtocolParser.ReadUInt32(stream),
                Hit = (int)ProtocolParser.ReadUInt32(stream),
                ItemsUsed = (int)ProtocolParser.ReadUInt32(stream),
                TotalReward = (int)ProtocolParser.ReadUInt32(stream),
                MaxLevel = (int)ProtocolParser.ReadUInt32(stream),
                HeadShot = (int)ProtocolParser.ReadUInt32(stream)
            };
        }
    }
}
