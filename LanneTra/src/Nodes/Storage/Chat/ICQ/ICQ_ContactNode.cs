/*
 * Derives a chat contact node from the profile node, changing its icon and marking it as not
 * indexable. Its nested generator builds instances for any holder of IStorageNodeGenerator.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Chat.ICQ
{
	[NodeType("CHAT")]
	[NodeType("ContainsNoBinaryData")]
	public class ICQ_ContactNode : ICQ_ProfileNode
	{
		public class ICQ_ContactNodeGenerator : LanneTra.NodesLogic.IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members

			public LanneTra.NodesLogic.StorageNode CreateNode(LanneTra.NodesLogic.INode parent, StorageWrapper storage)
			{
				return new ICQ_ContactNode(parent, storage);
			}

			#endregion
		}

		public ICQ_ContactNode(INode parent, StorageWrapper storage) : base(parent, storage)
		{
		}

		public override string IconName
		{
			get { return "chat_contact"; }
		}

		/// <summary>
		/// Returns false for every instance, overriding whatever the profile base reports.
		/// </summary>
		public override bool CanBeIndexed
		{
			get { return false; }
		}
	}
}
