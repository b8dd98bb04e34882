/*
 * An Exception subclass that adds no members; its constructors hand an optional message and inner
 * exception straight to Exception.
 */
using System;

namespace TarpanNET.Controls
{
	public class StreamControlException : Exception
	{
		public StreamControlException() : base()
		{
		}

		public StreamControlException(string message) : base(message)
		{
		}

		public StreamControlException(string message, Exception exception) : base(message, exception)
		{
		}
	}
}
