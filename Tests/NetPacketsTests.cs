/*
 * Sends each packet from a fixed list through a Photon frame and compares what it serializes to
 * before and after. The listener's Init runs before any frame is written, so the packet types are
 * registered as the game registers them. Packets supplies the filled-in instances. Each one is
 * written as parameter 1 of an event frame, read back from the rewound stream, and checked for its
 * exact type and identical bytes. A packet whose type name starts with NS must also have a handler
 * for its custom type id in a fresh NetHandlerDictionary, unless it is listed in replies.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using NetClient.Core;
using NetClient.Handlers;
using NetClient.Packets;
using NetClient.Packets.GameServer;
using NetClient.Packets.MasterServer;
using NetClient.SharedTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NetClient: every packet, registered by the master listener as the game registers
    /// them, goes through a Photon frame and comes back with the same fields.
    /// </summary>
    public class NetPacketsTests
    {
        [Fact]
        public void PacketsComeBackThroughTheGameRegistration()
        {
            // Only Init is used, with a null argument, and it must come before the first
            // Frame.Write below.
            new NetworkMasterListener(null).Init();
            // Only queried: GetHandler returning null means no handler is mapped to that custom
            // type id.
            var handlers = new NetHandlerDictionary();
            // Answers read by the caller's callback rather than by a handler.
            var replies = new[] { typeof(NSConnectToMaster), typeof(NSFindGame), typeof(NSSlotBuyed), typeof(NSFundsTotal) };

            foreach (BasePacketType sent in Packets())
            {
                var stream = new MemoryStream();
                new Frame { Kind = Frame.Event, Parameters = { [1] = sent } }.Write(stream);
                // Frame.Read starts at the stream's position, which after the write sits at the
                // end of the bytes, so it is set back to 0 first.
                stream.Position = 0;
                // Key 1 is the key the frame was written with; the cast throws if the object read
                // back is not a packet.
                var got = (BasePacketType)Frame.Read(stream).Parameters[1];

                // IsType demands the exact type, so a base or derived type read back fails here.
                Assert.IsType(sent.GetType(), got);
                // A field lost or read out of order would change the bytes written again.
                Assert.Equal(Bytes(sent), Bytes(got));
                // NSConnectToMaster, NSFindGame, NSSlotBuyed and NSFundsTotal are exempt; every
                // other NS packet must resolve to a handler.
                if (got.GetType().Name.StartsWith("NS") && !replies.Contains(got.GetType()))
                    Assert.True(handlers.GetHandler(got.GetCustomTypeId()) != null, got.GetType().Name + " has no handler");
            }
        }

        private static byte[] Bytes(object packet)
        {
            // SerializeToBytes is found on the runtime type and invoked as a static method, with a
            // null target and the packet as its only argument.
            return (byte[])packet.GetType().GetMethod("SerializeToBytes").Invoke(null, new[] { packet });
        }

        /// <summary>
        /// Fields are given distinct non-default values, so a dropped or swapped field changes the
        /// bytes written again.
        /// </summary>
        private static IEnumerable<BasePacketType> Packets()
        {
            // ClientId 1L << 40 needs more than 32 bits, and ItemsUsed puts a list inside a list;
            // the same stats are used again in two packets below.
            var stats = new BattleStats { PlayerStats = { new BattlePlayerStats { ClientId = 1L << 40, Frags = 3, Deaths = 4, Headshots = 5, ItemsUsed = { new BattlePlayerItemUsed { ItemId = 6, Count = 300 } } } } };
            // Reused alone in NSBattleSpawnPlayer and inside NSBattleRoundStart's SpawnInfo.
            var spawn = new PlayerSpawnInfo { PlayerId = 7, BattlePlayerId = 8, SpawnId = 9, IsHuman = true };
            // A negative count and 70000, which is above 65535, check sign and width;
            // NSFundsTotal, NSBattleReward and NSPlayerLevelUp share this list.
            var currency = new List<CurrencyInfo> { new CurrencyInfo { CurrencyType = 2, Count = -5 }, new CurrencyInfo { CurrencyType = 3, Count = 70000 } };
            // Fractional and negative components, so a swapped or rounded axis changes the bytes.
            var lookAt = new NCPlayerLookAt { GenerationP = 11, CharacterState = 2, LookAt = new Vector3(1.5f, -2.25f, 3f) };
            // WeaponSwitchPoint -1 checks a negative value among positives.
            var weapon = new NCPlayerWeapon { GenerationP = 12, BulletCount = 13, ClipIndex = 14, ReloadPoint = 15, WeaponSwitchPoint = -1, WeaponNetId = 16 };
            var control = new NCSlideMoveControl { GenerationP = 17, ControllerState = 2 };
            // PathIndex -3 and a fractional, negative RAWPosition check sign and float handling
            // together.
            var syncPos = new NCSlideMoveSyncPos { GenerationP = 18, PathHostID = 19, PathIndex = -3, RAWPosition = new Vector3(-4f, 5.5f, 6.25f) };
            // CanClaim true beside Claimed false, so swapping the two flags shows in the bytes.
            var achievement = new AchievementInfo { AchievementId = 21, Counter = 22, CanClaim = true, Claimed = false };
            // control, syncPos, lookAt and weapon appear both alone and as SyncData or Info inside
            // their NS wrappers. 1UL << 63 sets the top bit of a ulong, and mission ids 258, 259
            // and 513 exceed one byte. The two NSBattleFinished entries differ by WinnerTeam 1
            // against null, with empty stats.
            return new BasePacketType[]
            {
                new NCProtoVersion { Version = ProtoInfo.Version },
                new NCConnectToMaster { Login = "login", Hash = "hash", Nick = "Ник" },
                new NSConnectToMaster { ClientId = 1UL << 63 },
                new NCFindGame { QueueMe = true, GameMode = 1 },
                new NSFindGame { GameServerAddress = "localhost:5056", Token = "token" },
                new NCChangeNick { NewNick = "nick" },
                new NCEquipWeapons { PrimaryWeaponSlotId = 1, SecondaryWeaponSlotId = 2 },
                new NCBuySlot { NetSlotId = 3, PriceType = 4 },
                new NSSlotBuyed { NetSlotId = 3, Result = -1 },
                new NCBuyTransaction { StoreProductName = "product", Reciept = "receipt" },
                new NCRequestFunds(),
                new NSFundsTotal
                {
                    Nick = "nick", Achievements = { achievement }, Currencies = currency, SecondsToEnergyUpdate = 30,
                    Items = { new ItemInfo { NetSlotId = 1, Count = 2 } }, Armors = { new ArmorInfo { NetSlotId = 3, EnhanceLevel = 4 } },
                    Mercenaries = { new MercInfo { NetSlotId = 5, Experience = 6, Equipped = true } },
                    Weapons = { new WeaponInfo { NetSlotId = 7, EnhanceLevel = 8, BlueprintLevel = 9 } }, Skills = { new SkillInfo { NetSlotId = 10, Level = 11 } }
                },
                new NCRequestStats(),
                new NSSendStats { Stats = { new ModeStats { ModeId = 1, Rank = 2, Kill = 3, Death = 4, Win = 5, Lose = 6, Shot = 7, Hit = 8, ItemsUsed = 9, TotalReward = 10, MaxLevel = 11, HeadShot = 12 } } },
                new NCSendAdminCommandLine { CommandLine = "fundsreset" },
                new NCBattlePvEBegin { MissionId = 258 },
                new NCBattlePvEEnd
                {
                    MissionId = 259,
                    Descriptor = new BattlePvEResultDescriptor { Dificulty = 1, GameMode = 2, IsWinSuggested = true, IsPlayerAlive = false, Objectives = { true, false, true } },
                    Stats = new BattlePvEStats { EnemyKills = 20, HeadShots = 4, MissionTimeInSec = 300, ItemsUsed = { new BattlePlayerItemUsed { ItemId = 2, Count = 3 } } }
                },
                new NSBattleReward { Pvp = true, Currency = currency, Win = true, Rating = 1520, RatingDiff = -12 },
                new NSPlayerLevelUp { Currency = currency },
                new NCRequestLeaderbord { ModeId = -2 },
                new NSLeaderbord { Positions = { new LeaderbordPos { Rank = 1, Nick = "first", Win = 2, Lose = 3 }, new LeaderbordPos { Rank = 2, Nick = "second", Win = 4, Lose = 5 } } },
                new NCRequestLeagues(),
                new NSLeagues { TicksLeftToWeeklyReward = 604000, League = new LeagueStat { Rating = 1500, PreRating = 1400, CanClaim = true } },
                new NCRequestClaimWeeklyReward { ModeId = 1 },
                new NSFundsUpdate { Currency = new CurrencyUpdate { List = { new CurrencyUpdateElement { Operation = CurrencyUpdateElement.OpType.Delta, CurrencyType = 1, Count = -7 } } } },
                new NCRequestAchievementUpdate { AchievementId = 21, CounterDelta = -1 },
                new NCRequestAchievementClaim { AchievementId = 21 },
                new NSAchievementUpdate { Achievement = achievement },
                new NCJoinGame { ClientId = 1UL << 63, Token = "token" },
                new NSBattleStart { MissionId = 513, Players = { new BattlePlayerInfo { Id = 7, Nick = "seven", Team = 1, PrimaryWeaponId = 2, SecondaryWeaponId = 3, MaxArmor = 50, MaxHealth = 100 } } },
                new NCBattleLoaded(),
                new NSBattleRoundStart { RespawnTime = 5, StartDelay = 3, SpawnInfo = { spawn }, RoundNumber = 1, FragLimitPerTeam = 10, Duration = 300.5f },
                control,
                new NSSlideMoveControl { BattlePlayerId = 8, SyncData = control },
                syncPos,
                new NSSlideMoveSyncPos { BattlePlayerId = 8, SyncData = syncPos },
                lookAt,
                new NSPlayerLookAt { BattlePlayerId = 8, Info = lookAt },
                weapon,
                new NSPlayerWeapon { BattlePlayerId = 8, Info = weapon },
                new NCDamageEvent { TargetBattlePlayerId = 8, Damage = 25, BodyPart = 1, NetSlotId = 2 },
                new NSHealthStatus { BattlePlayerId = 8, HealthLeft = 75 },
                new NSPlayerKilled { AttackerClientId = 7, KilledClientId = 1UL << 63, SlotId = 2, BodyPart = 1 },
                new NCItemUse { SlotId = 4 },
                new NSItemUse { BattlePlayerId = 8, SlotId = 4 },
                new NSBattleStats { Stats = stats },
                new NSBattleSpawnPlayer { SpawnInfo = spawn },
                new NSBattleFinished { Result = new BattleResult { WinnerTeam = 1, Stats = stats } },
                new NSBattleFinished { Result = new BattleResult { WinnerTeam = null, Stats = new BattleStats() } },
            };
        }
    }
}
