using System;

namespace ViewersLib.Generic.Utils
{
	/// <summary>
	/// Called by the native side with a zero-terminated string it hands back.
	/// </summary>
	public delegate void StringReceiverHandler(IntPtr str);
}
