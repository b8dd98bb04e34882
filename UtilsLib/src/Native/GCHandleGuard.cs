using System;
using System.Runtime.InteropServices;

namespace UtilsLib.Native
{
    /// <summary>
    /// GCHandle protector (use via CTS) - pins object to memory via IDisposable
    /// </summary>
    public sealed class GCHandleGuard : IDisposable
    {
        GCHandle m_handle;
        readonly IntPtr   m_ptr;

        /// <summary>
        /// Ctor - Takes object and pins into memory
        /// </summary>
        /// <param name="obj"></param>
        public GCHandleGuard(object obj)
        {
            // Pinning requires a blittable object; others make GCHandle.Alloc throw
            // ArgumentException.
            m_handle = GCHandle.Alloc(obj, GCHandleType.Pinned);
            m_ptr = m_handle.AddrOfPinnedObject();
        }

        /// <summary>
        /// Get pointer to object
        /// </summary>
        public IntPtr Ptr
        {
            get
            {
                return m_ptr;
            }
        }
        /// <summary>
        /// dtor
        /// </summary>
        public void Dispose()
        {
            // m_handle is not readonly, so Free clears the field itself; a second Dispose sees
            // IsAllocated false and does nothing.
            GCHandle hand = m_handle;
            if (hand.IsAllocated)
                m_handle.Free();
        }

    }
}
