/*
 * Checks that a BezierCurve returns its start and end points at 0 and 1, and the cubic midpoint at
 * 0.5.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BezierCurve gives the points of its cubic curve.
    /// </summary>
    [Collection("Engine")]
    public class BezierCurveTests
    {
        [Fact]
        public void CurveGivesItsPoints()
        {
            EngineHost.Reset();
            var curve = new GameObject("Curve").AddComponent<BezierCurve>();
            curve.StartPosition = new Vector3(0f, 0f, 0f);
            curve.StartTangent = new Vector3(0f, 8f, 0f);
            curve.EndTangent = new Vector3(8f, 8f, 0f);
            curve.EndPosition = new Vector3(8f, 0f, 8f);

            Assert.Equal(curve.StartPosition, curve.GetPosition(0f));
            Assert.Equal(curve.EndPosition, curve.GetPosition(1f));
            // At 0.5 the weights are 1/8, 3/8, 3/8, 1/8 over start, start tangent, end tangent and
            // end: x (0+0+24+8)/8 = 4, y (0+24+24+0)/8 = 6, z 8/8 = 1.
            Assert.Equal(new Vector3(4f, 6f, 1f), curve.GetPosition(0.5f));
        }
    }
}
