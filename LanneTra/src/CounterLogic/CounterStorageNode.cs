/*
 * Implements ICounterContainer on top of a storage node. The message and subfolder counts are
 * plain fields that derived nodes fill in, CountUpdated is raised through OnCountUpdated, and
 * folder reading is handed to the inherited Read and StartRead.
 */
using System;
using LanneTra.NodesLogic;

namespace LanneTra.CounterLogic
{
	public class CounterStorageNode : StorageNode, ICounterContainer
	{
		protected int messageCount = 0;
		protected int subFoldersMessageCount = 0;

		/// <summary>
		/// Starts at -1 and this class never changes it, so SubFoldersReaded stays false until a
		/// derived class brings it to 0.
		/// </summary>
		protected int childFoldersCounter = -1;


		public CounterStorageNode(INode parent, NativeWrappers.StorageWrapper storage)
			: base(parent, storage)
		{
		}

		public event ICounterContainerDelegate CountUpdated;

		protected virtual void OnCountUpdated()
		{
			if (CountUpdated != null)
			{
				CountUpdated(this);
			}
		}

		#region ICounterContainer Members

		public virtual int MessageCount
		{
			get { return messageCount; }
		}

		public virtual bool MessagesReaded
		{
			get { return true; }
		}

		public virtual void ReadMessageCount()
		{
		}

		public virtual int SubFoldersMessageCount
		{
			get { return subFoldersMessageCount; }
		}

		public virtual bool SubFoldersReaded
		{
			get { return childFoldersCounter == 0; }
		}

		public virtual bool FoldersReaded
		{
			get { lock (synchNodesReaded) return nodesReaded; }
		}

		public virtual void ReadFolders()
		{
			Read();
		}

		public virtual void BeginReadFolders()
		{
			base.StartRead();
		}

		public virtual String ProcessedString
		{
			get { return Model.Model.MainModel.ResourceManager.GetMessage("ComputingTask.MessagesProcessed"); }
		}

		public virtual bool b
		{
			get { return true; }
		}

		#endregion
	}
}
