/*
 * Page selector button that carries a page index. A click passes the button itself to the click
 * action, so one handler can serve every page and read PageIndex from it. Selection is shown by
 * playing an alpha tween.
 */
using System;

namespace Gui.Mono
{
    public class MissionPageButton : BasePanelObject<MissionPageButton.MissionPageInitializeParams>
    {
        public TweenAlpha SelectionTweenAlpha;
        public UIButton Button;

        public int PageIndex => InitParams.PageIndex;

        public override void Initialize(MissionPageInitializeParams initializeParams)
        {
            base.Initialize(initializeParams);

            Button.onClick.Add(new EventDelegate(() =>
            {
                // ClickAction may be null; it is checked at click time.
                if(InitParams.ClickAction != null) InitParams.ClickAction(this); 
            }));

            Select(false);
        }

        public void Select(bool isSelect)
        {
            // NGUI plays the tween forward to select and in reverse to deselect; buttons start
            // deselected.
            SelectionTweenAlpha.Play(isSelect);
        }

        public class MissionPageInitializeParams : BasePanelObjectInitializeParams
        {
            public int PageIndex;
            public Action<MissionPageButton> ClickAction;

            public MissionPageInitializeParams(int pageIndex, Action<MissionPageButton> clickAction)
            {
                PageIndex = pageIndex;
                ClickAction = clickAction;
            }
        }
    }
}
