// Stand-in for the SilentOrbit ProtocolBuffers runtime: the ProtocolParser readers and writers the packets use.
using System.IO;

namespace SilentOrbit.ProtocolBuffers
{
    /// <summary>
    /// Varints (7 bits a byte, low group first, high bit set on every byte but the last), bool as a
    /// varint 0 or 1, bytes as a varint length and the bytes, and one raw byte for the 8-bit values.
    /// Readers throw at the end of the stream.
    /// </summary>
    public static class ProtocolParser
    {
        public static void WriteUInt64(Stream stream, ulong val)
        {
            while (val > 0x7F)
            {
                stream.WriteByte((byte)(val | 0x80));
                val >>= 7;
            }
            stream.WriteByte((byte)val);
        }

        public static ulong ReadUInt64(Stream stream)
        {
            ulong val = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                int b = ReadRawByte(stream);
                val |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                    return val;
            }
            throw new InvalidDataException("Varint too long");
        }

        public static void WriteUInt32(Stream stream, uint val)
        {
            WriteUInt64(stream, val);
        }

        public static uint ReadUInt32(Stream stream)
        {
            return (uint)ReadUInt64(stream);
        }

        public static void WriteBool(Stream stream, bool val)
        {
            stream.WriteByte(val ? (byte)1 : (byte)0);
        }

        public static bool ReadBool(Stream stream)
        {
            switch (ReadUInt64(stream))
            {
                case 0: return false;
                case 1: return true;
                default: throw new InvalidDataException("Invalid boolean value");
            }
        }

        public static void WriteBytes(Stream stream, byte[] val)
        {
            WriteUInt32(stream, (uint)val.Length);
            stream.Write(val, 0, val.Length);
        }

        public static byte[] ReadBytes(Stream stream)
        {
            byte[] val = new byte[ReadUInt32(stream)];
            stream.ReadExactly(val, 0, val.Length);
            return val;
        }

        public static void WriteUInt8(Stream stream, byte val)
        {
            stream.WriteByte(val);
        }

        public static byte ReadUInt8(Stream stream)
        {
            return (byte)ReadRawByte(stream);
        }

        public static void WriteInt8(Stream stream, sbyte val)
        {
            stream.WriteByte((byte)val);
        }

        public static sbyte ReadInt8(Stream stream)
        {
            return (sbyte)ReadRawByte(stream);
        }

        static int ReadRawByte(Stream stream)
        {
            int b = stream.ReadByte();
            if (b < 0)
                throw new EndOfStreamException("Stream ended too early");
            return b;
        }
    }
}
