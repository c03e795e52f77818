/*
 * Places the active children along a Bezier curve, spaced evenly by curve parameter from start to
 * end.
 */
using UnityEngine;

namespace Gui.Mono
{
    [ExecuteInEditMode]
    public class BezierGrid : BaseGrid
    {
        public BezierCurve Bezier;

        public override void Reposition()
        {
            if (Bezier == null)
            {
                return;
            }

            var list = GetChildList<Transform>();

            int count = list.Count;
            for (int i = 0; i < count; ++i)
            {
                // With four children the parameters are 0, 1/3, 2/3 and 1; a single child gets
                // 0.5, which also keeps the count - 1 divisor from being zero.
                var time = count == 1 ? 0.5f : (float) i / (count - 1);
                list[i].position = Bezier.GetPosition(time);
            }
        }
    }
}
