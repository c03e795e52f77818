/*
 * Gives each packet class a PacketTypes tag, read through a get-only property that is not
 * serialized.
 */
using AlienServer.Common;
using ProtoBuf;

namespace AlienServer.Common.Events
{
    public interface ICustomPacket
    {
        PacketTypes PacketType { get; }
    }
}
