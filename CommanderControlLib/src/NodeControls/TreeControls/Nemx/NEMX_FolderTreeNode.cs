/*
 * Gives NEMX mailbox folders a tree caption that shows how many items were skipped. Both tree node
 * kinds cast their node to NEMX_MailboxNode and, only when SkippedCount is above zero, replace
 * Text with the string from the shared BuildGuiName.
 */
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.TreeControls.Nemx
{
	public class NEMX_FolderTreeNode : BaseTreeNode
	{
		NEMX_MailboxNode folderNode;

		public static string BuildGuiName(string name, int skippedCount)
		{
			// A count of exactly 1 takes the singular resource format; every other count takes the
			// plural one.
			string skippedItemsFormat = (1 == skippedCount) ?
				Common.ResourceManager.GetHeader("SkipList.FolderItemSkipped") :
				Common.ResourceManager.GetHeader("SkipList.FolderItemsSkipped");
			return string.Format(skippedItemsFormat, name, skippedCount);
		}

		public NEMX_FolderTreeNode(INode node, IGuiFactory factory)
			: base(node, factory)
		{
			folderNode = (NEMX_MailboxNode)node;
			if ((null != folderNode) && (0 < folderNode.SkippedCount))
				Text = BuildGuiName(folderNode.Name, folderNode.SkippedCount);
		}
	}

	public class NEMX_FolderReaderTreeNode : FolderReaderTreeNode
	{
		NEMX_MailboxNode folderNode;
		
		public NEMX_FolderReaderTreeNode(INode node, IGuiFactory factory)
			: base(node, factory)
		{
			folderNode = (NEMX_MailboxNode)node;
			if ((null != folderNode) && (0 < folderNode.SkippedCount))
				Text = NEMX_FolderTreeNode.BuildGuiName(folderNode.Name, folderNode.SkippedCount);
		}
	}
}
