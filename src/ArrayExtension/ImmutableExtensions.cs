using System;
using System.Collections.Generic;

namespace ArrayExtension
{
    /// <summary>
    /// Array helpers that leave their input as it is. Every one takes a null array as an empty one,
    /// and those that return an array return a new one, never null.
    /// </summary>
    public static class ImmutableExtensions
    {
        public static int GetLength<T>(this T[] array)
        {
            return array == null ? 0 : array.Length;
        }

        public static bool IsEmpty<T>(this T[] array)
        {
            return array.GetLength() == 0;
        }

        public static bool IsNonEmpty<T>(this T[] array)
        {
            return array.GetLength() > 0;
        }

        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            for (int i = 0; i < array.GetLength(); ++i)
                action(array[i]);
        }

        public static void ForEach<T>(this T[] array, Action<T, int> action)
        {
            for (int i = 0; i < array.GetLength(); ++i)
                action(array[i], i);
        }

        public static void ForEachNotNull<T>(this T[] array, Action<T> ForEach)
        {
            for (int i = 0; i < array.GetLength(); ++i)
                if (array[i] != null)
                    ForEach(array[i]);
        }

        public static int Count<T>(this T[] array, Func<T, bool> predicate)
        {
            return array.Count((x, i) => predicate(x));
        }

        public static int Count<T>(this T[] array, Func<T, int, bool> predicate)
        {
            int count = 0;
            for (int i = 0; i < array.GetLength(); ++i)
                if (predicate(array[i], i))
                    ++count;
            return count;
        }

        public static int CountNotNull<T>(this T[] array, Func<T, bool> predicate)
        {
            return array.Count(x => x != null && predicate(x));
        }

        public static bool Contains<T>(this T[] array, T value)
        {
            return array.FindFirst(value) != -1;
        }

        public static bool Exists<T>(this T[] array, Func<T, bool> predicate)
        {
            return array.FindIndex(predicate) != -1;
        }

        /// <summary>
        /// False for a null or empty array.
        /// </summary>
        public static bool ForAll<T>(this T[] array, Func<T, bool> predicate)
        {
            return array.IsNonEmpty() && !array.Exists(x => !predicate(x));
        }

        /// <summary>
        /// The first element that matches, or default when none does.
        /// </summary>
        public static T Find<T>(this T[] array, Func<T, bool> predicate)
        {
            int index = array.FindIndex(predicate);
            return index == -1 ? default(T) : array[index];
        }

        /// <summary>
        /// Index of the first element equal to value, or -1.
        /// </summary>
        public static int FindFirst<T>(this T[] array, T value)
        {
            return array.FindIndex(x => EqualityComparer<T>.Default.Equals(x, value));
        }

        /// <summary>
        /// Index of the last element equal to value, or -1.
        /// </summary>
        public static int FindLast<T>(this T[] array, T value)
        {
            for (int i = array.GetLength() - 1; i >= 0; --i)
                if (EqualityComparer<T>.Default.Equals(array[i], value))
                    return i;
            return -1;
        }

        private static int FindIndex<T>(this T[] array, Func<T, bool> predicate)
        {
            for (int i = 0; i < array.GetLength(); ++i)
                if (predicate(array[i]))
                    return i;
            return -1;
        }

        public static U[] MapImut<T, U>(this T[] array, Func<T, U> map)
        {
            U[] result = new U[array.GetLength()];
            for (int i = 0; i < result.Length; ++i)
                result[i] = map(array[i]);
            return result;
        }

        public static U[] Convert<T, U>(this T[] array, Func<T, U> converter)
        {
            return array.MapImut(converter);
        }

        public static T[] Filter<T>(this T[] array, Func<T, bool> predicate)
        {
            return array.Filter((x, i) => predicate(x));
        }

        public static T[] Filter<T>(this T[] array, Func<T, int, bool> predicate)
        {
            List<T> result = new List<T>();
            for (int i = 0; i < array.GetLength(); ++i)
                if (predicate(array[i], i))
                    result.Add(array[i]);
            return result.ToArray();
        }

        public static T[] FilterNotNull<T>(this T[] array, Predicate<T> predicate)
        {
            return array.Filter(x => x != null && predicate(x));
        }

        /// <summary>
        /// [0] holds the elements that match, [1] the others, both in their order.
        /// </summary>
        public static T[][] Split<T>(this T[] array, Func<T, bool> predicate)
        {
            return new T[][] { array.Filter(predicate), array.Filter(x => !predicate(x)) };
        }

        public static T[] RemoveAllS<T>(this T[] array, T value)
        {
            return array.Filter(x => !EqualityComparer<T>.Default.Equals(x, value));
        }

        /// <summary>
        /// An index outside the array removes nothing.
        /// </summary>
        public static T[] RemoveAt<T>(this T[] array, int index)
        {
            return array.Filter((x, i) => i != index);
        }

        /// <summary>
        /// The elements from index count on.
        /// </summary>
        public static T[] Drop<T>(this T[] array, int count)
        {
            return array.Filter((x, i) => i >= count);
        }

        /// <summary>
        /// All but the last count elements.
        /// </summary>
        public static T[] DropRight<T>(this T[] array, int count)
        {
            return array.Resize(Math.Max(array.GetLength() - count, 0));
        }

        public static T[] Add<T>(this T[] lhs, T[] rhs)
        {
            T[] result = lhs.Resize(lhs.GetLength() + rhs.GetLength());
            for (int i = 0; i < rhs.GetLength(); ++i)
                result[lhs.GetLength() + i] = rhs[i];
            return result;
        }

        /// <summary>
        /// A copy of the given length: the elements that fit are kept, new slots hold default.
        /// </summary>
        public static T[] Resize<T>(this T[] array, int length)
        {
            T[] result = new T[length];
            if (array != null)
                Array.Copy(array, result, Math.Min(array.Length, length));
            return result;
        }

        /// <summary>
        /// The array resized to the length of other.
        /// </summary>
        public static T[] SyncLength<T, U>(this T[] array, U[] other)
        {
            return array.Resize(other.GetLength());
        }

        /// <summary>
        /// A random element that matches, or default when none does.
        /// </summary>
        public static T SelectRandom<T>(this T[] array, Func<T, bool> predicate)
        {
            int index = array.SelectRandomIndex(predicate);
            return index == -1 ? default(T) : array[index];
        }

        /// <summary>
        /// The index of a random element that matches, or -1 when none does.
        /// </summary>
        public static int SelectRandomIndex<T>(this T[] array, Func<T, bool> predicate)
        {
            List<int> indexes = new List<int>();
            for (int i = 0; i < array.GetLength(); ++i)
                if (predicate(array[i]))
                    indexes.Add(i);
            return indexes.Count == 0 ? -1 : indexes[UnityEngine.Random.Range(0, indexes.Count)];
        }
    }
}
