using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;

namespace CommanderControlLib.NodeControls.StorageFactories.Registry
{
    /// <summary>
    /// The root of a registry hive: the keys are read when it is expanded.
    /// </summary>
    public class RegistryRootTreeGUIFactory : RegistryRootGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return new SyncContainerTreeNode(node, this);
        }
    }
}
