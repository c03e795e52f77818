/*
 * Builds the lobby's game-mode buttons from info set in the inspector, each with a click action
 * and a lock check, and stores them by game mode for lookup. On show it adds itself to the top
 * panel's stack and sets the player render panel's animation.
 */
using System;
using System.Collections.Generic;
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class LobbyPanel : BasePanel
    {
        public GameObject GameModeButtonParent;

        public GameModeButtonInfo CampaingButtonInfo;
        public GameModeButtonInfo MultiplayerButtonInfo;
        public GameModeButtonInfo ChallangeButtonInfo;
        public GameModeButtonInfo CooperativeButtonInfo;

        private readonly Dictionary<GameMode, GameModeButton> _gameModeButtonDictionary =
            new Dictionary<GameMode, GameModeButton>();

        public override void Initialize()
        {
            base.Initialize();

            // Multiplayer and campaign open their panels, and their lock functions return false,
            // so they are unlocked.
            CreateGameModeButton(MultiplayerButtonInfo, () =>
            {
                BaseGuiController.OpenPanel<MultiplayerPanel>(true, false);
            }, () =>
            {
                return false;
            });

            CreateGameModeButton(CampaingButtonInfo, () =>
            {
                BaseGuiController.OpenPanel<MissionPanel>(true, false);
            }, () =>
            {
                return false;
            });

            // The challenge button has an empty click action, and its lock function always returns
            // true.
            CreateGameModeButton(ChallangeButtonInfo, () =>
            {
            }, () =>
            {
                return true;
            });

            GameModeButtonParent.GetComponent<UIGrid>().Reposition();

            AddSubPanel(BaseGuiController.GetPanel<BackgroundPanel>());

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                var topPanel = BaseGuiController.GetPanel<TopPanel>();
                topPanel.AddPanelToStack(this);

                var playerRenderPanel = BaseGuiController.GetPanel<PlayerRenderPanel>();
                playerRenderPanel.SetAnimationParametrs(playerRenderPanel.MarketAnimationParametrs, instantAnimation: false);
            });
        }

        public GameModeButton GetGameModeButton(GameMode gameMode)
        {
            // Only modes whose button was created are keys, so any other mode throws
            // KeyNotFoundException. Two infos with the same GameMode make CreateGameModeButton
            // throw on Add.
            return _gameModeButtonDictionary[gameMode];
        }

        private void CreateGameModeButton(GameModeButtonInfo info, Action clickAction, Func<bool> getLockFunc)
        {
            var gameModeButton = NGUITools.AddChild<GameModeButton>(GameModeButtonParent, GuiController.Instance.GuiPrefabHolder.GameModeButton.gameObject);
            gameModeButton.Initialize(new GameModeButton.GameModeButtonInitializeParams(info.MainLabelKey, info.Texture, clickAction, getLockFunc));
            _gameModeButtonDictionary.Add(info.GameMode, gameModeButton);
        }

        /// <summary>
        /// Marked Serializable so Unity can show and store these fields in the inspector.
        /// </summary>
        [Serializable]
        public class GameModeButtonInfo
        {
            public GameMode GameMode;
            public string MainLabelKey;
            public Texture Texture;
        }
    }
}
