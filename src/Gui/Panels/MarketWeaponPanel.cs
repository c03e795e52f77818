/*
 * A panel with no behavior of its own beyond BasePanel.
 */
using Gui.Mono;
using UnityEngine;

namespace Gui.Panels
{
    public class MarketWeaponPanel : BasePanel
    {

    }
}
