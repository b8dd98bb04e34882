using GlacialComponents.Controls.GlacialTreeList;
using LanneTra.CounterLogic;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.TreeControls
{
    /// <summary>
    /// Counter item of a folder that can read its sub-folders apart from its other content:
    /// expanding it reads only the folders.
    /// </summary>
    public class FolderReaderTreeNode : CounterTreeNode
    {
        public FolderReaderTreeNode(INode node, IGuiFactory factory)
            : base(node, factory)
        {
        }

        public override void OnBeforeExpand(object sender, GTLEventArgs args)
        {
            ICounterContainer counterContainer = node as ICounterContainer;
            if (counterContainer != null && !counterContainer.FoldersReaded && !node.IsReading)
            {
                expandStarted = true;
                counterContainer.BeginReadFolders();
                return;
            }
            base.OnBeforeExpand(sender, args);
        }
    }
}
