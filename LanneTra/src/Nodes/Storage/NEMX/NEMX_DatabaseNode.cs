/*
 * Represents a mail database node that tracks its own message count and the total count of its
 * child mailbox folders. Both counts are stored as CounterParams in the mount point's evidence
 * context data, keyed by this node's URL. EndInit restores those saved counts, so a node with
 * stored counts reports its subfolders as read without rereading them. ProcessStream picks up
 * message and skip counts as storage streams arrive. ReadMessageCount adds up the children's
 * counts under a lock on the child list, saves the result and raises CountUpdated. Force-compute
 * calls go to a DefaultCounterManager built over this node, and the nested reader records the
 * number of children when reading finishes.
 */
using System;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using LanneTra.CounterLogic;
using LanneTra.PluginContexts;
using LanneTra.Model;
using dorlafen.Interfaces;
using UtilsLib.Utills;

namespace LanneTra.Nodes.Storage.NEMX
{
	/// <summary>
	/// Mail database node.
	/// </summary>
	[NodeType("NEMX")]
	public class NEMX_DatabaseNode : StorageNode, ICounterManager, ICounterContainer
	{
		/// <summary>
		/// Null means the count has not been obtained yet. MessagesReaded depends on that
		/// distinction, while MessageCount reports 0 for null.
		/// </summary>
		private int? messageCount = null;

		private int subFoldersMessageCount = 0;

		/// <summary>
		/// -1 means the child folders have not been read, and 0 makes SubFoldersReaded true. The
		/// nested reader sets it to the number of children, so after a read it is 0 only when there
		/// are no children; restoring saved counts also sets it to 0.
		/// </summary>
		private int childFoldersCounter = -1;

		private ICounterManager counterManager = null;	

		private int totalSkippedCount;
		private int skippedCount;

		/// <summary>
		/// Set once counts are restored or saved. While it is true, Clear keeps the subfolder total
		/// and the child counter instead of resetting them.
		/// </summary>
		private bool savedTotalCount = false;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="storage"></param>
		public NEMX_DatabaseNode(INode parent, StorageWrapper storage) : base(parent, storage)
		{
			// The counter manager gets this node, and the ICounterManager members below forward to
			// it.
			counterManager = new DefaultCounterManager(this);
		}

		/// <summary>
		/// Creates reader.
		/// </summary>
		/// <returns></returns>
		protected override IReader CreateReader()
		{
			return new NEMX_DatabaseNodeReader(this);
		}

		internal override void EndInit()
		{
			if (MountPointNode != null)
			{
				// The result is null-checked, so a node with no stored data keeps its initial
				// unread values.
				ContextData pd = MountPointNode.EvidenceContextData.JustGetContextData(this.URL);
				if (pd != null)
				{
					CounterParams cp = pd[typeof(CounterParams)] as CounterParams;
					if (cp != null)
					{
						savedTotalCount = true;

						childFoldersCounter = 0;

						// SaveTotalCounts writes -1 for an unknown count, so a negative saved
						// value leaves messageCount null.
						if (cp.ItemsCount >= 0)
							messageCount = cp.ItemsCount;

						subFoldersMessageCount = cp.TotalItemsCount;
					}
				}

				base.EndInit();
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="stream"></param>
		protected override void ProcessStream(IStreamValue stream)
		{
			// Stream names are matched exactly, and any other stream falls through to the base
			// handler. The casts expect integer values.
			if (stream.Name == "messages_count")
			{
				messageCount = ((Int32)stream.Value);
			}
			else
			if ("skip_items_count" == stream.Name)
			{
				skippedCount = (int)stream.Value;
			}
			else
			if ("skip_items_count_total" == stream.Name)
			{
				totalSkippedCount = (int)stream.Value;
			}
			else
			{
				base.ProcessStream(stream);
			}																											 
		}
		
		/// <summary>
		/// 
		/// </summary>
		public override void Clear()
		{
			// Restored or saved totals survive Clear. Otherwise the node returns to its unread
			// state (-1 and 0), so the counts are built again.
			if (!savedTotalCount)
			{
				childFoldersCounter = -1;
				subFoldersMessageCount = 0;
			}

			base.Clear ();
		}

		/// <summary>
		/// 
		/// </summary>
		public override string IconName
		{												  
			get
			{
				// Maps the plugin id to an icon name. Both Exchange import ids share one icon, and
				// an unknown or null id falls to the generic plugin icon.
				switch (this.PluginId)
				{
					case "aol_import":
						return "AOL";
					
					case "edb_import":
					case "edb_5.5_import":
						return "Exchange";

					case "gw_import":
						return "Group_Wise";

					case "nsf_import":
						return "Lotus_Notes";

					case "pst_import":
						return "outlookmsg";

					case "bat_plugin":
						return "thebat";

					case "thunderbird_plugin":
						return "Thunderbird";
					case "dbx_import":
						return "email";
					case "eudora_plugin":
						return "eudora";
					case "eml_plugin":
						return "mail";
					case "emx_plugin":
						return "emx";
					case "windows_mail_plugin":
						return "winmail";

					default:
						return "plugin";
				}	
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		public override void Dispose()
		{
			base.Dispose ();

            StopForceCompute();
		}

		#region ICounterContainer

		/// <summary>
		/// 
		/// </summary>
		public event ICounterContainerDelegate CountUpdated;

		/// <summary>
		/// 
		/// </summary>
		public void OnCountUpdated()
		{
			// Handlers run on the calling thread in the order they subscribed.
			if (CountUpdated != null)
				CountUpdated(this);
		}

		/// <summary>
		/// Amount of counted messages
		/// </summary>
		public int MessageCount
		{
			get { return messageCount == null ? 0 : (int)messageCount; }
		}

		/// <summary>
		/// Count all messages in current mailbox.
		/// Start a synchronously.
		/// </summary>
		public void ReadMessageCount()
		{									
			// This method does not read the node's own count from storage. It only turns an
			// unknown count into 0, so MessagesReaded becomes true before the counts are saved.
			if (messageCount == null)
			{
				messageCount = 0;
			}

			NEMX_MailboxNode mnode;
			lock(nodes)
			{
				// The total is rebuilt from scratch, and only NEMX_MailboxNode children count.
				// Each one adds its own count plus its subfolder total: children with 5+2 and 3+0
				// give 10. A child whose own count is still unknown adds 0 for it.
				subFoldersMessageCount = 0;
				foreach (INode node in nodes)
				{
					mnode = node as NEMX_MailboxNode;
					if (mnode != null)
					{
						subFoldersMessageCount += mnode.MessageCount + mnode.SubFoldersMessageCount;
					}
				}
			}

			// Saving before raising the event means listeners already find savedTotalCount set and
			// the counts stored.
			SaveTotalCounts();

			OnCountUpdated();
		}

		/// <summary>
		/// 
		/// </summary>
		public bool MessagesReaded
		{
			get { return messageCount != null; }
		}

		/// <summary>
		/// Amount of messages in all child folders
		/// </summary>
		public int SubFoldersMessageCount
		{
			get { return subFoldersMessageCount; }
		}

		/// <summary>
		/// 
		/// </summary>
		public bool SubFoldersReaded
		{
			get { return childFoldersCounter == 0; }
		}

		/// <summary>
		/// 
		/// </summary>
		public bool FoldersReaded
		{
			get 
			{ 
				return NodesReaded;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public void ReadFolders()
		{
			Read();
		}

		/// <summary>
		/// 
		/// </summary>
		public void BeginReadFolders()
		{
			StartRead();
		}
		
		/// <summary>
		/// Save counts to disk
		/// </summary>
		private void SaveTotalCounts()
		{
			// The node is marked saved first, so a later Clear keeps the totals even when there is
			// no mount point to store them in.
			savedTotalCount = true;

			// -1 stands for an unknown count, and EndInit turns it back into null.
			int mcount = -1;
			if (messageCount.HasValue)
				mcount = messageCount.Value;

			if (MountPointNode != null)
				MountPointNode.EvidenceContextData.GetContextData(this.URL).ReplaceParameter(new CounterParams(mcount, subFoldersMessageCount));
		}

		#endregion

		#region ICounterManager

		/// <summary>
		/// ICounterManager Members
		/// </summary>
		public string ProcessedString
		{
			get { return Model.Model.MainModel.ResourceManager.GetMessage("ComputingTask.MessagesProcessed"); }
		}

		/// <summary>
		/// 
		/// </summary>
		public bool ForceComputingCompleted
		{
			get { return counterManager.ForceComputingCompleted; }
		}

		/// <summary>
		/// 
		/// </summary>
		public bool ForceComputingRunning
		{
			get { return counterManager.ForceComputingRunning; }
		}

		/// <summary>
		/// 
		/// </summary>
		public void StartForceCompute()
		{
			counterManager.StartForceCompute();
		}

		/// <summary>
		/// 
		/// </summary>
		public void StopForceCompute()
		{
			counterManager.StopForceCompute();
		}

		#endregion

		/// <summary>
		/// 
		/// </summary>
		public int SkippedCount {
			get { return skippedCount; }
		}

		/// <summary>
		/// 
		/// </summary>
		public int TotalSkippedCount {
			get { return totalSkippedCount; }
		}

		#region Generator

		/// <summary>
		/// NEMXNode generator.
		/// </summary>
		public class NEMX_DatabaseNodeGenerator : IStorageNodeGenerator
		{
			/// <summary>
			/// 
			/// </summary>
			/// <param name="parent"></param>
			/// <param name="storage"></param>
			/// <returns></returns>
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NEMX_DatabaseNode(parent, storage);
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		internal class NEMX_DatabaseNodeReader : StorageNodeReader
		{
			/// <summary>
			/// 
			/// </summary>
			/// <param name="storageNode"></param>
			public NEMX_DatabaseNodeReader(StorageNode storageNode) : base(storageNode)
			{
			}

			/// <summary>
			/// 
			/// </summary>
			protected override void MergeIndexingAddMissingNodes()
			{
				// Indexing avoid
			}

			/// <summary>
			/// 
			/// </summary>
			protected override void SetNodeIsReaded()
			{
				// The count is taken under the collection lock so it matches the list at that
				// moment. It counts every child, not only mailbox folders, so SubFoldersReaded
				// becomes true only for a node with no children.
				lock(node.Nodes)
				{
					((NEMX_DatabaseNode)node).childFoldersCounter = node.Nodes.Count;
				}

				base.SetNodeIsReaded ();
			}
		}
		#endregion
	}

}
