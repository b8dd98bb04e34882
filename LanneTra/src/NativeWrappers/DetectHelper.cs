/*
 * Looks up a description and an icon name for a numeric id through two native calls, turning each
 * returned ANSI string pointer into a managed string.
 */
using System;
using System.Runtime.InteropServices;

namespace LanneTra.NativeWrappers
{
    public class DetectHelper
    {
        /// <summary>
        /// Detected type ids with a fixed meaning.
        /// </summary>
        public enum DetectType : int
        {
            /// <summary>
            /// Only the zero id has a name here; the lookup methods take plain integers, so any
            /// other id is passed to native code as is.
            /// </summary>
            DETECT_TYPE_UNDEFINED = 0
        }

        [DllImport("P2CNative.dll")]
        private static extern IntPtr GetDetectDescriptionById(Int32 id);

        [DllImport("P2CNative.dll")]
        private static extern IntPtr GetIconNameById(Int32 id);
        
        public static string GetDescription(Int32 id)
        {
            IntPtr ptr = GetDetectDescriptionById(id);
            if (ptr != IntPtr.Zero)
            {
                return Marshal.PtrToStringAnsi(ptr);                
            }
            // A zero pointer yields an empty description, whereas GetIconName yields null in the
            // same case.
            return "";
        }

        public static string GetIconName(Int32 id)
        {
            IntPtr ptr = GetIconNameById(id);
            if (ptr != IntPtr.Zero)
            {
                return Marshal.PtrToStringAnsi(ptr);
            }
            return null;
        }
    }
}
