/*
 * Small extension helpers: in-place list shuffling, slash normalisation and null-checked delegate
 * calls.
 */
using System;
using System.Collections.Generic;

namespace Framework
{
    public static class CommonUtil
    {
        public static void Shuffle<T>(this List<T> list)
        {
            var length = list.Count;
            for (int i = 0; i < length; ++i)
            {
                // The int overload of Random.Range excludes the maximum, so ri falls in [i,
                // length-1]; swapping each slot with itself or a later one gives a Fisher–Yates
                // shuffle.
                var ri = UnityEngine.Random.Range(i, length);
                var temp = list[i];
                list[i] = list[ri];
                list[ri] = temp;
            }
        }

        /// <summary>
        /// 反斜杠到正斜杠
        /// </summary>
        public static string Uniform(this string value)
        {
            // e.g. "a\b\c" becomes "a/b/c".
            return value.Replace('\\', '/');
        }

        public static void SafeInvoke(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static void SafeInvoke<T>(this Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }
    }
}
