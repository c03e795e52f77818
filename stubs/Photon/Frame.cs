// Stand-in for the Photon client library: the frame that carries one message between a peer and the server stand-in.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// One message on the socket: a 4-byte little-endian length, then kind, code, return code,
    /// message (the application name for Init, the debug message for Response) and the parameters,
    /// each a key byte and a value. Values are null, byte, bool, int, string, or a registered custom
    /// type carried as its code and the bytes of its SerializeMethod.
    /// </summary>
    public class Frame
    {
        public const byte Init = 0, Operation = 1, Response = 2, Event = 3;

        public byte Kind;
        public byte Code;
        public short ReturnCode;
        public string Message;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        private static readonly ConcurrentDictionary<Type, (byte code, SerializeMethod serialize)> s_Writers = new ConcurrentDictionary<Type, (byte, SerializeMethod)>();
        private static readonly ConcurrentDictionary<byte, DeserializeMethod> s_Readers = new ConcurrentDictionary<byte, DeserializeMethod>();

        public static void RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod deserializeMethod)
        {
            s_Writers[customType] = (code, serializeMethod);
            s_Readers[code] = deserializeMethod;
        }

        public void Write(Stream stream)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(0);
            w.Write(Kind);
            w.Write(Code);
            w.Write(ReturnCode);
            WriteValue(w, Message);
            w.Write((byte)Parameters.Count);
            foreach (KeyValuePair<byte, object> pair in Parameters)
            {
                w.Write(pair.Key);
                WriteValue(w, pair.Value);
            }
            BinaryPrimitives.WriteInt32LittleEndian(body.GetBuffer(), (int)body.Length - 4);
            stream.Write(body.GetBuffer(), 0, (int)body.Length);
            stream.Flush();
        }

        /// <summary>
        /// Returns null when the stream ends before a frame starts.
        /// </summary>
        public static Frame Read(Stream stream)
        {
            byte[] body = ReadBytes(stream);
            return body == null ? null : FromBytes(body);
        }

        /// <summary>
        /// The body of the next frame, or null at the end of the stream; FromBytes turns it into a
        /// frame, so that a reading thread can leave the custom types to the thread that uses them.
        /// </summary>
        public static byte[] ReadBytes(Stream stream)
        {
            byte[] head = new byte[4];
            if (stream.ReadAtLeast(head, 4, false) < 4)
                return null;
            byte[] body = new byte[BinaryPrimitives.ReadInt32LittleEndian(head)];
            stream.ReadExactly(body);
            return body;
        }

        public static Frame FromBytes(byte[] body)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(body));
            Frame frame = new Frame { Kind = r.ReadByte(), Code = r.ReadByte(), ReturnCode = r.ReadInt16() };
            frame.Message = (string)ReadValue(r);
            for (int count = r.ReadByte(); count > 0; count--)
            {
                byte key = r.ReadByte();
                frame.Parameters[key] = ReadValue(r);
            }
            return frame;
        }

        private static void WriteValue(BinaryWriter w, object value)
        {
            switch (value)
            {
                case null: w.Write((byte)'*'); break;
                case byte b: w.Write((byte)'b'); w.Write(b); break;
                case bool o: w.Write((byte)'o'); w.Write(o); break;
                case int i: w.Write((byte)'i'); w.Write(i); break;
                case string s: w.Write((byte)'s'); w.Write(s); break;
                default:
                    (byte code, SerializeMethod serialize) custom;
                    if (!s_Writers.TryGetValue(value.GetType(), out custom) || custom.serialize == null)
                        throw new ArgumentException("No serializer registered for " + value.GetType());
                    byte[] data = custom.serialize(value);
                    w.Write((byte)'c');
                    w.Write(custom.code);
                    w.Write(data.Length);
                    w.Write(data);
                    break;
            }
        }

        private static object ReadValue(BinaryReader r)
        {
            switch ((char)r.ReadByte())
            {
                case '*': return null;
                case 'b': return r.ReadByte();
                case 'o': return r.ReadBoolean();
                case 'i': return r.ReadInt32();
                case 's': return r.ReadString();
                case 'c':
                    byte code = r.ReadByte();
                    byte[] data = r.ReadBytes(r.ReadInt32());
                    DeserializeMethod deserialize;
                    if (!s_Readers.TryGetValue(code, out deserialize) || deserialize == null)
                        throw new InvalidDataException("No deserializer registered for custom type " + code);
                    return deserialize(data);
                default: throw new InvalidDataException("Unknown value type in frame");
            }
        }
    }
}
