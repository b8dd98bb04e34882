/*
 * A registry node for the discretionary access rights of a key; its generator creates it, and it
 * turns off checks and indexing.
 */
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.Registry
{
    /// <summary>
    /// Нода коллекции дискреционных прав на ключ реестра
    /// </summary>
    [NodeType("Registry")]
    public class RegistrySecurityNode : StorageNode
    {
        List<INode> listACEs = new List<INode>();

        public RegistrySecurityNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public class RegSecurityNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new RegistrySecurityNode(parent, storage);
            }
        }

        public override bool IsUsingChecks
        {
            get
            {
                return false;
            }
        }

        public INodeCollection ACEs
        {
            // ACEs is the inherited Nodes collection itself, so it holds whatever children the
            // base node adds.
            get { return Nodes; }
        }


        public override bool CanBeIndexed
        {
            get { return false; }
        }
    }
}
