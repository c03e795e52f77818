using UnityEngine;

namespace EqualUtils
{
    public static class QuaternionEquals
    {
        /// <summary>
        /// Equal when the rotations' dot product is within epsilon of 1 (q and -q are the same
        /// rotation).
        /// </summary>
        public static bool EqualDot(Quaternion a, Quaternion b, float epsilon)
        {
            return 1f - Mathf.Abs(Quaternion.Dot(a, b)) < epsilon;
        }
    }
}
