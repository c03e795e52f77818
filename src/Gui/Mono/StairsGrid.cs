/*
 * Places the active children in local space along a straight diagonal, each one step of (Width,
 * Height) from the last. The line either starts at the origin or is centred on it, depending on
 * FromCenter.
 */
using UnityEngine;

namespace Gui.Mono
{
    [ExecuteInEditMode]
    public class StairsGrid : BaseGrid
    {
        public float Width;
        public float Height;
        public bool FromCenter;

        public override void Reposition()
        {
            var list = GetChildList<Transform>();

            var count = list.Count;
            if (count == 0)
            {
                return;
            }

            var maxPos = GetMaxPos(count);
            var minPos = GetMinPos(count);

            for (int i = 0; i < count; ++i)
            {
                var item = list[i];
                var p = Vector2.zero;
                // A single child stays at the origin. With more children, the positions are spread
                // evenly between the two ends of the line.
                if (count > 1)
                {
                    // For example, three children with Width 10 and Height 5 and FromCenter set
                    // give (-10, -5), (0, 0) and (10, 5). Without FromCenter they give (0, 0),
                    // (10, 5) and (20, 10).
                    var m = (float) i / (count - 1);
                    p = Vector2.Lerp(minPos, maxPos, m);
                }

                item.localPosition = p;
            }
        }

        private Vector2 GetMinPos(int childCount)
        {
            Vector2 minPos;
            if (FromCenter)
            {
                // Half the full span, negated, so the centred line is symmetric about the origin.
                minPos = new Vector2((childCount - 1) * Width, (childCount - 1) * Height) / -2;
            }
            else
            {
                minPos = Vector2.zero;
            }
            return minPos;
        }

        private Vector2 GetMaxPos(int childCount)
        {
            Vector2 maxPos;
            if (FromCenter)
            {
                maxPos = new Vector2((childCount - 1) * Width, (childCount - 1) * Height) / 2;
            }
            else
            {
                // Without centring, the line runs from the origin to (count - 1) steps out.
                maxPos = new Vector2((childCount - 1) * Width, (childCount - 1) * Height);
            }
            return maxPos;
        }
    }
}
