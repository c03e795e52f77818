// Stand-in for the Vexe framework (VFW): the two extension methods the game calls.
using System;
using System.Collections.Generic;

namespace Vexe.Runtime.Extensions
{
    public static class GenericEnumerableExtensions
    {
        public static IEnumerable<T> Foreach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (T item in enumerable)
                action(item);
            return enumerable;
        }
    }

    public static class UnityObjectExtensions
    {
        public static void Destroy(this UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }
}
