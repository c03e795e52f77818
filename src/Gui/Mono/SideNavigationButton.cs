/*
 * Side bar icon button tied to a panel. A click shows the panel, and the panel's show and hide
 * events drive the highlight, so the highlight follows the panel however it is opened or closed.
 * Without a panel the button only shows its icon.
 */
namespace Gui.Mono
{
    public class SideNavigationButton : BasePanelObject<SideNavigationButton.SideNavigationButtonInitializeParams>
    {
        public UISprite IconSprite;
        public TweenAlpha SelectionTweenAlpha;
        public UIButton Button;

        public override void Initialize(SideNavigationButtonInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            BaseGuiController.SetSprite(IconSprite, initializeParams.IconSpriteName, 1f);

            // The highlight is hooked to the panel's events before any click can show it.
            if (initializeParams.OpenablePanel != null)
            {
                initializeParams.OpenablePanel.PreHideEvent.Subscribe(GameEventFlag.Global, info => Select(false));
                initializeParams.OpenablePanel.PreShowEvent.Subscribe(GameEventFlag.Global, info => Select(true));
                Button.onClick.Add(new EventDelegate(() =>
                {
                    initializeParams.OpenablePanel.MarkVisible(true, true);
                }));
            }

            // The button starts deselected whatever state the panel is in at that moment.
            Select(false);
        }

        public void Select(bool selected)
        {
            SelectionTweenAlpha.Play(selected);
        }

        public class SideNavigationButtonInitializeParams : BasePanelObjectInitializeParams
        {
            public string IconSpriteName;
            public BasePanel OpenablePanel;

            public SideNavigationButtonInitializeParams(string iconIconSpriteName, BasePanel openablePanel)
            {
                IconSpriteName = iconIconSpriteName;
                OpenablePanel = openablePanel;
            }
        }
    }
}
