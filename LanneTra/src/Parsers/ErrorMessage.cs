/*
 * Turns numeric error codes into readable text and re-indents multi-line messages. Get asks
 * Windows FormatMessageW to allocate and fill a buffer with the system text for a code.
 * GetFileErrorMessage takes a string pointer from the native P2CNative library. Both free the
 * native memory with LocalFree in a finally block. IncreaseRowsIndent prefixes each non-empty row
 * with spaces.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LanneTra.Parsers
{
    public class ErrorMessage
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern Int32 FormatMessageW(Int32 dwFlags, ref IntPtr lpSource, Int32 dwMessageId, Int32 dwLanguageId, ref IntPtr lpBuffer, Int32 nSize, IntPtr Arguments);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr ptr);

        [DllImport("P2CNative.dll", CharSet=CharSet.Unicode)]
        private static extern IntPtr GetFileErrorString(int errorCode);

        public static string Get(int errorCode)
        {
            const int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
            const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
            const int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
            
            // With ALLOCATE_BUFFER the system allocates the text itself and writes its address
            // into lpMsgBuf, which is why it is passed by ref and freed with LocalFree.
            // IGNORE_INSERTS keeps placeholders such as %1 literal, since no arguments are
            // supplied.
            int useFlags = FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS;

            IntPtr dnSource = new IntPtr();
            IntPtr lpRtrnBffer = new IntPtr();
            IntPtr lpMsgBuf = new IntPtr();
            int rvlen=0;

            try
            {
                // A language id of 0 lets the system pick the language. With an allocated buffer,
                // 255 is only a minimum size.
                rvlen = FormatMessageW(useFlags, ref dnSource, errorCode, 0, ref lpMsgBuf, 255, lpRtrnBffer);
            
                // A zero return means no message was produced; for example, a code with no system
                // text gives "1234 (failed to format message)".
                if(rvlen==0 || lpMsgBuf == IntPtr.Zero)
                {
                    return errorCode.ToString() + " (failed to format message)";
                }
                else
                {
                    // Trim drops the trailing line break that system messages carry.
                    return Marshal.PtrToStringUni(lpMsgBuf).Trim();
                }

                
            }
            finally
            {
                // Free the buffer
                if (lpMsgBuf != IntPtr.Zero)
                {
                    LocalFree(lpMsgBuf);
                }
            }
        }

        public static string GetFileErrorMessage(int errorCode)
        {
            IntPtr ptr = IntPtr.Zero;

            try
            {
                ptr = GetFileErrorString(errorCode);

                return Marshal.PtrToStringUni(ptr).Trim();
            }
            finally
            {
                // Because the pointer is released with LocalFree, the native library must hand
                // back memory from the local heap.
                if (ptr != IntPtr.Zero)
                {
                    LocalFree(ptr);
                }
            }
        }

        public static string IncreaseRowsIndent(string s, int spaces)
        {
            try
            {
                // build spaces
                StringBuilder sbSpaces = new StringBuilder();
                for (int i = 0; i < spaces; i++)
                {
                    sbSpaces.Append(' ');
                }
                string spcs = sbSpaces.ToString();


                // split rows
                StringBuilder sbMsg = new StringBuilder();
                // Splitting on both '\r' and '\n' leaves an empty piece between the two halves of
                // each CRLF; the empty check drops it, along with blank lines. For example,
                // "a\r\nb" with 2 spaces becomes "  a\r\n  b\r\n".
                foreach (string sr in s.Split('\r', '\n'))
                {
                    if (sr != "")
                    {
                        sbMsg.Append(spcs);
                        sbMsg.Append(sr);
                        sbMsg.Append("\r\n");
                    }
                }

                return sbMsg.ToString();
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a null input, is traced, and the input is
                // returned unchanged.
                System.Diagnostics.Trace.WriteLine(ex, LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
            }

            return s;
        }
    }
}
