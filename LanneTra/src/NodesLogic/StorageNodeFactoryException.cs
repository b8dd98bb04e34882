/*
 * A plain Exception subclass, constructed either bare or with a message.
 */
using System;

namespace LanneTra.NodesLogic
{
	public class StorageNodeFactoryException : Exception
	{
		public StorageNodeFactoryException()
		{
		}

		public StorageNodeFactoryException(String message) : base(message)
		{
		}
	}
}
