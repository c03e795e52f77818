/*
 * Lays the active child widgets out in one horizontal row, each separated by Interval pixels. The
 * row is centred on this object, or starts at or ends at it, depending on Pivot. Only local x is
 * set; y and z are reset to zero.
 */
using System.Linq;
using UnityEngine;

namespace Gui.Mono
{
    [ExecuteInEditMode]
    public class CenteredGrid : BaseGrid
    {
        public enum PivotEnum
        {
            Center,
            Left,
            Right
        }

        public PivotEnum Pivot;
        public int Interval;

        public override void Reposition()
        {
            var childWidgets = GetChildList<UIWidget>();
            var count = childWidgets.Count;
            if (count == 0)
            {
                return;
            }

            // The total row width counts every widget plus one Interval between each pair. For
            // example, widths 100 and 50 with Interval 10 give 160, so halfWidth is 80.
            int overallWidth = childWidgets.Sum(widget => widget.width);
            overallWidth += Interval * (childWidgets.Count - 1);
            var halfWidth = overallWidth / 2f;

            int currentWidth = 0;
            for (int i = 0; i < count; ++i)
            {
                var item = childWidgets[i];
                // This is the item's centre as a fraction of the row. item.width / 2 is integer
                // division, so an odd width loses half a pixel. Continuing the example, the first
                // item is at 50/160 and the second at (110 + 25)/160.
                var normalPosition = (float) (currentWidth + item.width / 2) / overallWidth;
                var p = Vector3.zero;

                var limitVector = Vector2.zero;
                // The pivot picks the x range the row maps onto. Center uses [-80, 80], Left uses
                // [0, 160] and Right uses [-160, 0]. With Center, the example widgets land at x =
                // -30 and x = 55, so their outer edges reach exactly -80 and 80.
                switch (Pivot)
                {
                    case PivotEnum.Center:
                        limitVector = new Vector2(-halfWidth, halfWidth);
                        break;
                    case PivotEnum.Left:
                        limitVector = new Vector2(0, halfWidth * 2);
                        break;
                    case PivotEnum.Right:
                        limitVector = new Vector2(-halfWidth * 2, 0);
                        break;
                }

                p.x = Mathf.Lerp(limitVector.x, limitVector.y, normalPosition);

                item.cachedTransform.localPosition = p;
                // Advances past this widget and its gap, so the next item's offset starts after
                // the spacing.
                currentWidth += item.width + Interval;
            }
        }
    }
}
