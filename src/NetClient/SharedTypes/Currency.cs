/*
 * Carries currency amounts and currency changes over the network as flat field sequences with no
 * tags or lengths, so each Deserialize must read fields in exactly the order its Serialize writes
 * them. A CurrencyUpdate is a count followed by that many CurrencyUpdateElement records, each
 * being an operation byte, a currency byte and a count.
 */
namespace NetClient.SharedTypes
{
    using System.Collections.Generic;
    using System.IO;
    using SilentOrbit.ProtocolBuffers;

    /// <summary>
    /// An amount of one currency; CurrencyType is the ArmoryPriceType value.
    /// </summary>
    public class CurrencyInfo
    {
        public byte CurrencyType { get; set; }
        public int Count { get; set; }

        public static void Serialize(Stream stream, CurrencyInfo instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.CurrencyType);
            // Count goes out as uint and comes back through an int cast, so in the default
            // unchecked context negative values survive the round trip: -5 is written as
            // 4294967291 and read back as -5.
            ProtocolParser.WriteUInt32(stream, (uint)instance.Count);
        }

        public static CurrencyInfo Deserialize(Stream stream)
        {
            return new CurrencyInfo { CurrencyType = ProtocolParser.ReadUInt8(stream), Count = (int)ProtocolParser.ReadUInt32(stream) };
        }
    }

    /// <summary>
    /// Set overwrites the pocket of CurrencyType with Count, Delta adds Count to it.
    /// </summary>
    public class CurrencyUpdateElement
    {
        /// <summary>
        /// Stored as one byte, with Set as 0 and Delta as 1; Deserialize casts whatever byte it
        /// reads, so other values give an unnamed OpType.
        /// </summary>
        public enum OpType : byte
        {
            Set,
            Delta
        }

        public OpType Operation { get; set; }
        public byte CurrencyType { get; set; }
        public int Count { get; set; }

        public static void Serialize(Stream stream, CurrencyUpdateElement instance)
        {
            ProtocolParser.WriteUInt8(stream, (byte)instance.Operation);
            ProtocolParser.WriteUInt8(stream, instance.CurrencyType);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Count);
        }

        public static CurrencyUpdateElement Deserialize(Stream stream)
        {
            return new CurrencyUpdateElement { Operation = (OpType)ProtocolParser.ReadUInt8(stream), CurrencyType = ProtocolParser.ReadUInt8(stream), Count = (int)ProtocolParser.ReadUInt32(stream) };
        }
    }

    public class CurrencyUpdate
    {
        public List<CurrencyUpdateElement> List { get; set; } = new List<CurrencyUpdateElement>();

        public static void Serialize(Stream stream, CurrencyUpdate instance)
        {
            ProtocolParser.WriteUInt32(stream, (uint)instance.List.Count);
            foreach (CurrencyUpdateElement element in instance.List)
                CurrencyUpdateElement.Serialize(stream, element);
        }

        public static CurrencyUpdate Deserialize(Stream stream)
        {
            CurrencyUpdate instance = new CurrencyUpdate();
            // The count comes first, and the loop reads exactly that many elements; a count of 0
            // leaves List empty.
            for (uint i = ProtocolParser.ReadUInt32(stream); i > 0; i--)
                instance.List.Add(CurrencyUpdateElement.Deserialize(stream));
            return instance;
        }
    }
}
