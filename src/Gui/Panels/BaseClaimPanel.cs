/*
 * Ties each claim panel to the shared ClaimPanel. Showing this panel also shows the ClaimPanel,
 * and when the ClaimPanel hides, this panel hides too. Every subclass instance subscribes, so
 * hiding the ClaimPanel hides all of them.
 */
namespace Gui.Panels
{
    public abstract class BaseClaimPanel : BasePanel
    {
        public override void Initialize()
        {
            base.Initialize();

            ClaimPanel claimPanel = BaseGuiController.GetPanel<ClaimPanel>();
            claimPanel.PostHideEvent.Subscribe(GameEventFlag.Global, info =>
            {
                MarkVisible(false);
            });

            PreShowEvent.Subscribe(GameEventFlag.Global, info =>
            {
                claimPanel.MarkVisible(true);
            });
        }
    }
}
