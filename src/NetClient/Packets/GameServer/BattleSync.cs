/*
 * Sync packets come in pairs: an NC class the local player sends and an NS class that wraps that
 * same record behind a one-byte battle player id. Each NS Serialize writes the id and then calls
 * the NC Serialize on the same stream. Each NS Deserialize reads the id and hands the rest of the
 * stream to the NC Deserialize(Stream) overload, so the NC layout is the NS layout without its
 * leading id. Integers go through the SilentOrbit ProtocolParser, vectors go as three floats
 * through BinaryWriter and BinaryReader, and every field has to be read in the order it was
 * written.
 */
namespace NetClient.Packets.GameServer
{
    using System;
    using System.IO;
    using SilentOrbit.ProtocolBuffers;
    using UnityEngine;

    // What the local player's monitors send to the game server every few tenths of a second, and
    // what the server relays to the other players (NC n comes back as NS n+1) with the sender's
    // battle id. GenerationP is one counter shared by all of them, so a receiver drops stale ones.

    [Serializable]
    public class NCSlideMoveControl : BasePacketType
    {
        public const int CustomTypeId = 2;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        /// <summary>
        /// GenerationP comes first in every NC layout here, ahead of the packet's own fields.
        /// </summary>
        public uint GenerationP { get; set; }

        /// <summary>
        /// The controller state travels as one byte, so its value must fit 0 to 255.
        /// </summary>
        public byte ControllerState { get; set; }

        public static void Serialize(Stream stream, NCSlideMoveControl instance)
        {
            ProtocolParser.WriteUInt32(stream, instance.GenerationP);
            // The state byte goes after the 32-bit generation, the same order Deserialize reads
            // them in.
            ProtocolParser.WriteUInt8(stream, instance.ControllerState);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NCSlideMoveControl)instance);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// This Stream overload lets NSSlideMoveControl decode the nested record from its own
        /// stream, right after the battle id.
        /// </summary>
        public static NCSlideMoveControl Deserialize(Stream stream)
        {
            return new NCSlideMoveControl { GenerationP = ProtocolParser.ReadUInt32(stream), ControllerState = ProtocolParser.ReadUInt8(stream) };
        }

        /// <summary>
        /// The byte[] overload wraps the buffer in a fresh stream at position 0 and returns the
        /// packet as object.
        /// </summary>
        public static object Deserialize(byte[] buffer)
        {
            return Deserialize(new MemoryStream(buffer));
        }
    }

    [Serializable]
    public class NSSlideMoveControl : BasePacketType
    {
        public const int CustomTypeId = 3;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public byte BattlePlayerId { get; set; }

        public NCSlideMoveControl SyncData { get; set; }

        public static void Serialize(Stream stream, NSSlideMoveControl instance)
        {
            // The battle id is written first, and the NC record follows it unchanged.
            ProtocolParser.WriteUInt8(stream, instance.BattlePlayerId);
            NCSlideMoveControl.Serialize(stream, instance.SyncData);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSSlideMoveControl)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // Initializer order matters here: the id is read before NCSlideMoveControl.Deserialize
            // takes the rest of the stream.
            return new NSSlideMoveControl { BattlePlayerId = ProtocolParser.ReadUInt8(ms), SyncData = NCSlideMoveControl.Deserialize(ms) };
        }
    }

    /// <summary>
    /// PathHostID is the NetworkIdentity id of the slide path's way point (0 in free movement),
    /// PathIndex the position on that path, RAWPosition the world position as three floats.
    /// </summary>
    [Serializable]
    public class NCSlideMoveSyncPos : BasePacketType
    {
        public const int CustomTypeId = 4;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public uint GenerationP { get; set; }

        /// <summary>
        /// The uint casts keep negative ids and indexes: a PathIndex of -1 goes out as 4294967295
        /// and comes back as -1.
        /// </summary>
        public int PathHostID { get; set; }

        public int PathIndex { get; set; }

        public Vector3 RAWPosition { get; set; }

        public static void Serialize(Stream stream, NCSlideMoveSyncPos instance)
        {
            ProtocolParser.WriteUInt32(stream, instance.GenerationP);
            ProtocolParser.WriteUInt32(stream, (uint)instance.PathHostID);
            ProtocolParser.WriteUInt32(stream, (uint)instance.PathIndex);
            // Floats go out as 4 bytes little-endian each, like NCProtoVersion's BinaryWriter.
            BinaryWriter bw = new BinaryWriter(stream);
            // The coordinates are written as x, y, z, the order the reader uses when it rebuilds
            // the Vector3.
            bw.Write(instance.RAWPosition.x);
            bw.Write(instance.RAWPosition.y);
            bw.Write(instance.RAWPosition.z);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NCSlideMoveSyncPos)instance);
                return ms.ToArray();
            }
        }

        public static NCSlideMoveSyncPos Deserialize(Stream stream)
        {
            // The three integers are read first, so the BinaryReader made next starts at the first
            // float.
            NCSlideMoveSyncPos instance = new NCSlideMoveSyncPos { GenerationP = ProtocolParser.ReadUInt32(stream), PathHostID = (int)ProtocolParser.ReadUInt32(stream), PathIndex = (int)ProtocolParser.ReadUInt32(stream) };
            BinaryReader br = new BinaryReader(stream);
            // C# evaluates arguments left to right, so the three ReadSingle calls return x, y and
            // z in the order Serialize wrote them.
            instance.RAWPosition = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            return instance;
        }

        public static object Deserialize(byte[] buffer)
        {
            return Deserialize(new MemoryStream(buffer));
        }
    }

    [Serializable]
    public class NSSlideMoveSyncPos : BasePacketType
    {
        public const int CustomTypeId = 5;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public byte BattlePlayerId { get; set; }

        public NCSlideMoveSyncPos SyncData { get; set; }

        public static void Serialize(Stream stream, NSSlideMoveSyncPos instance)
        {
            // As in every NS class here, the battle id goes ahead of the nested record.
            ProtocolParser.WriteUInt8(stream, instance.BattlePlayerId);
            NCSlideMoveSyncPos.Serialize(stream, instance.SyncData);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSSlideMoveSyncPos)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // The id is read first, and the NC overload then reads the generation, the path fields
            // and the position from the same stream.
            return new NSSlideMoveSyncPos { BattlePlayerId = ProtocolParser.ReadUInt8(ms), SyncData = NCSlideMoveSyncPos.Deserialize(ms) };
        }
    }

    /// <summary>
    /// CharacterState is the CharacterStateEnum value, LookAt the aim point as three floats.
    /// </summary>
    [Serializable]
    public class NCPlayerLookAt : BasePacketType
    {
        public const int CustomTypeId = 6;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public uint GenerationP { get; set; }

        /// <summary>
        /// CharacterState travels as one byte, so the CharacterStateEnum values it carries must
        /// stay within 0 to 255.
        /// </summary>
        public byte CharacterState { get; set; }

        public Vector3 LookAt { get; set; }

        public static void Serialize(Stream stream, NCPlayerLookAt instance)
        {
            ProtocolParser.WriteUInt32(stream, instance.GenerationP);
            ProtocolParser.WriteUInt8(stream, instance.CharacterState);
            // The writer is left undisposed, since disposing a BinaryWriter also closes the stream
            // it wraps, and that stream belongs to the caller.
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(instance.LookAt.x);
            bw.Write(instance.LookAt.y);
            bw.Write(instance.LookAt.z);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NCPlayerLookAt)instance);
                return ms.ToArray();
            }
        }

        public static NCPlayerLookAt Deserialize(Stream stream)
        {
            // The generation and the state byte are read before the BinaryReader is made, so the
            // reader starts at the first float of LookAt.
            NCPlayerLookAt instance = new NCPlayerLookAt { GenerationP = ProtocolParser.ReadUInt32(stream), CharacterState = ProtocolParser.ReadUInt8(stream) };
            BinaryReader br = new BinaryReader(stream);
            // Arguments are evaluated left to right, so the floats fill x, y and z in the order
            // they were written.
            instance.LookAt = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            return instance;
        }

        public static object Deserialize(byte[] buffer)
        {
            return Deserialize(new MemoryStream(buffer));
        }
    }

    [Serializable]
    public class NSPlayerLookAt : BasePacketType
    {
        /// <summary>
        /// The type id comes from NetworkOpCode, unlike the bare literals used by the other NS
        /// classes in this file.
        /// </summary>
        public const int CustomTypeId = NetworkOpCode.NS_PlayerLookAt;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public byte BattlePlayerId { get; set; }

        public NCPlayerLookAt Info { get; set; }

        public static void Serialize(Stream stream, NSPlayerLookAt instance)
        {
            // The battle id comes first, then the look record written by NCPlayerLookAt.
            ProtocolParser.WriteUInt8(stream, instance.BattlePlayerId);
            NCPlayerLookAt.Serialize(stream, instance.Info);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSPlayerLookAt)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // The id is read first, and then the nested look record takes the rest of the stream.
            return new NSPlayerLookAt { BattlePlayerId = ProtocolParser.ReadUInt8(ms), Info = NCPlayerLookAt.Deserialize(ms) };
        }
    }

    /// <summary>
    /// The ammo left in the clip, the clip's index, the ammo count of the last reload and of the
    /// last weapon switch, and the NetSlotId of the weapon in hand.
    /// </summary>
    [Serializable]
    public class NCPlayerWeapon : BasePacketType
    {
        public const int CustomTypeId = 8;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public uint GenerationP { get; set; }

        /// <summary>
        /// The four counters go through uint casts, so negative values survive: -1 is written as
        /// 4294967295 and read back as -1.
        /// </summary>
        public int BulletCount { get; set; }

        public int ClipIndex { get; set; }

        public int ReloadPoint { get; set; }

        public int WeaponSwitchPoint { get; set; }

        public byte WeaponNetId { get; set; }

        public static void Serialize(Stream stream, NCPlayerWeapon instance)
        {
            ProtocolParser.WriteUInt32(stream, instance.GenerationP);
            ProtocolParser.WriteUInt32(stream, (uint)instance.BulletCount);
            ProtocolParser.WriteUInt32(stream, (uint)instance.ClipIndex);
            ProtocolParser.WriteUInt32(stream, (uint)instance.ReloadPoint);
            ProtocolParser.WriteUInt32(stream, (uint)instance.WeaponSwitchPoint);
            // The weapon id byte goes last, after the generation and the four counters.
            ProtocolParser.WriteUInt8(stream, instance.WeaponNetId);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NCPlayerWeapon)instance);
                return ms.ToArray();
            }
        }

        public static NCPlayerWeapon Deserialize(Stream stream)
        {
            // Object initializer assignments run top to bottom, which makes the read order the
            // same as the write order in Serialize.
            return new NCPlayerWeapon
            {
                GenerationP = ProtocolParser.ReadUInt32(stream),
                BulletCount = (int)ProtocolParser.ReadUInt32(stream),
                ClipIndex = (int)ProtocolParser.ReadUInt32(stream),
                ReloadPoint = (int)ProtocolParser.ReadUInt32(stream),
                WeaponSwitchPoint = (int)ProtocolParser.ReadUInt32(stream),
                WeaponNetId = ProtocolParser.ReadUInt8(stream)
            };
        }

        public static object Deserialize(byte[] buffer)
        {
            // A fresh stream over the buffer lets the Stream overload read from position 0.
            return Deserialize(new MemoryStream(buffer));
        }
    }

    [Serializable]
    public class NSPlayerWeapon : BasePacketType
    {
        public const int CustomTypeId = NetworkOpCode.NS_PlayerWeapon;

        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }

        public byte BattlePlayerId { get; set; }

        public NCPlayerWeapon Info { get; set; }

        public static void Serialize(Stream stream, NSPlayerWeapon instance)
        {
            // The battle id is written ahead of the weapon record, as in the other NS wrappers.
            ProtocolParser.WriteUInt8(stream, instance.BattlePlayerId);
            NCPlayerWeapon.Serialize(stream, instance.Info);
        }

        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, (NSPlayerWeapon)instance);
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // The id is read first, and the nested weapon record then takes the rest of the stream
            // in its own field order.
            return new NSPlayerWeapon { BattlePlayerId = ProtocolParser.ReadUInt8(ms), Info = NCPlayerWeapon.Deserialize(ms) };
        }
    }
}
