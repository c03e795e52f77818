/*
 * Shows a pooled, vertically sorted list of kill messages. AddMessage takes a message from the
 * pool and fills it. Each message is initialized with a callback that returns it to the pool, and
 * both spawning and despawning re-run the grid layout so the remaining entries close up. After
 * each level load the list is cleared and the panel is attached to the death panel, and also to
 * the HUD in DeathMatch.
 */
using System;
using Gui.Mono;
using NetClient.Core;
using UnityEngine;

namespace Gui.Panels
{
    public class MultiplayerKillListPanel : BasePanel
    {
        public GameObject MessageParent;
        private CustomPoolManager<KillMessageInfo> _killMessagePool;
        private UIGrid _grid;

        public override void Initialize()
        {
            base.Initialize();

            _grid = MessageParent.GetComponent<UIGrid>();
            _grid.sorting = UIGrid.Sorting.Vertical;

            _killMessagePool = new CustomPoolManager<KillMessageInfo>(
                GuiController.Instance.GuiPrefabHolder.KillMessageInfo.gameObject,
                MessageParent,
                5,
                mes => mes.Initialize(new KillMessageInfo.KillMessageInfoInitializeParams(() => _killMessagePool.DespawnItem(mes))))
            {
                DespawnAction = mes =>
                {
                    mes.SetActive(false);
                    _grid.Reposition();
                },
                SpawnAction = mes =>
                {
                    // The message starts far outside the view before activation; the Reposition
                    // that follows then places it among the active entries.
                    mes.transform.localPosition = Vector3.one*-1000;
                    mes.SetActive(true);
                    _grid.Reposition();
                }
            };


            GameEvents.OnLevelLoadComplete.Subscribe(GameEventFlag.Global, e =>
            {
                HideAll();
                var hud = BaseGuiController.GetPanel<HudPanel>();
                var deathPanel = BaseGuiController.GetPanel<MultiplayerDeathPanel>();
                if (MainController.GameMode == GameMode.DeathMatch)
                {
                    hud.AddSubPanel(this);
                    deathPanel.AddSubPanel(this);
                }
                else
                {
                    // Outside DeathMatch the panel is removed from the HUD but still attached to
                    // the death panel.
                    hud.RemoveSubPanel(this);
                    deathPanel.AddSubPanel(this);
                }
            });
        }

        public void HideAll()
        {
            _killMessagePool.DespawnAll();
        }

        public void AddMessage(NetPlayer killer, NetPlayer victim, ArmorySlot slot, bool isHeadshot)
        {
            var message = _killMessagePool.SpawnItem();
            message.SetMessage(killer, victim, slot, isHeadshot);
        }
    }
}
