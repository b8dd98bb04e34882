using System;

namespace UtilsLib.Native
{
    /// <summary>
    /// Keeps the string that native code passes to ReceiveHandler.
    /// </summary>
    public abstract class StringReceiverBase
    {
        private StringReceiverHandler receiveHandler;
        private string str;

        protected StringReceiverBase()
        {
            // The delegate is kept in a field so it is not collected while native code calls it.
            receiveHandler = Receive;
        }

        /// <summary>
        /// Handler to pass to the native call
        /// </summary>
        public StringReceiverHandler ReceiveHandler
        {
            get { return receiveHandler; }
        }

        /// <summary>
        /// The received string, or null when nothing was received
        /// </summary>
        public string String
        {
            get { return str; }
        }

        private void Receive(IntPtr ptr)
        {
            str = ptr == IntPtr.Zero ? null : Convert(ptr);
        }

        /// <summary>
        /// Reads the string at ptr
        /// </summary>
        protected abstract string Convert(IntPtr ptr);
    }
}
