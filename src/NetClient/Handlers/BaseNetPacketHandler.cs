/*
 * Base for packet handlers: each subclass declares the op code it serves and processes matching
 * packets.
 */
using NetClient.Core;
using NetClient.Packets;

namespace NetClient.Handlers
{
    public abstract class BaseNetPacketHandler
    {
        public abstract int OpCode { get; }
        public abstract void Handle(NetworkClient network, BasePacketType data);
    }
}
