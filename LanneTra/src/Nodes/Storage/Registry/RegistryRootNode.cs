/*
 * Defines the root storage node for registry data, shown as a grid with key name, value type and
 * value data columns. Its reader first reads child nodes through the base reader, then makes sure
 * the parent holds one SARootNode built for this node, adding it only when that node has
 * categories. A nested generator creates one root node per CreateNode call.
 */
using System.Collections.Generic;

namespace LanneTra.Nodes.Storage.Registry
{
    using LanneTra.NativeWrappers;
    using LanneTra.NodesLogic;
    using UtilsLib.PropertyUtils;
    using LanneTra.Nodes.Smart_Analyser;

    [NodeType("Registry")]
    [NodeType("RegistryKey")]
	public class RegistryRootNode : StorageNode
                                  , IGridNode
    {
		/// <summary>
		/// Filled once by the static constructor and returned by PropertiesColumnsNames for every
		/// instance, in key name, type, data order.
		/// </summary>
		private static List<string> propertiesColumnsNames;

		static RegistryRootNode()
		{
			propertiesColumnsNames = new List<string>();
			
			propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Registry.key_name"));
			propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Registry.val_type"));
			propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.Registry.val_data"));
		}

		public RegistryRootNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{

		}


        public override bool CanBeIndexed
        {
            get
            {
                return false;
            }
        }


        #region IGridNode Members

        public IEnumerable<string> PropertiesColumnsNames
        {
            get 
            {
                return propertiesColumnsNames;
            }
        }

        public ISortingValueCreator SortingValueCreator
        {
            get 
            {
                return null;
            }
        }

        #endregion

        public override string IconName
        {
            get
            {
                return "registry";
            }
        }

        internal override string PropertyResourcePrefics
        {
            get
            {
                return "Properties.Registry.";
            }
        }

        #region BaseContainerNode overrides

        /// <summary>
        /// Supplying this reader is what attaches the extra sibling node after the children are
        /// read.
        /// </summary>
        protected override IReader CreateReader()
        {
            return new RegistryRootNodeReader(this);
        }

        internal class RegistryRootNodeReader : StorageNodeReader
        {
            public RegistryRootNodeReader(StorageNode node)
                : base(node)
            {

            }

            /// <summary>
            /// The check for an existing SARootNode and the add both happen under a lock on the
            /// parent's node collection, so two readers that lock the same collection cannot both
            /// add one. If the new node has no categories, it is dropped and nothing is added. The
            /// parent must be a BaseContainerNode for the OnInsert call.
            /// </summary>
            protected override void ReadNodes()
            {
                base.ReadNodes();

                bool f= false;
                lock (node.Parent.Nodes)
                {
                    foreach (INode n in node.Parent.Nodes)
                    {
                        if (n is SARootNode)
                            f = true;
                    }
                    if (!f)
                    {
                        SARootNode sa=new SARootNode(node.Parent, node, 0);
                        if (sa.Categories.Count > 0)
                        {
                            // OnInsert tells the parent about the new child only after it is
                            // already in the collection.
                            node.Parent.Nodes.Add(sa);
                            ((BaseContainerNode)node.Parent).OnInsert(sa);
                        }
                    }
                }
            }
        }

        #endregion

        public class RegistryRootNodeGenerator : IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new RegistryRootNode(parent, storage);
            }

            #endregion
        } // RegistryRootNodeGenerator
    } // RegistryRootNode
}
