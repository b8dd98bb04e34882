using System;
using System.Collections.Generic;

namespace UtilsLib.Generic
{
    /// <summary>
    /// An implementation of generic list where all list elements are automatically disposed at list disposal
    /// </summary>
    /// <typeparam name="Type">The list element type</typeparam>
    public class DisposableList<Type> : List<Type>, IDisposable where Type : IDisposable
    {
        /// <summary>
        /// Dispose - dispose all list element
        /// </summary>
        public void Dispose()
        {
            // Elements are disposed in order; an exception from one stops the rest and skips the
            // Clear.
            lock (this)
            {
                foreach (Type p in this) p.Dispose();
                this.Clear();
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dtor - automatically dispose all object - best effort only!
        /// </summary>
        ~DisposableList()
        {
            // The finalizer may run after the elements were finalized themselves, so this is best
            // effort.
            Dispose();
        }
    }
}
