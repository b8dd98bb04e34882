using System;
using System.Runtime.InteropServices;

namespace ViewersLib.Generic.Utils
{
	/// <summary>
	/// An error reported by ConverterLib. Its native calls return a status pointer: zero means
	/// success, otherwise it points to a native error object.
	/// </summary>
	public class ViewerLibException : Exception
	{
		[DllImport("ConverterLib.dll")]
		private static extern void What_ViewerLibException(IntPtr self, StringReceiverHandler receiver);

		[DllImport("ConverterLib.dll")]
		private static extern void dtor_ViewerLibException(IntPtr self);

		public ViewerLibException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Returns when status is zero. Otherwise reads the native message, frees the native
		/// object and throws it as a ViewerLibException.
		/// </summary>
		public static void Dispatch(IntPtr status)
		{
			if (status == IntPtr.Zero)
				return;

			string message;

			using (AnsiStringReceiver receiver = new AnsiStringReceiver())
			{
				What_ViewerLibException(status, receiver.ReceiveHandler);
				message = receiver.String;
			}

			dtor_ViewerLibException(status);

			throw new ViewerLibException(message);
		}
	}
}
