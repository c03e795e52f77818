/*
 * Splits this object's widget width into equal columns, one per direct child widget and separately
 * one per direct child panel. Each child is centred in its column on the x axis. Widgets are
 * resized to the column width minus Interval and to the full height; panels get the same size as
 * their clip region and any 2D box collider. Repositioning runs on Awake and can be called again;
 * it aborts with a log message if this object has no widget.
 */
using System;
using System.Collections.Generic;
using ArrayExtension;
using UnityEngine;

namespace Gui.Mono
{
    [ExecuteInEditMode]
    public class ResizableGrid : BaseGrid
    {
        public int Interval;

        private void Awake()
        {
            Reposition();
        }

        public override void Reposition()
        {
            var rootWidget = GetComponent<UIWidget>();

            if (rootWidget == null)
            {
                Debug.Log("Component don't have widget");
                return;
            }

            // The root's anchors are updated first so its width and height are current before they
            // are divided.
            rootWidget.UpdateAnchors();

            var t = transform;
            var childWidgets = new List<UIWidget>();
            var childPanels = new List<UIPanel>();
            // Unlike GetChildList, this loop does not look at active state, so inactive children
            // also get a column. A child carrying both a widget and a panel is counted in both
            // lists.
            for (int i = 0; i < t.childCount; ++i)
            {
                var childTransform = t.GetChild(i);
                var childWidget = childTransform.GetComponent<UIWidget>();
                if (childWidget != null)
                {
                    childWidgets.Add(childWidget);
                }

                var childPanel = childTransform.GetComponent<UIPanel>();
                if (childPanel != null)
                {
                    childPanels.Add(childPanel);
                }
            }

            var count = childWidgets.Count;
            float step = 0;
            float limit = 0;
            if (count > 0)
            {
                // For example, a root 300 wide with three children gives step 100 and limit 100.
                // The children's centres are then at -100, 0 and 100, and each widget is 100 -
                // Interval wide.
                step = (float) rootWidget.width / count;
                limit = (rootWidget.width - step) / 2;
                for (int i = 0; i < count; ++i)
                {
                    var widget = childWidgets[i];
                    ChildReposition(widget.cachedTransform, limit, i, count, () =>
                    {
                        widget.width = Mathf.RoundToInt(step - Interval);
                        widget.height = rootWidget.height;
                    }, () => { NGUITools.UpdateWidgetCollider(widget.gameObject); });
                }
            }

            count = childPanels.Count;
            if (count > 0)
            {
                step = (float) rootWidget.width / count;
                limit = (rootWidget.width - step) / 2;
                for (int i = 0; i < count; ++i)
                {
                    var panel = childPanels[i];
                    // baseClipRegion is copied into a local and written back after editing. The
                    // collider action reads that same captured local, so it sees the new size only
                    // because ChildReposition runs resizeChild before resizeCollider.
                    var region = panel.baseClipRegion;
                    ChildReposition(panel.cachedTransform, limit, i, count, () =>
                    {
                        region.z = step - Interval;
                        region.w = rootWidget.height;
                        panel.baseClipRegion = region;
                    }, () =>
                    {
                        var boxCollider = panel.GetComponent<BoxCollider2D>();
                        if (boxCollider != null)
                        {
                            var size = boxCollider.size;
                            size.x = region.z;
                            size.y = region.w;
                            boxCollider.size = size;
                        }
                    });
                }
            }

            // A final pass, including inactive widgets, refreshes every anchor so that descendants
            // follow the new child sizes.
            var widgets = GetComponentsInChildren<UIWidget>(true);
            widgets.ForEach(w => { w.UpdateAnchors(); });
        }

        private void ChildReposition(Transform child, float limit, int index, int count, Action resizeChild,
            Action resizeCollider)
        {
            var p = Vector3.zero;
            // Max(count - 1, 1) keeps the divisor at least 1. A single child lands at -limit, and
            // limit is zero when step equals the full width, so that child sits at x = 0.
            // Positions are rounded to whole units.
            p.x = Mathf.RoundToInt(Mathf.Lerp(-limit, limit, (float) index / Mathf.Max(count - 1, 1)));
            child.localPosition = p;
            resizeChild();
            resizeCollider();
        }
    }
}
