using System;
using System.Runtime.InteropServices;

namespace UtilsLib.Native
{
    /// <summary>
    /// Receives a UTF-16 string.
    /// </summary>
    public class UniStringReceiver : StringReceiverBase
    {
        protected override string Convert(IntPtr ptr)
        {
            return Marshal.PtrToStringUni(ptr);
        }
    }
}
