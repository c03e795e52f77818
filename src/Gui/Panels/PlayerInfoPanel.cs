/*
 * Handles the HUD's pause button and the player's health and armor bars. The pause button opens
 * the settings panel only in regular battle, challenge and deathmatch modes; in any other mode a
 * click does nothing.
 */
using Gui.Panels;

namespace Gui.Panels
{
    public class PlayerInfoPanel : BasePanel
    {
        public UIButton PauseButton;
        public UIProgressBar PlayerHealthProgressBar;
        public UIProgressBar PlayerArmorProgressBar;

        public override void Initialize()
        {
            base.Initialize();

            PauseButton.onClick.Add(new EventDelegate(() =>
                                    {
                                        switch (MainController.GameMode)
                                        {
                                            case GameMode.RegularBattle:
                                            case GameMode.Challenge:
                                            case GameMode.DeathMatch:
                                                GuiController.Instance.GetPanel<SettingsPanel>().MarkVisible(true, true);
                                                break;
                                        }
                                    }));
        }

        public void SetPlayerHealth(int currentHp, int maxHp)
        {
            // The float cast avoids integer division, so 50 of 200 hit points sets the bar to 0.25
            // rather than 0.
            PlayerHealthProgressBar.value = currentHp/(float) maxHp;
        }

        public void SetPlayerArmor(int currentArmor, int maxArmor)
        {
            PlayerArmorProgressBar.value = currentArmor/(float)maxArmor;
        }
    }
}
