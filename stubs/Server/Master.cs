// Stand-in for the game's master server: logins, the accounts with their funds and shop slots, stats,
// leagues, the leaderboard, achievements, single-player rewards; match-making is in Battle.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Achievement;
using NetClient.Core;
using NetClient.Packets.MasterServer;
using NetClient.SharedTypes;
using UnityEngine;
using ActionType = GameEvents.WeaponPackEventInfo.ActionType;

namespace Server
{
    /// <summary>
    /// A player's account as the master keeps it, in the shapes that NSFundsTotal sends.
    /// </summary>
    public class Account
    {
        public ulong ClientId;
        public string Login, Hash, Nick;
        public int[] Funds;
        public DateTime EnergyTick = DateTime.UtcNow;
        public Dictionary<byte, ItemInfo> Items = new Dictionary<byte, ItemInfo>();
        public Dictionary<byte, ArmorInfo> Armors = new Dictionary<byte, ArmorInfo>();
        public Dictionary<byte, MercInfo> Mercenaries = new Dictionary<byte, MercInfo>();
        public Dictionary<byte, WeaponInfo> Weapons = new Dictionary<byte, WeaponInfo>();
        public Dictionary<byte, SkillInfo> Skills = new Dictionary<byte, SkillInfo>();
        public HashSet<byte> Packs = new HashSet<byte>();
        public Dictionary<int, AchievementInfo> Achievements = new Dictionary<int, AchievementInfo>();
        public byte PrimaryWeapon, SecondaryWeapon;
        public ModeStats Stats = new ModeStats { ModeId = Server.Master.PvpModeId };
        public LeagueStat League = new LeagueStat();
        public long Week = Server.Master.Week();
        /// <summary>
        /// The single-player mission begun last, and the objectives done in each mission won so far.
        /// </summary>
        public uint Mission = uint.MaxValue;
        public Dictionary<uint, HashSet<int>> Missions = new Dictionary<uint, HashSet<int>>();
        /// <summary>
        /// The daily login rewards given so far, and the day of the last one.
        /// </summary>
        public int DailyRewardDay;
        public DateTime DailyRewardDate;
        /// <summary>
        /// The master connection the account logged in on last (null once it is closed).
        /// </summary>
        public Session Master;

        /// <summary>
        /// A new player's funds and slots, as the client's defaults give them: the state's funds and
        /// the first weapon of the shop, equipped.
        /// </summary>
        public void Reset()
        {
            Funds = new StatePlayer().Funds.Pocket.Select(x => x.Val).ToArray();
            Items.Clear();
            Armors.Clear();
            Mercenaries.Clear();
            Weapons.Clear();
            Skills.Clear();
            Packs.Clear();
            ShopWeaponTemplate weapon = Server.Master.Shop.WeaponSlots.First(x => x.IsVisible());
            Weapons[weapon.NetSlotId] = new WeaponInfo { NetSlotId = weapon.NetSlotId };
            PrimaryWeapon = weapon.NetSlotId;
            SecondaryWeapon = 0;
        }
    }

    public static class Master
    {
        public const sbyte PvpModeId = 1;
        private const long SecondsPerWeek = 7 * 24 * 3600;

        public static ShopSettingsContainer Shop;
        public static LevelObjectData Levels;
        public static ExpTableData ExpTable;
        private static LeaguesData s_Leagues;
        private static DailyRewardContainer s_DailyReward;
        private static int s_MissionEnergy;
        private static readonly Dictionary<byte, ShopAbstractTemplate> s_Slots = new Dictionary<byte, ShopAbstractTemplate>();
        private static readonly Dictionary<int, AchievementMeta> s_Achievements = new Dictionary<int, AchievementMeta>();
        private static readonly Dictionary<string, Account> s_Accounts = new Dictionary<string, Account>();
        private static ulong s_LastClientId;
        private static readonly System.Random s_Random = new System.Random();

        /// <summary>
        /// Reads the data the client ships, through the game's own data classes.
        /// </summary>
        public static void Load()
        {
            Shop = new ShopSettingsData().Container;
            foreach (ShopAbstractTemplate slot in new ShopAbstractTemplate[] { Shop.GreenPack, Shop.PurplePack, Shop.RpgSlot }.Concat(Shop.CurrencySlots).Concat(Shop.ArmorSlots)
                .Concat(Shop.WeaponSlots).Concat(Shop.ItemSlots).Concat(Shop.PackSlots).Concat(Shop.MercenarySlots).Concat(Shop.SkillSlots))
                s_Slots[slot.NetSlotId] = slot;
            foreach (AchievementMeta meta in Resources.LoadAll<AchievementMeta>(AchievementManager.MetasPath))
                s_Achievements[meta.NetAchId] = meta;
            Levels = new LevelObjectData();
            ExpTable = new ExpTableData();
            s_Leagues = new LeaguesData();
            s_DailyReward = new DailyRewardData().Container;
            // The client plays its missions on the normal difficulty.
            s_MissionEnergy = Resources.Load<LevelObjectContainer>(LevelObjectData.ContainerAssetName).CampaignNormalEnergyRequirments;
            Battle.Load();
        }

        /// <summary>
        /// Weeks since a Monday, 00:00 UTC: the weekly league reward comes with each new one.
        /// </summary>
        public static long Week()
        {
            return (long)(DateTime.UtcNow - new DateTime(2001, 1, 1)).TotalSeconds / SecondsPerWeek;
        }

        public static void Handle(Session session, byte request, object packet)
        {
            Account account = session.Account;
            if (packet is NCConnectToMaster login)
            {
                Login(session, request, login);
                return;
            }
            if (packet is NCProtoVersion)
                return;
            if (account == null)
            {
                session.Reply(request, Error.InvalidAuthentication);
                return;
            }
            Regenerate(account);
            // A new week opens the previous one's league reward (a client whose countdown runs out claims it at once).
            if (account.Week != Week())
            {
                account.Week = Week();
                account.League.PreRating = account.League.Rating;
                account.League.CanClaim = true;
            }
            switch (packet)
            {
                case NCRequestFunds _:
                    session.Reply(request, Error.Ok, Funds(account));
                    break;
                case NCBuySlot buy:
                    BuySlot(session, request, account, buy);
                    break;
                case NCBuyTransaction _:
                    // The store stand-in answers unpaid, so no receipt is good.
                    session.Reply(request, Error.OperationDenied);
                    break;
                case NCEquipWeapons equip:
                    account.PrimaryWeapon = equip.PrimaryWeaponSlotId;
                    account.SecondaryWeapon = equip.SecondaryWeaponSlotId;
                    session.Reply(request, Error.Ok);
                    break;
                case NCChangeNick nick:
                    if (string.IsNullOrEmpty(nick.NewNick))
                    {
                        session.Reply(request, Error.AuthNickIsEmpty);
                        break;
                    }
                    account.Nick = nick.NewNick;
                    session.Reply(request, Error.Ok);
                    break;
                case NCRequestStats _:
                    account.Stats.Rank = account.League.Rating;
                    session.Reply(request, Error.Ok, new NSSendStats { Stats = { account.Stats } });
                    break;
                case NCRequestLeagues _:
                    session.Reply(request, Error.Ok, Leagues(account));
                    break;
                case NCRequestClaimWeeklyReward _:
                    if (!account.League.CanClaim)
                    {
                        session.Reply(request, Error.OperationDenied);
                        break;
                    }
                    account.League.CanClaim = false;
                    Grant(account, s_Leagues.GetLeagueByRank(account.League.PreRating).FixedReward.Funds, true);
                    session.Reply(request, Error.Ok);
                    break;
                case NCRequestLeaderbord _:
                    session.Reply(request, Error.Ok, new NSLeaderbord
                    {
                        Positions = s_Accounts.Values.OrderByDescending(x => x.League.Rating).Take(10)
                            .Select((x, i) => new LeaderbordPos { Rank = i + 1, Nick = x.Nick, Win = x.Stats.Win, Lose = x.Stats.Lose }).ToList()
                    });
                    break;
                case NCRequestAchievementUpdate update:
                    Achieve(session, request, account, update.AchievementId, update.CounterDelta);
                    break;
                case NCRequestAchievementClaim claim:
                    Achieve(session, request, account, claim.AchievementId, 0);
                    break;
                case NCBattlePvEBegin begin:
                    account.Mission = begin.MissionId;
                    SpendEnergy(account, ArmoryPriceType.ENERGY_PVE, s_MissionEnergy);
                    session.Reply(request, Error.Ok);
                    break;
                case NCBattlePvEEnd end:
                    MissionEnd(session, request, account, end);
                    break;
                case NCSendAdminCommandLine command:
                    if (command.CommandLine != "fundsreset")
                    {
                        session.Reply(request, Error.OperationInvalid);
                        break;
                    }
                    account.Reset();
                    session.Reply(request, Error.Ok);
                    break;
                case NCFindGame find:
                    Battle.FindGame(session, request, find);
                    break;
                default:
                    session.Reply(request, Error.OperationInvalid);
                    break;
            }
        }

        public static void Leave(Session session)
        {
            if (session.Account != null && session.Account.Master == session)
                session.Account.Master = null;
        }

        /// <summary>
        /// Adds a reward to the account and gives back its currencies; push tells the client (the
        /// battle rewards are added by the client itself).
        /// </summary>
        public static List<CurrencyInfo> Grant(Account account, int[] funds, bool push)
        {
            List<CurrencyInfo> currency = new List<CurrencyInfo>();
            int level = ExpTable.GetLevel(account.Funds[(int)ArmoryPriceType.EXPERIENCE]);
            for (int i = 0; i < funds.Length; i++)
            {
                if (funds[i] == 0)
                    continue;
                account.Funds[i] += funds[i];
                currency.Add(new CurrencyInfo { CurrencyType = (byte)i, Count = funds[i] });
            }
            foreach (ArmoryPriceType energy in new[] { ArmoryPriceType.ENERGY_PVE, ArmoryPriceType.ENERGY_PVP })
                account.Funds[(int)energy] = Mathf.Clamp(account.Funds[(int)energy], 0, PlayerFund.ENERGY_MAX);
            if (push && account.Master != null)
            {
                account.Master.Push(new NSFundsUpdate
                {
                    Currency = new CurrencyUpdate { List = currency.Select(x => new CurrencyUpdateElement { Operation = CurrencyUpdateElement.OpType.Delta, CurrencyType = x.CurrencyType, Count = x.Count }).ToList() }
                });
            }
            // A new level gives its reward and fills the PvE energy up; the client shows the reward.
            int reached = ExpTable.GetLevel(account.Funds[(int)ArmoryPriceType.EXPERIENCE]);
            if (reached > level)
            {
                int[] reward = (int[])ExpTable.GetReward(reached).Funds.Clone();
                reward[(int)ArmoryPriceType.ENERGY_PVE] = PlayerFund.ENERGY_MAX - account.Funds[(int)ArmoryPriceType.ENERGY_PVE];
                List<CurrencyInfo> given = Grant(account, reward, true);
                if (account.Master != null)
                    account.Master.Push(new NSPlayerLevelUp { Currency = given.Where(x => x.CurrencyType != (byte)ArmoryPriceType.ENERGY_PVE).ToList() });
            }
            return currency;
        }

        /// <summary>
        /// A battle's energy is taken here, not by the client, which learns the new count from the
        /// push.
        /// </summary>
        public static void SpendEnergy(Account account, ArmoryPriceType energy, int price)
        {
            int[] funds = new int[account.Funds.Length];
            funds[(int)energy] = -price;
            Grant(account, funds, true);
        }

        public static NSLeagues Leagues(Account account)
        {
            long seconds = (long)(DateTime.UtcNow - new DateTime(2001, 1, 1)).TotalSeconds;
            return new NSLeagues { TicksLeftToWeeklyReward = (uint)(SecondsPerWeek - seconds % SecondsPerWeek), League = account.League };
        }

        public static int Level(Dictionary<byte, ArmorInfo> armors, ShopArmorTemplate armor)
        {
            ArmorInfo info;
            return armors.TryGetValue(armor.NetSlotId, out info) ? info.EnhanceLevel : 0;
        }

        private static void Login(Session session, byte request, NCConnectToMaster login)
        {
            Account account;
            if (string.IsNullOrEmpty(login.Nick))
            {
                session.Reply(request, Error.AuthNickIsEmpty);
                return;
            }
            if (!s_Accounts.TryGetValue(login.Login, out account))
            {
                account = new Account { ClientId = ++s_LastClientId, Login = login.Login, Hash = login.Hash, Nick = login.Nick };
                account.Reset();
                s_Accounts[login.Login] = account;
            }
            else if (account.Hash != login.Hash)
            {
                session.Reply(request, Error.AuthWrongPassword);
                return;
            }
            session.Account = account;
            account.Master = session;
            // The first login of a day gives the next day's pack of the daily reward, as the client shows it.
            if (account.DailyRewardDate != DateTime.Today && account.DailyRewardDay < s_DailyReward.Days.Count)
            {
                account.DailyRewardDate = DateTime.Today;
                Give(account, s_DailyReward.Days[account.DailyRewardDay++].Pack);
            }
            Console.WriteLine("Login: " + account.Nick + " (client " + account.ClientId + ")");
            session.Reply(request, Error.Ok, new NSConnectToMaster { ClientId = account.ClientId });
        }

        /// <summary>
        /// Energy comes back a point each PlayerFund.SEC_PER_ENERGY seconds up to its maximum, as the
        /// client counts it.
        /// </summary>
        private static void Regenerate(Account account)
        {
            long points = (long)(DateTime.UtcNow - account.EnergyTick).TotalSeconds / PlayerFund.SEC_PER_ENERGY;
            account.EnergyTick = account.EnergyTick.AddSeconds(points * PlayerFund.SEC_PER_ENERGY);
            foreach (ArmoryPriceType energy in new[] { ArmoryPriceType.ENERGY_PVE, ArmoryPriceType.ENERGY_PVP })
            {
                if (account.Funds[(int)energy] < PlayerFund.ENERGY_MAX)
                    account.Funds[(int)energy] = (int)Math.Min(PlayerFund.ENERGY_MAX, account.Funds[(int)energy] + points);
            }
        }

        private static NSFundsTotal Funds(Account account)
        {
            return new NSFundsTotal
            {
                Nick = account.Nick,
                Achievements = account.Achievements.Values.ToList(),
                Currencies = account.Funds.Select((count, type) => new CurrencyInfo { CurrencyType = (byte)type, Count = count }).ToList(),
                SecondsToEnergyUpdate = (byte)(PlayerFund.SEC_PER_ENERGY - (DateTime.UtcNow - account.EnergyTick).TotalSeconds),
                Items = account.Items.Values.ToList(),
                Armors = account.Armors.Values.ToList(),
                Mercenaries = account.Mercenaries.Values.ToList(),
                Weapons = account.Weapons.Values.ToList(),
                Skills = account.Skills.Values.ToList()
            };
        }

        /// <summary>
        /// The slot's prices as the client's slot classes reckon them: an armor's for its next level,
        /// a pack's with its discount once the pack it names is bought.
        /// </summary>
        private static ShopSlotPricePair[] Prices(Account account, ShopAbstractTemplate slot)
        {
            ShopArmorTemplate armor = slot as ShopArmorTemplate;
            ShopPackTemplate pack = slot as ShopPackTemplate;
            bool discount = pack != null && pack.DiscountInfo.SlotToBuy != null && account.Packs.Contains(pack.DiscountInfo.SlotToBuy.NetSlotId);
            return slot.PriceList.Select(pair => new ShopSlotPricePair
            {
                PriceType = pair.PriceType,
                Price = armor != null ? (int)Math.Truncate(pair.Price * Mathf.Pow(1 + armor.EnhanceSettings.PriceCoeffPerLevel, Level(account.Armors, armor) + 1))
                    : discount ? Mathf.RoundToInt(pair.Price * (1 - pack.DiscountInfo.DiscountInPercent / 100.0f)) : pair.Price
            }).ToArray();
        }

        /// <summary>
        /// Takes the price and gives the slot; a weapon pack gives one of its weapons that can still
        /// be had, at random. Store (REAL) prices are the store's, which answers unpaid.
        /// </summary>
        private static void BuySlot(Session session, byte request, Account account, NCBuySlot buy)
        {
            ShopAbstractTemplate slot;
            if (!s_Slots.TryGetValue(buy.NetSlotId, out slot))
            {
                session.Reply(request, Error.OperationInvalid);
                return;
            }
            ShopSlotPricePair price = Prices(account, slot).FirstOrDefault(x => (byte)x.PriceType == buy.PriceType);
            ShopWeaponPackTemplate weaponPack = slot as ShopWeaponPackTemplate;
            List<ShopWeaponTemplate> weapons = weaponPack != null ? weaponPack.SlotTemplates.Select(x => x.Weapon).Where(x => CanTake(account, x)).ToList()
                : slot is ShopWeaponTemplate ? new List<ShopWeaponTemplate> { (ShopWeaponTemplate)slot }.Where(x => CanTake(account, x)).ToList() : null;
            if (price == null || price.PriceType == ArmoryPriceType.REAL || (weapons != null && weapons.Count == 0))
            {
                session.Reply(request, Error.OperationDenied);
                return;
            }
            if (account.Funds[(int)price.PriceType] < price.Price)
            {
                session.Reply(request, Error.NotEnoughCurrency);
                return;
            }
            account.Funds[(int)price.PriceType] -= price.Price;
            NSSlotBuyed bought = new NSSlotBuyed { NetSlotId = buy.NetSlotId };
            if (weapons != null)
            {
                ShopWeaponTemplate weapon = weapons[s_Random.Next(weapons.Count)];
                bought.NetSlotId = weapon.NetSlotId;
                bought.Result = (int)TakeWeapon(account, weapon);
            }
            else
                Give(account, slot);
            session.Reply(request, Error.Ok, bought);
        }

        private static bool CanTake(Account account, ShopWeaponTemplate weapon)
        {
            WeaponInfo info;
            return !account.Weapons.TryGetValue(weapon.NetSlotId, out info) || info.BlueprintLevel < weapon.BlueprintLevelsCount || info.EnhanceLevel < weapon.EnhanceLevelsCount;
        }

        /// <summary>
        /// The first one unlocks the weapon, a blueprint weapon then collects its blueprint levels,
        /// and the rest enhance it.
        /// </summary>
        private static ActionType TakeWeapon(Account account, ShopWeaponTemplate weapon)
        {
            WeaponInfo info;
            bool blueprint = weapon.BlueprintLevelsCount > 0;
            if (!account.Weapons.TryGetValue(weapon.NetSlotId, out info))
            {
                account.Weapons[weapon.NetSlotId] = new WeaponInfo { NetSlotId = weapon.NetSlotId };
                return blueprint ? ActionType.BLUEPRINT_UNLOCKED : ActionType.NORMAL_UNLOCKED;
            }
            if (info.BlueprintLevel < weapon.BlueprintLevelsCount)
                return ++info.BlueprintLevel == weapon.BlueprintLevelsCount ? ActionType.BLUEPRINT_FINISHED : ActionType.BLUEPRINT_ACCOMULATED;
            info.EnhanceLevel++;
            return blueprint ? ActionType.BLUEPRINT_ENHANCED : ActionType.NORMAL_ENHANCED;
        }

        /// <summary>
        /// What buying a slot gives, as the client's slot classes give it.
        /// </summary>
        private static void Give(Account account, ShopAbstractTemplate slot)
        {
            switch (slot)
            {
                case ShopCurrencyTemplate currency:
                    account.Funds[(int)currency.Currency] += currency.Count;
                    if (currency.Currency == ArmoryPriceType.ENERGY_PVE || currency.Currency == ArmoryPriceType.ENERGY_PVP)
                        account.Funds[(int)currency.Currency] = Math.Min(PlayerFund.ENERGY_MAX, account.Funds[(int)currency.Currency]);
                    break;
                case ShopItemTemplate item:
                    ItemInfo itemInfo;
                    if (!account.Items.TryGetValue(item.NetSlotId, out itemInfo))
                        account.Items[item.NetSlotId] = itemInfo = new ItemInfo { NetSlotId = item.NetSlotId };
                    itemInfo.Count++;
                    break;
                case ShopArmorTemplate armor:
                    account.Armors[armor.NetSlotId] = new ArmorInfo { NetSlotId = armor.NetSlotId, EnhanceLevel = Level(account.Armors, armor) + 1 };
                    break;
                case ShopMercenaryTemplate mercenary:
                    account.Mercenaries[mercenary.NetSlotId] = new MercInfo { NetSlotId = mercenary.NetSlotId, Equipped = true };
                    break;
                case ShopSkillTemplate skill:
                    SkillInfo skillInfo;
                    if (!account.Skills.TryGetValue(skill.NetSlotId, out skillInfo))
                        account.Skills[skill.NetSlotId] = skillInfo = new SkillInfo { NetSlotId = skill.NetSlotId };
                    skillInfo.Level = Math.Min(skill.Levels.Count, skillInfo.Level + 1);
                    break;
                case ShopWeaponTemplate weapon:
                    if (CanTake(account, weapon))
                        TakeWeapon(account, weapon);
                    break;
                case ShopPackTemplate pack:
                    foreach (ShopPackTemplate.ShopPackElementTemplate element in pack.SlotTemplates)
                    {
                        for (int i = 0; i < element.Count; i++)
                            Give(account, element.Element);
                    }
                    account.Packs.Add(pack.NetSlotId);
                    break;
            }
        }

        /// <summary>
        /// Counts an achievement's progress (delta), or claims its reward (delta 0), and sends its
        /// state back.
        /// </summary>
        private static void Achieve(Session session, byte request, Account account, int id, int delta)
        {
            AchievementMeta meta;
            AchievementInfo info;
            if (!s_Achievements.TryGetValue(id, out meta))
            {
                session.Reply(request, Error.OperationInvalid);
                return;
            }
            if (!account.Achievements.TryGetValue(id, out info))
                account.Achievements[id] = info = new AchievementInfo { AchievementId = id };
            if (delta == 0 && !info.CanClaim)
            {
                session.Reply(request, Error.OperationDenied);
                return;
            }
            if (delta == 0)
            {
                info.Claimed = true;
                Grant(account, meta.Reward.Funds, true);
            }
            else if (!info.Claimed)
                info.Counter += delta;
            info.CanClaim = !info.Claimed && info.Counter >= meta.CompleteCount;
            session.Push(new NSAchievementUpdate { Achievement = info });
            session.Reply(request, Error.Ok);
        }

        /// <summary>
        /// The reward of the mission begun last: on a win its fixed reward, the once-win reward the
        /// first time, and each objective's reward the first time it is done.
        /// </summary>
        private static void MissionEnd(Session session, byte request, Account account, NCBattlePvEEnd end)
        {
            if (end.MissionId != account.Mission)
            {
                session.Reply(request, Error.OperationDenied);
                return;
            }
            account.Mission = uint.MaxValue;
            LevelObjectDescriptor level = Levels.GetLevelObjectByMissionId((int)end.MissionId);
            PlayerPureReward reward = new PlayerPureReward();
            HashSet<int> done;
            if (end.Descriptor.IsWinSuggested)
            {
                reward.Add(level.FixedReward);
                if (!account.Missions.TryGetValue(end.MissionId, out done))
                {
                    reward.Add(level.OnceWinReward);
                    account.Missions[end.MissionId] = done = new HashSet<int>();
                }
                for (int i = 0; i < end.Descriptor.Objectives.Count && i < level.Objectives.Items.Count; i++)
                {
                    if (end.Descriptor.Objectives[i] && done.Add(i))
                        reward.Add(level.Objectives[i].Reward);
                }
            }
            session.Reply(request, Error.Ok, new NSBattleReward { Pvp = false, Currency = Grant(account, reward.Funds, false) });
        }
    }
}
