/*
 * Storage GUI factory for OLE property nodes that supplies no tree node: CreateTreeNode returns
 * null for every node.
 */
using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using System.Windows.Forms;

namespace CommanderControlLib.NodeControls.StorageFactories.OLEStorage
{
    public class OLEPropertyGuiFactory : StorageGuiFactory
    {


        #region NodeControls.IStorageGuiFactory Members
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
        #endregion




    }
}
