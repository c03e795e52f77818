/*
 * Extension methods that convert any object to protobuf bytes and back through a MemoryStream. A
 * null input returns null in either direction without reaching the serializer.
 */
using System.IO;
using ProtoBuf;

namespace AlienServer.Common
{
    public static class Serializator
    {
        public static byte[] Serialize(this object o)
        {
            if (o == null)
            {
                return null;
            }

            using (var memoryStream = new MemoryStream())
            {
                Serializer.Serialize(memoryStream, o);

                // ToArray copies all written bytes regardless of the stream position, so the
                // result outlives the disposed stream.
                var result = memoryStream.ToArray();

                return result;
            }
        }

        public static T Deserialize<T>(this byte[] stream) where T : class
        {
            if (stream == null)
            {
                return null;
            }

            using (var memoryStream = new MemoryStream(stream))
            {
                // The bytes carry only field numbers and no type name, so T must be the same
                // contract the sender serialized.
                var result = Serializer.Deserialize<T>(memoryStream);

                return result;
            }
        }
    }
}
