/*
 * Packet classes the game server sends to a battle's players, each pairing a type id with a fixed
 * field layout. Serialize writes the fields in a set order with the SilentOrbit ProtocolParser,
 * and Deserialize must read them back in exactly that order, because nothing in the bytes names a
 * field. SerializeToBytes and Deserialize(byte[]) take and return object, and the cast inside
 * throws InvalidCastException when handed another packet class. Lists and nested records use the
 * shared types' own Serialize and Deserialize on the same stream, so their bytes sit inline with
 * the packet's own fields.
 */
namespace NetClient.Packets.GameServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using SilentOrbit.ProtocolBuffers;
    using NetClient.SharedTypes;

    // What the game server pushes to the players of a battle.

    [Serializable]
    public class NSHealthStatus : BasePacketType
    {
        /// <summary>
        /// GetCustomTypeId returns this constant, so each class keeps its type id in one place;
        /// some classes use a NetworkOpCode constant and others a bare literal.
        /// </summary>
        public const int CustomTypeId = NetworkOpCode.NS_HealthStatus;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public byte BattlePlayerId { get; set; }

        public int HealthLeft { get; set; }

        public static void Serialize(Stream stream, NSHealthStatus instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.BattlePlayerId);
            // Health goes through a uint cast and back, which keeps the sign: -5 is written as
            // 4294967291 and read back as -5.
            ProtocolParser.WriteUInt32(stream, (uint)instance.HealthLeft);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSHealthStatus)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // Object initializer members run in the order written, so BattlePlayerId is read
            // before HealthLeft, just as Serialize wrote them.
            return new NSHealthStatus { BattlePlayerId = ProtocolParser.ReadUInt8(ms), HealthLeft = (int)ProtocolParser.ReadUInt32(ms) };
        }
    }

    /// <summary>
    /// Who killed whom (by client id), with the attacker's weapon or item NetSlotId and the body
    /// part hit (1 is the head).
    /// </summary>
    [Serializable]
    public class NSPlayerKilled : BasePacketType
    {
        public const int CustomTypeId = 12;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        /// <summary>
        /// Client ids are 64-bit here, unlike the one-byte battle player ids that the other packets
        /// carry.
        /// </summary>
        public ulong AttackerClientId { get; set; }

        public ulong KilledClientId { get; set; }

        public byte SlotId { get; set; }

        public byte BodyPart { get; set; }

        public static void Serialize(Stream stream, NSPlayerKilled instance)
        {
            // The attacker goes first and the victim second; swapping these writes without the
            // same swap in Deserialize would flip who killed whom.
            ProtocolParser.WriteUInt64(stream, instance.AttackerClientId);
            ProtocolParser.WriteUInt64(stream, instance.KilledClientId);
            ProtocolParser.WriteUInt8(stream, instance.SlotId);
            ProtocolParser.WriteUInt8(stream, instance.BodyPart);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSPlayerKilled)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // The four reads follow the write order exactly: two 64-bit ids, then the slot byte,
            // then the body part byte.
            return new NSPlayerKilled { AttackerClientId = ProtocolParser.ReadUInt64(ms), KilledClientId = ProtocolParser.ReadUInt64(ms), SlotId = ProtocolParser.ReadUInt8(ms), BodyPart = ProtocolParser.ReadUInt8(ms) };
        }
    }

    [Serializable]
    public class NSItemUse : BasePacketType
    {
        public const int CustomTypeId = NetworkOpCode.NS_ItemUse;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public byte BattlePlayerId { get; set; }

        public byte SlotId { get; set; }

        /// <summary>
        /// Two bytes in order: the player's battle id, then the slot of the item used.
        /// </summary>
        public static void Serialize(Stream stream, NSItemUse instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.BattlePlayerId);
            ProtocolParser.WriteUInt8(stream, instance.SlotId);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSItemUse)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // The battle id is read before the slot, which matches the write order in Serialize.
            return new NSItemUse { BattlePlayerId = ProtocolParser.ReadUInt8(ms), SlotId = ProtocolParser.ReadUInt8(ms) };
        }
    }

    /// <summary>
    /// The answer to NCJoinGame once the match is made: the map's mission id and every player.
    /// </summary>
    [Serializable]
    public class NSBattleStart : BasePacketType
    {
        public const int CustomTypeId = 16;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public int MissionId { get; set; }

        /// <summary>
        /// Players starts as an empty list, so Deserialize can add to it directly and a newly built
        /// packet serializes with a count of 0.
        /// </summary>
        public List<BattlePlayerInfo> Players { get; set; } = new List<BattlePlayerInfo>();

        public static void Serialize(Stream stream, NSBattleStart instance)
        {
            ProtocolParser.WriteUInt32(stream, (uint)instance.MissionId);
            // The count goes first so the reader knows how many BattlePlayerInfo records follow;
            // for 3 players it writes 3 and then three records back to back.
            ProtocolParser.WriteUInt32(stream, (uint)instance.Players.Count);
            foreach (BattlePlayerInfo player in instance.Players)
                BattlePlayerInfo.Serialize(stream, player);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSBattleStart)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            NSBattleStart instance = new NSBattleStart { MissionId = (int)ProtocolParser.ReadUInt32(ms) };
            // The loop counts down from the received count: 0 leaves Players empty, and 2 reads
            // two records one after another from the same stream.
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.Players.Add(BattlePlayerInfo.Deserialize(ms));
            return instance;
        }
    }

    /// <summary>
    /// Sent when every player has loaded the map: seconds to the start and to each respawn, where
    /// everyone spawns, the round's number, the frags a team needs and the round's length in
    /// seconds.
    /// </summary>
    [Serializable]
    public class NSBattleRoundStart : BasePacketType
    {
        public const int CustomTypeId = 18;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        /// <summary>
        /// RespawnTime and RoundNumber go through uint casts on the wire, while StartDelay and
        /// FragLimitPerTeam are unsigned already.
        /// </summary>
        public int RespawnTime { get; set; }

        public uint StartDelay { get; set; }

        public List<PlayerSpawnInfo> SpawnInfo { get; set; } = new List<PlayerSpawnInfo>();

        public int RoundNumber { get; set; }

        public uint FragLimitPerTeam { get; set; }

        public float Duration { get; set; }

        public static void Serialize(Stream stream, NSBattleRoundStart instance)
        {
            ProtocolParser.WriteUInt32(stream, (uint)instance.RespawnTime);
            ProtocolParser.WriteUInt32(stream, instance.StartDelay);
            // The spawn list sits in the middle of the layout, so its count must match the records
            // written, or every field after it is read from the wrong bytes.
            ProtocolParser.WriteUInt32(stream, (uint)instance.SpawnInfo.Count);
            foreach (PlayerSpawnInfo info in instance.SpawnInfo)
                PlayerSpawnInfo.Serialize(stream, info);
            ProtocolParser.WriteUInt32(stream, (uint)instance.RoundNumber);
            ProtocolParser.WriteUInt32(stream, instance.FragLimitPerTeam);
            // Duration, the only float, goes last as 4 little-endian bytes from BinaryWriter; the
            // writer is not disposed, since disposing a BinaryWriter also closes the stream it
            // wraps.
            new BinaryWriter(stream).Write(instance.Duration);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSBattleRoundStart)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            NSBattleRoundStart instance = new NSBattleRoundStart { RespawnTime = (int)ProtocolParser.ReadUInt32(ms), StartDelay = ProtocolParser.ReadUInt32(ms) };
            for (uint i = ProtocolParser.ReadUInt32(ms); i > 0; i--)
                instance.SpawnInfo.Add(PlayerSpawnInfo.Deserialize(ms));
            // These reads resume right after the last spawn record and take the round number and
            // frag limit in their written order.
            instance.RoundNumber = (int)ProtocolParser.ReadUInt32(ms);
            instance.FragLimitPerTeam = ProtocolParser.ReadUInt32(ms);
            // A BinaryReader on the same stream starts at its current position and reads the last
            // 4 bytes as Duration.
            instance.Duration = new BinaryReader(ms).ReadSingle();
            return instance;
        }
    }

    [Serializable]
    public class NSBattleFinished : BasePacketType
    {
        public const int CustomTypeId = NetworkOpCode.NS_BattleFinished;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public BattleResult Result { get; set; }

        public static void Serialize(Stream stream, NSBattleFinished instance)
        {
            // The result record is the whole payload, written by BattleResult's own Serialize.
            BattleResult.Serialize(stream, instance.Result);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSBattleFinished)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            // With one nested field, the whole buffer is handed to BattleResult.Deserialize from
            // position 0.
            return new NSBattleFinished { Result = BattleResult.Deserialize(new MemoryStream(buffer)) };
        }
    }

    [Serializable]
    public class NSBattleStats : BasePacketType
    {
        public const int CustomTypeId = 20;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public BattleStats Stats { get; set; }

        public static void Serialize(Stream stream, NSBattleStats instance)
        {
            // As with NSBattleFinished, the whole payload is one nested record, here the battle
            // stats.
            BattleStats.Serialize(stream, instance.Stats);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSBattleStats)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            // The stats record is read from a fresh stream over the whole buffer.
            return new NSBattleStats { Stats = BattleStats.Deserialize(new MemoryStream(buffer)) };
        }
    }

    /// <summary>
    /// A respawn: the player comes back under a new battle id.
    /// </summary>
    [Serializable]
    public class NSBattleSpawnPlayer : BasePacketType
    {
        public const int CustomTypeId = 21;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public PlayerSpawnInfo SpawnInfo { get; set; }

        public static void Serialize(Stream stream, NSBattleSpawnPlayer instance)
        {
            // The payload is a single PlayerSpawnInfo, the same record NSBattleRoundStart lists
            // once per player, so both packets share one layout for a spawn.
            PlayerSpawnInfo.Serialize(stream, instance.SpawnInfo);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSBattleSpawnPlayer)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            // Reading from a fresh stream at position 0 gives PlayerSpawnInfo.Deserialize the
            // whole buffer.
            return new NSBattleSpawnPlayer { SpawnInfo = PlayerSpawnInfo.Deserialize(new MemoryStream(buffer)) };
        }
    }
}
