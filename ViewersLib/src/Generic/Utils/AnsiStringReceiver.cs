using System;
using System.Runtime.InteropServices;

namespace ViewersLib.Generic.Utils
{
	/// <summary>
	/// Receives an ANSI string from native code through ReceiveHandler. String stays null until
	/// the native side calls the handler.
	/// </summary>
	public class AnsiStringReceiver : IDisposable
	{
		/// <summary>
		/// Held in a field so the delegate lives as long as the native side may call it.
		/// </summary>
		private StringReceiverHandler receiveHandler;

		private string str = null;

		public AnsiStringReceiver()
		{
			this.receiveHandler = new StringReceiverHandler(Receive);
		}

		public StringReceiverHandler ReceiveHandler
		{
			get { return this.receiveHandler; }
		}

		public string String
		{
			get { return this.str; }
		}

		private void Receive(IntPtr str)
		{
			this.str = Marshal.PtrToStringAnsi(str);
		}

		public void Dispose()
		{
			this.str = null;
		}
	}
}
