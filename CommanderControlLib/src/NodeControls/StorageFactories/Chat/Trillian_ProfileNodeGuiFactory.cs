using LanneTra.NodesLogic;
namespace CommanderControlLib.NodeControls.StorageFactories.Chat
{
    /// <summary>
    /// A Trillian profile: its records are listed with their properties.
    /// </summary>
    public class Trillian_ProfileNodeGuiFactory : Chat_PropertiesContainerGuiFactory
    {
    }
}
