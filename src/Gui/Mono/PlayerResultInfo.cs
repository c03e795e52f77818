/*
 * Fills one player's row in a team results table: the player is found among the network game's
 * battle players by team and by position within that team. The row shows the player's name, kill,
 * death and score text, a highlight colour and a race icon. Initialize must run before UpdateInfo,
 * because it caches the table panel that supplies the per-client stats. NewRound arms a one-shot
 * capture of the race, which UpdateInfo then keeps showing.
 */
namespace Gui.Mono
{
    using Gui.Panels;
    using NetClient.Core;
    using NetClient.SharedTypes;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Vexe.Runtime.Extensions;

    public class PlayerResultInfo : BasePanelObject<PlayerResultInfo.PlayerResultInfoInitializeParams>
    {
        public UILabel PlayerNameLabel;
        public UILabel KillCountLabel;
        public UILabel DeathCountLabel;
        public UILabel ScoreLabel;
        public UISprite RaceSprite;
        public UIWidget[] ColorizedWidgets;
        private Gui.Panels.MultiplayerTablePanel _tablePanel;
        /// <summary>
        /// Race drawn by the icon; it keeps the enum's default value until NewRound is called and a
        /// later update sees a known race.
        /// </summary>
        private NetPlayerRace _race;
        private bool _ovverideRace;

        public PlayerResultInfo()
        {
        }

        public override void Initialize(PlayerResultInfoInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);
            // UpdateInfo reads stats through this reference without a null check.
            this._tablePanel = GuiController.Instance.GetPanel<MultiplayerTablePanel>();
            return;
        }

        public void UpdateInfo()
        {
            NetworkGame game = MainController.Instance.Network.Game;
            NetPlayer player = null;
            int index = 0;
            // Counts only members of TeamIndex, in BattlePlayers' enumeration order, and keeps the
            // one whose team-local count equals Index; for Index 2 that is the team's third
            // member. The walk never stops early.
            game.BattlePlayers.Foreach<KeyValuePair<byte, NetPlayer>>(new Action<KeyValuePair<byte, NetPlayer>>(battlePlayer =>
            {
                if (battlePlayer.Value.TeamID != this.InitParams.TeamIndex)
                    return;
                if (index == this.InitParams.Index)
                    player = battlePlayer.Value;
                ++index;
            }));
            // A team with fewer than Index + 1 members leaves player null and hides the row.
            this.SetActive(player != null);
            if (player == null)
                return;
            Color white = Color.white;
            if (player.Equals(game.MyPlayer))
                white = Color.yellow;
            this.PlayerNameLabel.text = player.Name;
            BattlePlayerStats battlePlayerStatsById = this._tablePanel.GetBattlePlayerStatsById(player.ClientId);
            // Without stats the name is updated but the counts, colours and race keep their
            // earlier values.
            if (battlePlayerStatsById == null)
                return;
            this.KillCountLabel.text = battlePlayerStatsById.Frags.ToString();
            this.DeathCountLabel.text = battlePlayerStatsById.Deaths.ToString();
            this.ScoreLabel.text = battlePlayerStatsById.Frags.ToString();
            this.ColorizedWidgets.Foreach<UIWidget>(new Action<UIWidget>(widget => widget.color = white));
            // The race is captured once per round: NewRound arms the flag, and the first update
            // with a known race stores it and disarms it. Later updates keep showing the stored
            // race.
            if (this._ovverideRace && (NetPlayerRace.Unknown != player.Race))
            {
                this._race = player.Race;
                this._ovverideRace = false;
            }
            BaseGuiController.SetPlayerRace(this.RaceSprite, this._race, true);
            return;
        }

        public void SetActive(bool isActive)
        {
            this.gameObject.SetActive(isActive);
            return;
        }

        public void NewRound()
        {
            this._ovverideRace = true;
            return;
        }

        public class PlayerResultInfoInitializeParams : BasePanelObjectInitializeParams
        {
            public int Index;
            public int TeamIndex;

            public PlayerResultInfoInitializeParams(int index, int teamIndex)
            {
                this.Index = index;
                this.TeamIndex = teamIndex;
                return;
            }
        }
    }
}
