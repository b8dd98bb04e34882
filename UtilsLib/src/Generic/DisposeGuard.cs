using System;

namespace UtilsLib.Generic
{
    /// <summary>
    /// Disposes an object at the end of a using block unless Release was called, which hands the
    /// object on to a new owner
    /// </summary>
    public class DisposeGuard<T> : IDisposable where T : class, IDisposable
    {
        private T item;

        public DisposeGuard(T item)
        {
            this.item = item;
        }

        /// <summary>
        /// The guarded object; null after Release
        /// </summary>
        public T Target
        {
            get { return item; }
        }

        /// <summary>
        /// The object is no longer disposed by this guard
        /// </summary>
        public void Release()
        {
            item = null;
        }

        public void Dispose()
        {
            if (item != null)
            {
                item.Dispose();
                item = null;
            }
        }
    }
}
