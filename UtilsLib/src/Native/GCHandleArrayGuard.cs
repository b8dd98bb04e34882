using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;

namespace UtilsLib.Native
{
    /// <summary>
    /// GCHandle collection pinner via IDisposable
    /// </summary>
    public sealed class GCHandleArrayGuard : IDisposable
    {
        // Pointers array
        IntPtr[] m_ptrArray;
        // Handles
        List<GCHandle?> m_handles = new List<GCHandle?>();

        /// <summary>
        /// Ctor - takes collection of objects and pins them in memeroy
        /// </summary>
        /// <param name="col">collection</param>
        public GCHandleArrayGuard(IEnumerable col)
        {
            // Pin objects in memeory
            foreach (object obj in col)
            {
                // Null entries get a placeholder so each pointer index matches its collection
                // index, with IntPtr.Zero for nulls.
                if (obj != null)
                {
                    m_handles.Add(GCHandle.Alloc(obj, GCHandleType.Pinned));
                }
                else // Add something so pointer array size will ce the same as colllecction size
                {
                    m_handles.Add(null);
                }
            }
            // Copy pointer to array
            m_ptrArray = new IntPtr[m_handles.Count];
            int i = 0;
            foreach (GCHandle? h in m_handles)
            {
                if (h != null)
                    m_ptrArray[i] = ((GCHandle)h).AddrOfPinnedObject();                                      
                ++i;
            }

        }

        /// <summary>
        /// Get pointer array
        /// </summary>
        public IntPtr[] PtrArray
        {
            get
            {
                return m_ptrArray;
            }
        }

        /// <summary>
        /// dtor - unpins collection from memory
        /// </summary>
        public void Dispose()
        {
            // Unpin all memeory
            foreach (GCHandle? h in m_handles)
            {
                // Object might null
			    if (!h.HasValue) continue;
			    // Unpin only if it was pinned
			    GCHandle hand = h.Value;
			    // Free runs on a copy from the nullable, so the list's stored handle still reports
			    // allocated; clearing the list prevents a second free.
			    if (hand.IsAllocated)
					h.Value.Free();
            }
		    // clear list
		    m_handles.Clear();
        }

    }
}
