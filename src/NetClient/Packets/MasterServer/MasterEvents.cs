/*
 * Master-server packets, each pairing a fixed type id with static Serialize, SerializeToBytes and
 * Deserialize methods built on SilentOrbit's ProtocolParser. Fields go onto the stream one after
 * another with no field tags, so each Deserialize must read exactly the order and types its
 * Serialize writes; swapping two writes corrupts every later field without any error. Lists travel
 * as a 32-bit count followed by that many elements, and each element is handled by its shared
 * type's own static Serialize or Deserialize. Signed ints are cast to uint on write and back to
 * int on read, which keeps negative values intact under unchecked conversion.
 */
namespace NetClient.Packets.MasterServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using SilentOrbit.ProtocolBuffers;
    using NetClient.SharedTypes;

    // What the master server answers to the client's requests, or pushes to it.

    /// <summary>
    /// The answer to a successful NCConnectToMaster: the id the server knows this client by.
    /// </summary>
    [Serializable]
    public class NSConnectToMaster : BasePacketType
    {
        /// <summary>
        /// GetCustomTypeId returns this constant through the BasePacketType override, so every
        /// instance reports 100 as its kind.
        /// </summary>
        public const int CustomTypeId = 100;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public ulong ClientId { get; set; }

        /// <summary>
        /// The whole body is one unsigned 64-bit value with no tag or length around it.
        /// </summary>
        public static void Serialize(Stream stream, NSConnectToMaster instance)
        {
            ProtocolParser.WriteUInt64(stream, instance.ClientId);
        }

        /// <summary>
        /// Takes object, as every SerializeToBytes here does, so the cast throws
        /// InvalidCastException for any other packet type; ToArray copies the written bytes out
        /// before the using block disposes the stream.
        /// </summary>
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSConnectToMaster)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            // Reads from the start of the buffer; any bytes after the first value are left unread.
            return new NSConnectToMaster { ClientId = ProtocolParser.ReadUInt64(new MemoryStream(buffer)) };
        }
    }

    /// <summary>
    /// Pushed when a queued player's match is made: the game server's "host:port" and the token
    /// that NCJoinGame hands it.
    /// </summary>
    [Serializable]
    public class NSFindGame : BasePacketType
    {
        public const int CustomTypeId = 103;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public string GameServerAddress { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// Two length-prefixed UTF-8 strings, address first; Encoding.UTF8.GetBytes throws
        /// ArgumentNullException if either property is still null, so both must be set before
        /// sending.
        /// </summary>
        public static void Serialize(Stream stream, NSFindGame instance)
        {
            ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.GameServerAddress));
            ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Token));
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSFindGame)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // Object-initializer assignments run top to bottom on the one stream, so the address
            // is read before the token, as Serialize wrote them.
            return new NSFindGame { GameServerAddress = Encoding.UTF8.GetString(ProtocolParser.ReadBytes(ms)), Token = Encoding.UTF8.GetString(ProtocolParser.ReadBytes(ms)) };
        }
    }

    /// <summary>
    /// The answer to NCBuySlot: Result is a WeaponPackEventInfo.ActionType (-1 for an error).
    /// </summary>
    [Serializable]
    public class NSSlotBuyed : BasePacketType
    {
        public const int CustomTypeId = 109;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        /// <summary>
        /// One byte on the wire, so slot ids range from 0 to 255.
        /// </summary>
        public byte NetSlotId { get; set; }

        public int Result { get; set; }

        public static void Serialize(Stream stream, NSSlotBuyed instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.NetSlotId);
            // Result goes out as its uint bit pattern: -1 is written as 4294967295, and the (int)
            // cast in Deserialize turns it back into -1 in an unchecked context.
            ProtocolParser.WriteUInt32(stream, (uint)instance.Result);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSSlotBuyed)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // NetSlotId must be read before Result, because Serialize writes the byte first.
            return new NSSlotBuyed { NetSlotId = ProtocolParser.ReadUInt8(ms), Result = (int)ProtocolParser.ReadUInt32(ms) };
        }
    }

    /// <summary>
    /// The answer to NCRequestFunds: the whole account as the server holds it.
    /// </summary>
    [Serializable]
    public class NSFundsTotal : BasePacketType
    {
        public const int CustomTypeId = 111;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        /// <summary>
        /// Written first as length-prefixed UTF-8; a null Nick makes Serialize throw before
        /// anything else is written.
        /// </summary>
        public string Nick { get; set; }

        public List<AchievementInfo> Achievements { get; set; } = new List<AchievementInfo>();

        public List<CurrencyInfo> Currencies { get; set; } = new List<CurrencyInfo>();

        /// <summary>
        /// A single byte, 0 to 255, placed between Currencies and Items on the wire.
        /// </summary>
        public byte SecondsToEnergyUpdate { get; set; }

        public List<ItemInfo> Items { get; set; } = new List<ItemInfo>();

        public List<ArmorInfo> Armors { get; set; } = new List<ArmorInfo>();

        public List<MercInfo> Mercenaries { get; set; } = new List<MercInfo>();

        public List<WeaponInfo> Weapons { get; set; } = new List<WeaponInfo>();

        public List<SkillInfo> Skills { get; set; } = new List<SkillInfo>();

        /// <summary>
        /// Wire order is Nick, achievements, currencies, the energy byte, items, armors,
        /// mercenaries, weapons, skills, each list as a count then its elements; a new field has to
        /// go into this method and into Deserialize at the same position.
        /// </summary>
        public static void Serialize(Stream stream, NSFundsTotal instance)
        {
            ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Nick));
            // The count precedes the elements so the reader knows how many to take; an empty list
            // writes just a zero.
            ProtocolParser.WriteUInt32(stream, (uint)instance.Achievements.Count);
            foreach (AchievementInfo achievement in instance.Achievements)
                AchievementInfo.Serialize(stream, achievement);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Currencies.Count);
            foreach (CurrencyInfo currency in instance.Currencies)
                CurrencyInfo.Serialize(stream, currency);
            ProtocolParser.WriteUInt8(stream, instance.SecondsToEnergyUpdate);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Items.Count);
            foreach (ItemInfo item in instance.Items)
                ItemInfo.Serialize(stream, item);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Armors.Count);
            foreach (ArmorInfo armor in instance.Armors)
                ArmorInfo.Serialize(stream, armor);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Mercenaries.Count);
            foreach (MercInfo mercenary in instance.Mercenaries)
                MercInfo.Serialize(stream, mercenary);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Weapons.Count);
            foreach (WeaponInfo weapon in instance.Weapons)
                WeaponInfo.Serialize(stream, weapon);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Skills.Count);
            foreach (SkillInfo skill in instance.Skills)
                SkillInfo.Serialize(stream, skill);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSFundsTotal)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // The nick is read in the initializer, so it comes off the stream before any list,
            // matching Serialize.
            NSFundsTotal instance = new NSFundsTotal { Nick = Encoding.UTF8.GetString(ProtocolParser.ReadBytes(ms)) };
            // Each loop counts the prefix down to zero and consumes one element per pass from the
            // shared stream; a count of 3 runs with i = 3, 2, 1, and a count of 0 adds nothing,
            // leaving the preset empty list.
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Achievements.Add(AchievementInfo.Deserialize(ms));
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Currencies.Add(CurrencyInfo.Deserialize(ms));
            // Read here, between the currency and item lists, because that is where Serialize
            // placed it.
            instance.SecondsToEnergyUpdate = ProtocolParser.ReadUInt8(ms);
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Items.Add(ItemInfo.Deserialize(ms));
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Armors.Add(ArmorInfo.Deserialize(ms));
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Mercenaries.Add(MercInfo.Deserialize(ms));
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Weapons.Add(WeaponInfo.Deserialize(ms));
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Skills.Add(SkillInfo.Deserialize(ms));
            return instance;
        }
    }

    [Serializable]
    public class NSSendStats : BasePacketType
    {
        public const int CustomTypeId = 113;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public List<ModeStats> Stats { get; set; } = new List<ModeStats>();

        public static void Serialize(Stream stream, NSSendStats instance)
        {
            // A count and then each ModeStats; with an empty list the body is a single zero.
            ProtocolParser.WriteUInt32(stream, (uint)instance.Stats.Count);
            foreach (ModeStats stats in instance.Stats)
                ModeStats.Serialize(stream, stats);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSSendStats)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            NSSendStats instance = new NSSendStats();
            // Entries are appended in the order read, so the list keeps the order the sender used.
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Stats.Add(ModeStats.Deserialize(ms));
            return instance;
        }
    }

    /// <summary>
    /// The reward of a battle: the answer to NCBattlePvEEnd (Pvp false), or pushed after a PvP
    /// match with its outcome and the player's new rating and its change.
    /// </summary>
    [Serializable]
    public class NSBattleReward : BasePacketType
    {
        public const int CustomTypeId = 117;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public bool Pvp { get; set; }

        public List<CurrencyInfo> Currency { get; set; } = new List<CurrencyInfo>();

        public bool Win { get; set; }

        public int Rating { get; set; }

        /// <summary>
        /// As an int it can hold a negative change, which survives the uint round trip: -15 goes
        /// out as 4294967281 and reads back as -15.
        /// </summary>
        public int RatingDiff { get; set; }

        public static void Serialize(Stream stream, NSBattleReward instance)
        {
            // Pvp leads, then the currency list, then Win, Rating and RatingDiff; Deserialize
            // reads in exactly this sequence.
            ProtocolParser.WriteBool(stream, instance.Pvp);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Currency.Count);
            foreach (CurrencyInfo currency in instance.Currency)
                CurrencyInfo.Serialize(stream, currency);
            ProtocolParser.WriteBool(stream, instance.Win);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Rating);
            ProtocolParser.WriteUInt32(stream, (uint)instance.RatingDiff);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSBattleReward)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // Pvp is the first field, so it is read in the initializer before the currency count.
            NSBattleReward instance = new NSBattleReward { Pvp = ProtocolParser.ReadBool(ms) };
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Currency.Add(CurrencyInfo.Deserialize(ms));
            instance.Win = ProtocolParser.ReadBool(ms);
            instance.Rating = (int)ProtocolParser.ReadUInt32(ms);
            instance.RatingDiff = (int)ProtocolParser.ReadUInt32(ms);
            return instance;
        }
    }

    /// <summary>
    /// Pushed on a level up with the reward it gives.
    /// </summary>
    [Serializable]
    public class NSPlayerLevelUp : BasePacketType
    {
        public const int CustomTypeId = 118;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public List<CurrencyInfo> Currency { get; set; } = new List<CurrencyInfo>();

        public static void Serialize(Stream stream, NSPlayerLevelUp instance)
        {
            // A level up with no reward still serializes, as a lone zero count.
            ProtocolParser.WriteUInt32(stream, (uint)instance.Currency.Count);
            foreach (CurrencyInfo currency in instance.Currency)
                CurrencyInfo.Serialize(stream, currency);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSPlayerLevelUp)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            NSPlayerLevelUp instance = new NSPlayerLevelUp();
            // Each CurrencyInfo.Deserialize call advances the shared stream to the next entry.
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Currency.Add(CurrencyInfo.Deserialize(ms));
            return instance;
        }
    }

    [Serializable]
    public class NSLeaderbord : BasePacketType
    {
        public const int CustomTypeId = 120;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public List<LeaderbordPos> Positions { get; set; } = new List<LeaderbordPos>();

        public static void Serialize(Stream stream, NSLeaderbord instance)
        {
            ProtocolParser.WriteUInt32(stream, (uint)instance.Positions.Count);
            foreach (LeaderbordPos position in instance.Positions)
                LeaderbordPos.Serialize(stream, position);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSLeaderbord)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            NSLeaderbord instance = new NSLeaderbord();
            // Positions are appended in the order they arrive, so the list keeps the sender's
            // ordering.
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Positions.Add(LeaderbordPos.Deserialize(ms));
            return instance;
        }
    }

    /// <summary>
    /// The answer to NCRequestLeagues: seconds left to the weekly reward and the league state.
    /// </summary>
    [Serializable]
    public class NSLeagues : BasePacketType
    {
        public const int CustomTypeId = 122;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        /// <summary>
        /// Unsigned, so it cannot carry a negative value; it is written before the league state.
        /// </summary>
        public uint TicksLeftToWeeklyReward { get; set; }

        public LeagueStat League { get; set; }

        public static void Serialize(Stream stream, NSLeagues instance)
        {
            ProtocolParser.WriteUInt32(stream, instance.TicksLeftToWeeklyReward);
            LeagueStat.Serialize(stream, instance.League);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSLeagues)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // The initializer reads the uint before the LeagueStat, matching the order in
            // Serialize.
            return new NSLeagues { TicksLeftToWeeklyReward = ProtocolParser.ReadUInt32(ms), League = LeagueStat.Deserialize(ms) };
        }
    }

    /// <summary>
    /// Pushed when the server changes the player's currencies.
    /// </summary>
    [Serializable]
    public class NSFundsUpdate : BasePacketType
    {
        public const int CustomTypeId = 124;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public CurrencyUpdate Currency { get; set; }

        public static void Serialize(Stream stream, NSFundsUpdate instance)
        {
            // The body is just the CurrencyUpdate; this packet adds no fields of its own.
            CurrencyUpdate.Serialize(stream, instance.Currency);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSFundsUpdate)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            // The CurrencyUpdate is read from the start of the buffer.
            return new NSFundsUpdate { Currency = CurrencyUpdate.Deserialize(new MemoryStream(buffer)) };
        }
    }

    /// <summary>
    /// Pushed when an achievement's progress changes on the server.
    /// </summary>
    [Serializable]
    public class NSAchievementUpdate : BasePacketType
    {
        /// <summary>
        /// Taken from NetworkOpCode instead of a literal, so this class and
        /// NetworkOpCode.NS_AchievementUpdate cannot drift apart; both are 127.
        /// </summary>
        public const int CustomTypeId = NetworkOpCode.NS_AchievementUpdate;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public AchievementInfo Achievement { get; set; }

        public static void Serialize(Stream stream, NSAchievementUpdate instance)
        {
            // Like NSFundsUpdate, the body is a single nested value with nothing around it.
            AchievementInfo.Serialize(stream, instance.Achievement);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSAchievementUpdate)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            // The AchievementInfo is read from the start of the buffer.
            return new NSAchievementUpdate { Achievement = AchievementInfo.Deserialize(new MemoryStream(buffer)) };
        }
    }
}
