/*
 * Models the root of an NTFS volume in the node tree and reads its children through the nested
 * reader that CreateReader returns. The reader turns native enumeration buffers into progress text
 * and switches its label between the deleted-file search phase and folder-structure recovery. It
 * logs the start and end of the deleted-file search through a static flag that all NTFS roots
 * share. While merging index results it may insert an advanced Windows smart-analyser node, gated
 * by the lazily cached HasSmartAnalyzer. The static constructor loads resource strings and a
 * property-to-category map once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanneTra.NativeWrappers;
using System.Collections;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Smart_Analyser;
using System.IO;
using System.Diagnostics;
using LanneTra.Model;
using UtilsLib.Generic;
using LanneTra.Nodes.Storage.FS;
using LanneTra.Nodes.Storage;
using static LanneTra.Model.Model;

namespace LanneTra.Nodes.Storage.NTFS
{
	[NodeType("NTFS"), NodeType("FS")]
	public class NTFSRootNode : FileCounterNode, IGridNode, IHasSmartAnalyzerNode
	{
		internal static string strDeletedProcessingProc;
		internal static string strRecoveringFoldersStructProc;
		internal static string strMftZoneCategory;
		internal static string strMftCategory;
		/// <summary>
		/// Shared by every NTFS root. The progress handler sets it at the first deleted-file step
		/// and the Finished handler clears it, so only one start line is logged per search run.
		/// </summary>
		internal static bool fSearchDeletedFilesTaskStarted = false;
		/// <summary>
		/// Filled once in the static constructor and only read afterwards, by CreatePropertySpec.
		/// </summary>
		private static Dictionary<string, string> categoriesMap;

        /// <summary>
        /// Returns true when the Windows SYSTEM registry hive path resolves to a node under this
        /// root. A null result from OpenNodeByPath means the path was not found.
        /// </summary>
        public bool IsSystemDisc()
        {
        	INode sa = SARootNode.OpenNodeByPath(this, "windows\\system32\\config\\system", this);
            if(sa != null)
        		return true;
        	else 
        		return false;
        }
        
        // statics
		static NTFSRootNode()
		{
			strDeletedProcessingProc = StorageNode.resourceManager.GetHeader("Nodes.DeletedProcessingProc");
            strRecoveringFoldersStructProc = StorageNode.resourceManager.GetHeader("Nodes.RecoveringFoldersStructProc");

			strMftZoneCategory = StorageNode.resourceManager.GetHeader("Properties.NTFS.mft_zone_category");
			strMftCategory = StorageNode.resourceManager.GetHeader("Properties.NTFS.mft_category");

			// Keys are raw property names, and values are the localized category headers loaded
			// just above. Both zone bounds go to the MFT-zone category, and the other six keys go
			// to the general MFT category.
			categoriesMap = new Dictionary<string, string>();
			categoriesMap.Add("mft_zone_start", strMftZoneCategory);
			categoriesMap.Add("mft_zone_end", strMftZoneCategory);
			categoriesMap.Add("byte_per_mft", strMftCategory);
			categoriesMap.Add("cluster_per_mft", strMftCategory);
			categoriesMap.Add("mft_cluster", strMftCategory);
			categoriesMap.Add("mft_data_length", strMftCategory);
			categoriesMap.Add("mft_mirror_cluster", strMftCategory);
			categoriesMap.Add("mft_number", strMftCategory);
		}

		#region Generator
		public class NTFSRootNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NTFSRootNode(parent, storage);
			}
		}
		#endregion //Generator

		#region Reader
		internal class NTFSRootNodeReader : FileCounterNode.FileCounterNodeReader
		{
			public NTFSRootNodeReader(StorageNode storageNode) : base(storageNode)
			{}

			protected override void SortNodes()
			{
				NTFSFolderNode.SortNodes(node.Nodes);
			}

			/// <summary>
			/// With a zero maximum, the raw current value gets a percent sign appended. Otherwise
			/// it becomes a percentage; for example, current 250 and maximum 1000 give (int)(100.0
			/// * 250 / 1000) = "25 %".
			/// </summary>
			protected override string[] CreateProgress(long current, long maximum)
			{
				if (maximum == 0)
				{
					return new string[] { StorageNode.strProcessingItems,
                        "", string.Format("{0} %", current) };
				}
				else
					return new string[] { NTFSRootNode.strDeletedProcessingProc, 
                        "", string.Format("{0} %", (int)(100.0 * current / maximum)) };
			}

			/// <summary>
			/// The buffer is expected to hold a 32-bit step followed by two 64-bit values, current
			/// and maximum, in little-endian order as BinaryReader reads them. A shorter buffer
			/// makes the reads throw.
			/// </summary>
			protected override void enumObserver_ProgressExtended(byte[] buffer, ref bool continue_)
			{
				if (!CanProgress(ref continue_))
					return;

				using (MemoryStream stream = new MemoryStream(buffer))
				using (BinaryReader reader = new BinaryReader(stream))
				{
					int step = reader.ReadInt32();

					long cur = reader.ReadInt64();
					long max = reader.ReadInt64();

					string[] progInfo = null;

					// A zero maximum shows the bare count with no percent sign, and this also
					// avoids dividing by zero.
					if (max == 0)
						progInfo = new string[] { StorageNode.strProcessingItems, 
							"", cur.ToString() };
					else
					{
						int temp = (int)(100.0 * cur / max);
						string prog = string.Format("{0} %", temp);
										
						// Step 0 is shown as the deleted-file search, and any other step value is
						// shown as folder-structure recovery.
						if (step == 0)
						{
							// The static flag makes the start message appear once per run, not on
							// every progress callback.
							if (!NTFSRootNode.fSearchDeletedFilesTaskStarted)
							{
								NTFSRootNode.fSearchDeletedFilesTaskStarted = true;
								StringBuilder strFormat = new StringBuilder();
								string target = MainModel.ResourceManager.GetHeader("Search");
								strFormat.Append("Started searching deleted files for:\t");
								strFormat.Append(node.Parent.Name);
								Trace.WriteLine(strFormat.Replace("\t", "    ").ToString(), target);
							}

							progInfo = new string[] { NTFSRootNode.strDeletedProcessingProc, "", prog };
						}								
						else
							progInfo = new string[] { NTFSRootNode.strRecoveringFoldersStructProc, "", prog };
					}						

                    node.OnProgress(progInfo);
				}

			}

			/// <summary>
			/// Whatever the status, this logs the finish line and clears the shared flag, but only
			/// if a deleted-file search was logged as started.
			/// </summary>
			protected override void enumObserver_Finished(NativeStatus status)
			{
				if (NTFSRootNode.fSearchDeletedFilesTaskStarted)
				{
					StringBuilder strFormat = new StringBuilder();
					string target = MainModel.ResourceManager.GetHeader("Search");
					strFormat.Append("Finished searching deleted files");
					Trace.WriteLine(strFormat.ToString(), target);
					NTFSRootNode.fSearchDeletedFilesTaskStarted = false;
				}
			}

			// In indexing mode, parser already contain different 
			// version of STORAGE NODE, and here will be added 
			// another version of NODE, so partition will contain 
			// additional node in sa/winsa folders.
			protected override void MergeIndexingAddMissingNodes()
			{
				// When the node has a smart analyser, it builds a Windows advanced SA node and
				// merges indexing results into it first. Then, under the child-list lock, it swaps
				// it in for any existing advanced SA child. The base merge runs afterwards in
				// every case.
				IHasSmartAnalyzerNode sa = this.node as IHasSmartAnalyzerNode;
				AdvancedSaRootNode saNode = null;
                if (sa != null && sa.HasSmartAnalyzer)
				{
					saNode = new AdvancedSaRootNode(node, this.storageNode, AdvancedSaType.Windows);
                    MergeIndexingWhileReading(saNode);

                    lock (node.Nodes)
                    {
                        // Stops at the first match, so at most one existing AdvancedSaRootNode is
                        // dropped before the new one is added and announced through OnInsert.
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
		/// Tri-state cache: null means not yet computed. The wrapper object also serves as the
		/// lock, so concurrent first reads compute the value only once.
		/// </summary>
		private ObjectRef<bool?> hasSmartAnalyzer = new ObjectRef<bool?>(null);
		#endregion

		private object sycCurrentNodeRead = new object();

		public NTFSRootNode(INode parent, StorageWrapper storage) :
			base(parent, storage)
		{}

		#region virtuals
		public bool HasSmartAnalyzer
		{
			get
			{
				lock (hasSmartAnalyzer)
				{
					if (hasSmartAnalyzer.Value == null)
                    {
                        // A root whose parent is an FS partition is fixed to false without probing
                        // the path; any other root takes the IsSystemDisc result.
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
				// The value is non-null here because the locked block above fills it on the first
				// call.
				return hasSmartAnalyzer.Value.Value;
			}
		}

		protected override IReader CreateReader()
		{
			return new NTFSRootNodeReader(this);
		}
		#endregion //virtuals

		#region overrides
		internal override string PropertyResourcePrefics
		{
			get { return "Properties.NTFS."; }
		}

		internal override string DefaultPropertyCategory
		{
			get { return StorageNode.resourceManager.GetHeader("Properties.Category.NTFS"); }
		}

		public override string IconName
		{
			get { return "filesystem"; }
		}

		/// <summary>
		/// Property names found in categoriesMap are moved to their MFT category; for example,
		/// "mft_number" goes to strMftCategory. TryGetValue sets catName to null on a miss, so the
		/// passed-in category is restored before calling the base.
		/// </summary>
		protected override UtilsLib.PropertyUtils.PropertySpec CreatePropertySpec(string propertyName, string category, object val)
		{
			// change property category
			string catName = category;
			if (categoriesMap.TryGetValue(propertyName, out catName) == false)
				catName = category;

			return base.CreatePropertySpec(propertyName, catName, val);
		}
		#endregion //overrides

		#region IGridEntry Members
		public ISortingValueCreator SortingValueCreator
		{
			get
			{
				// Grid sorting and column names apply only to an NTFS root nested inside another
				// NTFS root, where the folder node's shared definitions are reused. Every other
				// root returns null.
				if (this.Parent is NTFSRootNode)
					return NTFSFolderNode.soringValueCreator;
				else
					return null;
			}
		}

		public IEnumerable<string> PropertiesColumnsNames
		{
			get
			{
				if (this.Parent is NTFSRootNode)
					return NTFSFolderNode.propertiesColumnsNames;
				else
					return null;
			}
		}
		#endregion

	}
}
