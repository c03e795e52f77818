/*
 * Drives a step-by-step onboarding flow by keeping one persisted tutorial stage and reacting to
 * GUI panel events and battle hints. Initialize resolves the panels once and subscribes handlers.
 * Each handler checks the current stage and, on a match, hands a chain of HelperMessage steps to
 * the helper panel. Some click callbacks move the stage forward directly, while completed missions
 * and lobby pre-show events move it through the lookup tables built in the constructor. The full
 * path runs START_MISSION, BUY_SECONADY_WEAPON, EQUIP_WEAPON, BATTLE_SWAP_WEAPON, UPGRADE_WEAPON,
 * BATTLE_HAZARD_TUTORIAL, BUY_MERCENARY, BATTLE_MERCENARY_TRY, UPGRADE_ARMOR, BUY_ITEM,
 * BATTLE_USE_ITEM, FB_CONNECT and FINISHED_TUTORIAL. AckHelperInvokeHandler serves in-battle hint
 * requests and reports each result through the helper's AckActionStatus.
 */
using Gui;
using Gui.Mono;
using Gui.Panels;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Serializable lets Unity store the two public fields below with whatever object holds this
/// controller.
/// </summary>
[System.Serializable]
public class TutorialController
{
	/// <summary>
	/// Composite key for the mission-completion table: a mission index together with the stage that
	/// was current when that mission finished. Equals and GetHashCode are overridden so that two
	/// separately built keys with equal fields find the same dictionary entry.
	/// </summary>
	private struct TutorialStageMissionTransitionInfo
	{
		public readonly int MissionIndex;

		public readonly TutorialStageEnum TutorialStage;

		public TutorialStageMissionTransitionInfo(int missionIndex, TutorialStageEnum tutorialStage)
		{
			MissionIndex = missionIndex;
			TutorialStage = tutorialStage;
		}

		/// <summary>
		/// A null or any object of another type compares unequal; otherwise both fields must match.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is TutorialStageMissionTransitionInfo))
			{
				return false;
			}
			TutorialStageMissionTransitionInfo other = (TutorialStageMissionTransitionInfo)obj;
			return MissionIndex == other.MissionIndex && TutorialStage == other.TutorialStage;
		}

		/// <summary>
		/// Equal keys always give equal hashes, which is what the dictionary needs. For example,
		/// index 2 and a stage whose numeric value is 3 give 2 + (3 &lt;&lt; 4) = 2 + 48 = 50.
		/// </summary>
		public override int GetHashCode()
		{
			return MissionIndex + ((int)TutorialStage << 4);
		}
	}

	/// <summary>
	/// Holds the same text as the literal key used in SetTutorialStage and TutorialStateInit.
	/// </summary>
	public const string TutorialParamName = "TutorialStage";

	/// <summary>
	/// When true, TutorialStateInit takes CustomTutorialStage instead of the saved value and does
	/// not write it back to storage.
	/// </summary>
	public bool OvverideTutorialStage;

	public TutorialStageEnum CustomTutorialStage = TutorialStageEnum.FINISHED_TUTORIAL;

	/// <summary>
	/// Backing value for TutorialStage. Code inside this class reads the field directly, so it must
	/// be loaded before those reads; Initialize does this by calling TutorialStateInit.
	/// </summary>
	private TutorialStageEnum _tutorialStage;

	/// <summary>
	/// Set at the start of TutorialStateInit so the stage is loaded only once, whether the first
	/// access comes through the property or through Initialize.
	/// </summary>
	private bool _stateInit;

	/// <summary>
	/// Maps a stage to the tutorial mission the mission panel should show. BUY_ITEM and
	/// BATTLE_USE_ITEM both map to 4, so buying the aid kit and the battle that uses it share one
	/// mission.
	/// </summary>
	private Dictionary<TutorialStageEnum, int> _missionIndexDictionary;

	/// <summary>
	/// Keyed by (completed mission index, stage at completion). The value is the stage to switch
	/// to.
	/// </summary>
	private Dictionary<TutorialStageMissionTransitionInfo, TutorialStageEnum> _stageTransitionDictionary;

	/// <summary>
	/// Stages that are skipped automatically when the lobby is about to show, mapped to the stage
	/// that replaces them.
	/// </summary>
	private Dictionary<TutorialStageEnum, TutorialStageEnum> _menuSkipTransitionDictionary;

	/// <summary>
	/// Loads the stage on first read, so it works even if Initialize has not run or returned early.
	/// </summary>
	public TutorialStageEnum TutorialStage
	{
		get
		{
			if (!_stateInit)
			{
				TutorialStateInit();
			}
			return _tutorialStage;
		}
	}

	/// <summary>
	/// Builds the three lookup tables. Dictionary.Add throws on a duplicate key, and for the
	/// transition table two keys with equal fields count as duplicates.
	/// </summary>
	public TutorialController()
	{
		Dictionary<TutorialStageEnum, int> missionIndexDictionary = new Dictionary<TutorialStageEnum, int>();
		missionIndexDictionary.Add(TutorialStageEnum.START_MISSION, 0);
		missionIndexDictionary.Add(TutorialStageEnum.BATTLE_SWAP_WEAPON, 1);
		missionIndexDictionary.Add(TutorialStageEnum.BATTLE_HAZARD_TUTORIAL, 2);
		missionIndexDictionary.Add(TutorialStageEnum.BATTLE_MERCENARY_TRY, 3);
		missionIndexDictionary.Add(TutorialStageEnum.BUY_ITEM, 4);
		missionIndexDictionary.Add(TutorialStageEnum.BATTLE_USE_ITEM, 4);
		_missionIndexDictionary = missionIndexDictionary;
		Dictionary<TutorialStageMissionTransitionInfo, TutorialStageEnum> stageTransitionDictionary = new Dictionary<TutorialStageMissionTransitionInfo, TutorialStageEnum>();
		// Mission 0 is used twice. Finishing it at BASE_BATTLE_TUTORIAL leads to START_MISSION,
		// and finishing it again at START_MISSION leads to BUY_SECONADY_WEAPON.
		stageTransitionDictionary.Add(new TutorialStageMissionTransitionInfo(0, TutorialStageEnum.BASE_BATTLE_TUTORIAL), TutorialStageEnum.START_MISSION);
		stageTransitionDictionary.Add(new TutorialStageMissionTransitionInfo(0, TutorialStageEnum.START_MISSION), TutorialStageEnum.BUY_SECONADY_WEAPON);
		stageTransitionDictionary.Add(new TutorialStageMissionTransitionInfo(1, TutorialStageEnum.BATTLE_SWAP_WEAPON), TutorialStageEnum.UPGRADE_WEAPON);
		stageTransitionDictionary.Add(new TutorialStageMissionTransitionInfo(2, TutorialStageEnum.BATTLE_HAZARD_TUTORIAL), TutorialStageEnum.BUY_MERCENARY);
		stageTransitionDictionary.Add(new TutorialStageMissionTransitionInfo(3, TutorialStageEnum.BATTLE_MERCENARY_TRY), TutorialStageEnum.UPGRADE_ARMOR);
		stageTransitionDictionary.Add(new TutorialStageMissionTransitionInfo(4, TutorialStageEnum.BATTLE_USE_ITEM), TutorialStageEnum.FB_CONNECT);
		_stageTransitionDictionary = stageTransitionDictionary;
		Dictionary<TutorialStageEnum, TutorialStageEnum> menuSkipTransitionDictionary = new Dictionary<TutorialStageEnum, TutorialStageEnum>();
		// UPGRADE_ARMOR has no mission or helper chain of its own, so the next lobby pre-show
		// moves it on to BUY_ITEM.
		menuSkipTransitionDictionary.Add(TutorialStageEnum.UPGRADE_ARMOR, TutorialStageEnum.BUY_ITEM);
		menuSkipTransitionDictionary.Add(TutorialStageEnum.FB_CONNECT, TutorialStageEnum.FINISHED_TUTORIAL);
		_menuSkipTransitionDictionary = menuSkipTransitionDictionary;
	}

	/// <summary>
	/// Goes through SetTutorialStage, so the finished state is also saved.
	/// </summary>
	public void FinishedTutorial()
	{
		SetTutorialStage(TutorialStageEnum.FINISHED_TUTORIAL);
	}

	/// <summary>
	/// Must run after the GUI panels exist, because it fetches every panel once and captures those
	/// references in the handlers.
	/// </summary>
	public void Initialize()
	{
		// When the tutorial is disabled, the ack hint callback is never assigned and no handler is
		// subscribed, so the stage stays frozen.
		if (!MainController.BuildOptions.EnableTutorial)
		{
			return;
		}
		AckSystem.AckShowHelper.InvokeAckAction = AckHelperInvokeHandler;
		// Loads the stage before subscribing, because the reward and lobby handlers read
		// _tutorialStage directly instead of going through the property.
		TutorialStateInit();
		GuiController instance = GuiController.Instance;
		LobbyPanel lobbyPanel = instance.GetPanel<LobbyPanel>();
		MissionPanel missionPanel = instance.GetPanel<MissionPanel>();
		BottomNavigationPanel bottomPanel = instance.GetPanel<BottomNavigationPanel>();
		MarketPanel marketPanel = instance.GetPanel<MarketPanel>();
		MarketPackPanel marketPackPanel = instance.GetPanel<MarketPackPanel>();
		OpenCasePanel openCasePanel = instance.GetPanel<OpenCasePanel>();
		TopPanel topPanel = instance.GetPanel<TopPanel>();
		InventoryPanel inventoryPanel = instance.GetPanel<InventoryPanel>();
		MercenaryPanel mercenaryPanel = instance.GetPanel<MercenaryPanel>();
		HelperController helperPanel = instance.GetPanel<HelperController>();
		// Only completed levels advance the stage. The reward's level name is turned into an index
		// and paired with the current stage. For example, completing index 1 while at
		// BATTLE_SWAP_WEAPON finds UPGRADE_WEAPON; any pair not in the table leaves the stage
		// unchanged.
		GameEvents.OnLevelReward.Subscribe(GameEventFlag.Global, delegate(GameEvents.RewardInfo rewardInfo)
		{
			if (rewardInfo.Completed)
			{
				int levelObjectIndex = StaticData.Instance.LevelObjectData.GetLevelObjectIndex(rewardInfo.Name);
				TutorialStageEnum stage;
				if (_stageTransitionDictionary.TryGetValue(new TutorialStageMissionTransitionInfo(levelObjectIndex, _tutorialStage), out stage))
				{
					SetTutorialStage(stage);
				}
			}
		});
		// Runs before the lobby appears, so a skipped stage such as FB_CONNECT is already replaced
		// before any lobby post-show handler checks the stage.
		lobbyPanel.PreShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			TutorialStageEnum nextStage;
			if (_menuSkipTransitionDictionary.TryGetValue(_tutorialStage, out nextStage))
			{
				SetTutorialStage(nextStage);
			}
		});
		// Several handlers share this event, and each checks a different stage, so one show fires
		// at most one of them. The stage is read when the event fires, not when the handler is
		// subscribed.
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.START_MISSION)
			{
				GameModeButton campaignButton = lobbyPanel.GetGameModeButton(GameMode.RegularBattle);
				// A two-step chain: the campaign mode button first, then the mission panel's play
				// button. Each step's action invokes that button's own onClick delegates.
				HelperMessage[] messages = new HelperMessage[2]
				{
					new HelperMessage(campaignButton, Translator.Get("gt/START_MISSION/to_mission"), delegate
					{
						EventDelegateHelper.Execute(campaignButton.Button.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null),
					new HelperMessage(missionPanel.PlayButton, Translator.Get("gt/START_MISSION/start_battle"), delegate
					{
						EventDelegateHelper.Execute(missionPanel.PlayButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BUY_SECONADY_WEAPON)
			{
				NavigationButton marketButton = bottomPanel.GetMarketNavigationButton();
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(marketButton, Translator.Get("gt/BUY_WEAPON/to_market"), delegate
					{
						EventDelegateHelper.Execute(marketButton.Button.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		// The BUY_SECONADY_WEAPON path goes market button, then green pack, then the open-case buy
		// button.
		marketPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BUY_SECONADY_WEAPON)
			{
				PackObject greenPack = marketPackPanel.GetGreenPack();
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(greenPack, Translator.Get("gt/BUY_WEAPON/select_pack"), delegate
					{
						EventDelegateHelper.Execute(greenPack.BuyButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		// The same event also has an UPGRADE_WEAPON handler. The stage decides which chain
		// appears.
		openCasePanel.ShowBuyButtonEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BUY_SECONADY_WEAPON)
			{
				PackBuyButton buyButton = openCasePanel.GetBuyButton();
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(buyButton, Translator.Get("gt/BUY_WEAPON/buy_pack"), delegate
					{
						EventDelegateHelper.Execute(buyButton.Button.onClick);
						// The stage moves to EQUIP_WEAPON only after the buy button's own click
						// delegates have run.
						SetTutorialStage(TutorialStageEnum.EQUIP_WEAPON);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		// After the case panel closes, points the player back so that the bottom panel shows again
		// and offers the inventory step.
		openCasePanel.PostHideEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.EQUIP_WEAPON)
			{
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(topPanel.BackButton, Translator.Get("gt/EQUIP_WEAPON/back"), delegate
					{
						EventDelegateHelper.Execute(topPanel.BackButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.EQUIP_WEAPON)
			{
				NavigationButton inventoryButton = bottomPanel.GetInventoryNavigationButton();
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(inventoryButton, Translator.Get("gt/EQUIP_WEAPON/to_inventory"), delegate
					{
						EventDelegateHelper.Execute(inventoryButton.Button.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		inventoryPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.EQUIP_WEAPON)
			{
				PlayerWeaponSlot secondarySlot = inventoryPanel.SecondaryWeaponSlot;
				// Takes the first weapon slot that is bought but not equipped, expected to be the
				// weapon just bought. First throws if no such slot exists.
				ArmorySlotWeapon armorySlotWeapon = (from slot in Armory.Instance.GetWeaponSlots()
					where slot.IsBuyed() && !Armory.Instance.IsEquipped(slot)
					select slot).First();
				WeaponInfoContainer weapon = armorySlotWeapon.WeaponTemplate.Weapon;
				InventoryWeaponObject inventoryWeaponObject = inventoryPanel.GetInventoryWeaponObject(weapon);
				// Four steps in order: pick the secondary slot, pick the weapon, equip, go back.
				// The stage moves to BATTLE_SWAP_WEAPON at the equip step, so the back step runs
				// with the new stage already set.
				HelperMessage[] messages = new HelperMessage[4]
				{
					new HelperMessage(secondarySlot, Translator.Get("gt/EQUIP_WEAPON/select_slot"), delegate
					{
						secondarySlot.Toggle.value = true;
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null),
					new HelperMessage(inventoryWeaponObject, Translator.Get("gt/EQUIP_WEAPON/select_weapon"), delegate
					{
						inventoryWeaponObject.Toggle.value = true;
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null),
					new HelperMessage(inventoryPanel.EquipButton, Translator.Get("gt/EQUIP_WEAPON/equip_weapon"), delegate
					{
						EventDelegateHelper.Execute(inventoryPanel.EquipButton.onClick);
						SetTutorialStage(TutorialStageEnum.BATTLE_SWAP_WEAPON);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null),
					new HelperMessage(topPanel.BackButton, Translator.Get("gt/EQUIP_WEAPON/back"), delegate
					{
						EventDelegateHelper.Execute(topPanel.BackButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		// Same mission chain as START_MISSION. Leaving this stage depends on the reward handler
		// after mission 1.
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BATTLE_SWAP_WEAPON)
			{
				GameModeButton campaignButton = lobbyPanel.GetGameModeButton(GameMode.RegularBattle);
				HelperMessage[] messages = new HelperMessage[2]
				{
					new HelperMessage(campaignButton, Translator.Get("gt/START_MISSION/to_mission"), delegate
					{
						EventDelegateHelper.Execute(campaignButton.Button.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null),
					new HelperMessage(missionPanel.PlayButton, Translator.Get("gt/START_MISSION/start_battle"), delegate
					{
						EventDelegateHelper.Execute(missionPanel.PlayButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.UPGRADE_WEAPON)
			{
				NavigationButton marketButton = bottomPanel.GetMarketNavigationButton();
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(marketButton, Translator.Get("gt/BUY_WEAPON/to_market"), delegate
					{
						EventDelegateHelper.Execute(marketButton.Button.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		// UPGRADE_WEAPON repeats the market purchase path; its buy step advances to
		// BATTLE_HAZARD_TUTORIAL instead of EQUIP_WEAPON.
		marketPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.UPGRADE_WEAPON)
			{
				PackObject greenPack = marketPackPanel.GetGreenPack();
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(greenPack, Translator.Get("gt/BUY_WEAPON/select_pack"), delegate
					{
						EventDelegateHelper.Execute(greenPack.BuyButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		openCasePanel.ShowBuyButtonEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.UPGRADE_WEAPON)
			{
				PackBuyButton buyButton = openCasePanel.GetBuyButton();
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(buyButton, Translator.Get("gt/BUY_WEAPON/buy_pack"), delegate
					{
						EventDelegateHelper.Execute(buyButton.Button.onClick);
						SetTutorialStage(TutorialStageEnum.BATTLE_HAZARD_TUTORIAL);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		// Same back prompt as EQUIP_WEAPON, but shown once the stage has become
		// BATTLE_HAZARD_TUTORIAL after the upgrade purchase.
		openCasePanel.PostHideEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BATTLE_HAZARD_TUTORIAL)
			{
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(topPanel.BackButton, Translator.Get("gt/EQUIP_WEAPON/back"), delegate
					{
						EventDelegateHelper.Execute(topPanel.BackButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BATTLE_HAZARD_TUTORIAL)
			{
				GameModeButton campaignButton = lobbyPanel.GetGameModeButton(GameMode.RegularBattle);
				HelperMessage[] messages = new HelperMessage[2]
				{
					new HelperMessage(campaignButton, Translator.Get("gt/START_MISSION/to_mission"), delegate
					{
						EventDelegateHelper.Execute(campaignButton.Button.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null),
					new HelperMessage(missionPanel.PlayButton, Translator.Get("gt/START_MISSION/start_battle"), delegate
					{
						EventDelegateHelper.Execute(missionPanel.PlayButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BUY_MERCENARY)
			{
				NavigationButton mercenaryButton = bottomPanel.GetMercenaryNavigationButton();
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(mercenaryButton, Translator.Get("gt/BUY_MERCENARY/to_mercenary"), delegate
					{
						EventDelegateHelper.Execute(mercenaryButton.Button.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		// The buy step advances to BATTLE_MERCENARY_TRY, and the back step then follows under the
		// new stage.
		mercenaryPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BUY_MERCENARY)
			{
				HelperMessage[] messages = new HelperMessage[2]
				{
					new HelperMessage(mercenaryPanel.BuyButton, Translator.Get("gt/BUY_MERCENARY/buy_mercenary"), delegate
					{
						EventDelegateHelper.Execute(mercenaryPanel.BuyButton.onClick);
						SetTutorialStage(TutorialStageEnum.BATTLE_MERCENARY_TRY);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null),
					new HelperMessage(topPanel.BackButton, Translator.Get("gt/EQUIP_WEAPON/back"), delegate
					{
						EventDelegateHelper.Execute(topPanel.BackButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BATTLE_MERCENARY_TRY)
			{
				GameModeButton campaignButton = lobbyPanel.GetGameModeButton(GameMode.RegularBattle);
				HelperMessage[] messages = new HelperMessage[2]
				{
					new HelperMessage(campaignButton, Translator.Get("gt/START_MISSION/to_mission"), delegate
					{
						EventDelegateHelper.Execute(campaignButton.Button.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null),
					new HelperMessage(missionPanel.PlayButton, Translator.Get("gt/START_MISSION/start_battle"), delegate
					{
						EventDelegateHelper.Execute(missionPanel.PlayButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.UPGRADE_ARMOR)
			{
			}
		});
		// Only the campaign button is offered here; the mission panel handler for BUY_ITEM then
		// supplies the buy and play steps.
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BUY_ITEM)
			{
				GameModeButton campaignButton = lobbyPanel.GetGameModeButton(GameMode.RegularBattle);
				HelperMessage[] messages = new HelperMessage[1]
				{
					new HelperMessage(campaignButton, Translator.Get("gt/START_MISSION/to_mission"), delegate
					{
						EventDelegateHelper.Execute(campaignButton.Button.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		missionPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BUY_ITEM)
			{
				// Buying the aid kit advances to BATTLE_USE_ITEM, whose mission index is also 4,
				// so the player starts the same tutorial mission.
				Gui.Mono.ItemObject aidkitItem = missionPanel.GetItemObject(ItemEnum.AID_KIT);
				HelperMessage[] messages = new HelperMessage[2]
				{
					new HelperMessage(aidkitItem, Translator.Get("gt/BUY_ITEM/buy_item"), delegate
					{
						EventDelegateHelper.Execute(aidkitItem.BuyButton.onClick);
						SetTutorialStage(TutorialStageEnum.BATTLE_USE_ITEM);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null),
					new HelperMessage(missionPanel.PlayButton, Translator.Get("gt/START_MISSION/start_battle"), delegate
					{
						EventDelegateHelper.Execute(missionPanel.PlayButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		bottomPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.BATTLE_USE_ITEM)
			{
				GameModeButton campaignButton = lobbyPanel.GetGameModeButton(GameMode.RegularBattle);
				HelperMessage[] messages = new HelperMessage[2]
				{
					new HelperMessage(campaignButton, Translator.Get("gt/START_MISSION/to_mission"), delegate
					{
						EventDelegateHelper.Execute(campaignButton.Button.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null),
					new HelperMessage(missionPanel.PlayButton, Translator.Get("gt/START_MISSION/start_battle"), delegate
					{
						EventDelegateHelper.Execute(missionPanel.PlayButton.onClick);
					}, TriggerType.OnClick, ShadowType.SHOW_AND_BLOCK, 0f, null, null)
				};
				helperPanel.SetHelperMessages(messages);
			}
		});
		lobbyPanel.PostShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage == TutorialStageEnum.FB_CONNECT)
			{
			}
		});
		// Runs before the mission panel shows, so it can pick the tutorial mission. Stages with no
		// entry in the table, such as BUY_SECONADY_WEAPON, leave the panel's mission as it is.
		missionPanel.PreShowEvent.Subscribe(GameEventFlag.Global, delegate
		{
			if (TutorialStage != TutorialStageEnum.FINISHED_TUTORIAL)
			{
				int missionIndex;
				if (_missionIndexDictionary.TryGetValue(TutorialStage, out missionIndex))
				{
					missionPanel.SetTutorialMission(missionIndex);
				}
			}
		});
	}

	/// <summary>
	/// Called after every stage change; it only writes the new stage to the Unity log.
	/// </summary>
	private void ChageTutorialState()
	{
		Debug.Log(_tutorialStage);
	}

	/// <summary>
	/// Assigned as the ack system's invoke callback. It builds one helper prompt for the requested
	/// battle widget and sets AckActionStatus to Succeded when the player acts, or right away when
	/// the step should be skipped. In most branches the step is skipped once the base level counts
	/// as completed.
	/// </summary>
	private void AckHelperInvokeHandler(AckSystem.AckShowHelper helper)
	{
		HudPanel hudPanel = GuiController.Instance.GetPanel<HudPanel>();
		HudController hudController = hudPanel.HudController;
		BattleActionPanel battleActionPanel = GuiController.Instance.GetPanel<BattleActionPanel>();
		AckSystem.AckShowHelper ackShowHelper = helper;
		HelperController helperPanel = GuiController.Instance.GetPanel<HelperController>();
		UIWidget widget = null;
		Action onClick = null;
		TriggerType type = TriggerType.OnClick;
		string text = null;
		ShadowType shadow = ShadowType.SHOW_AND_BLOCK;
		Action onRelease = null;
		// The aim hint uses the helper panel's own aim prompt and returns, so it never reaches the
		// shared SetHelperMessage call at the end.
		if (ackShowHelper.HelperWidget == HelperWidgetEnum.AIM_TUTORIAL)
		{
			if (BattleController.IsBaseCurrentLevelCompleted())
			{
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
				return;
			}
			helperPanel.SetAimHelper(Translator.Get("gt/helper/aim"), delegate
			{
				GuiController.Instance.Cast<GuiController>().InputManager.Drag_INTERNAL(true);
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
			});
			return;
		}
		else if (ackShowHelper.HelperWidget == HelperWidgetEnum.FIRE_BUTTON)
		{
			if (BattleController.IsBaseCurrentLevelCompleted())
			{
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
				return;
			}
			text = Translator.Get("gt/helper/fire");
			UIEventTrigger fireButton = battleActionPanel.FireButton;
			widget = fireButton.GetComponent<UIWidget>();
			onClick = delegate
			{
				EventDelegateHelper.Execute(fireButton.onPress);
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
			};
			onRelease = delegate
			{
				EventDelegateHelper.Execute(fireButton.onRelease);
			};
			// Press-triggered hints carry an onRelease action, so the fire button's press and
			// release delegates both run in their real order.
			type = TriggerType.OnPress;
			shadow = ShadowType.HIDE;
		}
		// From here on the checks are separate ifs, not an else chain; each compares the same
		// HelperWidget value, so at most one of them matches.
		if (ackShowHelper.HelperWidget == HelperWidgetEnum.TAKE_COVER)
		{
			if (BattleController.IsBaseCurrentLevelCompleted())
			{
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
				return;
			}
			text = Translator.Get("gt/helper/take_cover");
			UIEventTrigger coverButton = battleActionPanel.CoverButton;
			widget = coverButton.GetComponent<UIWidget>();
			onClick = delegate
			{
				EventDelegateHelper.Execute(coverButton.onPress);
				EventDelegateHelper.Execute(coverButton.onClick);
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
			};
			onRelease = delegate
			{
				EventDelegateHelper.Execute(coverButton.onRelease);
			};
			type = TriggerType.OnPress;
			shadow = ShadowType.HIDE;
		}
		if (ackShowHelper.HelperWidget == HelperWidgetEnum.CHANGE_COVER)
		{
			if (BattleController.IsBaseCurrentLevelCompleted())
			{
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
				return;
			}
			// The subscription id is captured by the callback so the callback can remove its own
			// subscription.
			uint SID = 0u;
			SID = GameEvents.OnHazardWarning.Subscribe(GameEventFlag.Battle, delegate(GameEvents.HazardActionInfo hazardWarning)
			{
				// Warnings with HazardType.NONE are ignored and the subscription stays active; the
				// first real hazard unsubscribes, pauses the game and looks for a cover arrow.
				if (hazardWarning.HazardType != HazardType.NONE)
				{
					GameEvents.OnHazardWarning.Unsubscribe(SID);
					MainController.ToggleUserPause();
					UIButton arrowButton = null;
					if (hudController.MoveToLeftCoverButton.isActiveAndEnabled)
					{
						arrowButton = hudController.MoveToLeftCoverButton;
					}
					// When both arrows are active, the right arrow wins because it is checked
					// second.
					if (hudController.MoveToRightCoverButton.isActiveAndEnabled)
					{
						arrowButton = hudController.MoveToRightCoverButton;
					}
					if (arrowButton == null)
					{
						// With no arrow available the step is marked Failed and the pause is
						// toggled back off.
						ackShowHelper.AckActionStatus = AckActionStatus.Failed;
						Debug.Log("Can't find new cover");
						MainController.ToggleUserPause();
					}
					else
					{
						helperPanel.SetHelperMessage(new HelperMessage(arrowButton, Translator.Get("gt/BATTLE_HAZARD_TUTORIAL"), delegate
						{
							ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
							EventDelegateHelper.Execute(arrowButton.onClick);
							// The pause toggled on when the hazard arrived is toggled off again
							// after the arrow's click delegates run.
							MainController.ToggleUserPause();
						}, TriggerType.OnClick, ShadowType.BLOCK_ONLY, 0f, null, null));
					}
				}
			});
			// Returns without showing a prompt now; the status stays unset until a hazard warning
			// arrives.
			return;
		}
		if (ackShowHelper.HelperWidget == HelperWidgetEnum.RELOAD_BUTTON)
		{
			if (BattleController.IsBaseCurrentLevelCompleted())
			{
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
				return;
			}
			text = Translator.Get("gt/helper/reload");
			UIEventTrigger reloadButton = battleActionPanel.ReloadButton;
			widget = reloadButton.GetComponent<UIWidget>();
			onClick = delegate
			{
				EventDelegateHelper.Execute(reloadButton.onPress);
				EventDelegateHelper.Execute(reloadButton.onClick);
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
			};
			onRelease = delegate
			{
				EventDelegateHelper.Execute(reloadButton.onRelease);
			};
			type = TriggerType.OnPress;
			shadow = ShadowType.HIDE;
		}
		if (ackShowHelper.HelperWidget == HelperWidgetEnum.SWAP_WEAPON)
		{
			// Unlike the other branches, the swap hint is skipped based on the tutorial stage, not
			// on level completion.
			if (_tutorialStage != TutorialStageEnum.BATTLE_SWAP_WEAPON)
			{
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
				return;
			}
			text = Translator.Get("gt/helper/secondary");
			BattleWeaponPanel weaponPanel = GuiController.Instance.GetPanel<BattleWeaponPanel>();
			widget = weaponPanel.SwapWeaponButton.GetComponent<UIWidget>();
			onClick = delegate
			{
				EventDelegateHelper.Execute(weaponPanel.SwapWeaponButton.onClick);
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
			};
			type = TriggerType.OnClick;
			shadow = ShadowType.BLOCK_ONLY;
		}
		if (ackShowHelper.HelperWidget == HelperWidgetEnum.DRONE_BUTTON)
		{
			if (BattleController.IsBaseCurrentLevelCompleted())
			{
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
				return;
			}
			text = Translator.Get("gt/helper/drone");
			InventoryItemScript inventoryItemScript = hudController.GetInventoryItemScript(ItemEnum.DRONE);
			widget = inventoryItemScript.Widget;
			onClick = delegate
			{
				// If the weapon state is anything other than its zero value, the drone is not
				// used; the handler runs again for the same helper, which shows the prompt again.
				if (CharacterManager.Player.WeaponController.WeaponState != 0)
				{
					AckHelperInvokeHandler(helper);
				}
				else
				{
					hudPanel.UseInventoryObjectAction(inventoryItemScript.Index);
					ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
				}
			};
			type = TriggerType.OnClick;
			shadow = ShadowType.BLOCK_ONLY;
		}
		if (ackShowHelper.HelperWidget == HelperWidgetEnum.AID_KIT_BUTTON)
		{
			if (BattleController.IsBaseCurrentLevelCompleted())
			{
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
				return;
			}
			text = Translator.Get("gt/helper/aid_kit");
			InventoryItemScript aidKitItemScript = hudController.GetInventoryItemScript(ItemEnum.AID_KIT);
			widget = aidKitItemScript.Widget;
			onClick = delegate
			{
				hudPanel.UseInventoryObjectAction(aidKitItemScript.Index);
				ackShowHelper.AckActionStatus = AckActionStatus.Succeded;
			};
			type = TriggerType.OnClick;
			shadow = ShadowType.HIDE;
		}
		// Shows the prompt built by whichever branch matched. If no branch matched, the null
		// widget, text and actions set at the top are passed as they are.
		helperPanel.SetHelperMessage(new HelperMessage(widget, text, onClick, type, shadow, 0f, onRelease, null));
	}

	/// <summary>
	/// Every stage change is written into the global vars and saved to cache.dat right away, so
	/// progress survives a restart.
	/// </summary>
	private void SetTutorialStage(TutorialStageEnum tutorialStage)
	{
		_tutorialStage = tutorialStage;
		MainController.GameStates.GlobalVars.SetInt("TutorialStage", (int)_tutorialStage);
		MainController.GameStates.SaveStates("cache.dat");
		ChageTutorialState();
	}

	/// <summary>
	/// Loads the stage once, from the override fields or from saved state.
	/// </summary>
	private void TutorialStateInit()
	{
		_stateInit = true;
		if (OvverideTutorialStage)
		{
			_tutorialStage = CustomTutorialStage;
		}
		else
		{
			// Passing the loaded value through SetTutorialStage writes it back and saves it again,
			// and also logs it.
			SetTutorialStage((TutorialStageEnum)MainController.GameStates.GlobalVars.GetInt("TutorialStage"));
		}
	}
}
