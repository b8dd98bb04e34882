using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.StorageFactories;

namespace CommanderControlLib.NodeControls.StorageFactories.Chat
{
    /// <summary>
    /// A chat container of records: the records are listed with their properties.
    /// </summary>
    public class Chat_PropertiesContainerGuiFactory : StorageGuiFactory
    {
        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new PropertiesGridColumnsGenerator(node, false);
        }
    }
}
