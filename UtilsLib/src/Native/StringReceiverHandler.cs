using System;

namespace UtilsLib.Native
{
    /// <summary>
    /// Callback through which native code hands back a null-terminated string.
    /// </summary>
    /// <param name="str">Pointer to the string; valid only during the call</param>
    public delegate void StringReceiverHandler(IntPtr str);
}
