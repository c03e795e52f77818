/*
 * Builds the campaign mission-select screen from static level data and keeps a selection of one
 * campaign (_campaignIndex) and one level within it (_levelIndex). Initialize creates every page
 * button, map tile, objective row, reward row and PvE item once, and later calls only fill, show
 * or hide them. SelectCampaign must run before SelectMission, because Levels and
 * GetDefaultLevelIndex read whichever campaign _campaignIndex names. Each show re-applies the
 * stored selection and cost, and the Play button spends PvE energy before loading the selected
 * level.
 */
using System.Collections.Generic;
using System.Linq;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    /// <summary>
    /// Campaign mission select: one page per singleplayer campaign, one map tile per level, the
    /// chosen mission's description, objectives and rewards, the PvE items, and Play, which spends
    /// PvE energy and loads the mission as a regular battle.
    /// </summary>
    public class MissionPanel : BasePanel
    {
        public GameObject MissionPageParent;
        public GameObject MapObjectParent;
        public UILabel DescriptionLabel;
        public GameObject ObjectiveInfoParent;
        public GameObject RewardInfoParent;
        public GameObject ItemParent;
        public UIButton PlayButton;
        public UILabel OnBattleEnergyLabel;

        /// <summary>
        /// Reward lines in display order; a type the mission does not give is hidden.
        /// </summary>
        private readonly ArmoryPriceType[] _rewardTypes =
        {
            ArmoryPriceType.EXPERIENCE,
            ArmoryPriceType.GOLD,
            ArmoryPriceType.DIAMONDS,
            ArmoryPriceType.VALOR,
        };

        private readonly List<MissionPageButton> _missionPageButtonList = new List<MissionPageButton>();
        private readonly List<MapObject> _mapObjectList = new List<MapObject>();
        private readonly List<Mono.ObjectiveInfo> _objectiveInfoList = new List<Mono.ObjectiveInfo>();
        private readonly List<PosibleRewardInfo> _rewardInfoList = new List<PosibleRewardInfo>();
        private readonly List<Mono.ItemObject> _itemObjectList = new List<Mono.ItemObject>();

        private LevelObjectContainer _levelObjectContainer;
        private CampaignObject[] _campaigns;
        private int _campaignIndex;
        private int _levelIndex;

        /// <summary>
        /// Levels of the campaign at _campaignIndex, read anew on each access, so it follows every
        /// SelectCampaign.
        /// </summary>
        private LevelObjectDescriptor[] Levels
        {
            get { return _campaigns[_campaignIndex].LevelObjects.Items; }
        }

        /// <summary>
        /// Energy one launch costs on the active difficulty.
        /// </summary>
        private int EnergyOnPveBattle
        {
            get
            {
                // Any database other than HARD or VERYHARD, NORMAL included, uses the normal
                // requirement.
                switch (MainController.GameStates.Levels.LevelActiveDatabase)
                {
                    case StateLevels.ELevelDatabase.HARD:
                        return _levelObjectContainer.CampaignHardEnergyRequirments;
                    case StateLevels.ELevelDatabase.VERYHARD:
                        return _levelObjectContainer.CampaignVeryHardEnergyRequirments;
                    default:
                        return _levelObjectContainer.CampaignNormalEnergyRequirments;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            AddSubPanel(BaseGuiController.GetPanel<BackgroundPanel>());

            // The same asset LevelObjectData reads; it alone holds the energy requirements.
            _levelObjectContainer = Resources.Load<LevelObjectContainer>(LevelObjectData.ContainerAssetName);
            _campaigns = StaticData.Instance.LevelObjectData.GetCampaignObjects(CampaignObject.CampaignTypeEnum.Singleplayer);

            for (int i = 0; i < _campaigns.Length; i++)
            {
                var pageButton = NGUITools.AddChild<MissionPageButton>(MissionPageParent, GuiController.Instance.GuiPrefabHolder.MissionPageButton.gameObject);
                // The page index passed in equals the loop index i, which is also the index into
                // _campaigns.
                pageButton.Initialize(new MissionPageButton.MissionPageInitializeParams(i, page =>
                {
                    // A campaign stays closed until its previous level is completed.
                    if (_campaigns[page.PageIndex].IsLocked)
                        return;
                    // Runs before the next line so that the default index and SelectMission both
                    // read the newly chosen campaign's levels.
                    SelectCampaign(page.PageIndex);
                    SelectMission(GetDefaultLevelIndex());
                }));
                _missionPageButtonList.Add(pageButton);
            }
            MissionPageParent.GetComponent<UIGrid>().Reposition();

            // One tile per level of the longest campaign; shorter campaigns hide the rest.
            int tileCount = _campaigns.Max(campaign => campaign.LevelObjects.Items.Length);
            for (int i = 0; i < tileCount; i++)
            {
                var mapObject = NGUITools.AddChild<MapObject>(MapObjectParent, GuiController.Instance.GuiPrefabHolder.MapObject.gameObject);
                // The tile gets a getter rather than the index itself, so it always reads the
                // campaign selected at that moment.
                mapObject.Initialize(new MapObject.MapObjectInitializeParams(i, tile => SelectMission(tile.Index), () => _campaignIndex));
                _mapObjectList.Add(mapObject);
            }

            // There are three objective rows; SelectMission hides those beyond the level's
            // objective count.
            for (int i = 0; i < 3; i++)
            {
                _objectiveInfoList.Add(NGUITools.AddChild<Mono.ObjectiveInfo>(ObjectiveInfoParent, GuiController.Instance.GuiPrefabHolder.ObjectiveInfo.gameObject));
            }

            // Row i serves _rewardTypes[i], so SelectMission addresses both by the same index.
            for (int i = 0; i < _rewardTypes.Length; i++)
            {
                _rewardInfoList.Add(NGUITools.AddChild<PosibleRewardInfo>(RewardInfoParent, GuiController.Instance.GuiPrefabHolder.PosibleRewardInfo.gameObject));
            }

            Armory.Instance.GetItemSlots().Where(slot => !slot.IsPvP()).ToList().ForEach(slot =>
            {
                var item = NGUITools.AddChild<Mono.ItemObject>(ItemParent, GuiController.Instance.GuiPrefabHolder.ItemObject.gameObject);
                item.Initialize(new Mono.ItemObject.ItemObjectInitializeParams(slot));
                _itemObjectList.Add(item);
            });
            ItemParent.GetComponent<UIGrid>().Reposition();

            // _campaignIndex is still 0 here, so the first show opens the first campaign at its
            // furthest unlocked level.
            _levelIndex = GetDefaultLevelIndex();

            PlayButton.onClick.Add(new EventDelegate(() =>
            {
                // As on the PvP panel, Play does nothing unless PvE energy covers the battle.
                var price = new ShopSlotPricePair { Price = EnergyOnPveBattle, PriceType = ArmoryPriceType.ENERGY_PVE };
                // For example, with a cost of 5 and 4 energy, the click does nothing at all and no
                // level loads.
                if (MainController.GameStates.Player.Funds[price.PriceType] >= price.Price)
                {
                    GameEvents.SpendEnergy(price);
                    // Levels[_levelIndex] is read at click time, so it uses the current selection.
                    GuiController.Instance.LoadLevelAction(Levels[_levelIndex], 0f, GameMode.RegularBattle);
                }
            }));

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                var topPanel = BaseGuiController.GetPanel<TopPanel>();
                topPanel.AddPanelToStack(this);

                // The selection is kept, so the tutorial's choice made earlier in this event holds.
                SelectCampaign(_campaignIndex);
                SelectMission(_levelIndex);
                // Refreshed on each show because the cost depends on the active difficulty, which
                // is read anew each time.
                OnBattleEnergyLabel.text = EnergyOnPveBattle.ToString();
                _itemObjectList.ForEach(itemObject => itemObject.UpdateInfo());
            });

            // A tile can start its centring coroutine only once the panel is active.
            PostShowEvent.Subscribe(GameEventFlag.Global, info => _mapObjectList[_levelIndex].Select(true));
        }

        public Mono.ItemObject GetItemObject(ItemEnum itemEnum)
        {
            // Returns null when no PvE slot has this item type.
            return _itemObjectList.Find(itemObject => itemObject.ItemType == itemEnum);
        }

        /// <summary>
        /// Selects the tutorial's mission, an index within the first campaign.
        /// </summary>
        public void SetTutorialMission(int missionIndex)
        {
            // The campaign is set first so that missionIndex counts levels of the first campaign.
            SelectCampaign(0);
            SelectMission(missionIndex);
        }

        private void SelectCampaign(int campaignIndex)
        {
            _campaignIndex = campaignIndex;
            _missionPageButtonList.ForEach(pageButton => pageButton.Select(pageButton.PageIndex == campaignIndex));

            var levels = Levels;
            _mapObjectList.ForEach(mapObject =>
            {
                // Tiles past the campaign's length are hidden but kept. For example, with 4 levels
                // and 6 tiles, tiles 4 and 5 are hidden.
                mapObject.SetActive(mapObject.Index < levels.Length);
                if (mapObject.Index < levels.Length)
                    mapObject.Set(levels[mapObject.Index]);
            });
            MapObjectParent.GetComponent<UIGrid>().Reposition();
        }

        private void SelectMission(int levelIndex)
        {
            // Deselects the previous tile before _levelIndex changes. The old index always names
            // an existing tile, because there is one tile per level of the longest campaign,
            // though that tile may now be hidden.
            _mapObjectList[_levelIndex].Select(false);
            _levelIndex = levelIndex;
            // Nothing checks the bounds, so callers must pass an index within the current
            // campaign.
            var levelObject = Levels[levelIndex];

            DescriptionLabel.text = Translator.Get(levelObject.LevelDescription);

            BaseGuiController.FillObjectiveInfo(_objectiveInfoList, levelObject);
            for (int i = 0; i < _objectiveInfoList.Count; i++)
            {
                _objectiveInfoList[i].gameObject.SetActive(i < levelObject.Objectives.Length);
            }
            ObjectiveInfoParent.GetComponent<UIGrid>().Reposition();

            // The once-win reward is shown only until the mission is first completed.
            var reward = new PlayerPureReward();
            // For example, a fixed reward of 100 gold and a once-win reward of 50 gold show 150
            // until the first win, then 100.
            reward.Add(levelObject.FixedReward);
            if (!levelObject.Completed)
                reward.Add(levelObject.OnceWinReward);
            for (int i = 0; i < _rewardTypes.Length; i++)
            {
                int value = reward[_rewardTypes[i]];
                // A type the sum lacks, or any zero or negative amount, hides its row.
                if (value <= 0)
                    _rewardInfoList[i].SetVisible(false);
                else if (_rewardTypes[i] == ArmoryPriceType.EXPERIENCE)
                    _rewardInfoList[i].SetExp(value);
                else
                    _rewardInfoList[i].SetReward(_rewardTypes[i], value);
            }
            RewardInfoParent.GetComponent<UIGrid>().Reposition();

            // Play is enabled only for the UNLOCK state. Every other lock state leaves it
            // disabled, though the mission's details are still shown.
            PlayButton.isEnabled = levelObject.LevelLockState == LevelLockStateEnum.UNLOCK;

            // While the panel is hidden, selecting the tile is left to the PostShow handler.
            if (IsVisible)
                _mapObjectList[levelIndex].Select(true);
        }

        /// <summary>
        /// The furthest unlocked level of the current campaign, or the first one.
        /// </summary>
        private int GetDefaultLevelIndex()
        {
            var levels = Levels;
            int index = 0;
            // Keeps the last unlocked index. For example, states UNLOCK, UNLOCK, locked, UNLOCK
            // give 3; with no unlocked level it stays 0.
            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i].LevelLockState == LevelLockStateEnum.UNLOCK)
                    index = i;
            }
            return index;
        }
    }
}
