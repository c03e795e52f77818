/*
 * Panel type with no members of its own; other panels attach it as a sub-panel.
 */
namespace Gui.Panels
{
    public class BackgroundPanel : BasePanel
    {
    }
}
