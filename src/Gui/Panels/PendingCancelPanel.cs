/*
 * Asks the player to confirm cancelling a matchmaking search. Cancel clears TopPanel's back button
 * hooks, which MultiplayerPanel sets while a search is pending, and stops the search. Both close
 * buttons simply hide the panel.
 */
using NetClient.Services;
using UnityEngine;

namespace Gui.Panels
{
    public class PendingCancelPanel : BasePanel
    {
        public UIButton TopCloseButton;
        public UIButton CloseButton;
        public UIButton CancelButton;

        public override void Initialize()
        {
            base.Initialize();

            TopCloseButton.onClick.Add(new EventDelegate(() =>
            {
                MarkVisible(false, false);
            }));

            CloseButton.onClick.Add(new EventDelegate(() =>
            {
                // The button animation plays before the panel is hidden.
                BaseGuiController.PlayButtonAnimation(CloseButton, () =>
                {
                    MarkVisible(false, false);
                });
            }));

            CancelButton.onClick.Add(new EventDelegate(() =>
            {
                BaseGuiController.PlayButtonAnimation(CancelButton, () =>
                {
                    var topPanel = BaseGuiController.GetPanel<TopPanel>();
                    // Both hooks are cleared before the search stops, so the back button works
                    // normally again.
                    topPanel.PreCanBackFunc = null;
                    topPanel.PreBackButtonAction = null;
                    MainController.Instance.Network.MasterServer.FindGameService.Request(false);
                    MarkVisible(false, false);
                });
            }));

            MainController.Instance.Network.MasterServer.FindGameService.OnStateChanged += status =>
            {
                // Once a match is found, the prompt closes by itself because there is nothing left
                // to cancel.
                if (status == FindGameService.StateType.Found)
                {
                    MarkVisible(false, false);
                    return;
                }
            };
        }
    }
}
