/*
 * Defines the per-slot records and the achievement progress the client exchanges, each with a
 * static Serialize and Deserialize pair over a stream. Each record writes its fields back to back:
 * the NetSlotId first as a single byte, then int values through uint casts, and flags as bools.
 * Nothing marks field boundaries, so the reader depends on the same order and types.
 * AchievementInfo alone keys itself with a full 32-bit id rather than a one-byte slot id.
 */
namespace NetClient.SharedTypes
{
    using System.IO;
    using SilentOrbit.ProtocolBuffers;

    // The account state the master server keeps for each shop slot, by the slot's NetSlotId.

    public class ItemInfo
    {
        /// <summary>
        /// One byte, so slot ids range from 0 to 255.
        /// </summary>
        public byte NetSlotId { get; set; }
        public int Count { get; set; }

        public static void Serialize(Stream stream, ItemInfo instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.NetSlotId);
            // Count keeps its sign through the uint cast here and the int cast on reading, in the
            // default unchecked context.
            ProtocolParser.WriteUInt32(stream, (uint)instance.Count);
        }

        public static ItemInfo Deserialize(Stream stream)
        {
            return new ItemInfo { NetSlotId = ProtocolParser.ReadUInt8(stream), Count = (int)ProtocolParser.ReadUInt32(stream) };
        }
    }

    public class ArmorInfo
    {
        public byte NetSlotId { get; set; }
        public int EnhanceLevel { get; set; }

        public static void Serialize(Stream stream, ArmorInfo instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.NetSlotId);
            ProtocolParser.WriteUInt32(stream, (uint)instance.EnhanceLevel);
        }

        public static ArmorInfo Deserialize(Stream stream)
        {
            return new ArmorInfo { NetSlotId = ProtocolParser.ReadUInt8(stream), EnhanceLevel = (int)ProtocolParser.ReadUInt32(stream) };
        }
    }

    public class MercInfo
    {
        public byte NetSlotId { get; set; }
        public int Experience { get; set; }
        /// <summary>
        /// Written after Experience as a bool, so the record is a byte, a 32-bit value and a flag,
        /// in that order.
        /// </summary>
        public bool Equipped { get; set; }

        public static void Serialize(Stream stream, MercInfo instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.NetSlotId);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Experience);
            ProtocolParser.WriteBool(stream, instance.Equipped);
        }

        public static MercInfo Deserialize(Stream stream)
        {
            return new MercInfo { NetSlotId = ProtocolParser.ReadUInt8(stream), Experience = (int)ProtocolParser.ReadUInt32(stream), Equipped = ProtocolParser.ReadBool(stream) };
        }
    }

    public class WeaponInfo
    {
        public byte NetSlotId { get; set; }
        public int EnhanceLevel { get; set; }
        public int BlueprintLevel { get; set; }

        public static void Serialize(Stream stream, WeaponInfo instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.NetSlotId);
            ProtocolParser.WriteUInt32(stream, (uint)instance.EnhanceLevel);
            // EnhanceLevel and BlueprintLevel share one encoding, so swapping their order on
            // either side alone would not fail but would quietly exchange the two levels.
            ProtocolParser.WriteUInt32(stream, (uint)instance.BlueprintLevel);
        }

        public static WeaponInfo Deserialize(Stream stream)
        {
            return new WeaponInfo { NetSlotId = ProtocolParser.ReadUInt8(stream), EnhanceLevel = (int)ProtocolParser.ReadUInt32(stream), BlueprintLevel = (int)ProtocolParser.ReadUInt32(stream) };
        }
    }

    public class SkillInfo
    {
        public byte NetSlotId { get; set; }
        public int Level { get; set; }

        public static void Serialize(Stream stream, SkillInfo instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.NetSlotId);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Level);
        }

        public static SkillInfo Deserialize(Stream stream)
        {
            return new SkillInfo { NetSlotId = ProtocolParser.ReadUInt8(stream), Level = (int)ProtocolParser.ReadUInt32(stream) };
        }
    }

    /// <summary>
    /// The progress of one achievement, by the NetAchId of its meta: Counter events counted so
    /// far, CanClaim once complete, Claimed once its reward is taken.
    /// </summary>
    public class AchievementInfo
    {
        /// <summary>
        /// Unlike the slot records, the id is written as a full UInt32, so ids above 255 fit.
        /// </summary>
        public int AchievementId { get; set; }
        public int Counter { get; set; }
        public bool CanClaim { get; set; }
        public bool Claimed { get; set; }

        public static void Serialize(Stream stream, AchievementInfo instance)
        {
            ProtocolParser.WriteUInt32(stream, (uint)instance.AchievementId);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Counter);
            // CanClaim precedes Claimed; both are plain flags, and Deserialize reads them in the
            // same order.
            ProtocolParser.WriteBool(stream, instance.CanClaim);
            ProtocolParser.WriteBool(stream, instance.Claimed);
        }

        public static AchievementInfo Deserialize(Stream stream)
        {
            return new AchievementInfo { AchievementId = (int)ProtocolParser.ReadUInt32(stream), Counter = (int)ProtocolParser.ReadUInt32(stream), CanClaim = ProtocolParser.ReadBool(stream), Claimed = ProtocolParser.ReadBool(stream) };
        }
    }
}
