using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.GridControls.Chat;
using CommanderControlLib.NodeControls.StorageFactories;

namespace CommanderControlLib.NodeControls.StorageFactories.Chat
{
    /// <summary>
    /// A chat contact or day: its messages are listed in the chat columns.
    /// </summary>
    public class Chat_MessagesContainerGuiFactory : StorageGuiFactory
    {
        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new Chat_MessagesColumnsGenerator(node);
        }
    }
}
