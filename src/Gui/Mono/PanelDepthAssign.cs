/*
 * Every frame, including in edit mode, keeps this object's panel depth equal to AssignPanel's
 * depth plus DepthOffset. For example, 5 + 2 gives 7. With no AssignPanel it does nothing.
 */
using UnityEngine;

namespace Gui.Mono
{
    [RequireComponent(typeof(UIPanel))]
    [ExecuteInEditMode]
    public class PanelDepthAssign : MonoBehaviour
    {
        public UIPanel AssignPanel;
        public int DepthOffset;

        private UIPanel _panel;

        private void Update()
        {
            if (AssignPanel != null)
            {
                // The panel is fetched lazily on first use and reused afterwards.
                if(_panel == null)
                {
                    _panel = GetComponent<UIPanel>();
                }
                _panel.depth = AssignPanel.depth + DepthOffset;
            }
        }
    }
}
