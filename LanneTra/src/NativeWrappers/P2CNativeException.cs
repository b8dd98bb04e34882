/*
 * A plain managed exception, used for example when Dispatch meets a native exception type it does
 * not know.
 */
using System;

namespace LanneTra.NativeWrappers
{
    public class P2CNativeException : Exception
    {
        public P2CNativeException()
        {
        }

        public P2CNativeException(String message)
            : base(message)
        {
        }

        public P2CNativeException(String message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
