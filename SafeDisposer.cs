/*
 * Helpers that release disposables which may be absent, alone or in a sequence.
 */
using System;
using System.Collections.Generic;

namespace iPhoneUI
{
    /// <summary>
    /// Disposes what may be null.
    /// </summary>
    public static class SafeDisposer
    {
        public static void SafeDispose(IDisposable item)
        {
            if (item != null)
                item.Dispose();
        }

        /// <summary>
        /// Null items are skipped, but a null sequence throws in the foreach.
        /// </summary>
        public static void DisposeAll<T>(IEnumerable<T> items) where T : IDisposable
        {
            foreach (T item in items)
            {
                SafeDispose(item);
            }
        }
    }
}
