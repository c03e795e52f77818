/*
 * Startup splash screen that shows the app version, reports connection progress while waiting, and
 * then sends the player to the tutorial battle, the daily reward or the lobby. WaitConnection
 * hides the ready group, shows the status group and disables the button. PlayMode hides the status
 * group, enables the button and picks the next panel.
 */
using System.Linq;
using UnityEngine;

namespace Gui.Panels
{
    public class SplashPanel : BasePanel
    {
        public UIButton Button;
        public UILabel VersionLabel;

        public GameObject StatusGroup;
        public UILabel StatusLabel;

        public GameObject ReadyGroup;

        public override void Initialize()
        {
            base.Initialize();
            
            VersionLabel.text = "v" + Application.version;

            // GUI anchors are recomputed as the splash hides.
            PreHideEvent.Subscribe(GameEventFlag.Global, info => FindObjectOfType<ScreenSizeObserver>().UpdateGuiAnchor());
            
        }

        public void WaitConnection()
        {
            ReadyGroup.SetActive(false);
            StatusGroup.SetActive(true);

            // This text is kept for unlisted states and for Authorized once the armory is
            // synchronized.
            string stateTranslation = Translator.Get("connection\\initialization");

            switch (MainController.Instance.Network.MasterServer.State)
            {
                case NetClient.Core.NetworkMasterListener.StateType.Disconnected:
                    {
                        stateTranslation = Translator.Get("connection\\establishing");
                    }
                    break;
                case NetClient.Core.NetworkMasterListener.StateType.Connected:
                    {
                        stateTranslation = Translator.Get("connection\\authorizing");
                    }
                    break;
                case NetClient.Core.NetworkMasterListener.StateType.Authorized:
                    // Authorized but not yet synchronized shows the synchronizing text.
                    if (!Armory.Instance.IsSynchronized)
                    {
                        stateTranslation = Translator.Get("connection\\synchronizing");
                    }
                    break;
            }

            StatusLabel.text = stateTranslation;
            Button.isEnabled = false;
        }
        
        public void PlayMode()
        {
            StatusGroup.SetActive(false);
            
            Button.isEnabled = true;
            
            GuiController.Instance.GetComponent<UIRoot>().GetComponent<ScreenSizeObserver>().UpdateGuiAnchor();
            
            // The tutorial battle takes priority when tutorials are enabled and the stage is the
            // base battle tutorial. A one-call subscription resets the daily reward on level
            // reward before the tutorial level loads.
            if (MainController.BuildOptions.EnableTutorial && MainController.Instance.TutorialController.TutorialStage == TutorialStageEnum.BASE_BATTLE_TUTORIAL)
            {
                GameEvents.OnLevelReward.Subscribe(GameEventFlag.BattleOneCall, info => Armory.Instance.ForceResetDailyReward());
                var tutorialLevel = StaticData.Instance.LevelObjectData.GetTutorialLevel();
                GuiController.Instance.LoadLevelAction(tutorialLevel, 1, GameMode.RegularBattle);
            }
            else if (Armory.Instance.IsDailyRewardApplied())
            {
                BaseGuiController.OpenPanel<DailyRewardPanel>();
            }
            else
            {
                BaseGuiController.OpenPanel<LobbyPanel>();
            }
        }
    }
}
