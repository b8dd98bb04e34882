/*
 * Decompresses a byte array through a native export. The input is copied to unmanaged memory, the
 * native routine writes into an unmanaged buffer of the caller's chosen size, and that buffer is
 * copied back.
 */
using System;
using System.Runtime.InteropServices;

namespace dorlafen.Framework.Compressor
{
    public class ZLibCompressor
    {
        [DllImport("ZLibNative.dll")] 
        protected static extern int DoDecompress(
            IntPtr rawIn, int rawInLen, IntPtr rawOut, int rawOutLen);

        public static byte[] DoDecompress(byte[] dataIn, int sizeOut)
        {
            IntPtr ptrIn = IntPtr.Zero;
            IntPtr ptrOut = IntPtr.Zero;
            byte[] dataOut = null;

            try
            {
                ptrIn = Marshal.AllocCoTaskMem(dataIn.Length);
                ptrOut = Marshal.AllocCoTaskMem(sizeOut);

                Marshal.Copy(dataIn, 0, ptrIn, dataIn.Length);
                // Any nonzero return throws a plain Exception; the finally block still frees both
                // buffers.
                int decompressResult = DoDecompress(ptrIn, dataIn.Length, ptrOut, sizeOut);
                if (decompressResult != 0)
                    throw new Exception();

                // Exactly sizeOut bytes are returned whatever the native call wrote, so callers
                // must pass the exact uncompressed length.
                dataOut = new byte[sizeOut];
                Marshal.Copy(ptrOut, dataOut, 0, sizeOut);
            }
            finally
            {
                if (ptrIn != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ptrIn);
                }
                if (ptrOut != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(ptrOut);
                }
            }
            return dataOut;
        }
    }
}
