/*
 * Contracts for node containers that carry message counts for themselves and their subfolders,
 * track whether messages and folders have been read, and raise CountUpdated passing themselves;
 * ICounterManager starts and stops a forced compute and reports whether it is running or
 * completed.
 */
namespace LanneTra.CounterLogic
{
	#region ICounterContainer

	/// <summary>
	/// Counter container interface
	/// </summary>
	public interface ICounterContainer : LanneTra.NodesLogic.INode, dorlafen.Interfaces.ICallUpdatable, dorlafen.Interfaces.ICallDisposable, dorlafen.Interfaces.ICallInsertRemove   
	{
		event ICounterContainerDelegate CountUpdated;

		int MessageCount { get; }
		bool MessagesReaded { get; }
		void ReadMessageCount();

		int SubFoldersMessageCount { get; }
		bool SubFoldersReaded { get; }
		bool FoldersReaded { get; }

        void ReadFolders();
        void BeginReadFolders();

		string ProcessedString { get; }
	}

	#endregion

	public delegate void ICounterContainerDelegate( ICounterContainer counterContainer );

	#region CounterManager

	public interface ICounterManager
	{
		bool ForceComputingCompleted { get; }
		bool ForceComputingRunning { get; }
		void StartForceCompute();
		void StopForceCompute();	
	}

    #endregion
}
