/*
 * Declares panel shadow modes (show and block, block only, hide) and click-or-press trigger kinds.
 */
namespace Gui.Panels
{
    public enum ShadowType
    {
        SHOW_AND_BLOCK,
        BLOCK_ONLY,
        HIDE
    }

    public enum TriggerType
    {
        OnClick,
        OnPress
    }
}
