using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.StorageFactories;

namespace CommanderControlLib.NodeControls.StorageFactories.NFS
{
    /// <summary>
    /// Folders and drives of this machine: listed with the remote control list items.
    /// </summary>
    public class NFSFolderGuiFactory : FolderCounterGuiFactory
    {
        public override BaseListNode CreateListNode(INode node)
        {
            return new RemoteControlListNode(node, this);
        }
    }
}
