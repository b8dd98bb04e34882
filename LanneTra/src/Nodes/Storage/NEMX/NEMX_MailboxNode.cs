/*
 * Represents a mailbox folder whose children can be read in two halves, folders and messages, or
 * in one full pass. It keeps its own message count plus the total for its subfolders. The nested
 * reader picks a read mode, passes the matching parameter buffer from ReaderHelper to the base
 * read, and records which halves are done; nodesReaded becomes true once both are. Counts are
 * restored from or saved to the mount point's context data as CounterParams. When HideEmptyFolders
 * is set, a folder found empty removes itself through OnRemove. CountUpdated listeners are each
 * started asynchronously with BeginInvoke.
 */
using System;
using System.IO;
using System.Text;
using UtilsLib.Utills;
using dorlafen.Interfaces;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using LanneTra.CounterLogic;
using LanneTra.PluginContexts;

namespace LanneTra.Nodes.Storage.NEMX
{
	/// <summary>
	/// Mailbox folder node.
	/// </summary>
	[NodeType("NEMX")]
	[NodeType("GridOptions", Data = typeof(NEMX_Config))]
	[NodeType("SkipItem")]
	public class NEMX_MailboxNode : StorageNode, ICounterContainer, ICounterManager
	{
		/// <summary>
		/// The value is written as the first byte of the source parameters. ReadFull has no buffer
		/// at all: ReaderHelper maps it to null.
		/// </summary>
		public enum ReadMethods
		{
			ReadFull = 0,
			ReadFolders,
			ReadMessages
		}

		/// <summary>
		/// Null means the count is unknown. ReadMessageCount fills it from storage, but a stream
		/// value or restored counts may set it earlier.
		/// </summary>
		private int? messageCount = null;

		private int subFoldersMessageCount = 0;

		/// <summary>
		/// -1 until the folders are read. After that it holds the number of NEMX_MailboxNode
		/// children, and 0 (no subfolders, or counts restored) makes SubFoldersReaded true.
		/// </summary>
		private int childFoldersCounter = -1;

		private ICounterManager counterManager = null;

		/// <summary>
		/// Both flags are set from storage streams. When both are false the reader falls back to
		/// ReadFull; when only one is false, the matching partial read is skipped.
		/// </summary>
		private bool canEmumerateFolder = true;
		private bool canEmumerateMessages = true;

		private bool savedTotalCount = false;

		/// <summary>
		/// When set, a folder whose known totals are both zero calls OnRemove on itself after its
		/// counts are restored or saved.
		/// </summary>
		private bool hideEmptyFolders;

		private int skippedCount;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="storage"></param>
		public NEMX_MailboxNode(INode parent, StorageWrapper storage) : base(parent, storage)
		{
			counterManager = new DefaultCounterManager(this);
		}

		/// <summary>
		/// Creates reader.
		/// </summary>
		/// <returns></returns>
		protected override IReader CreateReader()
		{
			return new NEMX_MailboxNodeReader(this);
		}

		internal override void EndInit()
		{
			// Counts are restored before the base initialization runs, so a folder with saved zero
			// totals can already remove itself here if hideEmptyFolders is set.
			ReReadCounts();

			base.EndInit();
		}

		/// <summary>
		/// Returns the field rather than whether anything was found now. A node that was restored
		/// or saved earlier returns true even when nothing is stored.
		/// </summary>
		internal bool ReReadCounts()
		{
			if (MountPointNode != null)
			{
				ContextData pd = MountPointNode.EvidenceContextData.JustGetContextData(this.URL);
				if (pd != null)
				{
					CounterParams cp = pd[typeof(CounterParams)] as CounterParams;
					if (cp != null)
					{
						savedTotalCount = true;

						childFoldersCounter = 0;

						// A stored -1 means the count was unknown, so it leaves messageCount
						// unchanged.
						if (cp.ItemsCount >= 0)
							messageCount = cp.ItemsCount;

						subFoldersMessageCount = cp.TotalItemsCount;

						// savedTotalCount is already true at this point, so IsEmpty does not call
						// back into ReReadCounts.
						if (hideEmptyFolders && IsEmpty())
							OnRemove(this);
					}
				}
			}
			return savedTotalCount;
		}

		/// <summary>
		/// 
		/// </summary>
		public override void Clear()
		{
			// Known totals survive Clear; otherwise the node goes back to -1 and 0 so the counts
			// are built again.
			if (!savedTotalCount)
			{
				childFoldersCounter = -1;
				subFoldersMessageCount = 0;
			}

			base.Clear ();
		}

		/// <summary>
		/// Use as override. Make actives after dereading.
		/// </summary>
		protected override void AfterClearing()
		{
			// Only readedMessages is reset, not readedFolders, so the next PrepareForReading picks
			// ReadMessages and rereads just the messages.
			lock (synchNodesReaded)
			{
				if (reader != null)
				{
					((NEMX_MailboxNodeReader)reader).readedMessages = false;
				}
				nodesReaded = false;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public override string IconName
		{
			get { return "mailbox"; }
		}

		/// <summary>
		/// 
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="stream"></param>
		protected override void ProcessStream(IStreamValue stream)
		{
			// Stream names are matched exactly, and other streams go to the base handler. The
			// can_enumerate flags decide which partial reads the reader will run.
			if (stream.Name == "messages_count")
			{
				messageCount = ((Int32)stream.Value);
			}
			else if (stream.Name == "can_enumerate_folders")
			{
				canEmumerateFolder = (bool)stream.Value;
			}
			else if (stream.Name == "can_enumerate_messages")
			{
				canEmumerateMessages = (bool)stream.Value;
			}
			else if ("skip_items_count" == stream.Name)
			{
				skippedCount = (int)stream.Value;
			}
			else
			{
				base.ProcessStream(stream);
			}																											 
		}

		/// <summary>
		/// Writes the current counts back: -1 for an unknown message count, then the subfolder
		/// total.
		/// </summary>
		private void SaveTotalCounts()
		{
			savedTotalCount = true;

			int mcount = -1;
			if (messageCount.HasValue)
				mcount = messageCount.Value;

			if (MountPointNode != null)
				MountPointNode.EvidenceContextData.GetContextData(this.URL).ReplaceParameter(new CounterParams(mcount, subFoldersMessageCount));

			// With savedTotalCount already set, IsEmpty compares the in-memory totals directly.
			if (hideEmptyFolders && IsEmpty())
				OnRemove(this);
		}

		#region Static

		/// <summary>
		/// Parameters buffer for reading.
		/// </summary>
		/// <param name="readMethod"></param>
		/// <returns></returns>
		public static byte[] CreateSourceParameters(ReadMethods readMethod, string pluginId)
		{
			// The writer is created with Encoding.Unicode. It writes one byte for the read method,
			// followed by the plugin id written by ParseHelper.WriteWString.
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(memoryStream, Encoding.Unicode))
				{
					// Write read method
					writer.Write((byte)readMethod);
					ParseHelper.WriteWString(writer, pluginId);

					// GetBuffer returns the whole internal array, which can be longer than the
					// data written, so only the first Position bytes are copied.
					byte[] buffer = new byte[memoryStream.Position];
					Array.Copy(memoryStream.GetBuffer(), buffer, memoryStream.Position);

					return buffer;
				}
			}
		}

		#endregion

		/// <summary>
		/// True when neither this folder nor its subfolders contain messages.
		/// </summary>
		public bool IsEmpty()
		{
			// A folder with no known totals that cannot restore any counts as not empty, so it is
			// never hidden before counting. Saved totals of 0 and 0 give true. A saved -1 own
			// count with 0 in subfolders also gives true, because MessageCount reports 0 for null.
			if (!savedTotalCount && !ReReadCounts())
				return false;

			return subFoldersMessageCount == 0 && MessageCount == 0;
		}

		#region Generator

		/// <summary>
		/// NEMXNode generator.
		/// </summary>
		public class NEMX_MailboxNodeGenerator : IStorageNodeGenerator
		{
			/// <summary>
			/// 
			/// </summary>
			/// <param name="parent"></param>
			/// <param name="storage"></param>
			/// <returns></returns>
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NEMX_MailboxNode(parent, storage);
			}
		}
		#endregion

		internal class NEMX_MailboxNodeReader : StorageNodeReader
		{
			/// <summary>
			/// These flags track which halves of a split read have finished. A ReadFull pass sets
			/// both.
			/// </summary>
			internal bool readedFolders = false;
			internal bool readedMessages = false;
			
			/// <summary>
			/// ReadFolders, BeginReadFolders and StartRead set this before reading, and
			/// PrepareForReading and ReadNodes may change it.
			/// </summary>
			internal ReadMethods readMode = ReadMethods.ReadFull;

			internal readonly ReaderHelper readerHelper;

			public NEMX_MailboxNodeReader(StorageNode storageNode) : base(storageNode)
			{
				// For email replyer try to find in parents parameters
				INode parent = node.Parent;
				StorageNode pst = parent as StorageNode;
				if (pst != null && pst.PluginId != null)
				{
					readerHelper = new ReaderHelper(pst.PluginId);
				}
				else
				{
					readerHelper = new ReaderHelper(this.storageNode.PluginId);
				}
			}

			/// <summary>
			/// 
			/// </summary>
			protected override void PrepareForReading()
			{
				// Once folders are read, an unfinished message half switches the mode to
				// ReadMessages. If folders are not read and the folder can enumerate neither
				// folders nor messages, only a full read is possible.
				lock (node.SynchNodesReaded)
				{
					if (readedFolders)
					{
						if (!readedMessages)
							readMode = ReadMethods.ReadMessages;
					}
					else
					{
						NEMX_MailboxNode nemxNode = (NEMX_MailboxNode)storageNode;

						if (!nemxNode.canEmumerateFolder &&
							!nemxNode.canEmumerateMessages)
						{
							readMode = ReadMethods.ReadFull;
						}
					}
				}
				base.PrepareForReading();
			}

			/// <summary>
			/// 
			/// </summary>
			protected override void ReadNodes()
			{
				try
				{
					// Index maps are updated only on the first read, before either half has
					// finished.
					if (!readedFolders && !readedMessages)
					{
						UpdateIndexMaps();
					}

					NEMX_MailboxNode node = (NEMX_MailboxNode)storageNode;

					// An unsupported partial read returns without reading, but the finally block
					// still signals the wait handle.
					if (!node.canEmumerateFolder && readMode == ReadMethods.ReadFolders)
						return;
					if (!node.canEmumerateMessages && readMode == ReadMethods.ReadMessages)
						return;
					if (!node.canEmumerateFolder && !node.canEmumerateMessages)
					{
						readMode = ReadMethods.ReadFull;
					}

					// ReadFull passes a null buffer, and the partial modes pass the buffer built
					// by CreateSourceParameters.
					this.ReadNodes(readerHelper[readMode]);
				}
				finally
				{
					// set waiting handler
					waitNavigateTillFound.Set();
				}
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
			/// <param name="prevNodesMap"></param>
			protected override void PreparePrevNodes(Dictionary<string, StorageNode> prevNodesMap)
			{
				// Подготоваливаем текущие ноды для сборки
				if (ReadMethods.ReadMessages == readMode)
				{
					// Для этого удалим все письма из списка узлов, все остальное оставим на месте
					foreach (INode child in new INodeCollection(node.Nodes))
					{
						// The loop runs over a copy of the child list so Remove can change
						// node.Nodes during it. In ReadMessages mode only message children are
						// taken out and handed on through prevNodesMap, so subfolders already read
						// stay where they are. Dictionary.Add throws if two messages share a
						// URLName.
						NEMX_MessageNode msgNode = child as NEMX_MessageNode;
						if (msgNode != null)
						{
							prevNodesMap.Add(child.URLName, msgNode);
							node.Nodes.Remove(msgNode);
						}
					}
				}
				else
				{
					// Для тотального считывания - просто валим все к фигам
					base.PreparePrevNodes (prevNodesMap);
				}
			}

			/// <summary>
			///  Sets a parent nodes is readed.
			/// </summary>
			protected override void SetNodeIsReaded()
			{
				NEMX_MailboxNode node = (NEMX_MailboxNode)storageNode;

				lock (this.node.SynchNodesReaded)
				{
					// A full pass finishes both halves at once, while a partial pass marks only
					// its own half. Once both halves are done the mode goes back to ReadFull. For
					// example, ReadFolders followed by ReadMessages sets nodesReaded only after
					// the second read.
					if (ReadMethods.ReadFull == readMode)
					{
						readedFolders = true;
						readedMessages = true;
						this.node.nodesReaded = true;
					}
					else
					{
						if (ReadMethods.ReadFolders == readMode)
						{
							readedFolders = true;
						}
						else if (ReadMethods.ReadMessages == readMode)
						{
							readedMessages = true;
						}
						this.node.nodesReaded = readedFolders && readedMessages;
						if (this.node.nodesReaded)
						{
							readMode = ReadMethods.ReadFull;
						}
					}

					// Child folders are counted only once: the first time folders are read, and
					// only when no totals were saved. Only NEMX_MailboxNode children count. With
					// none, CountUpdated is raised right away.
					if (readedFolders && !node.savedTotalCount && node.childFoldersCounter == -1)
					{
						node.childFoldersCounter = 0;

						lock (node.Nodes)
						{
							foreach (INode pnode in node.Nodes)
							{
								if (pnode is NEMX_MailboxNode)
									node.childFoldersCounter ++;
							}
						}

						if (node.childFoldersCounter <= 0)
							node.OnCountUpdated();
					}
				}
			}
		}

		#region ICounterContainer

		/// <summary>
		/// 
		/// </summary>
		public event ICounterContainerDelegate CountUpdated;

		/// <summary>
		/// 
		/// </summary>
		protected void OnCountUpdated()
		{
			if (CountUpdated != null)
			{
				// Each handler is started with BeginInvoke on a thread-pool thread. OnCountUpdated
				// returns without waiting, and handlers may run at the same time.
				foreach (ICounterContainerDelegate sink in CountUpdated.GetInvocationList())
				{
					sink.BeginInvoke(this, null, null);
				}
			}
		}

		/// <summary>
		/// Amount of counted messages
		/// </summary>
		public int MessageCount
		{
			get { return messageCount == null ? 0 : (int)messageCount; }
		}

		/// <summary>
		/// Readed or not.
		/// </summary>
		public bool MessagesReaded
		{
			get { return messageCount != null; }
		}

		public bool HideEmptyFolders
		{
			set { hideEmptyFolders = value; }
			get { return hideEmptyFolders; }
		}

		/// <summary>
		/// Count all messages in current mailbox.
		/// Start a synchronously.
		/// </summary>
		public void ReadMessageCount()
		{									
			// The message_count stream is read only when no count is known yet. A missing or
			// unsupported stream gives 0. Thread aborts and AbortReadingException pass through and
			// leave the count unchanged. Any other exception sets 0 and is rethrown, so the totals
			// below are not computed.
			if (messageCount == null)
			{
				try
				{
					using(StreamWrapper mcount = Storage.OpenStream("message_count"))
					{
						messageCount = (Int32)mcount.Value;
					}
				}
                catch (System.Threading.ThreadAbortException)
                {
                    throw;
                }
				catch (AbortReadingException)
				{
					throw;
				}
				catch (NotFoundException)
				{
					messageCount = 0;
				}
				catch (NotSupportedNativeException)
				{
					messageCount = 0;
				}
				catch (Exception)
				{
					messageCount = 0;
					throw;
				}
			}
			// Считаем только нужные нам, нефиг тормозить процесс

			lock(nodes)
			{
				// Subfolder totals are rebuilt from the current mailbox children, each adding its
				// own count plus its subfolder total: children with 4+6 and 0+2 give 12.
				subFoldersMessageCount = 0;
				foreach (INode node in nodes)
				{
					NEMX_MailboxNode mailboxNode = node as NEMX_MailboxNode;
					if (mailboxNode != null)
					{
						subFoldersMessageCount += mailboxNode.MessageCount + mailboxNode.SubFoldersMessageCount;
					}
				}
			}


			// The counts are saved, and a hidden empty folder may remove itself, before listeners
			// are notified.
			SaveTotalCounts();

			OnCountUpdated();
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
				lock (synchNodesReaded)
				{ 
					// Without a reader no folders can have been read yet, so the result is false.
					return reader == null ? false : ((NEMX_MailboxNodeReader)reader).readedFolders; 
				} 
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public void ReadFolders()
		{
			lock (synchNodesReaded)
			{
				// The reader is created lazily under the lock, so concurrent callers share one
				// reader.
				if (reader == null)
					reader = CreateReader(); 
			}

			// Folders already read skip the read. Otherwise the mode is forced to ReadFolders
			// before Read is called.
			if (!((NEMX_MailboxNodeReader)reader).readedFolders)
			{
				((NEMX_MailboxNodeReader)reader).readMode = ReadMethods.ReadFolders;
				reader.Read();
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public void BeginReadFolders()
		{
			lock (synchNodesReaded)
			{
				if (reader == null)
					reader = CreateReader(); 
			}

			((NEMX_MailboxNodeReader)reader).readMode = ReadMethods.ReadFolders;
			// Unlike ReadFolders, this starts a read even when folders are already read.
			// PrepareForReading then switches the mode to ReadMessages if the messages are still
			// pending.
			reader.StartRead();
		}
		
		/// <summary>
		/// 
		/// </summary>
		public override void StartRead()
		{
			lock (synchNodesReaded)
			{
				if (reader == null)
					reader = CreateReader(); 
			}

			((NEMX_MailboxNodeReader)reader).readMode = ReadMethods.ReadFull;
			// This requests a full pass, but PrepareForReading may still narrow it to ReadMessages
			// when the folders are already read.
			reader.StartRead();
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
		public class ReaderHelper
		{
			/// <summary>
			/// Buffers are built once per helper: null for ReadFull and one for each partial mode.
			/// The indexer throws KeyNotFoundException for any other value.
			/// </summary>
			private Dictionary<ReadMethods, byte[]> sourceParams = new Dictionary<ReadMethods, byte[]>();

			/// <summary>
			/// 
			/// </summary>
			/// <param name="pluginId"></param>
			public ReaderHelper(string pluginId)
			{
				sourceParams.Add(ReadMethods.ReadFull, null);
				sourceParams.Add(ReadMethods.ReadFolders, NEMX_MailboxNode.CreateSourceParameters(ReadMethods.ReadFolders, pluginId));
				sourceParams.Add(ReadMethods.ReadMessages, NEMX_MailboxNode.CreateSourceParameters(ReadMethods.ReadMessages, pluginId));
			}

			/// <summary>
			/// 
			/// </summary>
			public byte[] this[ReadMethods readMethod]
			{
				get
				{
					return sourceParams[readMethod];
				}
			}
		}
	}
}
