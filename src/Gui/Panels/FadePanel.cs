/*
 * A panel type that adds no behaviour of its own to BasePanel.
 */
using UnityEngine;

namespace Gui.Panels
{
    public class FadePanel : BasePanel
    {
    }
}
