/*
 * Acts as the game's shop and inventory hub: it builds one runtime slot per shop template, keeps
 * the player's equipped set, and applies purchases, payments, daily rewards and server-side state
 * to the saved game states. The constructor turns the static shop settings into slots, restores
 * equipment from saved keys, and subscribes to master-server state so that authorization starts a
 * polling coroutine that overwrites local funds and ownership with the server's copy. Purchases go
 * one of three ways: real-money store products through the purchaser and a one-call event, a
 * local-only path while the tutorial is incomplete, and a request/response round trip to the
 * master server otherwise. Most mutations call SaveStates right away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Achievement;
using ArrayExtension;
using NetClient;
using NetClient.Core;
using NetClient.Packets.MasterServer;
using NetClient.SharedTypes;
using SimpleJSON;
using UnityEngine;

public class Armory
{
	/// <summary>
	/// Same value as the literal returned by GetDiamondToGoldExchangeRate.
	/// </summary>
	private const int GOLD_PER_DIAMONDS = 100;

	/// <summary>
	/// Same base and multiplier as the literals in GetResurrectionPrice.
	/// </summary>
	private const int RESURRECTION_BASE_PRICE = 5;

	private const int RESURRECTION_MULTIPLIER = 2;

	/// <summary>
	/// Same item caps as the literals in GrabItemsToBattle: challenge 50, deathmatch 1, any other
	/// mode 5.
	/// </summary>
	private const int ITEM_MAX_COUNT_NORMAL_MODE = 5;

	private const int ITEM_MAX_COUNT_PVP_MODE = 1;

	private const int ITEM_MAX_COUNT_CHALLENGE_MODE = 50;

	private const int VIP_STATUS_MIN_PRICE = 100;

	private const int ENERGY_REFILL_PRICE = 20;

	public readonly ArmoryPurchaser Purchaser;

	/// <summary>
	/// Holds every slot, including hidden ones, the RPG slot, both weapon packs and slots created
	/// later by GetSlotByShopTemplate; all lookups by key, net id or template search this list.
	/// </summary>
	private List<ArmorySlot> m_Slots = new List<ArmorySlot>();

	/// <summary>
	/// The per-type lists below hold only slots whose template reports visible, so hidden slots can
	/// be found by lookup but are skipped by getters, equip cleanup and battle item handling.
	/// </summary>
	private List<ArmorySlotItem> m_ItemSlots = new List<ArmorySlotItem>();

	private List<ArmorySlotPack> m_PackSlots = new List<ArmorySlotPack>();

	private List<ArmorySlotArmor> m_ArmorSlots = new List<ArmorySlotArmor>();

	private List<ArmorySlotWeapon> m_WeaponSlots = new List<ArmorySlotWeapon>();

	private List<ArmorySlotCurrency> m_CurrencySlots = new List<ArmorySlotCurrency>();

	private List<ArmorySlotMercenary> m_MercenarySlots = new List<ArmorySlotMercenary>();

	private List<ArmorySlotSkill> m_SkillSlots = new List<ArmorySlotSkill>();

	/// <summary>
	/// Runtime equipped set; the saved keys in Player.Equip are kept in step by the equip and
	/// unequip methods, not by EquipSlot itself.
	/// </summary>
	private List<ArmorySlot> m_EquippedSlots = new List<ArmorySlot>();

	private ShopSettingsContainer m_Data;

	private GameState m_GameStates;

	/// <summary>
	/// One-shot flag set when a daily reward pack is granted or the reward is reset;
	/// IsDailyRewardApplied reads and clears it.
	/// </summary>
	private bool m_ShowDailyRewardToday;

	private ArmorySlotWeaponPack m_GreenPack;

	private ArmorySlotWeaponPack m_PurplePack;

	private ArmorySlotWeapon m_RpgSlot;

	/// <summary>
	/// Net ids of the PvP rocket launcher and grenade item slots, cached once at the end of the
	/// constructor for GetNetSlotForWeaponType.
	/// </summary>
	private byte m_RocketNetSlotID;

	private byte m_GrenadeNetSlotID;

	/// <summary>
	/// Price types that IsGear treats as gear currencies.
	/// </summary>
	private ArmoryPriceType[] m_GearPriceTypes = new ArmoryPriceType[8]
	{
		ArmoryPriceType.ARM_M1,
		ArmoryPriceType.ARM_M2,
		ArmoryPriceType.ARM_M3,
		ArmoryPriceType.ARM_M4,
		ArmoryPriceType.ARM_P1,
		ArmoryPriceType.ARM_P2,
		ArmoryPriceType.ARM_P3,
		ArmoryPriceType.ARM_P4
	};

	private static Armory m_Instance = null;

	public static Armory Instance => m_Instance;

	/// <summary>
	/// False until a full funds response has been applied, and set back to false whenever the
	/// master server disconnects.
	/// </summary>
	public bool IsSynchronized { get; private set; }

	/// <summary>
	/// The order below matters: all slots must exist before saved keys are resolved, and equipment
	/// must be restored before cleanup and the default weapon are applied.
	/// </summary>
	public Armory()
	{
		IsSynchronized = false;
		Purchaser = new ArmoryPurchaser();
		// The purchaser must be set up before OnPurchase is attached so store results can reach
		// this instance.
		Purchaser.InitializePurchasing();
		Purchaser.OnPurchase += OnPurchase;
		GameEvents.OnLevelComplete.Subscribe(GameEventFlag.Global, OnLevelEnded);
		m_Data = StaticData.Instance.ShopSettingsData.Container;
		m_GameStates = MainController.GameStates;
		foreach (ShopWeaponTemplate weaponSlot in m_Data.WeaponSlots)
		{
			ArmorySlotWeapon armorySlotWeapon = new ArmorySlotWeapon(weaponSlot);
			// A slot is always added to m_Slots, but to its per-type list only when its template
			// is visible.
			if (armorySlotWeapon.GetShopTemplate().IsVisible())
			{
				m_WeaponSlots.Add(armorySlotWeapon);
			}
			m_Slots.Add(armorySlotWeapon);
		}
		// The RPG slot is kept only in m_Slots and reached through GetRpgSlot, never through
		// GetWeaponSlots.
		m_RpgSlot = new ArmorySlotWeapon(m_Data.RpgSlot);
		m_Slots.Add(m_RpgSlot);
		foreach (ShopArmorTemplate armorSlot in m_Data.ArmorSlots)
		{
			ArmorySlotArmor armorySlotArmor = new ArmorySlotArmor(armorSlot);
			if (armorySlotArmor.GetShopTemplate().IsVisible())
			{
				m_ArmorSlots.Add(armorySlotArmor);
			}
			m_Slots.Add(armorySlotArmor);
		}
		foreach (ShopItemTemplate itemSlot in m_Data.ItemSlots)
		{
			ArmorySlotItem armorySlotItem = new ArmorySlotItem(itemSlot);
			if (armorySlotItem.GetShopTemplate().IsVisible())
			{
				m_ItemSlots.Add(armorySlotItem);
			}
			m_Slots.Add(armorySlotItem);
		}
		foreach (ShopCurrencyTemplate currencySlot in m_Data.CurrencySlots)
		{
			ArmorySlotCurrency armorySlotCurrency = new ArmorySlotCurrency(currencySlot);
			if (armorySlotCurrency.GetShopTemplate().IsVisible())
			{
				m_CurrencySlots.Add(armorySlotCurrency);
			}
			m_Slots.Add(armorySlotCurrency);
		}
		foreach (ShopMercenaryTemplate mercenarySlot in m_Data.MercenarySlots)
		{
			ArmorySlotMercenary armorySlotMercenary = new ArmorySlotMercenary(mercenarySlot);
			if (armorySlotMercenary.GetShopTemplate().IsVisible())
			{
				m_MercenarySlots.Add(armorySlotMercenary);
			}
			m_Slots.Add(armorySlotMercenary);
		}
		foreach (ShopSkillTemplate skillSlot in m_Data.SkillSlots)
		{
			ArmorySlotSkill armorySlotSkill = new ArmorySlotSkill(skillSlot);
			if (armorySlotSkill.GetShopTemplate().IsVisible())
			{
				m_SkillSlots.Add(armorySlotSkill);
			}
			// Numbers skill levels from 1 in template order, so a skill with three levels gets 1,
			// 2, 3; this writes into the shared template data each time an Armory is built.
			for (int j = 0; j < skillSlot.Levels.Count; j++)
			{
				skillSlot.Levels[j].SkillLevel = j + 1;
			}
			m_Slots.Add(armorySlotSkill);
		}
		// Weapon packs get a back-reference to this Armory and live outside the per-type lists,
		// reachable only by lookup or their getters.
		m_GreenPack = new ArmorySlotWeaponPack(m_Data.GreenPack, this);
		m_Slots.Add(m_GreenPack);
		m_PurplePack = new ArmorySlotWeaponPack(m_Data.PurplePack, this);
		m_Slots.Add(m_PurplePack);
		foreach (ShopPackTemplate packSlot in m_Data.PackSlots)
		{
			ArmorySlotPack armorySlotPack = new ArmorySlotPack(packSlot, this);
			if (armorySlotPack.GetShopTemplate().IsVisible())
			{
				m_PackSlots.Add(armorySlotPack);
			}
			m_Slots.Add(armorySlotPack);
		}
		// Restores equipment from saved slot keys; keys that no longer match a slot are skipped,
		// and EquipSlot ignores duplicates.
		foreach (string item in m_GameStates.Player.Equip.Items)
		{
			ArmorySlot slotByKey = GetSlotByKey(item);
			if (slotByKey != null)
			{
				EquipSlot(slotByKey);
			}
		}
		// An empty saved key means no primary weapon, so no lookup is attempted.
		if (m_GameStates.Player.Equip.PrimarySlotKey.Length > 0)
		{
			ArmorySlot primarySlot = GetSlotByKey(m_GameStates.Player.Equip.PrimarySlotKey);
			if (primarySlot != null)
			{
				EquipSlot(primarySlot);
			}
		}
		if (m_GameStates.Player.Equip.SecondarySlotKey.Length > 0)
		{
			ArmorySlot secondarySlot = GetSlotByKey(m_GameStates.Player.Equip.SecondarySlotKey);
			if (secondarySlot != null)
			{
				EquipSlot(secondarySlot);
			}
		}
		// Drops equipped items with no stock, then gives a weapon if none is primary, then grants
		// any daily reward due.
		CleanupInvalidEquips();
		SetDefaultEquip();
		SetDailyReward();
		// Each authorization starts a fresh NetRequestFunds coroutine; a disconnect marks state
		// unsynchronized until the next funds response arrives.
		MainController.Instance.Network.MasterServer.OnStateChanged += delegate(NetworkMasterListener.StateType state)
		{
			if (state == NetworkMasterListener.StateType.Disconnected)
			{
				IsSynchronized = false;
			}
			if (state == NetworkMasterListener.StateType.Authorized)
			{
				MainController.Instance.StartCoroutine(NetRequestFunds());
			}
		};
		// Must run after the item slots are filled, since it searches m_ItemSlots for the two PvP
		// item types.
		CacheWeaponTypeNetSlots();
	}

	/// <summary>
	/// Creates the singleton only once; later calls do nothing, so the mode-change handler is
	/// subscribed only once.
	/// </summary>
	public static void Initialize()
	{
		if (m_Instance == null)
		{
			m_Instance = new Armory();
			GameEvents.OnPreChangeGameMode.Subscribe(GameEventFlag.Global, delegate(GameEvents.ChangeGameModeInfo info)
			{
				// Going back to the lobby drops every item override and resets mercenary challenge
				// death flags.
				if (info.To == GameMode.Lobby)
				{
					m_Instance.ClearItemsOverride(ItemsOverrideStage.CLEAR_ALL);
					m_Instance.ClearMercDeathStates();
				}
				else
				{
					// Items are taken into battle only when leaving the lobby; moving between
					// non-lobby modes only clears level-session overrides.
					if (info.From == GameMode.Lobby)
					{
						m_Instance.GrabItemsToBattle(info.To);
					}
					m_Instance.ClearItemsOverride(ItemsOverrideStage.LevelSession);
				}
			});
		}
	}

	/// <summary>
	/// Clears the runtime equipped set but not the saved equip keys; SetDefaultEquip then re-equips
	/// the first visible weapon only if no saved primary key resolves.
	/// </summary>
	public void Reset()
	{
		m_EquippedSlots.Clear();
		SetDefaultEquip();
		SetDailyReward();
	}

	/// <summary>
	/// Handles a store result: on success it records the receipt as a pending transaction and
	/// pushes it to the server; the store event for the caller is raised later by SyncTransactions.
	/// Any other outcome raises a failed StoreProductPurchased event here.
	/// </summary>
	private void OnPurchase(UnityEngine.Purchasing.Product product, bool success, string info)
	{
		if (success && !string.IsNullOrEmpty(product.definition.id) && product.hasReceipt)
		{
			// SingleOrDefault throws if two slots share one store product name, so those names
			// must be unique across m_Slots.
			ArmorySlot armorySlot = m_Slots.SingleOrDefault((ArmorySlot x) => product.definition.id.Equals(x.GetShopTemplate().StoreProductName));
			if (armorySlot != null)
			{
				// Reads purchaseToken and orderId from the receipt JSON; a missing token gets a
				// placeholder string and a missing order id falls back to the store's transaction
				// id.
				JSONNode jSONNode = JSON.Parse(product.receipt);
				string text = jSONNode["purchaseToken"].Value;
				string text2 = jSONNode["orderId"].Value;
				if (string.IsNullOrEmpty(text))
				{
					text = "not a token";
				}
				if (string.IsNullOrEmpty(text2))
				{
					text2 = product.transactionID;
				}
				TransactionInfo transactionToken = m_GameStates.Shop.GetTransactionToken(product.definition.id, text, text2, product.receipt);
				if (transactionToken.Processed && Purchaser.ConfirmPendingPurchase(product))
				{
				}
				// Saves before syncing so the pending transaction survives a restart if the
				// request does not go through.
				m_GameStates.SaveStates();
				SyncTransactions();
				return;
			}
			// Execution continues to the generic failure path below, so both warnings are logged
			// and a failed purchase event is raised.
			Debug.LogWarning("Purchase error: Slot not found");
			success = false;
		}
		Debug.LogWarning("Purchase error: Unknown reason!");
		success = false;
		GameEvents.StoreProductPurchased(new GameEvents.PurchaseInfo
		{
			ProductId = product.definition.id,
			Success = success
		});
	}

	/// <summary>
	/// Sends every pending transaction to the master server; does nothing while offline, leaving
	/// them pending for the next funds poll.
	/// </summary>
	private void SyncTransactions()
	{
		if (!MainController.Instance.Network.IsConnectedToMaster)
		{
			return;
		}
		List<TransactionInfo> pendingTransactions = m_GameStates.Shop.GetPendingTransactions();
		foreach (TransactionInfo t in pendingTransactions)
		{
			MainController.Instance.Network.MasterServer.SendRequest(new NCBuyTransaction
			{
				StoreProductName = t.ProductId,
				Reciept = t.Reciept
			}, delegate(int returnCode, string debugMessage, object data)
			{
				// Marks the transaction processed whatever the return code, so a rejected receipt
				// is not retried; only a code of 0 is reported as success.
				t.Processed = true;
				m_GameStates.SaveStates();
				GameEvents.StoreProductPurchased(new GameEvents.PurchaseInfo
				{
					ProductId = t.ProductId,
					Success = (returnCode == 0)
				});
			});
		}
	}

	/// <summary>
	/// Reports what is gained between two character levels: newly unlocked slots, extra base health
	/// and extra inventory item slots. Example for player levels 9 to 10: base health 824 minus 766
	/// gives 58.
	/// </summary>
	public ArmoryLevelUnlocksInfo GetLevelUnlocks(ushort from, ushort to)
	{
		ArmoryLevelUnlocksInfo armoryLevelUnlocksInfo = new ArmoryLevelUnlocksInfo();
		armoryLevelUnlocksInfo.slots = GetLevelSlotUnlocks(from, to);
		armoryLevelUnlocksInfo.health = 0;
		armoryLevelUnlocksInfo.itemSlotCount = 0;
		armoryLevelUnlocksInfo.health = GetBaseHealth(StatsOwnerType.PLAYER, to) - GetBaseHealth(StatsOwnerType.PLAYER, from);
		int inventoryItemsMaxCount = StaticData.Instance.InventoryItemUnlocksData.GetInventoryItemsMaxCount(from);
		int targetItemsMaxCount = StaticData.Instance.InventoryItemUnlocksData.GetInventoryItemsMaxCount(to);
		armoryLevelUnlocksInfo.itemSlotCount = targetItemsMaxCount - inventoryItemsMaxCount;
		return armoryLevelUnlocksInfo;
	}

	/// <summary>
	/// Level range is half-open: from 3 to 5 includes slots needing level 4 or 5 but not 3. Weapons
	/// not flagged ShowInMarket are left out; all other slot types are included, even hidden ones.
	/// </summary>
	public List<ArmorySlot> GetLevelSlotUnlocks(ushort from, ushort to)
	{
		List<ArmorySlot> list = new List<ArmorySlot>();
		foreach (ArmorySlot slot in m_Slots)
		{
			int levelRequired = slot.GetLevelRequired();
			if (levelRequired > from && levelRequired <= to)
			{
				if (slot.SlotType == ArmorySlotType.WEAPON)
				{
					ArmorySlotWeapon armorySlotWeapon = slot as ArmorySlotWeapon;
					if (!armorySlotWeapon.ShowInMarket)
					{
						continue;
					}
				}
				list.Add(slot);
			}
		}
		return list;
	}

	public long GetDailyRewardTimeLeft()
	{
		return m_GameStates.Player.DailyRewardTracker.GetTimeLeft();
	}

	/// <summary>
	/// Grants the reward for the current day once per counter period. Before the tutorial is done
	/// the counters are still advanced so no reward piles up, and nothing past the last configured
	/// day is granted.
	/// </summary>
	private void SetDailyReward()
	{
		DailyRewardContainer container = StaticData.Instance.DailyRewardData.Container;
		if (!MainController.IsTutorialComplete())
		{
			m_GameStates.Player.DailyRewardTracker.CheckCounters();
			return;
		}
		// A zero result from CheckCounters means no new reward period has started, so nothing is
		// granted.
		if (m_GameStates.Player.DailyRewardTracker.CheckCounters() == 0)
		{
			return;
		}
		if (m_GameStates.Player.DailyRewardDay >= container.Days.Count)
		{
			return;
		}
		if (m_GameStates.Player.DailyRewardDay >= 0)
		{
			ArmorySlotPack dailyRewardTodayAsPack = GetDailyRewardTodayAsPack();
			if (dailyRewardTodayAsPack != null)
			{
				// Granting the pack also shows its weapons in the market, so newly granted weapons
				// become visible.
				dailyRewardTodayAsPack.Buy(BonusSource.DailyReward);
				foreach (ArmorySlotWeapon item in from slot in dailyRewardTodayAsPack.GetPackSlots()
					where slot.SlotType == ArmorySlotType.WEAPON
					select slot)
				{
					item.ShowInMarket = true;
				}
				m_ShowDailyRewardToday = true;
			}
		}
		// The day counter advances even when the day has no pack, so empty days are still used up.
		m_GameStates.Player.DailyRewardDay++;
		m_GameStates.SaveStates();
		GameEvents.DailyRewardGet();
		// While fewer than seven rewards are claimed, schedules a reminder for 18:00 tomorrow; run
		// at 20:00, that is 22 hours, or 79200 seconds, away.
		if (m_GameStates.Player.DailyRewardDay < 7)
		{
			DateTime dateTime = DateTime.Today.AddDays(1.0);
			DateTime dateTime2 = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 18, 0, 0);
			double totalSeconds = (dateTime2 - DateTime.Now).TotalSeconds;
			PushNotifier.Show((int)totalSeconds, Translator.Get("push/statusbar"), Translator.Get("push/boxtitle"), Translator.Get("push/boxtext"));
		}
	}

	/// <summary>
	/// Gives a player with no resolvable primary weapon the first visible weapon slot for free,
	/// marking it bought before equipping since equipping requires ownership.
	/// </summary>
	private void SetDefaultEquip()
	{
		if (GetEquippedPrimaryWeaponSlot() == null && m_WeaponSlots.Count > 0)
		{
			m_GameStates.Shop.WeaponSlotInfo(m_WeaponSlots[0].SlotKey).Buyed = true;
			EquipMainCharacterPrimaryWeapon(m_WeaponSlots[0]);
			m_GameStates.SaveStates();
		}
	}

	private void OnLevelEnded(GameEvents.EventInfo info)
	{
		CleanupInvalidEquips();
	}

	/// <summary>
	/// Unequips every equipped item whose bought count has dropped to zero, for example after using
	/// the last one in a level.
	/// </summary>
	private void CleanupInvalidEquips()
	{
		foreach (ArmorySlotItem item in m_ItemSlots.FindAll((ArmorySlotItem x) => IsEquipped(x) && x.GetBuyedCount() == 0))
		{
			UnequipItem(item);
		}
		m_GameStates.SaveStates();
	}

	public bool IsEquipped(ArmorySlot slot)
	{
		return m_EquippedSlots.Contains(slot);
	}

	/// <summary>
	/// Deducts a price from local funds if enough is held. Gold and diamond spending is reported to
	/// stats, other currencies are deducted without it, and FREE and REAL always succeed without
	/// touching funds.
	/// </summary>
	public ArmoryOpResult PerformPayment(ArmoryPriceType priceType, int ammount)
	{
		PlayerFund funds = m_GameStates.Player.Funds;
		switch (priceType)
		{
		case ArmoryPriceType.GOLD:
			if (funds[ArmoryPriceType.GOLD] >= ammount)
			{
				NetStat.UseItem("Gold", ammount);
				funds[ArmoryPriceType.GOLD] -= ammount;
				m_GameStates.SaveStates();
				return ArmoryOpResult.OK_SUCCESS;
			}
			return ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY;
		case ArmoryPriceType.DIAMONDS:
			if (funds[ArmoryPriceType.DIAMONDS] >= ammount)
			{
				NetStat.UseItem("Diamonds", ammount);
				funds[ArmoryPriceType.DIAMONDS] -= ammount;
				m_GameStates.SaveStates();
				return ArmoryOpResult.OK_SUCCESS;
			}
			return ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY;
		case ArmoryPriceType.FREE:
		case ArmoryPriceType.REAL:
			return ArmoryOpResult.OK_SUCCESS;
		default:
			if (funds[priceType] >= ammount)
			{
				funds[priceType] -= ammount;
				m_GameStates.SaveStates();
				return ArmoryOpResult.OK_SUCCESS;
			}
			return ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY;
		}
	}

	/// <summary>
	/// Same checks as PerformPayment but without deducting, saving or reporting; VALOR has its own
	/// case but behaves like the default.
	/// </summary>
	public ArmoryOpResult IsPaymentAlowed(ArmoryPriceType priceType, int amount)
	{
		PlayerFund funds = m_GameStates.Player.Funds;
		switch (priceType)
		{
		case ArmoryPriceType.GOLD:
			if (funds[ArmoryPriceType.GOLD] >= amount)
			{
				return ArmoryOpResult.OK_SUCCESS;
			}
			return ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY;
		case ArmoryPriceType.DIAMONDS:
			if (funds[ArmoryPriceType.DIAMONDS] >= amount)
			{
				return ArmoryOpResult.OK_SUCCESS;
			}
			return ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY;
		case ArmoryPriceType.VALOR:
			if (funds[ArmoryPriceType.VALOR] >= amount)
			{
				return ArmoryOpResult.OK_SUCCESS;
			}
			return ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY;
		case ArmoryPriceType.FREE:
		case ArmoryPriceType.REAL:
			return ArmoryOpResult.OK_SUCCESS;
		default:
			if (funds[priceType] >= amount)
			{
				return ArmoryOpResult.OK_SUCCESS;
			}
			return ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY;
		}
	}

	/// <summary>
	/// Uses the first listed price type; a slot with no sell prices throws here.
	/// </summary>
	public void BuySlot(ArmorySlot slot, ArmoryOpCallbackAsync callback)
	{
		BuySlot(slot, slot.GetSellPrices()[0].PriceType, callback);
	}

	/// <summary>
	/// Validates the slot, then picks a path. Every outcome, including each early failure, is
	/// reported through the callback if one is given. Checks run in order: already owned, level too
	/// low, locked, price type not offered, then offline after the tutorial.
	/// </summary>
	public void BuySlot(ArmorySlot slot, ArmoryPriceType priceType, ArmoryOpCallbackAsync callback)
	{
		if (slot.IsBuyed())
		{
			if (callback != null)
			{
				callback(ArmoryOpResult.ERR_ALREADY_BUYED, priceType, slot);
			}
		}
		else if (MainController.Instance.GetCharacterLevel() < slot.GetLevelRequired())
		{
			if (callback != null)
			{
				callback(ArmoryOpResult.ERR_HIGHER_LEVEL_REQUIRED, priceType, slot);
			}
		}
		else if (!slot.IsUnlocked())
		{
			if (callback != null)
			{
				callback(ArmoryOpResult.ERR_SLOT_LOCKED, priceType, slot);
			}
		}
		else
		{
			ShopSlotPricePair pricePair = slot.GetSellPrices().FirstOrDefault((ShopSlotPricePair x) => x.PriceType == priceType);
			if (pricePair == null)
			{
				if (callback != null)
				{
					callback(ArmoryOpResult.ERR_UNKNOWN, priceType, slot);
				}
				return;
			}
			MainController instance = MainController.Instance;
			// Offline buying is allowed only before the tutorial is finished; after that every
			// non-store purchase needs the master server.
			if (!instance.Network.IsConnectedToMaster && MainController.IsTutorialComplete())
			{
				if (callback != null)
				{
					callback(ArmoryOpResult.ERR_NOT_CONNECTED, priceType, slot);
				}
				return;
			}
			string storeProductName = slot.GetShopTemplate().StoreProductName;
			// Real-money products go through the platform store; the result comes back through a
			// one-call StoreProductPurchased subscription, raised once SyncTransactions hears back
			// from the server.
			if (!string.IsNullOrEmpty(storeProductName) && pricePair.PriceType == ArmoryPriceType.REAL)
			{
				GameEventHandler<GameEvents.PurchaseInfo> handler = delegate(GameEvents.PurchaseInfo e)
				{
					if (callback != null)
					{
						ArmorySlot armorySlot = null;
						if (!string.IsNullOrEmpty(e.ProductId))
						{
							// The bought slot is looked up again from the event's product id, so
							// the callback receives the slot matching what the store reported.
							armorySlot = m_Slots.SingleOrDefault((ArmorySlot x) => e.ProductId.Equals(x.GetShopTemplate().StoreProductName));
						}
						if (e.Success)
						{
							if (armorySlot != null)
							{
								callback(ArmoryOpResult.OK_SUCCESS, priceType, armorySlot);
								// Bought-state is applied locally only when synchronized;
								// otherwise the next funds response is expected to bring it.
								if (IsSynchronized)
								{
									NetHandleBuyResult(new NSSlotBuyed
									{
										NetSlotId = armorySlot.NetSlotId,
										Result = 0
									});
								}
							}
							else
							{
								callback(ArmoryOpResult.ERR_UNKNOWN, priceType, slot);
							}
						}
						else
						{
							callback(ArmoryOpResult.ERR_PURCHASE_CANCELED, priceType, slot);
						}
					}
				};
				// Drops all earlier subscribers so only this purchase's handler receives the next
				// store result.
				GameEvents.OnStoreProductPurchased.Clear();
				uint eventHandlerId = GameEvents.OnStoreProductPurchased.Subscribe(GameEventFlag.OneCall, handler);
				// If the store refuses to start the purchase, the handler is removed so it cannot
				// fire for a later product.
				if (!Purchaser.BuyProductID(storeProductName))
				{
					GameEvents.OnStoreProductPurchased.Unsubscribe(eventHandlerId);
					if (callback != null)
					{
						callback(ArmoryOpResult.ERR_UNKNOWN, priceType, slot);
					}
				}
				return;
			}
			ArmoryOpResult armoryOpResult = IsPaymentAlowed(pricePair.PriceType, pricePair.Price);
			if (ArmoryOpResult.OK_SUCCESS == armoryOpResult)
			{
				// Tutorial path: payment and the buy result are applied locally with no server
				// round trip.
				if (!MainController.IsTutorialComplete())
				{
					ArmorySlotWeapon armorySlotWeapon = (ArmorySlotWeapon)GetSlotByShopTemplate(StaticData.Instance.ShopSettingsData.Container.TutorialSniperRifle);
					if (armorySlotWeapon == null)
					{
						Debug.LogError("Tutorial sniper rifle not found!");
						armoryOpResult = ArmoryOpResult.ERR_UNKNOWN;
					}
					else if (slot.NetSlotId == m_GreenPack.NetSlotId)
					{
						armoryOpResult = PerformPayment(pricePair.PriceType, pricePair.Price);
						if (ArmoryOpResult.OK_SUCCESS == armoryOpResult)
						{
							if (!armorySlotWeapon.IsBuyed())
							{
								NetHandleBuyResult(new NSSlotBuyed
								{
									NetSlotId = armorySlotWeapon.NetSlotId,
									Result = 0
								});
							}
							else
							{
								NetHandleBuyResult(new NSSlotBuyed
								{
									NetSlotId = GetEquippedPrimaryWeaponSlot().NetSlotId,
									Result = 1
								});
							}
						}
					}
					else
					{
						armoryOpResult = PerformPayment(pricePair.PriceType, pricePair.Price);
						if (ArmoryOpResult.OK_SUCCESS == armoryOpResult)
						{
							NetHandleBuyResult(new NSSlotBuyed
							{
								NetSlotId = slot.NetSlotId,
								Result = 0
							});
						}
					}
					if (callback != null)
					{
						callback(armoryOpResult, priceType, slot);
					}
				}
				else
				{
					// Online path: the server decides the outcome and the local copy follows its
					// answer.
					NetworkMasterListener.OnResponseDelegate response = delegate(int returnCode, string debugMessage, object data)
					{
						if (returnCode == 0 && data != null)
						{
							// Local funds are deducted only after the server accepts; if the local
							// balance is short, the funds are re-fetched to resync with the
							// server.
							if (ArmoryOpResult.OK_SUCCESS != PerformPayment(pricePair.PriceType, pricePair.Price))
							{
								MainController.Instance.StartCoroutine(NetRequestFunds());
							}
							NSSlotBuyed nSSlotBuyed = data as NSSlotBuyed;
							// The server's result byte is read as a weapon pack action;
							// UNKNOWN_ERROR is reported to the caller as ERR_UNKNOWN, any other
							// value as success.
							GameEvents.WeaponPackEventInfo.ActionType actionType = (GameEvents.WeaponPackEventInfo.ActionType)nSSlotBuyed.Result;
							NetHandleBuyResult(nSSlotBuyed);
							if (actionType != GameEvents.WeaponPackEventInfo.ActionType.UNKNOWN_ERROR)
							{
								GameEvents.BuySlot(GetSlotByNetId(nSSlotBuyed.NetSlotId));
							}
							// Only finishing a blueprint or a normal unlock counts as gaining a
							// new weapon.
							if (actionType == GameEvents.WeaponPackEventInfo.ActionType.BLUEPRINT_FINISHED || actionType == GameEvents.WeaponPackEventInfo.ActionType.NORMAL_UNLOCKED)
							{
								GameEvents.BuyNewWeaponSlot();
							}
							if (callback != null)
							{
								// The callback gets the slot the server says was bought, which for
								// packs can differ from the slot that was requested.
								callback((actionType == GameEvents.WeaponPackEventInfo.ActionType.UNKNOWN_ERROR) ? ArmoryOpResult.ERR_UNKNOWN : ArmoryOpResult.OK_SUCCESS, priceType, GetSlotByNetId(nSSlotBuyed.NetSlotId));
							}
						}
						else
						{
							NetClient.Core.Error error = (NetClient.Core.Error)returnCode;
							// A currency shortage reported by the server gets its own result; any
							// other server error is logged and reported as ERR_UNKNOWN.
							if (error != NetClient.Core.Error.NotEnoughCurrency)
							{
								Debug.LogWarning("Armory: slot buy operation failed: " + debugMessage + ". Code: " + error);
								if (callback != null)
								{
									callback(ArmoryOpResult.ERR_UNKNOWN, priceType, slot);
								}
							}
							else if (callback != null)
							{
								callback(ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY, priceType, slot);
							}
						}
					};
					NCBuySlot message = new NCBuySlot
					{
						NetSlotId = slot.NetSlotId,
						PriceType = (byte)priceType
					};
					MainController.Instance.Network.MasterServer.SendRequest(message, response);
				}
			}
			else if (callback != null)
			{
				callback(armoryOpResult, priceType, slot);
			}
		}
	}

	/// <summary>
	/// Builds a slot from a template through the template's own factory; returns null and logs an
	/// error when the template type has none.
	/// </summary>
	private ArmorySlot ConstructSlotByTemplate(ShopAbstractTemplate template)
	{
		ArmorySlot armorySlot = template.ConstructArmorySlot(this);
		if (armorySlot == null)
		{
			Debug.LogError("Couldn't create slot by template. Slot constructor not declared in template class!");
		}
		return armorySlot;
	}

	/// <summary>
	/// Returns the first slot with the given key, or null; an empty key matches only a slot whose
	/// key is empty.
	/// </summary>
	public ArmorySlot GetSlotByKey(string key)
	{
		return m_Slots.Find((ArmorySlot x) => x.SlotKey.Equals(key));
	}

	/// <summary>
	/// Finds the slot built from this template. If none exists, it hides the template, builds a
	/// slot for it and adds it to m_Slots only, not to any per-type list; the warning is logged
	/// even when building fails.
	/// </summary>
	public ArmorySlot GetSlotByShopTemplate(ShopAbstractTemplate template)
	{
		if (template == null)
		{
			return null;
		}
		ArmorySlot armorySlot = m_Slots.Find((ArmorySlot x) => x.GetShopTemplate().Equals(template));
		if (armorySlot == null)
		{
			template.Visible = false;
			armorySlot = ConstructSlotByTemplate(template);
			if (armorySlot != null)
			{
				m_Slots.Add(armorySlot);
			}
			Debug.LogWarning($"Couldn't find slot {template.name} by template: slot was created on fly. Did you forgot to add template to ShopSettings?");
		}
		return armorySlot;
	}

	/// <summary>
	/// Touches only the runtime set; callers must update the saved equip keys themselves.
	/// </summary>
	private ArmoryOpResult EquipSlot(ArmorySlot slot)
	{
		if (!IsEquipped(slot))
		{
			m_EquippedSlots.Add(slot);
			return ArmoryOpResult.OK_SUCCESS;
		}
		return ArmoryOpResult.ERR_ALREADY_EQUIPPED;
	}

	private void UnequipSlot(ArmorySlot slot)
	{
		m_EquippedSlots.Remove(slot);
	}

	public ArmorySlot[] GetAllSlots()
	{
		return m_Slots.ToArray();
	}

	public ArmorySlotArmor[] GetArmorSlots()
	{
		return m_ArmorSlots.ToArray();
	}

	/// <summary>
	/// Filters visible armor slots by the owner set on their armor template.
	/// </summary>
	public ArmorySlotArmor[] GetArmorSlots(StatsOwnerType owner)
	{
		return (from slot in m_ArmorSlots
			where slot.ArmorTemplate.ArmorOwner == owner
			select slot).ToArray();
	}

	/// <summary>
	/// Sums armor from every visible armor slot of the owner; UNKNOWN always gives 0.
	/// </summary>
	public int GetArmor(StatsOwnerType owner)
	{
		if (owner == StatsOwnerType.UNKNOWN)
		{
			return 0;
		}
		int armor = 0;
		foreach (ArmorySlotArmor armorSlot in m_ArmorSlots)
		{
			if (armorSlot.ArmorTemplate.ArmorOwner == owner)
			{
				armor += armorSlot.GetArmor();
			}
		}
		return armor;
	}

	/// <summary>
	/// Player health grows 7.5% per level from 400 and mercenary health 5% per level from 150,
	/// truncated. Level 10 gives 824 for the player and 244 for a mercenary; level 0 gives 400 and
	/// 150.
	/// </summary>
	public int GetBaseHealth(StatsOwnerType owner, ushort level)
	{
		switch (owner)
		{
		case StatsOwnerType.PLAYER:
			return (int)Math.Truncate((double)(400f * Mathf.Pow(1.075f, level)));
		case StatsOwnerType.MERC1:
		case StatsOwnerType.MERC2:
		case StatsOwnerType.MERC3:
			return (int)Math.Truncate((double)(150f * Mathf.Pow(1.05f, level)));
		default:
			return 0;
		}
	}

	/// <summary>
	/// Base health at the current character level plus the health of every visible armor slot the
	/// owner has.
	/// </summary>
	public int GetHealth(StatsOwnerType owner)
	{
		if (owner == StatsOwnerType.UNKNOWN)
		{
			return 0;
		}
		int health = GetBaseHealth(owner, (ushort)MainController.Instance.GetCharacterLevel());
		foreach (ArmorySlotArmor armorSlot in m_ArmorSlots)
		{
			if (armorSlot.ArmorTemplate.ArmorOwner == owner)
			{
				health += armorSlot.GetHealth();
			}
		}
		return health;
	}

	public void ClearItemsOverride(ItemsOverrideStage stage)
	{
		foreach (ArmorySlotItem itemSlot in m_ItemSlots)
		{
			itemSlot.ClearOverrides(stage);
		}
	}

	/// <summary>
	/// Sets how many of each item may be carried into the given mode: 50 in challenge, 1 in
	/// deathmatch, 5 otherwise. Each item slot is told whether it is equipped, and the cap is
	/// applied to all of them.
	/// </summary>
	public void GrabItemsToBattle(GameMode mode)
	{
		int maxItemCount;
		switch (mode)
		{
		case GameMode.Challenge:
			maxItemCount = 50;
			break;
		case GameMode.DeathMatch:
			maxItemCount = 1;
			break;
		default:
			maxItemCount = 5;
			break;
		}
		foreach (ArmorySlotItem itemSlot in m_ItemSlots)
		{
			itemSlot.GrabToBattle(IsEquipped(itemSlot), maxItemCount);
		}
	}

	public void ClearMercDeathStates()
	{
		foreach (ArmorySlotMercenary mercenarySlot in m_MercenarySlots)
		{
			mercenarySlot.SetChallengeDeathState(value: false);
		}
	}

	/// <summary>
	/// PvP items report success without being equipped. The checks run in order: inventory full,
	/// already equipped, none owned; a full inventory is reported even for an item that is already
	/// equipped.
	/// </summary>
	public ArmoryOpResult EquipItem(ArmorySlotItem item)
	{
		if (item.IsPvP())
		{
			return ArmoryOpResult.OK_SUCCESS;
		}
		ArmorySlotItem[] equipedItems = GetEquipedItems();
		// The cap comes from the current character level through GetItemSlotsMaxCount.
		if (equipedItems.Length >= GetItemSlotsMaxCount())
		{
			return ArmoryOpResult.ERR_INVENTORY_OVERLOADED;
		}
		if (equipedItems.Contains(item))
		{
			return ArmoryOpResult.ERR_ALREADY_EQUIPPED;
		}
		if (item.GetBuyedCount() <= 0)
		{
			return ArmoryOpResult.ERR_NOT_BUYED;
		}
		ArmoryOpResult armoryOpResult = EquipSlot(item);
		if (ArmoryOpResult.OK_SUCCESS == armoryOpResult)
		{
			m_GameStates.Player.Equip.Items.Add(item.SlotKey);
			m_GameStates.SaveStates();
		}
		return armoryOpResult;
	}

	/// <summary>
	/// Always returns success; items that are not equipped are left as they are.
	/// </summary>
	public ArmoryOpResult UnequipItem(ArmorySlotItem item)
	{
		if (item.IsPvP())
		{
			return ArmoryOpResult.OK_SUCCESS;
		}
		if (IsEquipped(item))
		{
			m_GameStates.Player.Equip.Items.Remove(item.SlotKey);
			m_GameStates.SaveStates();
			UnequipSlot(item);
		}
		return ArmoryOpResult.OK_SUCCESS;
	}

	public int GetItemSlotsMaxCount()
	{
		return StaticData.Instance.InventoryItemUnlocksData.GetInventoryItemsMaxCount(MainController.Instance.GetCharacterLevel());
	}

	/// <summary>
	/// Selects the item slots from the equipped set; the IsEquipped test is always true for entries
	/// of that set.
	/// </summary>
	public ArmorySlotItem[] GetEquipedItems()
	{
		return (from x in m_EquippedSlots
			where x is ArmorySlotItem && IsEquipped(x)
			select x).ToList().ConvertAll((ArmorySlot e) => (ArmorySlotItem)e).ToArray();
	}

	public ArmorySlotItem[] GetItemSlots()
	{
		return m_ItemSlots.ToArray();
	}

	public ArmorySlotItem GetItemSlot(ItemEnum itemEnum)
	{
		return m_ItemSlots.Find((ArmorySlotItem slot) => slot.ItemTemplate.ItemType == itemEnum);
	}

	/// <summary>
	/// Clears whichever of the primary or secondary key this weapon occupies; a weapon in the
	/// equipped set but in neither key is left equipped.
	/// </summary>
	public void UnequipWeapon(ArmorySlotWeapon weapon)
	{
		if (weapon != null && IsEquipped(weapon))
		{
			if (GetEquippedPrimaryWeaponSlot() == weapon)
			{
				UnequipSlot(GetSlotByKey(m_GameStates.Player.Equip.PrimarySlotKey));
				m_GameStates.Player.Equip.PrimarySlotKey = string.Empty;
				m_GameStates.SaveStates();
			}
			else if (GetEquippedSecondaryWeaponSlot() == weapon)
			{
				UnequipSlot(GetSlotByKey(m_GameStates.Player.Equip.SecondarySlotKey));
				m_GameStates.Player.Equip.SecondarySlotKey = string.Empty;
				m_GameStates.SaveStates();
			}
		}
	}

	/// <summary>
	/// Unequips the current primary, then the weapon itself in case it was the secondary, so one
	/// weapon never fills both hands. The server is told only when connected to the master server.
	/// </summary>
	public ArmoryOpResult EquipMainCharacterPrimaryWeapon(ArmorySlotWeapon weapon)
	{
		if (!weapon.IsBuyed())
		{
			return ArmoryOpResult.ERR_NOT_BUYED;
		}
		UnequipWeapon(GetEquippedPrimaryWeaponSlot());
		UnequipWeapon(weapon);
		ArmoryOpResult armoryOpResult = EquipSlot(weapon);
		if (ArmoryOpResult.OK_SUCCESS == armoryOpResult)
		{
			m_GameStates.Player.Equip.PrimarySlotKey = weapon.SlotKey;
			m_GameStates.SaveStates();
			if (MainController.Instance.Network.IsConnectedToMaster)
			{
				NetSendEquippedWeapons(null);
			}
		}
		return armoryOpResult;
	}

	/// <summary>
	/// Mirror of the primary case, except the equipped weapons are sent to the server without first
	/// checking the connection.
	/// </summary>
	public ArmoryOpResult EquipMainCharacterSecondaryWeapon(ArmorySlotWeapon weapon)
	{
		if (!weapon.IsBuyed())
		{
			return ArmoryOpResult.ERR_NOT_BUYED;
		}
		UnequipWeapon(GetEquippedSecondaryWeaponSlot());
		UnequipWeapon(weapon);
		ArmoryOpResult armoryOpResult = EquipSlot(weapon);
		if (ArmoryOpResult.OK_SUCCESS == armoryOpResult)
		{
			m_GameStates.Player.Equip.SecondarySlotKey = weapon.SlotKey;
			m_GameStates.SaveStates();
			NetSendEquippedWeapons(null);
		}
		return armoryOpResult;
	}

	/// <summary>
	/// Only checks that the weapon is owned and can be enhanced further; it changes no state.
	/// </summary>
	public ArmoryOpResult EnhanceWeaponSingle(ArmorySlotWeapon weaponSlot)
	{
		if (!weaponSlot.IsBuyed())
		{
			return ArmoryOpResult.ERR_NOT_BUYED;
		}
		if (!weaponSlot.IsEnhanceable())
		{
			return ArmoryOpResult.ERR_MAX_ENHANCE_LEVEL_REACHED;
		}
		return ArmoryOpResult.OK_SUCCESS;
	}

	/// <summary>
	/// The cast throws if the saved primary key belongs to a slot that is not a weapon; an unknown
	/// key gives null.
	/// </summary>
	public ArmorySlotWeapon GetEquippedPrimaryWeaponSlot()
	{
		return (ArmorySlotWeapon)GetSlotByKey(m_GameStates.Player.Equip.PrimarySlotKey);
	}

	public ArmorySlotWeapon GetEquippedSecondaryWeaponSlot()
	{
		return (ArmorySlotWeapon)GetSlotByKey(m_GameStates.Player.Equip.SecondarySlotKey);
	}

	public ArmorySlotWeapon[] GetWeaponSlots()
	{
		return m_WeaponSlots.ToArray();
	}

	public ArmorySlotWeapon[] GetBuyedWeaponSlots()
	{
		return m_WeaponSlots.FindAll((ArmorySlotWeapon x) => x.IsBuyed()).ToArray();
	}

	public ArmorySlotWeapon GetWeaponSlot(WeaponInfoContainer weaponInfoContainer)
	{
		return m_WeaponSlots.Find((ArmorySlotWeapon weaponSlot) => weaponSlot.WeaponTemplate.Weapon.Equals(weaponInfoContainer));
	}

	/// <summary>
	/// Runs once; both PvP item slots must exist among the visible item slots.
	/// </summary>
	private void CacheWeaponTypeNetSlots()
	{
		m_RocketNetSlotID = m_ItemSlots.SingleOrDefault((ArmorySlotItem x) => x.ItemTemplate.ItemType == ItemEnum.PVP_ROCKET_LAUNCHER).NetSlotId;
		m_GrenadeNetSlotID = m_ItemSlots.SingleOrDefault((ArmorySlotItem x) => x.ItemTemplate.ItemType == ItemEnum.PVP_GRENADE).NetSlotId;
	}

	/// <summary>
	/// Weapon types other than rocket launcher and grenade map to net slot 0.
	/// </summary>
	public byte GetNetSlotForWeaponType(WeaponType weaponType)
	{
		switch (weaponType)
		{
		case WeaponType.ROCKET_LAUNCHER:
			return m_RocketNetSlotID;
		case WeaponType.GRENADE:
			return m_GrenadeNetSlotID;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Higher power of the equipped primary and secondary weapons; an empty hand counts as 0.
	/// </summary>
	public int GetMaxWeaponPower()
	{
		ArmorySlotWeapon equippedPrimaryWeaponSlot = GetEquippedPrimaryWeaponSlot();
		int primaryPower = (equippedPrimaryWeaponSlot != null) ? equippedPrimaryWeaponSlot.GetPower() : 0;
		ArmorySlotWeapon equippedSecondaryWeaponSlot = GetEquippedSecondaryWeaponSlot();
		int secondaryPower = (equippedSecondaryWeaponSlot != null) ? equippedSecondaryWeaponSlot.GetPower() : 0;
		return Mathf.Max(primaryPower, secondaryPower);
	}

	/// <summary>
	/// Pays in diamonds first and adds gold only if that succeeds: 3 diamonds become 300 gold.
	/// </summary>
	public ArmoryOpResult ConvertDiamondsToGold(int Diamonds)
	{
		ArmoryOpResult armoryOpResult = PerformPayment(ArmoryPriceType.DIAMONDS, Diamonds);
		if (ArmoryOpResult.OK_SUCCESS == armoryOpResult)
		{
			m_GameStates.Player.Funds[ArmoryPriceType.GOLD] += Diamonds * GetDiamondToGoldExchangeRate();
			m_GameStates.SaveStates();
		}
		return armoryOpResult;
	}

	public int GetDiamondToGoldExchangeRate()
	{
		return 100;
	}

	public ArmorySlotCurrency GetEnergyRefillSlot(ArmoryPriceType energyType)
	{
		// Single throws unless exactly one visible currency slot exists for the given currency.
		return m_CurrencySlots.Single((ArmorySlotCurrency slot) => slot.CurrencyTemplate.Currency == energyType);
	}

	public ArmorySlotCurrency[] GetCurrencySlots()
	{
		return m_CurrencySlots.ToArray();
	}

	public ArmorySlotPack[] GetPackSlots()
	{
		return m_PackSlots.ToArray();
	}

	/// <summary>
	/// Returns the first visible pack that is unlocked, not yet bought, and not listed in the
	/// HidePacks of any bought pack; null when none qualifies.
	/// </summary>
	public ArmorySlotPack GetFirstAvailablePackSlot()
	{
		return m_PackSlots.FirstOrDefault((ArmorySlotPack pack) => pack.IsUnlocked() && !pack.IsBuyed() && !m_PackSlots.Any((ArmorySlotPack p) => p.IsBuyed() && p.PackTemplate.HidePacks.Contains(pack.PackTemplate)));
	}

	public ArmorySlotWeaponPack GetGreenPack()
	{
		return m_GreenPack;
	}

	public ArmorySlotWeaponPack GetPurplePack()
	{
		return m_PurplePack;
	}

	public ArmorySlotWeapon GetRpgSlot()
	{
		return m_RpgSlot;
	}

	/// <summary>
	/// Active state is stored in the mercenary's saved slot info, not on the slot object.
	/// </summary>
	public void SetMercenaryActiveState(ArmorySlotMercenary mercenary, bool active)
	{
		m_GameStates.Shop.MercenarySlotInfo(mercenary.SlotKey).Active = active;
		m_GameStates.SaveStates();
	}

	public bool GetMercenaryActiveState(ArmorySlotMercenary mercenary)
	{
		if (mercenary == null)
		{
			return false;
		}
		return m_GameStates.Shop.MercenarySlotInfo(mercenary.SlotKey).Active;
	}

	public ArmorySlotMercenary[] GetMercenarySlots()
	{
		return m_MercenarySlots.ToArray();
	}

	public ArmorySlotMercenary[] GetBuyedMercenarySlots()
	{
		return m_MercenarySlots.FindAll((ArmorySlotMercenary x) => x.IsBuyed()).ToArray();
	}

	public ArmorySlotSkill[] GetSkillSlots()
	{
		return m_SkillSlots.ToArray();
	}

	public ArmorySlotSkill[] GetSkillSlots(StatsOwnerType owner)
	{
		return (from x in m_SkillSlots
			where x.SkillTemplate.Owner == owner
			select x).ToArray();
	}

	/// <summary>
	/// Maps a controller to its stats owner: the main character is PLAYER, assault, machinegun and
	/// sniper mercenaries are MERC2, MERC3 and MERC1, anything else stays UNKNOWN. For each of that
	/// owner's visible skills it returns the level entry at the current enhance level.
	/// </summary>
	public ShopSkillLevel[] GetSkillsFor(BaseCharacterController owner)
	{
		StatsOwnerType type = StatsOwnerType.UNKNOWN;
		if (owner is MainCharacterController)
		{
			type = StatsOwnerType.PLAYER;
		}
		if (owner is AICharacterController)
		{
			switch ((owner as AICharacterController).MercenaryType)
			{
			case MercenaryType.MT_ASSAULT:
				type = StatsOwnerType.MERC2;
				break;
			case MercenaryType.MT_MACHINEGUN:
				type = StatsOwnerType.MERC3;
				break;
			case MercenaryType.MT_SNIPER:
				type = StatsOwnerType.MERC1;
				break;
			}
		}
		ArmorySlotSkill[] skillSlots = GetSkillSlots(type);
		return skillSlots.Convert((ArmorySlotSkill slot) => slot.SkillTemplate.Levels[slot.GetEnhanceLevel()]);
	}

	/// <summary>
	/// Read-once flag: returns true the first time after a reward is granted or reset, then false
	/// until set again.
	/// </summary>
	public bool IsDailyRewardApplied()
	{
		if (m_ShowDailyRewardToday)
		{
			m_ShowDailyRewardToday = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The day index is capped at the last configured day: with 7 days and a counter of 9, day
	/// index 6 is used. Returns null when that day has no pack.
	/// </summary>
	public ArmorySlotPack GetDailyRewardTodayAsPack()
	{
		List<DailyRewardContainer.DailyRewardItem> days = StaticData.Instance.DailyRewardData.Container.Days;
		DailyRewardContainer.DailyRewardItem dailyRewardItem = days[Mathf.Min(m_GameStates.Player.DailyRewardDay, days.Count - 1)];
		if (dailyRewardItem.Pack == null)
		{
			return null;
		}
		return (ArmorySlotPack)GetSlotByShopTemplate(dailyRewardItem.Pack);
	}

	/// <summary>
	/// Restarts the reward cycle from day 0 and marks the reward as shown without granting anything
	/// here.
	/// </summary>
	public void ForceResetDailyReward()
	{
		MainController.GameStates.Player.DailyRewardDay = 0;
		MainController.GameStates.SaveStates();
		m_ShowDailyRewardToday = true;
	}

	/// <summary>
	/// Matches the code against the promo table ignoring case; SingleOrDefault throws if two
	/// entries match. A reward already owned counts as a used promo code.
	/// </summary>
	public ArmoryOpResult ApplyPromoCode(string code)
	{
		PromoRewardPair promoRewardPair = StaticData.Instance.PromoRewardData.GetPairs().SingleOrDefault((PromoRewardPair x) => x.Key.Equals(code, StringComparison.OrdinalIgnoreCase));
		if (promoRewardPair != null)
		{
			ArmorySlot slotByShopTemplate = GetSlotByShopTemplate(promoRewardPair.Reward);
			if (slotByShopTemplate != null)
			{
				if (!slotByShopTemplate.IsBuyed())
				{
					slotByShopTemplate.Buy(BonusSource.PromoCode);
					m_GameStates.SaveStates();
					return ArmoryOpResult.OK_SUCCESS;
				}
				return ArmoryOpResult.ERR_PROMO_ALREADY_USED;
			}
		}
		return ArmoryOpResult.ERR_PROMO_INVALID;
	}

	/// <summary>
	/// Grants the roulette pack without the ownership check used for promo codes.
	/// </summary>
	public ArmoryOpResult ApplyRouletteReward(ShopPackTemplate pack)
	{
		ArmorySlot slotByShopTemplate = GetSlotByShopTemplate(pack);
		if (slotByShopTemplate != null)
		{
			slotByShopTemplate.Buy(BonusSource.Roulette);
			m_GameStates.SaveStates();
			return ArmoryOpResult.OK_SUCCESS;
		}
		return ArmoryOpResult.ERR_UNKNOWN;
	}

	/// <summary>
	/// Price doubles with each death from a base of 5: 1 death costs 5, 3 deaths cost 20. A count
	/// of 0 gives 2.5, which rounds to even, giving 2.
	/// </summary>
	public int GetResurrectionPrice(int playerKilledCount)
	{
		return Mathf.RoundToInt(5f * Mathf.Pow(2f, playerKilledCount - 1));
	}

	/// <summary>
	/// Charged in diamonds; the diamond use is reported to stats again here on top of the report
	/// PerformPayment makes.
	/// </summary>
	public ArmoryOpResult BuyResurrection(int playerKilledCount)
	{
		int resurrectionPrice = GetResurrectionPrice(playerKilledCount);
		ArmoryOpResult armoryOpResult = PerformPayment(ArmoryPriceType.DIAMONDS, resurrectionPrice);
		if (ArmoryOpResult.OK_SUCCESS == armoryOpResult)
		{
			NetStat.BuyItem("Resurrection", 1);
			NetStat.UseItem("Diamonds", resurrectionPrice);
		}
		return armoryOpResult;
	}

	/// <summary>
	/// Builds a standalone weapon slot for another player: combat stats come from the local slot
	/// with this net id, visuals from the given container or, if none, from that same weapon. Id 0,
	/// an unknown id or a non-weapon slot gives null.
	/// </summary>
	public ArmorySlotWeapon NetGenerateWeaponSlot(byte baseNetSlotId, WeaponInfoContainer visualInfoContainer = null)
	{
		if (baseNetSlotId == 0)
		{
			return null;
		}
		ArmorySlot armorySlot = m_Slots.Find((ArmorySlot x) => x.NetSlotId == baseNetSlotId);
		if (armorySlot == null || !(armorySlot is ArmorySlotWeapon))
		{
			return null;
		}
		ArmorySlotWeapon armorySlotWeapon = armorySlot as ArmorySlotWeapon;
		WeaponInfoContainer weapon = armorySlotWeapon.WeaponTemplate.Weapon;
		if (visualInfoContainer == null)
		{
			visualInfoContainer = weapon;
		}
		// Fresh ScriptableObject instances are made so changes to this slot never reach the shared
		// template; the slot is not added to m_Slots.
		ShopWeaponTemplate shopWeaponTemplate = ScriptableObject.CreateInstance<ShopWeaponTemplate>();
		shopWeaponTemplate.Weapon = ScriptableObject.CreateInstance<WeaponInfoContainer>();
		WeaponInfoContainer weaponCopy = shopWeaponTemplate.Weapon;
		weaponCopy.AmmoInClip = weapon.AmmoInClip;
		weaponCopy.BulletsPerShot = weapon.BulletsPerShot;
		weaponCopy.Damage = weapon.Damage;
		weaponCopy.ErrorAngleForShot = weapon.ErrorAngleForShot;
		weaponCopy.ErrorAngleLowerSpeed = weapon.ErrorAngleLowerSpeed;
		weaponCopy.MinErrorAngle = weapon.MinErrorAngle;
		weaponCopy.FireDelay = weapon.FireDelay;
		weaponCopy.FireRate = weapon.FireRate;
		weaponCopy.HideAimMuzzleFlash = weapon.HideAimMuzzleFlash;
		weaponCopy.ImpactForce = weapon.ImpactForce;
		weaponCopy.MaxErrorAngle = weapon.MaxErrorAngle;
		weaponCopy.MicroRecoil = weapon.MicroRecoil;
		weaponCopy.MicroRecoilTime = weapon.MicroRecoilTime;
		weaponCopy.RecoilBackSpeed = weapon.RecoilBackSpeed;
		weaponCopy.RecoilBase = weapon.RecoilBase;
		weaponCopy.RecoilRandom = weapon.RecoilRandom;
		weaponCopy.ReloadTime = weapon.ReloadTime;
		weaponCopy.WeaponType = weapon.WeaponType;
		weaponCopy.WeaponPriceType = weapon.WeaponPriceType;
		weaponCopy.SpriteName = weapon.SpriteName;
		weaponCopy.WeaponPrefab = visualInfoContainer.WeaponPrefab;
		weaponCopy.UpgradeWeaponInfo = visualInfoContainer.UpgradeWeaponInfo;
		weaponCopy.WeaponNameKey = visualInfoContainer.WeaponNameKey;
		weaponCopy.OvverideUpgradeInfo = visualInfoContainer.OvverideUpgradeInfo;
		weaponCopy.MarketWeaponPrefab = visualInfoContainer.MarketWeaponPrefab;
		// Rocket launchers keep the base projectile prefab; every other weapon type takes the
		// bullet from the visual container.
		weaponCopy.BulletPrefab = ((weaponCopy.WeaponType == WeaponType.ROCKET_LAUNCHER) ? weapon.BulletPrefab : visualInfoContainer.BulletPrefab);
		shopWeaponTemplate.EnhanceSettings = armorySlotWeapon.WeaponTemplate.EnhanceSettings;
		shopWeaponTemplate.EnhanceLevelsCount = armorySlotWeapon.WeaponTemplate.EnhanceLevelsCount;
		shopWeaponTemplate.NetSlotId = armorySlotWeapon.WeaponTemplate.NetSlotId;
		return new ArmorySlotWeapon(shopWeaponTemplate, isNetworkInstance: true);
	}

	public ArmorySlot GetSlotByNetId(byte id)
	{
		return m_Slots.Find((ArmorySlot x) => x.NetSlotId == id);
	}

	/// <summary>
	/// Sends the net ids of both equipped weapons, with 0 for an empty hand.
	/// </summary>
	public void NetSendEquippedWeapons(NetworkMasterListener.OnResponseDelegate callback)
	{
		ArmorySlotWeapon equippedPrimaryWeaponSlot = GetEquippedPrimaryWeaponSlot();
		byte primaryWeaponSlotId = (equippedPrimaryWeaponSlot != null) ? equippedPrimaryWeaponSlot.WeaponTemplate.NetSlotId : ((byte)0);
		ArmorySlotWeapon equippedSecondaryWeaponSlot = GetEquippedSecondaryWeaponSlot();
		byte secondaryWeaponSlotId = (equippedSecondaryWeaponSlot != null) ? equippedSecondaryWeaponSlot.WeaponTemplate.NetSlotId : ((byte)0);
		MainController.Instance.Network.MasterServer.SendRequest(new NCEquipWeapons
		{
			PrimaryWeaponSlotId = primaryWeaponSlotId,
			SecondaryWeaponSlotId = secondaryWeaponSlotId
		}, callback);
	}

	/// <summary>
	/// Keeps polling the master server until a funds response is applied or the connection drops.
	/// Before the tutorial is done it only waits in 5-second steps; afterwards, pending store
	/// transactions are pushed first, every 3 seconds, and funds are requested every 15 seconds.
	/// </summary>
	private IEnumerator NetRequestFunds()
	{
		bool waiting = true;
		NetworkMasterListener.OnResponseDelegate localResponse = delegate(int returnCode, string debugMessage, object data)
		{
			// A failed or empty response leaves waiting set, so the loop sends another request
			// after the next wait.
			if (returnCode == 0 && data != null)
			{
				NSFundsTotal nSFundsTotal = data as NSFundsTotal;
				m_GameStates.Player.Nick = nSFundsTotal.Nick;
				AchievementManager.Instance.SetAchievementFunds(nSFundsTotal.Achievements);
				DummySwimmer.Int[] pocket = m_GameStates.Player.Funds.Pocket;
				foreach (CurrencyInfo currency in nSFundsTotal.Currencies)
				{
					// Currency types are used as indexes into the local pocket; types beyond its
					// length are logged and dropped.
					if (currency.CurrencyType < pocket.Length)
					{
						pocket[(int)currency.CurrencyType].Val = currency.Count;
					}
					else
					{
						Debug.LogError("NetRequestFunds> funds droped!");
					}
				}
				m_GameStates.Player.Funds.SetEnergyUpdateTime(nSFundsTotal.SecondsToEnergyUpdate);
				// Each state category is cleared and rebuilt from the server lists, so anything
				// the server does not report is no longer owned locally.
				m_GameStates.Shop.ClearItemData();
				foreach (ItemInfo item in nSFundsTotal.Items)
				{
					ArmorySlot slotByNetId = GetSlotByNetId(item.NetSlotId);
					if (slotByNetId is ArmorySlotItem)
					{
						ItemStateInfo itemStateInfo = m_GameStates.Shop.ItemSlotInfo(slotByNetId.SlotKey);
						// Only the first counter of an item is set from the server's count.
						itemStateInfo.Counters[0] = item.Count;
						continue;
					}
					Debug.LogWarning($"NetRequestFunds: received unknown ({item.NetSlotId}) item slot!");
				}
				m_GameStates.Shop.ClearArmorData();
				foreach (ArmorInfo armor in nSFundsTotal.Armors)
				{
					ArmorySlot armorSlot = GetSlotByNetId(armor.NetSlotId);
					if (!(armorSlot is ArmorySlotArmor))
					{
						Debug.LogWarning("NetRequestFunds: received unknown armor slot!");
						continue;
					}
					ArmorStateInfo armorStateInfo = m_GameStates.Shop.ArmorSlotInfo(armorSlot.SlotKey);
					armorStateInfo.EnhanceLevel = armor.EnhanceLevel;
				}
				m_GameStates.Shop.ClearMercData();
				foreach (MercInfo mercenary in nSFundsTotal.Mercenaries)
				{
					ArmorySlot mercenarySlot = GetSlotByNetId(mercenary.NetSlotId);
					if (!(mercenarySlot is ArmorySlotMercenary))
					{
						Debug.LogWarning("NetRequestFunds: received unknown mercenary slot!");
						continue;
					}
					MercenaryStateInfo mercenaryStateInfo = m_GameStates.Shop.MercenarySlotInfo(mercenarySlot.SlotKey);
					mercenaryStateInfo.Buyed = true;
					mercenaryStateInfo.Exp = mercenary.Experience;
					mercenaryStateInfo.Active = mercenary.Equipped;
				}
				m_GameStates.Shop.ClearWeaponData();
				foreach (WeaponInfo weapon in nSFundsTotal.Weapons)
				{
					ArmorySlot weaponSlot = GetSlotByNetId(weapon.NetSlotId);
					if (weaponSlot == null || weaponSlot.SlotType != ArmorySlotType.WEAPON)
					{
						Debug.LogWarning("NetRequestFunds: received unknown weapon slot!");
						continue;
					}
					WeaponStateInfo weaponStateInfo = m_GameStates.Shop.WeaponSlotInfo(weaponSlot.SlotKey);
					weaponStateInfo.EnhanceLevel = weapon.EnhanceLevel;
					weaponStateInfo.BlueprintLevel = weapon.BlueprintLevel;
					weaponStateInfo.Buyed = true;
				}
				m_GameStates.Shop.ClearSkillData();
				foreach (SkillInfo skill in nSFundsTotal.Skills)
				{
					ArmorySlot skillSlot = GetSlotByNetId(skill.NetSlotId);
					if (skillSlot == null || skillSlot.SlotType != ArmorySlotType.SKILL)
					{
						Debug.LogWarning("NetRequestFunds: received unknown skill slot!");
						continue;
					}
					SkillStateInfo skillStateInfo = m_GameStates.Shop.SkillSlotInfo(skillSlot.SlotKey);
					skillStateInfo.Level = skill.Level;
				}
				// Sets the loop flag false before firing events; the loop notices it only after
				// its current wait ends.
				m_GameStates.SaveStates();
				waiting = false;
				GameEvents.OnPlayerFundsChanged.Invoke(GameEvents.ZeroInfo);
				IsSynchronized = true;
				// Sends the local weapon choice back so the server matches this client after a
				// sync.
				NetSendEquippedWeapons(null);
			}
		};
		while (waiting)
		{
			MainController main = MainController.Instance;
			NetworkClient net = main.Network;
			if (!MainController.IsTutorialComplete())
			{
				yield return CoroutineUtilities.WaitForRealTime(5f);
			}
			else
			{
				if (!net.IsConnectedToMaster)
				{
					break;
				}
				List<TransactionInfo> transactions = m_GameStates.Shop.GetPendingTransactions();
				if (transactions.Count > 0)
				{
					SyncTransactions();
					yield return CoroutineUtilities.WaitForRealTime(3f);
				}
				else
				{
					net.MasterServer.SendRequest(new NCRequestFunds(), localResponse);
					yield return CoroutineUtilities.WaitForRealTime(15f);
				}
			}
		}
	}

	/// <summary>
	/// Applies a buy result to the local slot. For weapons the result byte picks the action:
	/// unlocks buy the weapon, enhances raise its level, blueprint results add one blueprint. Any
	/// other slot type is simply bought, whatever the result.
	/// </summary>
	private void NetHandleBuyResult(NSSlotBuyed data)
	{
		ArmorySlot slotByNetId = GetSlotByNetId(data.NetSlotId);
		if (slotByNetId == null)
		{
			Debug.LogError("NetHandleBuyResult failed: slot not found!");
			return;
		}
		if (slotByNetId.SlotType == ArmorySlotType.WEAPON)
		{
			ArmorySlotWeapon armorySlotWeapon = slotByNetId as ArmorySlotWeapon;
			switch ((GameEvents.WeaponPackEventInfo.ActionType)data.Result)
			{
			case GameEvents.WeaponPackEventInfo.ActionType.NORMAL_UNLOCKED:
				armorySlotWeapon.Buy(BonusSource.MINE);
				break;
			case GameEvents.WeaponPackEventInfo.ActionType.NORMAL_ENHANCED:
				armorySlotWeapon.EnhanceSingle();
				break;
			case GameEvents.WeaponPackEventInfo.ActionType.BLUEPRINT_UNLOCKED:
				armorySlotWeapon.Buy(BonusSource.MINE);
				break;
			case GameEvents.WeaponPackEventInfo.ActionType.BLUEPRINT_ACCOMULATED:
				armorySlotWeapon.AccumulateBlueprintSingle();
				break;
			case GameEvents.WeaponPackEventInfo.ActionType.BLUEPRINT_FINISHED:
				armorySlotWeapon.AccumulateBlueprintSingle();
				break;
			case GameEvents.WeaponPackEventInfo.ActionType.BLUEPRINT_ENHANCED:
				armorySlotWeapon.EnhanceSingle();
				break;
			default:
				Debug.LogError("NetHandleBuyResult failed: unknown server error!");
				break;
			}
			// Saves and raises the weapon pack event even for an unknown result code, passing that
			// code along.
			m_GameStates.SaveStates();
			GameEvents.WeaponPackBuyed(new GameEvents.WeaponPackEventInfo(armorySlotWeapon, (GameEvents.WeaponPackEventInfo.ActionType)data.Result));
			return;
		}
		slotByNetId.Buy(BonusSource.MINE);
		m_GameStates.SaveStates();
	}

	public bool IsGear(ArmoryPriceType priceType)
	{
		return m_GearPriceTypes.Contains(priceType);
	}
}
