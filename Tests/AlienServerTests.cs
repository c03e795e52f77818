/*
 * Round-trips packets and models through Serializator's Serialize and the Deserialize extension,
 * and checks ServerHostProvider's host table. Each round-trip test turns values into bytes and
 * back, then compares several fields at once as tuples. Null is checked in both directions, and an
 * undefined host type is checked against the fallback address.
 */
using AlienServer.Common;
using AlienServer.Common.Events.Spawn;
using AlienServer.Common.Models;
using Assets.SCRIPTS.NETWORK.Packets;
using Xunit;

namespace Tests
{
    /// <summary>
    /// AlienServer.Common: packets through Serializator (protobuf-net), and the server host table.
    /// </summary>
    public class AlienServerTests
    {
        [Fact]
        public void PacketComesBackFromItsBytes()
        {
            // Fractional, negative and distinct values are used, so a field that comes back zeroed
            // or swapped fails the comparison.
            var sent = new ThrowGrenadePacket(7, 3, true, 12, new CustomVector3 { X = 1.5f, Y = -2f, Z = 3f }, new CustomVector3 { X = 0f, Y = 1f, Z = 0f });

            var got = sent.Serialize().Deserialize<ThrowGrenadePacket>();

            // The first four constructor arguments come back as PlayerId, LastEnemyInsightID,
            // JustAnimate and ItemID, in that order.
            Assert.Equal((7, 3, true, 12), (got.PlayerId, got.LastEnemyInsightID, got.JustAnimate, got.ItemID));
            Assert.Equal((1.5f, -2f, 3f), (got.Origin.X, got.Origin.Y, got.Origin.Z));
            Assert.Equal((0f, 1f, 0f), (got.Direction.X, got.Direction.Y, got.Direction.Z));

            // Only one component of each vector is set; the others keep their defaults and go
            // unchecked.
            var holder = new SpawnHolder { SpawnPointId = 4, SpawnPoint = new CustomVector3 { X = 5f }, MoveToHolderId = 9, MoveToHolder = new CustomVector3 { Z = -6f } };
            var gotHolder = holder.Serialize().Deserialize<SpawnHolder>();
            Assert.Equal((4, 5f, 9, -6f), (gotHolder.SpawnPointId, gotHolder.SpawnPoint.X, gotHolder.MoveToHolderId, gotHolder.MoveToHolder.Z));
        }

        [Fact]
        public void PacketsWithOnlyMemberAttributesComeBackToo()
        {
            // The round trip here also covers an array of nested SpawnParameters objects.
            var round = new BattleRoundStartPacket { SpawnInfos = new[] { new SpawnParameters { actorId = 2, spawnPoint = 1, isHuman = true, modelId = 8 } } };
            var stats = new BattleStatsUpdatePacket { Attacker = 1, Target = 2, CooldownInSec = 5 };

            var gotRound = round.Serialize().Deserialize<BattleRoundStartPacket>();
            var gotStats = stats.Serialize().Deserialize<BattleStatsUpdatePacket>();

            Assert.Equal((2, 1, true, 8), (gotRound.SpawnInfos[0].actorId, gotRound.SpawnInfos[0].spawnPoint, gotRound.SpawnInfos[0].isHuman, gotRound.SpawnInfos[0].modelId));
            Assert.Equal((1, 2, 5), (gotStats.Attacker, gotStats.Target, gotStats.CooldownInSec));
        }

        [Fact]
        public void NullStaysNull()
        {
            // A null object gives null bytes, and null bytes give a null object, with no exception
            // either way.
            Assert.Null(Serializator.Serialize(null));
            Assert.Null(((byte[])null).Deserialize<SpawnHolder>());
        }

        /// <summary>
        /// The value 99 names no member, yet it yields the same address as Local, which makes Local
        /// the fallback.
        /// </summary>
        [Theory]
        [InlineData(ServerHostTypes.Local, "localhost:5055")]
        [InlineData(ServerHostTypes.Develop, "dev-server.example:5055")]
        [InlineData(ServerHostTypes.DevelopZZZ, "test-server.example:5055")]
        [InlineData(ServerHostTypes.ZLocal, "203.0.113.10:5055")]
        [InlineData((ServerHostTypes)99, "localhost:5055")]
        public void HostTypeGivesItsAddress(ServerHostTypes hostType, string address)
        {
            Assert.Equal(address, ServerHostProvider.GetServerHostAddressByType(hostType));
        }
    }
}
