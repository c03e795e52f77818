// Stand-in for the game's game server (and the master's match-making): the PvP queue, and the matches it
// makes, relayed between their players, with health, kills, respawns and the result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NetClient.Core;
using NetClient.Packets;
using NetClient.Packets.GameServer;
using NetClient.Packets.MasterServer;
using NetClient.SharedTypes;
using UnityEngine;

namespace Server
{
    /// <summary>
    /// One player of a match: team 0 plays the humans, team 1 the aliens; the battle id changes with
    /// each life.
    /// </summary>
    public class Fighter
    {
        public Match Match;
        public Account Account;
        public Session Session;
        public int Team, SpawnId, Health, MaxHealth;
        public byte BattlePlayerId;
        public bool Loaded, Alive;
        public BattlePlayerStats Stats;
    }

    public class Match
    {
        public string Token;
        public List<Fighter> Fighters = new List<Fighter>();
        public byte LastBattlePlayerId;
        public bool Started, Finished;
    }

    public static class Battle
    {
        private const int PlayersPerMatch = 2;
        private const uint StartDelay = 3;
        private const int RespawnTime = 5;
        private const uint FragLimitPerTeam = 10;
        private const float Duration = 300;
        private const int RatingStep = 25;

        private static readonly List<Session> s_Queue = new List<Session>();
        private static readonly Dictionary<string, Match> s_Matches = new Dictionary<string, Match>();
        private static int s_PvpMission;

        /// <summary>
        /// The map is the first level of the first multiplayer campaign.
        /// </summary>
        public static void Load()
        {
            s_PvpMission = (int)Master.Levels.GetMissionIdByLevelObject(Master.Levels.GetCampaignObjects(CampaignObject.CampaignTypeEnum.Multiplayer)[0].LevelObjects[0]);
        }

        /// <summary>
        /// Answers the request first, then, once enough players are queued, pushes each of them the
        /// game server's address and the match's token. The battle's PvP energy is taken then.
        /// </summary>
        public static void FindGame(Session session, byte request, NCFindGame find)
        {
            s_Queue.RemoveAll(x => x.Account == session.Account);
            if (find.QueueMe && session.Account.Funds[(int)ArmoryPriceType.ENERGY_PVP] < StaticData.EnergyOnPvpBattle)
            {
                session.Reply(request, Error.NotEnoughCurrency);
                return;
            }
            if (find.QueueMe)
                s_Queue.Add(session);
            session.Reply(request, Error.Ok);
            if (s_Queue.Count < PlayersPerMatch)
                return;
            Match match = new Match { Token = Guid.NewGuid().ToString("N") };
            for (int i = 0; i < PlayersPerMatch; i++)
            {
                Account account = s_Queue[i].Account;
                Master.SpendEnergy(account, ArmoryPriceType.ENERGY_PVP, StaticData.EnergyOnPvpBattle);
                match.Fighters.Add(new Fighter { Match = match, Account = account, Team = i % 2, SpawnId = i, MaxHealth = MaxHealth(account), Stats = new BattlePlayerStats { ClientId = account.ClientId } });
                s_Queue[i].Push(new NSFindGame { GameServerAddress = Program.Address, Token = match.Token });
            }
            s_Queue.RemoveRange(0, PlayersPerMatch);
            s_Matches[match.Token] = match;
            Console.WriteLine("Match: " + string.Join(" - ", match.Fighters.Select(x => x.Account.Nick)));
        }

        public static void Handle(Session session, byte request, object packet)
        {
            Fighter fighter = session.Fighter;
            if (packet is NCJoinGame join)
            {
                Join(session, request, join);
                return;
            }
            if (fighter == null || fighter.Match.Finished)
            {
                session.Reply(request, Error.OperationDenied);
                return;
            }
            switch (packet)
            {
                case NCBattleLoaded _:
                    fighter.Loaded = true;
                    if (!fighter.Match.Started && fighter.Match.Fighters.All(x => x.Loaded))
                        StartRound(fighter.Match);
                    break;
                case NCSlideMoveControl control:
                    Relay(fighter, new NSSlideMoveControl { BattlePlayerId = fighter.BattlePlayerId, SyncData = control });
                    break;
                case NCSlideMoveSyncPos position:
                    Relay(fighter, new NSSlideMoveSyncPos { BattlePlayerId = fighter.BattlePlayerId, SyncData = position });
                    break;
                case NCPlayerLookAt look:
                    Relay(fighter, new NSPlayerLookAt { BattlePlayerId = fighter.BattlePlayerId, Info = look });
                    break;
                case NCPlayerWeapon weapon:
                    Relay(fighter, new NSPlayerWeapon { BattlePlayerId = fighter.BattlePlayerId, Info = weapon });
                    break;
                case NCItemUse item:
                    BattlePlayerItemUsed used = fighter.Stats.ItemsUsed.Find(x => x.ItemId == item.SlotId);
                    if (used == null)
                        fighter.Stats.ItemsUsed.Add(used = new BattlePlayerItemUsed { ItemId = item.SlotId });
                    used.Count++;
                    Relay(fighter, new NSItemUse { BattlePlayerId = fighter.BattlePlayerId, SlotId = item.SlotId });
                    break;
                case NCDamageEvent damage:
                    Damage(fighter, damage);
                    break;
                default:
                    session.Reply(request, Error.OperationInvalid);
                    break;
            }
        }

        public static void Leave(Session session)
        {
            s_Queue.Remove(session);
            Fighter fighter = session.Fighter;
            if (fighter == null || fighter.Session != session)
                return;
            fighter.Session = null;
            if (fighter.Match.Fighters.All(x => x.Session == null))
            {
                fighter.Match.Finished = true;
                s_Matches.Remove(fighter.Match.Token);
            }
        }

        /// <summary>
        /// The player's health as the client counts it: by level, plus what the player's armor adds.
        /// The server keeps no armor, so none is given.
        /// </summary>
        private static int MaxHealth(Account account)
        {
            int health = (int)Math.Truncate(400f * Mathf.Pow(1.075f, Master.ExpTable.GetLevel(account.Funds[(int)ArmoryPriceType.EXPERIENCE])));
            foreach (ShopArmorTemplate armor in Master.Shop.ArmorSlots.Where(x => x.ArmorOwner == StatsOwnerType.PLAYER))
                health += (int)Math.Truncate(armor.EnhanceSettings.AbsoluteHealthValue * Mathf.Pow(1 + armor.EnhanceSettings.HealthCoeffPerLevel, Master.Level(account.Armors, armor)));
            return health;
        }

        private static void Join(Session session, byte request, NCJoinGame join)
        {
            Match match;
            Fighter fighter = join.Token != null && s_Matches.TryGetValue(join.Token, out match) ? match.Fighters.Find(x => x.Account.ClientId == join.ClientId) : null;
            if (fighter == null)
            {
                session.Reply(request, Error.InvalidAuthentication);
                return;
            }
            fighter.Session = session;
            session.Fighter = fighter;
            session.Push(new NSBattleStart
            {
                MissionId = s_PvpMission,
                Players = fighter.Match.Fighters.Select(x => new BattlePlayerInfo
                {
                    Id = x.Account.ClientId, Nick = x.Account.Nick, Team = x.Team, PrimaryWeaponId = x.Account.PrimaryWeapon,
                    SecondaryWeaponId = x.Account.SecondaryWeapon, MaxHealth = x.MaxHealth
                }).ToList()
            });
        }

        /// <summary>
        /// Every player spawns at the spawner of its place in the match; the match ends when its time
        /// is up, unless a team reaches the frag limit first.
        /// </summary>
        private static void StartRound(Match match)
        {
            match.Started = true;
            NSBattleRoundStart start = new NSBattleRoundStart { RespawnTime = RespawnTime, StartDelay = StartDelay, FragLimitPerTeam = FragLimitPerTeam, Duration = Duration };
            foreach (Fighter fighter in match.Fighters)
                start.SpawnInfo.Add(Spawn(fighter));
            Push(match, start);
            // The round's stats start at naught: the client counts the first kill as first blood by them.
            Push(match, new NSBattleStats { Stats = new BattleStats { PlayerStats = match.Fighters.Select(x => x.Stats).ToList() } });
            After(StartDelay + Duration, () => Finish(match));
        }

        private static PlayerSpawnInfo Spawn(Fighter fighter)
        {
            fighter.Match.LastBattlePlayerId = (byte)(fighter.Match.LastBattlePlayerId % byte.MaxValue + 1);
            fighter.BattlePlayerId = fighter.Match.LastBattlePlayerId;
            fighter.Health = fighter.MaxHealth;
            fighter.Alive = true;
            return new PlayerSpawnInfo { PlayerId = fighter.Account.ClientId, BattlePlayerId = fighter.BattlePlayerId, SpawnId = fighter.SpawnId, IsHuman = fighter.Team == 0 };
        }

        private static void Damage(Fighter attacker, NCDamageEvent damage)
        {
            Match match = attacker.Match;
            Fighter target = match.Fighters.Find(x => x.Alive && x.BattlePlayerId == damage.TargetBattlePlayerId);
            if (!attacker.Alive || target == null || target.Team == attacker.Team || damage.Damage <= 0)
                return;
            target.Health = Math.Max(0, target.Health - damage.Damage);
            NSHealthStatus health = new NSHealthStatus { BattlePlayerId = target.BattlePlayerId, HealthLeft = target.Health };
            if (target.Health > 0)
            {
                Push(match, health);
                return;
            }
            target.Alive = false;
            target.Stats.Deaths++;
            attacker.Stats.Frags++;
            if (damage.BodyPart == (byte)BodyPart.HEAD)
                attacker.Stats.Headshots++;
            // The kill goes first: its handler reads the victim's body, which the health that ends it takes away.
            Push(match, new NSPlayerKilled { AttackerClientId = attacker.Account.ClientId, KilledClientId = target.Account.ClientId, SlotId = damage.NetSlotId, BodyPart = damage.BodyPart });
            Push(match, health);
            Push(match, new NSBattleStats { Stats = new BattleStats { PlayerStats = match.Fighters.Select(x => x.Stats).ToList() } });
            if (Frags(match, attacker.Team) >= FragLimitPerTeam)
                Finish(match);
            else
                After(RespawnTime, () => { if (!match.Finished) Push(match, new NSBattleSpawnPlayer { SpawnInfo = Spawn(target) }); });
        }

        /// <summary>
        /// The team with more frags wins (none on a draw); each player's result and reward go to its
        /// master connection.
        /// </summary>
        private static void Finish(Match match)
        {
            if (match.Finished)
                return;
            match.Finished = true;
            s_Matches.Remove(match.Token);
            int? winner = Frags(match, 0) == Frags(match, 1) ? (int?)null : Frags(match, 0) > Frags(match, 1) ? 0 : 1;
            Push(match, new NSBattleFinished { Result = new BattleResult { WinnerTeam = winner, Stats = new BattleStats { PlayerStats = match.Fighters.Select(x => x.Stats).ToList() } } });
            foreach (Fighter fighter in match.Fighters)
            {
                Account account = fighter.Account;
                bool win = fighter.Team == winner;
                int diff = winner == null ? 0 : win ? RatingStep : -Math.Min(RatingStep, account.League.Rating);
                account.League.Rating += diff;
                account.Stats.Kill += fighter.Stats.Frags;
                account.Stats.Death += fighter.Stats.Deaths;
                account.Stats.HeadShot += fighter.Stats.Headshots;
                account.Stats.ItemsUsed += fighter.Stats.ItemsUsed.Sum(x => x.Count);
                account.Stats.Win += win ? 1 : 0;
                account.Stats.Lose += winner != null && !win ? 1 : 0;
                int[] reward = new int[account.Funds.Length];
                reward[(int)ArmoryPriceType.GOLD] = win ? 200 : 50;
                reward[(int)ArmoryPriceType.EXPERIENCE] = win ? 100 : 30;
                account.Stats.TotalReward += reward[(int)ArmoryPriceType.GOLD];
                List<CurrencyInfo> currency = Master.Grant(account, reward, false);
                if (account.Master != null)
                {
                    account.Master.Push(new NSBattleReward { Pvp = true, Currency = currency, Win = win, Rating = account.League.Rating, RatingDiff = diff });
                    // The lobby's league shows the new rating.
                    account.Master.Push(Master.Leagues(account));
                }
            }
            Console.WriteLine("Match over: " + (winner == null ? "draw" : "team " + winner + " won"));
        }

        private static int Frags(Match match, int team)
        {
            return match.Fighters.Where(x => x.Team == team).Sum(x => x.Stats.Frags);
        }

        private static void Push(Match match, BasePacketType packet)
        {
            foreach (Fighter fighter in match.Fighters)
            {
                if (fighter.Session != null)
                    fighter.Session.Push(packet);
            }
        }

        /// <summary>
        /// Packets of a live player go to the others.
        /// </summary>
        private static void Relay(Fighter from, BasePacketType packet)
        {
            if (!from.Alive)
                return;
            foreach (Fighter fighter in from.Match.Fighters)
            {
                if (fighter != from && fighter.Session != null)
                    fighter.Session.Push(packet);
            }
        }

        private static void After(double seconds, Action action)
        {
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ =>
            {
                lock (Program.Lock)
                    action();
            });
        }
    }
}
