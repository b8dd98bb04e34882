using System.Collections.Generic;
using LanneTra.NodesLogic;
using UtilsLib.Generic;
using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes.Smart_Analyser
{
    /// <summary>
    /// One analysis category of an SARootNode: the registry keys and values of the category found
    /// in the registry hives of the root.
    /// </summary>
    [NodeType("RegistrySA")]
    public class SACategoryNode : CheckableNode, IDeterminatedNode
    {
        internal class SACategoryNodeReader : BaseContainerNode.BaseContainerNodeReader
        {
            public SACategoryNodeReader(BaseContainerNode node)
                : base(node)
            {
            }

            protected override void ReadNodes()
            {
                SACategoryNode categoryNode = (SACategoryNode)node;
                node.Nodes.Clear();
                node.Nodes.AddRange(categoryNode.ChildNodes);
                node.OnAddedChilds(categoryNode.ChildNodes);
            }
        }

        private string categoryName;
        private INodeCollection childNodes = new INodeCollection();

        /// <summary>
        /// Opens every key of keys in every registry hive of the parent; keys not found are left
        /// out.
        /// </summary>
        public SACategoryNode(SARootNode parent, INode basisNode, string categoryName, List<string> keys)
            : base(parent)
        {
            this.categoryName = categoryName;
            foreach (INode registryRoot in parent.RegistryRootNodes)
            {
                foreach (string key in keys)
                {
                    INode keyNode = SARootNode.OpenNodeByPath(registryRoot, key, this);
                    if (keyNode != null)
                    {
                        childNodes.Add(keyNode);
                    }
                }
            }
            inited = true;
        }

        public INodeCollection ChildNodes
        {
            get { return childNodes; }
        }

        protected override IReader CreateReader()
        {
            return new SACategoryNodeReader(this);
        }

        public override string Name
        {
            get { return resourceManager.GetHeader("Nodes.SACategoryNode." + categoryName); }
        }

        public override string URLName
        {
            get { return categoryName; }
        }

        public override string IconName
        {
            get { return "RegSmartAnalyser"; }
        }

        public override NodeCategory Category
        {
            get { return NodeCategory.Case; }
        }

        /// <summary>
        /// A new empty bag on every call: this node shows no properties.
        /// </summary>
        public override PropertyBag PropertyBag
        {
            get { return new PropertyBag(); }
        }

        public void DeterminatedRead(DeterminatedReadDelegate childsSender)
        {
            Read();
            ObjectRef<bool> needToContinue = new ObjectRef<bool>(true);
            foreach (INode child in Nodes)
            {
                IDeterminatedNode determinatedChild = child as IDeterminatedNode;
                if (determinatedChild != null)
                {
                    childsSender(determinatedChild, needToContinue);
                    if (!needToContinue.Value)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Keys that were never read into the children are disposed here.
        /// </summary>
        public override void Dispose()
        {
            if (nodes.Count == 0)
            {
                foreach (INode node in childNodes)
                {
                    node.Dispose();
                }
            }
            childNodes.Clear();
            base.Dispose();
        }
    }
}
