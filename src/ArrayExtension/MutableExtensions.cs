using System;
using System.Collections.Generic;

namespace ArrayExtension
{
    /// <summary>
    /// Array helpers that change the array in place. A null array is left alone.
    /// </summary>
    public static class MutableExtensions
    {
        /// <summary>
        /// Replaces each element by map of it, from the first to the last.
        /// </summary>
        public static void MapMut<T>(this T[] array, Func<T, T> map)
        {
            for (int i = 0; i < array.GetLength(); ++i)
                array[i] = map(array[i]);
        }

        public static bool ReplaceFirst<T>(this T[] array, T oldValue, T newValue)
        {
            int index;
            return array.ReplaceFirst(oldValue, newValue, out index);
        }

        /// <summary>
        /// Replaces the first element equal to oldValue; index is its place, or -1 when there is none.
        /// </summary>
        public static bool ReplaceFirst<T>(this T[] array, T oldValue, T newValue, out int index)
        {
            index = array.FindFirst(oldValue);
            if (index == -1)
                return false;
            array[index] = newValue;
            return true;
        }

        public static void Swap<T>(this T[] array, int indexA, int indexB)
        {
            if (array == null)
                return;
            T value = array[indexA];
            array[indexA] = array[indexB];
            array[indexB] = value;
        }
    }
}
