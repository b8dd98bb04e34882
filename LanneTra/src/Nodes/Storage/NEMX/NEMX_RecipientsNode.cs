/*
 * An e-mail recipients node backed by NEMX storage that exposes To, Cc and Bcc collections. The
 * constructor reads right away. For the "NEMX/Recipients" storage type, the reader reads each
 * matching child and keeps its Nodes collection. The node's properties pass through to the reader
 * and give null before a reader exists or when a child kind is absent.
 */
using System.Collections;
using dorlafen.Interfaces.Email;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NEMX
{
	[NodeType("NEMX")]
	public class NEMX_RecipientsNode : StorageNode, IRecipients
	{
		#region NEMX_RecipientsNodeGenerator class
		public class NEMX_RecipientsNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members
			public StorageNode CreateNode(INode parent,NativeWrappers.StorageWrapper storage)
			{
				return new NEMX_RecipientsNode(parent, storage);
			}
			#endregion
		}
		#endregion
		#region NEMX_RecipientsNodeReader class

		internal class NEMX_RecipientsNodeReader : StorageNodeReader
		{
			private INodeCollection toNodes;
			private INodeCollection ccNodes;
			private INodeCollection bccNodes;
			public NEMX_RecipientsNodeReader(StorageNode storageNode)
				: base(storageNode)
			{
			}

			protected override void ReadNodes()
			{
				base.ReadNodes();

				// Other storage types leave all three collections null.
				if (storageNode.StorageType == "NEMX/Recipients")
				{
					lock (node.Nodes)
					{
						// If two children share a type, the later one replaces the earlier.
						foreach (StorageNode childNode in node.Nodes)
						{
							if (childNode.StorageType == "NEMX/Recipients/To")
							{
								// The child is read first so its Nodes are filled; the collection
								// reference is kept, not a copy.
								childNode.Read();
								toNodes = childNode.Nodes;
							}
							else if (childNode.StorageType == "NEMX/Recipients/Cc")
							{
								childNode.Read();
								ccNodes = childNode.Nodes;
							}
							else if (childNode.StorageType == "NEMX/Recipients/Bcc")
							{
								childNode.Read();
								bccNodes = childNode.Nodes;
							}
						}
					}
				}
			}

			#region IRecipients implementation
			public ICollection To
			{
				get { return toNodes; }
			}

			public ICollection Cc
			{
				get { return ccNodes; }
			}

			public ICollection Bcc
			{
				get { return bccNodes; }
			}
			#endregion
		}
		#endregion

		#region NEMX_RecipientsNode implementation
		public NEMX_RecipientsNode(INode parent,NativeWrappers.StorageWrapper storage) : base(parent, storage)
		{
			Read();
		}

		protected override IReader CreateReader()
		{
			return new NEMX_RecipientsNodeReader(this);
		}

		#endregion

		#region IRecipients  implementation
		public ICollection To
		{
			get
			{
				// Gives null until a reader has been created.
				if (reader == null)
					return null;
				return ((NEMX_RecipientsNodeReader)reader).To;
			}
		}

		public ICollection Cc
		{
			get
			{
				if (reader == null)
					return null;
				return ((NEMX_RecipientsNodeReader)reader).Cc;
			}
		}

		public ICollection Bcc
		{
			get
			{
				if (reader == null)
					return null;
				return ((NEMX_RecipientsNodeReader)reader).Bcc;
			}
		}
		#endregion
	}
}
