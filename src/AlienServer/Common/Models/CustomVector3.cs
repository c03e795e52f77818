/*
 * Protobuf-serializable three-float vector, with fields numbered 1 to 3, used for positions and
 * directions in packets.
 */
using AlienServer.Common.Events;
using ProtoBuf;

namespace AlienServer.Common.Models
{
    [ProtoContract]
    public class CustomVector3
    {
        [ProtoMember(1)]
        public float X { get; set; }

        [ProtoMember(2)]
        public float Y { get; set; }

        [ProtoMember(3)]
        public float Z { get; set; }
    }
}
