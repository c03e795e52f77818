/*
 * Tells whether a float's magnitude is strictly below the given epsilon.
 */
using UnityEngine;

namespace EqualUtils
{
    public static class FloatEquals
    {
        public static bool isZero(this float value, float epsilon)
        {
            return Mathf.Abs(value) < epsilon;
        }
    }
}
