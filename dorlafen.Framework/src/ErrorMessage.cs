/*
 * Looks up the system text for a Win32 error code with FormatMessageW, letting the system allocate
 * the buffer and freeing it with LocalFree.
 */
using System;

namespace dorlafen.Framework
{
	public class ErrorMessage
	{
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		private static extern int FormatMessageW(int dwFlags, ref IntPtr lpSource, int dwMessageId, int dwLanguageId, ref IntPtr lpBuffer, int nSize, IntPtr Arguments);
		[System.Runtime.InteropServices.DllImport("kernel32.dll")] private static extern IntPtr LocalFree(IntPtr ptr);

        /// <summary>
        /// Получить системное сообщение по коду ошибки.
        /// </summary>
        public static string Get(int errorCode)
        {
		    const int FORMAT_MESSAGE_FROM_SYSTEM = 0x0100;
		    const int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x0200;
		    const int FORMAT_MESSAGE_FROM_SOURCE = 0x1000;
		    const int MSG_SIZE = 255;
		    int flags = FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_FROM_SOURCE | FORMAT_MESSAGE_ALLOCATE_BUFFER;

            IntPtr source_ptr = IntPtr.Zero;
            IntPtr arguments_ptr = IntPtr.Zero;

		    IntPtr ptr_message = IntPtr.Zero;
		    try
		    {
                // With ALLOCATE_BUFFER set, the function stores the address of a buffer it
                // allocated into ptr_message, and MSG_SIZE acts as a minimum character count
                // rather than a limit.
                int size = FormatMessageW(flags, ref source_ptr, errorCode, 0,
				    ref ptr_message, MSG_SIZE, arguments_ptr);

			    if (size == 0 || ptr_message == IntPtr.Zero)
			    {
                    return "Can't get message from error code. Error code: " + errorCode.ToString();
			    }
			    else 
			    {
				    // Trim strips the line break that system messages end with.
				    return (System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr_message)).Trim();
			    }
		    }
		    finally
		    {
			    // The buffer is freed in finally, so it is released on both return paths.
			    if (ptr_message != IntPtr.Zero)
				    LocalFree(ptr_message);
		    }
	    }
	}
}
