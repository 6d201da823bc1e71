/*
 * Extension that scans the array in order and returns the first element the predicate accepts, or
 * default(T) when none does.
 */
using System;

namespace common {
    public static class ArrayHelper
    {
        /// <summary>
        /// 返回第一个满足条件的元素,没有则返回默认值
        /// </summary>
        public static T Find<T>(this T[] array, Func<T, bool> match)
        {
            foreach (T item in array)
            {
                if (match(item)) return item;
            }
            return default(T);
        }
    }
}
