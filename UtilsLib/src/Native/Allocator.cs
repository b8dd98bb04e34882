using System;
using System.Runtime.InteropServices;

namespace UtilsLib.Native
{
    /// <summary>
    /// Alloc handler
    /// </summary>
    /// <param name="count">Element count</param>
    /// <returns>Ptr to first </returns>
    public delegate IntPtr AllocHandler(int count);

    /// <summary>
    /// Helper allocator class
    /// </summary>
    /// <typeparam name="T">Allocator type</typeparam>
    public sealed class Allocator<T> : IDisposable where T : struct
    {
        GCHandle    m_allocHandle;
        AllocHandler m_allocHandler;
        T[] m_allocArray;

        /// <summary>
        /// default CTOR
        /// </summary>
        public Allocator()
        {
            // The delegate is kept in a field so it is not collected while native code holds it as
            // a callback.
            m_allocHandler = Alloc;
        }

        /// <summary>
        /// Get allocated array
        /// </summary>
        public T[] AllocArray
        {
            get
            {
                return m_allocArray;
            }
        }

        /// <summary>
        /// Get alloc handeler
        /// </summary>
        public AllocHandler AllocMethod
        {
            get
            {
                return m_allocHandler;
            }
        }

        /// <summary>
        /// Alloc elments
        /// </summary>
        IntPtr Alloc(int count)
        {
            // Each call replaces the array and handle; any previous pin is freed first.
            if (m_allocHandle.IsAllocated)
            {
                m_allocHandle.Free();
            }
            m_allocArray = new T[count];
            m_allocHandle = GCHandle.Alloc(m_allocArray, GCHandleType.Pinned);
            return m_allocHandle.AddrOfPinnedObject();
        }

        /// <summary>
        /// dtor
        /// </summary>
        public void Dispose()
        {
            if (m_allocHandle.IsAllocated)
            {
                // Pointers returned by Alloc are invalid after this; the array stays reachable
                // through AllocArray.
                m_allocHandle.Free();
            }
        }

    }
}
