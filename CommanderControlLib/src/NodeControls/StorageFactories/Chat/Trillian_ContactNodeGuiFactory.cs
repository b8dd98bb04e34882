using LanneTra.NodesLogic;
namespace CommanderControlLib.NodeControls.StorageFactories.Chat
{
    /// <summary>
    /// A Trillian contact: its messages are listed in the chat columns.
    /// </summary>
    public class Trillian_ContactNodeGuiFactory : Chat_MessagesContainerGuiFactory
    {
    }
}
