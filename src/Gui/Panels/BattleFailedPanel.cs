/*
 * Shows the battle-failed screen with a one-line hint and a button that returns to the menu
 * through the HUD panel. The hint is chosen from why the last battle was lost. It is picked in
 * PreShowEvent, so the label is set before the panel appears. PostShowEvent releases the mouse
 * lock once the panel is shown.
 */
using UnityEngine;

namespace Gui.Panels
{
    public class BattleFailedPanel : BasePanel
    {
        public UILabel AdviceLabel;

        public UIButton Button;

        public override void Initialize()
        {
            base.Initialize();

            // HudPanel is looked up at click time, not stored during Initialize.
            Button.onClick.Add(new EventDelegate(() => this.BaseGuiController.GetPanel<HudPanel>().ToMenuAction()));

            PostShowEvent.Subscribe(GameEventFlag.Global,
                    info => MainController.MouseLock = false);

            PreShowEvent.Subscribe(GameEventFlag.Global,
                e =>
                {
                    // Fallback kept for any failure type or death reason not matched below. It is
                    // also kept for an objective failure with no matching objective.
                    string advice = "Next time be more careful";

                    switch (MainController.Instance.BattleController.LastBattleFailedType)
                    {
                        case BattleController.BattleFailedType.TimerDepleted:
                        {
                            advice = "Time's up!";
                            break;
                        }
                        case BattleController.BattleFailedType.PlayerDeath:
                        {
                            switch (MainController.Instance.BattleController.LastPlayerDeathReason)
                            {
                                case BattleController.PlayerDeathReason.ExploDeath:
                                    advice = "Too slow!";
                                    break;
                                case BattleController.PlayerDeathReason.RegularShot:
                                    advice = "Are you immortal?";
                                    break;
                                case BattleController.PlayerDeathReason.SelfExplo:
                                    advice = "Too crazy!";
                                    break;
                                case BattleController.PlayerDeathReason.SniperShot:
                                    advice = "Watch out!";
                                    break;
                            }
                            break;
                        }
                        case BattleController.BattleFailedType.ObjectiveFail:
                        {
                            var objectives = BattleController.Objectives.Objectives;

                            // Uses the first main objective that failed and has a descriptor. This
                            // break leaves only the loop; the one after it leaves the switch.
                            foreach (var objective in objectives)
                            {
                                if (objective.IsMain
                                    && objective.Status == ObjectiveStatus.Failed
                                    && objective.Descriptor != null)
                                {
                                    advice = "Mission failed: " + objective.Descriptor.GetDescription();
                                    break;
                                }
                            }
                            break;
                        }
                    }

                    AdviceLabel.text = advice;
                });
        }
    }
}
