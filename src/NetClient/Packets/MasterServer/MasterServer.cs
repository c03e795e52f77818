/*
 * Defines the master-server packets, all built to the same pattern: an id constant, a static
 * Serialize that writes fields in a fixed order, a SerializeToBytes wrapper over a MemoryStream,
 * and a Deserialize that reads the fields back in that order. SerializeToBytes takes object and
 * Deserialize returns object, so every class exposes the same signatures. Most fields go through
 * ProtocolParser, but NCProtoVersion uses BinaryWriter and BinaryReader instead. String fields are
 * UTF-8 and must be non-null to serialize. NCRequestFunds carries no data.
 */
namespace NetClient.Packets.MasterServer
{
    using System;
    using System.Text;
    using System.IO;
    using SilentOrbit.ProtocolBuffers;
    
    [Serializable]
    public class NCProtoVersion : BasePacketType
    {
        public const int CustomTypeId = 1;
        
        public NCProtoVersion()
        {
        }
        
        public override int GetCustomTypeId()
        {
            // Returns the literal 1, which equals CustomTypeId. Both must change together to keep
            // the id consistent.
            return 1;
        }
        
        public ulong Version
        {
            get;
            set;
        }
        
        public static void Serialize(System.IO.Stream stream, NetClient.Packets.MasterServer.NCProtoVersion instance)
        {
            // BinaryWriter writes the ulong as a fixed 8 bytes, little-endian, not as a
            // ProtocolParser varint. This layout must match the BinaryReader in Deserialize. For
            // example, Version 1 becomes 01 followed by seven 00 bytes.
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(instance.Version);
        }
        
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, ((NetClient.Packets.MasterServer.NCProtoVersion)(instance)));
                return ms.ToArray();
            }
        }
        
        public static object Deserialize(byte[] buffer)
        {
            // Reads exactly 8 bytes. A shorter buffer makes ReadUInt64 throw EndOfStreamException,
            // and any extra bytes are ignored.
            return new NCProtoVersion() { Version = new BinaryReader(new MemoryStream(buffer)).ReadUInt64() };
        }
    }
    
    [Serializable]
    public class NCFindGame : BasePacketType
    {
        public const int CustomTypeId = 102;
        
        public NCFindGame()
        {
        }
        
        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }
        
        public bool QueueMe
        {
            get;
            set;
        }
        
        public int GameMode
        {
            get;
            set;
        }
        
        public static void Serialize(System.IO.Stream stream, NetClient.Packets.MasterServer.NCFindGame instance)
        {
            // Fields go out positionally: the flag first, then the mode.
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.QueueMe);
            // The int is reinterpreted as uint without a range check. For example, GameMode -1 is
            // written as 4294967295, and the unchecked cast in Deserialize turns it back into -1.
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, ((uint)(instance.GameMode)));
        }
        
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, ((NetClient.Packets.MasterServer.NCFindGame)(instance)));
                return ms.ToArray();
            }
        }
        
        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // The reads mirror Serialize's order, bool then uint32, and the cast back to int
            // restores any negative mode.
            return new NCFindGame() { QueueMe = ProtocolParser.ReadBool(ms), GameMode = (int)ProtocolParser.ReadUInt32(ms) };
        }
    }
    
    [Serializable]
    public class NCConnectToMaster : BasePacketType
    {
        public const int CustomTypeId = 104;
        
        public NCConnectToMaster()
        {
        }
        
        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }
        
        public string Login
        {
            get;
            set;
        }
        
        public string Hash
        {
            get;
            set;
        }
        
        public string Nick
        {
            get;
            set;
        }
        
        public static void Serialize(System.IO.Stream stream, NetClient.Packets.MasterServer.NCConnectToMaster instance)
        {
            // Each string is checked just before it is written. If Hash or Nick is null, the
            // fields before it are already on the stream when the exception is thrown.
            // SerializeToBytes discards that partial output along with its MemoryStream.
            if ((instance.Login == null))
            {
                throw new System.ArgumentNullException("Login", "Required by proto specification.");
            }
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Login));
            if ((instance.Hash == null))
            {
                throw new System.ArgumentNullException("Hash", "Required by proto specification.");
            }
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Hash));
            if ((instance.Nick == null))
            {
                throw new System.ArgumentNullException("Nick", "Required by proto specification.");
            }
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Nick));
        }
        
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, ((NetClient.Packets.MasterServer.NCConnectToMaster)(instance)));
                return ms.ToArray();
            }
        }
        
        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // Object initializers evaluate in source order, so Login, Hash and Nick are read in
            // the order Serialize wrote them. Each ReadBytes call consumes only its own field,
            // which is what lets three strings share one stream.
            return new NCConnectToMaster() { Login = Encoding.UTF8.GetString(ProtocolParser.ReadBytes(ms)), Hash = Encoding.UTF8.GetString(ProtocolParser.ReadBytes(ms)), Nick = Encoding.UTF8.GetString(ProtocolParser.ReadBytes(ms)) };
        }
    }
    
    [Serializable]
    public class NCChangeNick : BasePacketType
    {
        public const int CustomTypeId = 105;
        
        public NCChangeNick()
        {
        }
        
        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }
        
        public string NewNick
        {
            get;
            set;
        }
        
        public static void Serialize(System.IO.Stream stream, NetClient.Packets.MasterServer.NCChangeNick instance)
        {
            if ((instance.NewNick == null))
            {
                throw new System.ArgumentNullException("NewNick", "Required by proto specification.");
            }
            // An empty NewNick is allowed and encodes as a zero-length byte field. Only null is
            // rejected.
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.NewNick));
        }
        
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, ((NetClient.Packets.MasterServer.NCChangeNick)(instance)));
                return ms.ToArray();
            }
        }
        
        public static object Deserialize(byte[] buffer)
        {
            // Only the first byte field is read, and any trailing bytes are ignored.
            return new NCChangeNick() { NewNick = Encoding.UTF8.GetString(ProtocolParser.ReadBytes(new MemoryStream(buffer))) };
        }
    }
    
    [Serializable]
    public class NCEquipWeapons : BasePacketType
    {
        public const int CustomTypeId = 106;
        
        public NCEquipWeapons()
        {
        }
        
        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }
        
        public byte PrimaryWeaponSlotId
        {
            get;
            set;
        }
        
        public byte SecondaryWeaponSlotId
        {
            get;
            set;
        }
        
        public static void Serialize(System.IO.Stream stream, NetClient.Packets.MasterServer.NCEquipWeapons instance)
        {
            // Each slot id is a single byte, so values are limited to 0–255 by the property type.
            // Primary is always written before secondary.
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt8(stream, instance.PrimaryWeaponSlotId);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt8(stream, instance.SecondaryWeaponSlotId);
        }
        
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, ((NetClient.Packets.MasterServer.NCEquipWeapons)(instance)));
                return ms.ToArray();
            }
        }
        
        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // Reads the two bytes back in the same order: primary, then secondary.
            return new NCEquipWeapons() { PrimaryWeaponSlotId = ProtocolParser.ReadUInt8(ms), SecondaryWeaponSlotId = ProtocolParser.ReadUInt8(ms) };
        }
    }
    
    [Serializable]
    public class NCBuySlot : BasePacketType
    {
        public const int CustomTypeId = 107;
        
        public NCBuySlot()
        {
        }
        
        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }
        
        public byte NetSlotId
        {
            get;
            set;
        }
        
        public byte PriceType
        {
            get;
            set;
        }
        
        public static void Serialize(System.IO.Stream stream, NetClient.Packets.MasterServer.NCBuySlot instance)
        {
            // Same layout as NCEquipWeapons, two one-byte fields in declaration order, so the two
            // packets differ on the wire only by their type id.
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt8(stream, instance.NetSlotId);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt8(stream, instance.PriceType);
        }
        
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, ((NetClient.Packets.MasterServer.NCBuySlot)(instance)));
                return ms.ToArray();
            }
        }
        
        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            return new NCBuySlot() { NetSlotId = ProtocolParser.ReadUInt8(ms), PriceType = ProtocolParser.ReadUInt8(ms) };
        }
    }
    
    [Serializable]
    public class NCBuyTransaction : BasePacketType
    {
        public const int CustomTypeId = 108;
        
        public NCBuyTransaction()
        {
        }
        
        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }
        
        public string StoreProductName
        {
            get;
            set;
        }
        
        public string Reciept
        {
            get;
            set;
        }
        
        public static void Serialize(System.IO.Stream stream, NetClient.Packets.MasterServer.NCBuyTransaction instance)
        {
            if ((instance.StoreProductName == null))
            {
                throw new System.ArgumentNullException("StoreProductName", "Required by proto specification.");
            }
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.StoreProductName));
            if ((instance.Reciept == null))
            {
                throw new System.ArgumentNullException("Reciept", "Required by proto specification.");
            }
            // The receipt string is written as-is after the product name. Its content is not
            // checked here beyond being non-null.
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Reciept));
        }
        
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, ((NetClient.Packets.MasterServer.NCBuyTransaction)(instance)));
                return ms.ToArray();
            }
        }
        
        public static object Deserialize(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream(buffer);
            // Product name first, then receipt, matching Serialize. Swapping the two reads would
            // silently exchange the fields, because both are plain strings.
            return new NCBuyTransaction() { StoreProductName = Encoding.UTF8.GetString(ProtocolParser.ReadBytes(ms)), Reciept = Encoding.UTF8.GetString(ProtocolParser.ReadBytes(ms)) };
        }
    }
    
    [Serializable]
    public class NCRequestFunds : BasePacketType
    {
        public const int CustomTypeId = 110;
        
        public NCRequestFunds()
        {
        }
        
        public override int GetCustomTypeId()
        {
            return CustomTypeId;
        }
        
        public static void Serialize(System.IO.Stream stream, NetClient.Packets.MasterServer.NCRequestFunds instance)
        {
            // No payload, so the packet's meaning comes entirely from its type id, 110.
            return;
        }
        
        public static byte[] SerializeToBytes(object instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, ((NetClient.Packets.MasterServer.NCRequestFunds)(instance)));
                return ms.ToArray();
            }
        }
        
        public static object Deserialize(byte[] buffer)
        {
            // The buffer is not read at all, so any input gives a new empty packet.
            return new NCRequestFunds();
        }
    }
}
