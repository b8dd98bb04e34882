/*
 * Carries the node on which a node operation failed, together with the message and the inner
 * exception.
 */
using System;

namespace LanneTra.NodesLogic
{
	public class NodeException : Exception
	{
		// =======================================
		public NodeException( INode node, string message, Exception innerException) : base( message, innerException)
		{
			this.node = node;
		}

		// =======================================
		public override string ToString()
		{
			// Formats as the node name, a colon and the message, then the inner exception's text
			// on a new line.
			return( string.Format( "{0} : {1}\r\n{2}", node.Name, this.Message, this.InnerException.ToString()));
		}
		
		// =======================================
		public INode INode
		{
			get { return( node); }
		}

		private INode node;
	}
}
