using System;

namespace Utilities
{
    public static class ArrayHelper
    {
        /// <summary>
        /// Compares with the default equality of T; a null array throws.
        /// </summary>
        public static bool Contains<T>(T[] array, T item)
        {
            return Array.IndexOf(array, item) >= 0;
        }
    }
}
