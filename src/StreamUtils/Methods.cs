/*
 * Gives the save code fixed-size little-endian encodings of bytes, flags, 16-, 32- and 64-bit
 * integers, floats and length-prefixed strings. Each writer fills a fresh array with
 * BinaryPrimitives and writes it whole. Each reader pulls an exact-size array through Read before
 * decoding it, so a value is read back correctly only by the method matching its writer.
 */
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace StreamUtils
{
	/// <summary>
	/// Little-endian readers and writers of the save file's values, called as extensions or as
	/// static methods. A string is an Int32 byte count (-1 for null) and its UTF-8 bytes. Reading
	/// past the end of the stream throws EndOfStreamException.
	/// </summary>
	public static class Methods
	{
		private static byte[] Read(Stream Stream, int count)
		{
			byte[] bytes = new byte[count];
			// ReadExactly keeps reading until count bytes arrive; a count of 0 returns an empty
			// array.
			Stream.ReadExactly(bytes, 0, count);
			return bytes;
		}

		public static byte ReadUInt8(this Stream Stream) { return Read(Stream, 1)[0]; }
		/// <summary>
		/// Any nonzero byte reads as true, while WriteBool writes only 0 or 1.
		/// </summary>
		public static bool ReadBool(this Stream Stream) { return ReadUInt8(Stream) != 0; }
		public static ushort ReadUInt16(this Stream Stream) { return BinaryPrimitives.ReadUInt16LittleEndian(Read(Stream, 2)); }
		public static int ReadInt32(this Stream Stream) { return BinaryPrimitives.ReadInt32LittleEndian(Read(Stream, 4)); }
		public static long ReadInt64(this Stream Stream) { return BinaryPrimitives.ReadInt64LittleEndian(Read(Stream, 8)); }
		public static float ReadFloat(this Stream Stream) { return BinaryPrimitives.ReadSingleLittleEndian(Read(Stream, 4)); }

		public static string ReadUTF8String(this Stream Stream)
		{
			int length = ReadInt32(Stream);
			// A length of 0 gives an empty string and a negative length gives null; the length
			// counts UTF-8 bytes, not characters.
			return length < 0 ? null : Encoding.UTF8.GetString(Read(Stream, length));
		}

		public static void WriteUInt8(this Stream Stream, byte value) { Stream.WriteByte(value); }
		public static void WriteBool(this Stream Stream, bool value) { Stream.WriteByte(value ? (byte)1 : (byte)0); }

		public static void WriteUInt16(this Stream Stream, ushort value)
		{
			byte[] bytes = new byte[2];
			// Writes the low byte first: 0x1234 becomes the bytes 34 12.
			BinaryPrimitives.WriteUInt16LittleEndian(bytes, value);
			Stream.Write(bytes, 0, 2);
		}

		public static void WriteInt32(this Stream Stream, int value)
		{
			byte[] bytes = new byte[4];
			BinaryPrimitives.WriteInt32LittleEndian(bytes, value);
			Stream.Write(bytes, 0, 4);
		}

		public static void WriteInt64(this Stream Stream, long value)
		{
			byte[] bytes = new byte[8];
			BinaryPrimitives.WriteInt64LittleEndian(bytes, value);
			Stream.Write(bytes, 0, 8);
		}

		public static void WriteFloat(this Stream Stream, float value)
		{
			byte[] bytes = new byte[4];
			BinaryPrimitives.WriteSingleLittleEndian(bytes, value);
			Stream.Write(bytes, 0, 4);
		}

		public static void WriteUTF8String(this Stream Stream, string value)
		{
			if (value == null)
			{
				WriteInt32(Stream, -1);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			// The prefix is the byte count: "hé" is 2 characters but 3 UTF-8 bytes, so 03 00 00 00
			// is written before them.
			WriteInt32(Stream, bytes.Length);
			Stream.Write(bytes, 0, bytes.Length);
		}
	}
}
