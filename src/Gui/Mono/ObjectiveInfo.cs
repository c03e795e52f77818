/*
 * Objective row with a completion sprite and text. Each setter refreshes the anchors of the child
 * widgets, so the layout follows a new size, width or text at once.
 */
using ArrayExtension;
using UnityEngine;

namespace Gui.Mono
{
    public class ObjectiveInfo : MonoBehaviour
    {
        public UIWidget Widget;
        public UISprite ObjectiveSprite;
        public UILabel ObjectiveTextLabel;

        public void SetObjective(bool completed, string text)
        {
			BaseGuiController.SetCompliteObjective(ObjectiveSprite, completed);
			ObjectiveTextLabel.text = text;
            UpdateWidgets();
        }

        public void SetSize(int height, int fontSize)
        {
            Widget.height = height;
            ObjectiveTextLabel.fontSize = fontSize;
            UpdateWidgets();
        }

        public void SetWidth(int width)
        {
            Widget.width = width;
            UpdateWidgets();
        }

        void UpdateWidgets()
        {
            // This collects the widgets on this object and its active children.
            var widgets = GetComponentsInChildren<UIWidget>();
			widgets.ForEach(widget => widget.UpdateAnchors());
        }
    }
}
