using UnityEngine;

namespace EqualUtils
{
    /// <summary>
    /// Helpers on the horizontal (XZ) part of a vector.
    /// </summary>
    public static class Vector3Equals
    {
        public static Vector2 getXZ(this Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }

        public static float sqrMagnitudeXZ(this Vector3 v)
        {
            return v.x * v.x + v.z * v.z;
        }

        /// <summary>
        /// Moves the XZ part of speed toward the XZ part of target by at most accel; Y is kept.
        /// </summary>
        public static Vector3 AccelerateXZ(this Vector3 speed, float accel, Vector3 target)
        {
            var xz = Vector3.MoveTowards(new Vector3(speed.x, 0f, speed.z), new Vector3(target.x, 0f, target.z), accel);
            return new Vector3(xz.x, speed.y, xz.z);
        }
    }
}
