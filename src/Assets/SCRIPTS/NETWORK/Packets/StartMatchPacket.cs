/*
 * Protobuf packet tagged StartMatchPacket (6) carrying a map name and an int-to-int spawn point
 * dictionary, which protobuf-net writes as repeated key/value entries.
 */
using System.Collections.Generic;
using AlienServer.Common;
using AlienServer.Common.Events;
using ProtoBuf;

namespace Assets.SCRIPTS.NETWORK.Packets
{
    [ProtoContract(SkipConstructor = true)]
    public class StartMatchPacket : ICustomPacket
    {
        public PacketTypes PacketType { get { return PacketTypes.StartMatchPacket; } }

        [ProtoMember(1)]
        public Dictionary<int,int> SpawnPoints { get; set; }

        [ProtoMember(2)]
        public string MapName { get; set; }

        /// <summary>
        /// The parameters come in the order mapName, then spawnPoints, which is the reverse of the
        /// field numbers. Only the ProtoMember numbers affect the wire layout.
        /// </summary>
        public StartMatchPacket(string mapName, Dictionary<int,int> spawnPoints)
        {
            MapName = mapName;
            SpawnPoints = spawnPoints;
        }
    }
}
