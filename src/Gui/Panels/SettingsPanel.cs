/*
 * Settings dialog with three parts: a Main tab of player preferences, a Debug tab of test actions,
 * and a battle section with the mission name, objectives and a return-to-menu button. Each
 * preference control writes its value into the game state and saves it to cache.dat at once. The
 * battle section and menu button are shown in every game mode except Lobby, and they follow mode
 * changes. Mission details are filled when a level finishes loading. Opening the panel pauses
 * RegularBattle and Challenge, and hiding it always clears the user pause.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class SettingsPanel : BasePanel
    {
        public UIProgressBar SensvityProgressBar;
        public UIToggle InvertAxisToggle;
        public UIToggle EnableSoundToggle;
        public UIToggle EnableMusicToggle;
        public UIButton CloseButton;

        public GameObject TabParent;
        public GameObject MainGroup;
        public GameObject DebugGroup;
        public GameObject DebugButtonsParent;
        public GameObject BattleGroup;

        public UIButton MainMenuButton;
        public UILabel MissionNameLabel;
        public GameObject ObjectiveInfoParent;

        private bool _isBattle;

        private readonly List<Mono.ObjectiveInfo> _objectiveInfoList = new List<Mono.ObjectiveInfo>();

        public override void Initialize()
        {
            base.Initialize();

            int toggleGroup = 1;
            // Both groups start hidden. The tab toggles' callbacks then show the group of
            // whichever tab is active, with Main as the starting tab.
            MainGroup.SetActive(false);
            DebugGroup.SetActive(false);

            CreateTabToggle("Main", toggleGroup, true, value =>
            {
                MainGroup.SetActive(value);
            });
            CreateTabToggle("Debug", toggleGroup, false, value =>
            {
                DebugGroup.SetActive(value);
            });

            TabParent.GetComponent<UIGrid>().Reposition();

            InitDebug();


            GameState gameStates = MainController.GameStates;
            SensvityProgressBar.value = gameStates.Settings.SensvityValue;
            InvertAxisToggle.value = gameStates.Settings.InvertAxis;
            EnableSoundToggle.value = gameStates.Settings.EnableSounds;
            EnableMusicToggle.value = gameStates.Settings.EnableMusic;

            // These handlers are added after the controls receive their stored values, so loading
            // those values does not run the handlers or trigger a save.
            SensvityProgressBar.onChange.Add(new EventDelegate(() =>
            {
                gameStates.Settings.SensvityValue = SensvityProgressBar.value;
                gameStates.SaveStates("cache.dat");
            }));
            InvertAxisToggle.onChange.Add(new EventDelegate(() =>
            {
                gameStates.Settings.InvertAxis = InvertAxisToggle.value;
                gameStates.SaveStates("cache.dat");
            }));
            EnableSoundToggle.onChange.Add(new EventDelegate(() =>
            {
                gameStates.Settings.EnableSounds = EnableSoundToggle.value;
                gameStates.SaveStates("cache.dat");
            }));
            EnableMusicToggle.onChange.Add(new EventDelegate(() =>
            {
                gameStates.Settings.EnableMusic = EnableMusicToggle.value;
                gameStates.SaveStates("cache.dat");
            }));

            CloseButton.onClick.Add(new EventDelegate(() =>
            {
                MarkVisible(false);
            }));

            MainMenuButton.onClick.Add(new EventDelegate(() =>
            {
                BaseGuiController.PlayButtonAnimation(MainMenuButton, () =>
                {
                    MarkVisible(false);

                    FadePanel fadePanel = BaseGuiController.GetPanel<FadePanel>();
                    // The one-call handler is registered before the fade panel is shown. The
                    // switch to the menu therefore runs once, after the fade panel has finished
                    // showing.
                    fadePanel.PostShowEvent.Subscribe(GameEventFlag.OneCall, info =>
                    {
                        BaseGuiController.GetPanel<HudPanel>().ToMenuAction();
                    });
                    fadePanel.MarkVisible(true, true);
                });
            }));


            // Three objective rows are created up front. FillObjectiveInfo fills them in from each
            // loaded level.
            for (int i = 0; i < 3; i++)
            {
                CreateObjectiveInfo();
            }

            ObjectiveInfoParent.GetComponent<UIGrid>().Reposition();

            // Applied now for the current mode, and again before every mode change using the mode
            // being switched to.
            SetGameModeGroup(MainController.GameMode);


            GameEvents.OnPreChangeGameMode.Subscribe(GameEventFlag.Global, info =>
            {
                SetGameModeGroup(info.To);
            });

            GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.Global, info =>
            {
                LevelObjectDescriptor levelObject = MainController.Instance.BattleController.LevelObject;
                MissionNameLabel.text = levelObject.LevelName;
                BaseGuiController.FillObjectiveInfo(_objectiveInfoList, levelObject);
            });

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                // Only RegularBattle and Challenge pause. Other modes open the panel without
                // pausing, but PostHide unpauses in any mode.
                switch (MainController.GameMode)
                {
                    case GameMode.RegularBattle:
                    case GameMode.Challenge:
                        MainController.SetUserPause(true);
                        break;
                }
            });

            PostHideEvent.Subscribe(GameEventFlag.Global, info =>
            {
                MainController.SetUserPause(false);
            });
        }

        private void SetGameModeGroup(GameMode gameMode)
        {
            // Any mode other than Lobby counts as battle.
            _isBattle = gameMode != GameMode.Lobby;

            BattleGroup.SetActive(_isBattle);
            MainMenuButton.gameObject.SetActive(_isBattle);
        }

        private void CreateObjectiveInfo()
        {
            Mono.ObjectiveInfo objectiveInfo = NGUITools.AddChild<Mono.ObjectiveInfo>(ObjectiveInfoParent, GuiController.Instance.GuiPrefabHolder.ObjectiveInfo.gameObject);
            objectiveInfo.SetSize(50, 30);
            objectiveInfo.SetWidth(400);
            objectiveInfo.Widget.pivot = UIWidget.Pivot.Center;

            _objectiveInfoList.Add(objectiveInfo);
        }

        private void CreateTabToggle(string textKey, int toggleGroup, bool isStartActive, Action<bool> changeToggleCallback)
        {
            SettingsTabToggle tabToggle = NGUITools.AddChild<SettingsTabToggle>(TabParent, GuiController.Instance.GuiPrefabHolder.SettingsTabToggle.gameObject);
            tabToggle.Initialize(new SettingsTabToggle.SettingsTabToggleInitializeParams(textKey, toggleGroup, isStartActive, changeToggleCallback, Panel));
        }

        private void CreateDebugButton(string textKey, Action callback)
        {
            UIButton button = NGUITools.AddChild<UIButton>(DebugButtonsParent, GuiController.Instance.GuiPrefabHolder.DebugButton.gameObject);
            button.onClick.Add(new EventDelegate(() =>
            {
                callback();
            }));

            // The buttons are made while the Debug tab's group is hidden.
            UILabel label = button.GetComponentInChildren<UILabel>(true);
            label.text = Translator.Get(textKey);
        }

        private void InitDebug()
        {
            // Deletes the saved cache file under persistentDataPath and requests quit. It then
            // resets the game state and armory, writes a fresh cache.dat and shows a confirmation
            // for 5 seconds.
            CreateDebugButton("Reset Game", () =>
            {
                FileInfo cacheFile = new FileInfo(Application.persistentDataPath + "/cache.dat");
                cacheFile.Delete();
                Application.Quit();

                MainController.GameStates.ResetStates();
                Armory.Instance.Reset();
                MainController.GameStates.SaveStates("cache.dat");

                GUICommonGodVoice.ShowText(Translator.Get("settings\\game_reset"), 5f);
            });

            // Sets experience to the amount for the current level plus the delta, clamped to 1
            // through the maximum level; at level 3, a delta of -5 clamps to level 1. In the
            // lobby, the top panel's PreShow is raised again so its handlers run with the new
            // level.
            Action<int> changeLevel = lvlDelta =>
            {
                MainController.GameStates.Player.Funds[ArmoryPriceType.EXPERIENCE] = StaticData.Instance.ExpTableData.GetExp(
                    Mathf.Clamp(MainController.GameStates.Player.Funds.Level + lvlDelta, 1, StaticData.Instance.ExpTableData.GetMaxLevel()));

                if (MainController.GameMode == GameMode.Lobby)
                {
                    TopPanel topPanel = BaseGuiController.GetPanel<TopPanel>();
                    topPanel.PreShowEvent.Invoke(GameEvents.ZeroInfo);
                }
            };

            CreateDebugButton("+1 lvl", () =>
            {
                changeLevel(1);
            });
            CreateDebugButton("+5 lvl", () =>
            {
                changeLevel(5);
            });
            CreateDebugButton("-1 lvl", () =>
            {
                changeLevel(-1);
            });
            CreateDebugButton("-5 lvl", () =>
            {
                changeLevel(-5);
            });

            CreateDebugButton("Unlock missions", () =>
            {
                MainController.Instance.BuildOptionsInfo.UnlockLevels = true;
            });

            CreateDebugButton("Update achhors", () =>
            {
                FindObjectOfType<ScreenSizeObserver>().UpdateGuiAnchor();
            });

            DebugButtonsParent.GetComponent<UIGrid>().Reposition();
        }
    }
}
