/*
 * Storage node shown with the "agent" icon and named after its connection; everything else comes
 * from StorageNode.
 */
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage
{
    public class AgentSystemNode : StorageNode
    {
        #region Constructors

        public AgentSystemNode(INode parent, NativeWrappers.StorageWrapper storage, NativeWrappers.Connection connection) : base(parent, storage, connection) { }

        #endregion

        public override string IconName
        {
            get { return "agent";}
        }

        public override string Name
        {
            get { return connection.Name; }
        }
    }
}
