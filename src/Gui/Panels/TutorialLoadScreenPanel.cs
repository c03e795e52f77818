/*
 * A loading panel type that adds nothing to BaseLoadingPanel.
 */
using UnityEngine;

namespace Gui.Panels
{
    public class TutorialLoadScreenPanel : BaseLoadingPanel
    {
    }
}
