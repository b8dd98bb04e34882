using System;
using System.Windows.Forms;

using GlacialComponents.Controls.GlacialTreeList;

using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.TreeControls
{
    /// <summary>
    /// Simple all in tree expand style container node, with sync reading nodes at expand
    /// </summary>
    /// 
    public class SyncContainerTreeNode : ContainerTreeNode
    {
        /// <summary>
        /// Tree container whose children are read synchronously on the UI thread when it expands,
        /// so a slow read blocks the interface.
        /// </summary>
        public SyncContainerTreeNode(INode node, IGuiFactory factory)
            : base(node, factory)
        {
        }
        /// <summary>
        /// Override OnBeforeExpand to do synchronous reading of child nodes
        /// </summary>
        public override void OnBeforeExpand(object sender, GTLEventArgs args)
        {
            try
            {
                // A read already in progress is not waited for; the refill then shows whatever
                // children exist so far.
                if (!node.IsReading && !node.NodesReaded)
                {
                    node.Read();
                }

                NodeRefill(node);
            }
            catch( Exception exc )
            {
                Common.ExplorerManager.OnProcessException( exc );
            }

        }
    }
}
