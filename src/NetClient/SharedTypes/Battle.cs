/*
 * Battle data nested inside packets: per-item and per-player PvP tallies, the battle's outcome,
 * spawn and player entries, and single-player mission results and stats. Each class writes its
 * fields in a fixed order with ProtocolParser, and its static Deserialize reads that order back
 * from the same Stream. Nested types are read by calling one another in sequence with no length
 * around them: item usage inside player stats, player stats inside battle stats, battle stats
 * inside a result. Lists go as a 32-bit count followed by their elements.
 */
namespace NetClient.SharedTypes
{
    using System.Collections.Generic;
    using System.IO;
    using SilentOrbit.ProtocolBuffers;

    /// <summary>
    /// How many of one item (by its slot's NetSlotId) were used in a battle.
    /// </summary>
    public class BattlePlayerItemUsed
    {
        public byte ItemId { get; set; }
        public int Count { get; set; }

        public static void Serialize(Stream stream, BattlePlayerItemUsed instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.ItemId);
            // Count goes out as its uint bit pattern and comes back through an (int) cast, so a
            // negative count round-trips unchanged.
            ProtocolParser.WriteUInt32(stream, (uint)instance.Count);
        }

        public static BattlePlayerItemUsed Deserialize(Stream stream)
        {
            return new BattlePlayerItemUsed { ItemId = ProtocolParser.ReadUInt8(stream), Count = (int)ProtocolParser.ReadUInt32(stream) };
        }
    }

    /// <summary>
    /// One player's tallies, keyed by ClientId, as BattleStats lists them; the item list is written
    /// last, after the three counters.
    /// </summary>
    public class BattlePlayerStats
    {
        public ulong ClientId { get; set; }
        public int Frags { get; set; }
        public int Deaths { get; set; }
        public int Headshots { get; set; }
        public List<BattlePlayerItemUsed> ItemsUsed { get; set; } = new List<BattlePlayerItemUsed>();

        public static void Serialize(Stream stream, BattlePlayerStats instance)
        {
            ProtocolParser.WriteUInt64(stream, instance.ClientId);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Frags);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Deaths);
            ProtocolParser.WriteUInt32(stream, (uint)instance.Headshots);
            ProtocolParser.WriteUInt32(stream, (uint)instance.ItemsUsed.Count);
            foreach (BattlePlayerItemUsed item in instance.ItemsUsed)
                BattlePlayerItemUsed.Serialize(stream, item);
        }

        public static BattlePlayerStats Deserialize(Stream stream)
        {
            // The initializer reads ClientId, Frags, Deaths and Headshots in that order before the
            // loop reads the item count, matching Serialize.
            BattlePlayerStats instance = new BattlePlayerStats { ClientId = ProtocolParser.ReadUInt64(stream), Frags = (int)ProtocolParser.ReadUInt32(stream), Deaths = (int)ProtocolParser.ReadUInt32(stream), Headshots = (int)ProtocolParser.ReadUInt32(stream) };
            // A count of 2 runs with i = 2 and 1 and reads two BattlePlayerItemUsed entries; a
            // count of 0 skips the loop.
            for (uint i = ProtocolParser.ReadUInt32(stream); i > 0; i--)
                instance.ItemsUsed.Add(BattlePlayerItemUsed.Deserialize(stream));
            return instance;
        }
    }

    /// <summary>
    /// The per-player stats of one battle, carried inside BattleResult.
    /// </summary>
    public class BattleStats
    {
        public List<BattlePlayerStats> PlayerStats { get; set; } = new List<BattlePlayerStats>();

        public static void Serialize(Stream stream, BattleStats instance)
        {
            ProtocolParser.WriteUInt32(stream, (uint)instance.PlayerStats.Count);
            foreach (BattlePlayerStats player in instance.PlayerStats)
                BattlePlayerStats.Serialize(stream, player);
        }

        public static BattleStats Deserialize(Stream stream)
        {
            BattleStats instance = new BattleStats();
            // Players are appended in the order read, so the list keeps the sender's ordering.
            for (uint i = ProtocolParser.ReadUInt32(stream); i > 0; i--)
                instance.PlayerStats.Add(BattlePlayerStats.Deserialize(stream));
            return instance;
        }
    }

    /// <summary>
    /// The outcome of a PvP battle: the winning team (none on a draw) and the final stats.
    /// </summary>
    public class BattleResult
    {
        public int? WinnerTeam { get; set; }
        public BattleStats Stats { get; set; }

        public static void Serialize(Stream stream, BattleResult instance)
        {
            // A presence flag, then the team only when there is a winner.
            ProtocolParser.WriteBool(stream, instance.WinnerTeam != null);
            // With WinnerTeam 1 the body starts with true then 1; on a draw it starts with false
            // and goes straight to the stats, which is why Deserialize reads the team only when
            // the flag is true.
            if (instance.WinnerTeam != null)
                ProtocolParser.WriteUInt32(stream, (uint)instance.WinnerTeam.Value);
            // A null Stats makes BattleStats.Serialize throw NullReferenceException when it reads
            // PlayerStats.
            BattleStats.Serialize(stream, instance.Stats);
        }

        public static BattleResult Deserialize(Stream stream)
        {
            BattleResult instance = new BattleResult();
            if (ProtocolParser.ReadBool(stream))
                instance.WinnerTeam = (int)ProtocolParser.ReadUInt32(stream);
            instance.Stats = BattleStats.Deserialize(stream);
            return instance;
        }
    }

    /// <summary>
    /// Where a player (by client id) spawns in a round: its battle id for this life (never 0), the
    /// index of the spawner in the map's MultiplayerSettings, and its side.
    /// </summary>
    public class PlayerSpawnInfo
    {
        public ulong PlayerId { get; set; }
        public byte BattlePlayerId { get; set; }
        public int SpawnId { get; set; }
        public bool IsHuman { get; set; }

        public static void Serialize(Stream stream, PlayerSpawnInfo instance)
        {
            ProtocolParser.WriteUInt64(stream, instance.PlayerId);
            // A single byte, so together with the never-0 rule the battle ids run from 1 to 255.
            ProtocolParser.WriteUInt8(stream, instance.BattlePlayerId);
            ProtocolParser.WriteUInt32(stream, (uint)instance.SpawnId);
            ProtocolParser.WriteBool(stream, instance.IsHuman);
        }

        public static PlayerSpawnInfo Deserialize(Stream stream)
        {
            // The four fields are read in the same order Serialize writes them, since nothing on
            // the wire names them.
            return new PlayerSpawnInfo { PlayerId = ProtocolParser.ReadUInt64(stream), BattlePlayerId = ProtocolParser.ReadUInt8(stream), SpawnId = (int)ProtocolParser.ReadUInt32(stream), IsHuman = ProtocolParser.ReadBool(stream) };
        }
    }

    /// <summary>
    /// One player of a battle as NSBattleStart lists it: client id, nick, team, the NetSlotIds of
    /// the equipped weapons, and the body's maximum armor and health.
    /// </summary>
    public class BattlePlayerInfo
    {
        public ulong Id { get; set; }
        public string Nick { get; set; }
        public int Team { get; set; }
        public byte PrimaryWeaponId { get; set; }
        public byte SecondaryWeaponId { get; set; }
        public int MaxArmor { get; set; }
        public int MaxHealth { get; set; }

        public static void Serialize(Stream stream, BattlePlayerInfo instance)
        {
            ProtocolParser.WriteUInt64(stream, instance.Id);
            // A null Nick makes Encoding.UTF8.GetBytes throw ArgumentNullException, so it must be
            // set before serializing.
            ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Nick));
            ProtocolParser.WriteUInt32(stream, (uint)instance.Team);
            ProtocolParser.WriteUInt8(stream, instance.PrimaryWeaponId);
            ProtocolParser.WriteUInt8(stream, instance.SecondaryWeaponId);
            ProtocolParser.WriteUInt32(stream, (uint)instance.MaxArmor);
            ProtocolParser.WriteUInt32(stream, (uint)instance.MaxHealth);
        }

        public static BattlePlayerInfo Deserialize(Stream stream)
        {
            // Initializer members are evaluated top to bottom, so this list must stay in the same
            // order as Serialize.
            return new BattlePlayerInfo
            {
                Id = ProtocolParser.ReadUInt64(stream),
                Nick = System.Text.Encoding.UTF8.GetString(ProtocolParser.ReadBytes(stream)),
                Team = (int)ProtocolParser.ReadUInt32(stream),
                PrimaryWeaponId = ProtocolParser.ReadUInt8(stream),
                SecondaryWeaponId = ProtocolParser.ReadUInt8(stream),
                MaxArmor = (int)ProtocolParser.ReadUInt32(stream),
                MaxHealth = (int)ProtocolParser.ReadUInt32(stream)
            };
        }
    }

    /// <summary>
    /// How a single-player mission ended: difficulty (level database), game mode, whether the main
    /// task succeeded and the player lived, and each objective's completion.
    /// </summary>
    public class BattlePvEResultDescriptor
    {
        /// <summary>
        /// One byte each for Dificulty and GameMode, so both range from 0 to 255.
        /// </summary>
        public byte Dificulty { get; set; }
        public byte GameMode { get; set; }
        public bool IsWinSuggested { get; set; }
        public bool IsPlayerAlive { get; set; }
        public List<bool> Objectives { get; set; } = new List<bool>();

        public static void Serialize(Stream stream, BattlePvEResultDescriptor instance)
        {
            ProtocolParser.WriteUInt8(stream, instance.Dificulty);
            ProtocolParser.WriteUInt8(stream, instance.GameMode);
            ProtocolParser.WriteBool(stream, instance.IsWinSuggested);
            ProtocolParser.WriteBool(stream, instance.IsPlayerAlive);
            // A count and then one bool per objective in list order, so index i means the same
            // objective on both sides.
            ProtocolParser.WriteUInt32(stream, (uint)instance.Objectives.Count);
            foreach (bool objective in instance.Objectives)
                ProtocolParser.WriteBool(stream, objective);
        }

        public static BattlePvEResultDescriptor Deserialize(Stream stream)
        {
            // The four fixed fields are read before the objective count, matching Serialize.
            BattlePvEResultDescriptor instance = new BattlePvEResultDescriptor { Dificulty = ProtocolParser.ReadUInt8(stream), GameMode = ProtocolParser.ReadUInt8(stream), IsWinSuggested = ProtocolParser.ReadBool(stream), IsPlayerAlive = ProtocolParser.ReadBool(stream) };
            for (uint i = ProtocolParser.ReadUInt32(stream); i > 0; i--)
                instance.Objectives.Add(ProtocolParser.ReadBool(stream));
            return instance;
        }
    }

    /// <summary>
    /// Tallies of a single-player mission: kills, headshots, duration in seconds and the items
    /// used, reusing BattlePlayerItemUsed.
    /// </summary>
    public class BattlePvEStats
    {
        public uint EnemyKills { get; set; }
        public uint HeadShots { get; set; }
        public uint MissionTimeInSec { get; set; }
        public List<BattlePlayerItemUsed> ItemsUsed { get; set; } = new List<BattlePlayerItemUsed>();

        public static void Serialize(Stream stream, BattlePvEStats instance)
        {
            // The counters are already uint and go out without casts; only the list count is cast
            // from int.
            ProtocolParser.WriteUInt32(stream, instance.EnemyKills);
            ProtocolParser.WriteUInt32(stream, instance.HeadShots);
            ProtocolParser.WriteUInt32(stream, instance.MissionTimeInSec);
            ProtocolParser.WriteUInt32(stream, (uint)instance.ItemsUsed.Count);
            foreach (BattlePlayerItemUsed item in instance.ItemsUsed)
                BattlePlayerItemUsed.Serialize(stream, item);
        }

        public static BattlePvEStats Deserialize(Stream stream)
        {
            // The three counters are read in the initializer before the loop reads the item count.
            BattlePvEStats instance = new BattlePvEStats { EnemyKills = ProtocolParser.ReadUInt32(stream), HeadShots = ProtocolParser.ReadUInt32(stream), MissionTimeInSec = ProtocolParser.ReadUInt32(stream) };
            for (uint i = ProtocolParser.ReadUInt32(stream); i > 0; i--)
                instance.ItemsUsed.Add(BattlePlayerItemUsed.Deserialize(stream));
            return instance;
        }
    }
}
