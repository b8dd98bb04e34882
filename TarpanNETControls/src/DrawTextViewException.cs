/*
 * An Exception subclass whose three constructors pass nothing, a message, or a message with an
 * inner exception to the base.
 */
using System;

namespace TarpanNET.Controls
{
	public class DrawTextViewException : Exception
	{
		public DrawTextViewException() : base()
		{
		}

		public DrawTextViewException(string message) : base(message)
		{
		}

		public DrawTextViewException(string message, Exception exception )
		: base( message, exception )
		{
		}
	}
}
