using System.Collections.Generic;
using LanneTra.NativeWrappers;
using System.Collections;
using LanneTra.NodesLogic;
using LanneTra.Model;
using LanneTra.Nodes.Smart_Analyser;
using LanneTra.Nodes.Storage.FS;
using LanneTra.Nodes.Storage;
using UtilsLib.Generic;


namespace LanneTra.Nodes.Storage.FAT
{
	/// <summary>
	/// Root of a FAT volume, matching the NTFS root apart from the MFT property categories.
	/// </summary>
	[NodeType("FS"), NodeType("FAT")]
	public class FATRootNode : FileCounterNode, IGridNode, IHasSmartAnalyzerNode
	{
		public ISortingValueCreator SortingValueCreator
		{
			get
			{
				// Grid settings apply only when the parent is also a FAT root; otherwise null is
				// returned.
				if (this.Parent is FATRootNode)
					return FATFolderNode.soringValueCreator;
				else
					return null;
			}
		}

		public IEnumerable<string> PropertiesColumnsNames
		{
			get
			{
				if (this.Parent is FATRootNode)
					return FATFolderNode.propertiesColumnsNames;
				else
					return null;
			}
		}

        /// <summary>
        /// True when the SYSTEM registry hive opens at its usual path on this volume.
        /// </summary>
        public bool IsSystemDisc()
        {
        	INode sa = SARootNode.OpenNodeByPath(this, "windows\\system32\\config\\system", this);
            if(sa != null)
        		return true;
        	else 
        		return false;
        }
        
		#region Generator
		public class FATRootNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new FATRootNode(parent, storage);
			}
		}
		#endregion //Generator

		#region Reader
		internal class FATRootNodeReader : FileCounterNode.FileCounterNodeReader
		{
			public FATRootNodeReader(StorageNode storageNode)
				: base(storageNode)
			{ }

			protected override void SortNodes()
			{
				FATFolderNode.SortNodes(node.Nodes);
			}

			// In indexing mode, parser already contain different 
			// version of STORAGE NODE, and here will be added 
			// another version of NODE, so partition will contain 
			// additional node in sa/winsa folders.
			protected override void MergeIndexingAddMissingNodes()
			{
				IHasSmartAnalyzerNode sa = this.node as IHasSmartAnalyzerNode;
                AdvancedSaRootNode saNode = null;
                if (sa != null && sa.HasSmartAnalyzer)
				{
					saNode = new AdvancedSaRootNode(node, this.storageNode, AdvancedSaType.Windows);
                    MergeIndexingWhileReading(saNode);

                    lock (node.Nodes)
                    {
                        // bug fix while merging indexing result:
                        // some extra nodes (sa and advsa) added to result tree
                        // because they already exist in parser manager.
                        // Method MergeIndexingWhileReading is able add 
                        // missing nodes (and missing all childs) but 
                        // we need avoid adding of the new required nodes:
                        // it is possible situation because wee are in the 
                        // moment when we`ve added nodes in parser manager,
                        // but they node has not been added to node as child.
                        foreach (INode subNode in node.Nodes)
                        {
                            if (subNode is AdvancedSaRootNode)
                            {
                                node.Nodes.Remove(subNode);
                                break;
                            }
                        }

                        node.Nodes.Add(saNode);
                        node.OnInsert(saNode);
                    }
                }

				base.MergeIndexingAddMissingNodes();
			}
		}
		#endregion //Reader

		#region fields
		/// <summary>
		/// Null means not yet checked; the result is cached under a lock on this object.
		/// </summary>
		private ObjectRef<bool?> hasSmartAnalyzer = new ObjectRef<bool?>(null);
		#endregion
		public FATRootNode(INode parent, StorageWrapper storage) :
			base(parent, storage)
		{ }

		#region virtuals
		public bool HasSmartAnalyzer
		{
			get
			{
				lock (hasSmartAnalyzer)
				{
					if (hasSmartAnalyzer.Value == null)
                    {
                        // Always false under FS_PartitionNode, so the hive is never probed there.
                        if (Parent is FS_PartitionNode)
                        {
                            // Let's see if run on "FS" partition.
                            // Run of such case could slow down work of
                            // plugin wheh there are many sub "FS" files,
                            // therefore disabled.
                            hasSmartAnalyzer.Value = false;
                        }
                        else
						// let's check if it is root folder of system disk
						    hasSmartAnalyzer.Value = this.IsSystemDisc();
					}
				}
				return hasSmartAnalyzer.Value.Value;
			}
		}

		protected override IReader CreateReader()
		{
			return new FATRootNodeReader(this);
		}
		#endregion //virtuals

		#region overrides
		internal override string PropertyResourcePrefics
		{
			get { return "Properties.FAT."; }
		}

		internal override string DefaultPropertyCategory
		{
			get { return StorageNode.resourceManager.GetHeader("Properties.Category.FAT"); }
		}

		public override string IconName
		{
			get { return "filesystem"; }
		}
		#endregion //overrides

	}
}
