/*
 * Shows the application version, prefixed with "v", when the panel initializes.
 */
using UnityEngine;

namespace Gui.Panels
{
    public class ObbScreenPanel : BasePanel
    {
        public UILabel VersionLabel;
        public UILabel StateLabel;

        public override void Initialize()
        {
            base.Initialize();
            VersionLabel.text = "v" + Application.version;
        }
    }
}
