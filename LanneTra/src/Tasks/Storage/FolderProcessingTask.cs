/*
 * Scans files and folders on a background thread to build a list of MountSource entries for the
 * chosen mount plugins. Start launches ProcessingThreadRun, which walks each SourceItem through
 * ProcessSource. Every folder becomes an entry carrying all plugin ids, and every file goes
 * through the stream detector, where the first accepted plugin with mount level -1 yields a
 * single-plugin entry. Pause and Stop share pauseEvent and cancelProcessing with the worker, which
 * checks them before each item.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;

using LanneTra.NativeWrappers;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Types;


namespace LanneTra.Tasks.Storage
{
	/// <summary>
	/// A path to scan plus whether ProcessSource treats it as a file or a folder; ToString shows
	/// only the path.
	/// </summary>
	public class SourceItem
	{
        public enum SourceType
        {
            File,
            Folder
        };

		public string sourcePath;
        public SourceType sourceType;

        public SourceItem( string path, SourceType type )
        {
            sourcePath = path;
            sourceType = type;
        }

        public override string ToString()
        {
            return sourcePath;
        }
	}

	public class FolderProcessingTask : BaseTask
	{
		/// <summary>
		/// Opens a native stream for the path; the returned value goes to
		/// BaseNativeException.Dispatch, and the stream pointer comes back through the out
		/// parameter.
		/// </summary>
		[DllImport( "P2CNative.dll", EntryPoint = "GetFileStream" )]
		extern static IntPtr GetFileStream( [MarshalAs( UnmanagedType.LPWStr )]string path, out IntPtr stream );

		private List<SourceItem> sourceItems;
		private List<string> pluginIds;
		private Thread processingThread;
		/// <summary>
		/// Set by StopProcessing and checked by the worker before each source, file and subfolder.
		/// </summary>
		private bool cancelProcessing = false;
		private bool recursive = false;

		private List<MountSource> foundItems = new List<MountSource>();
		/// <summary>
		/// Starts signaled so the worker runs at once; Pause resets it, and ProcessSource blocks on
		/// it at entry.
		/// </summary>
		private ManualResetEvent pauseEvent = new ManualResetEvent( true );
		private StreamDetectorManager detectorManager = Model.Model.MainModel.ConnectionManager.LocalConnection.StreamDetectorManager;

		private int foldersCount = 0;

		public FolderProcessingTask( List<SourceItem> sourceItems, List<string> pluginIds, bool recursive )
		{
			this.sourceItems = sourceItems;
			this.recursive = recursive;
			this.pluginIds = pluginIds;

			// converts maildir -> eml
			if( this.pluginIds.Contains( "maildir_plugin" ) )
				if( this.pluginIds.Count > 1 )
				{
					// The caller's list is changed in place because its reference is kept.
					// Example: ["maildir_plugin", "pst_plugin"] becomes ["pst_plugin",
					// "eml_plugin"]; a list holding only "maildir_plugin" is left unchanged.
					if( !this.pluginIds.Contains( "eml_plugin" ) )
						this.pluginIds.Add( "eml_plugin" );
					this.pluginIds.Remove( "maildir_plugin" );
				}
		}

		public override string IconName
		{
			get
			{
				return "counting";
			}
		}

		public override bool IsAgentTask
		{
			get 
			{ 
				return false; 
			}
		}
		public override string SessionId
		{
			get { return ""; }
		}

		public override void Start()
		{
			StartProcessing();
		}
		public override void Stop()
		{
			StopProcessing();
		}

		public override void Pause()
		{
			pauseEvent.Reset();
			lock( syncTask )
				taskState = Tasks.TaskState.tsPaused;
			this.OnUpdate();
		}
		public override void Resume()
		{
			base.Resume();
			pauseEvent.Set();
			lock( syncTask )
				taskState = Tasks.TaskState.tsRunning;
			OnUpdate();
		}
		public override void Dispose()
		{
			Stop();
		}

		private void StartProcessing()
		{
			// Flags any running worker to cancel and sets pauseEvent, so a paused worker wakes and
			// sees the flag.
			StopProcessing();
			lock( syncTask )
			{
				taskState = Tasks.TaskState.tsReady;
				cancelProcessing = false;
			}

			processingThread = new Thread( new ThreadStart( this.ProcessingThreadRun ) );
			processingThread.Start();
		}

		private void StopProcessing()
		{
			if( processingThread != null )
				if( processingThread.IsAlive )
				{
					lock( syncTask )
					{
						cancelProcessing = true;
						taskState = Tasks.TaskState.tsStopped;
						taskInfo.Progress = "";
					}
				}
			// Set even when no thread is alive, leaving the event signaled for the next run.
			pauseEvent.Set();
		}


		private void ProcessingThreadRun()
		{
			try
			{
				lock( syncTask )
					taskState = Tasks.TaskState.tsRunning;
				OnStateChanged();

				foreach( SourceItem item in sourceItems )
				{
					if( cancelProcessing ) break;
					ProcessSource( item, recursive );
				}

				// Finished is set only when no cancel was requested; a stopped run keeps the
				// tsStopped state from StopProcessing.
				lock( syncTask )
					if( !cancelProcessing )
						taskState = Tasks.TaskState.tsFinished;
				OnStateChanged();
			}
			catch( Exception e )
			{
				// An exception escaping the walk is handed to the model instead of ending the
				// thread unhandled.
				Model.Model.MainModel.OnProcessException( e );
			}
		}

		private bool ProcessFile( string path )
		{
			IntPtr streamPtr;
			BaseNativeException.Dispatch( GetFileStream( path, out streamPtr ) );

			using( RandomStreamWrapper stream = new RandomStreamWrapper( streamPtr, null ) )
			{
				int[] detectionResult = detectorManager.DetectStream( stream );
				// Results are checked in order, and the loop breaks after the first accepted one,
				// so a file yields at most one entry.
				for( int i = 0; i < detectionResult.Length; i++ )
				{
					StreamDetectorManager.MountPluginInfo info = detectorManager.TryGet( detectionResult[i] );

					if( info != null )
					{
						if( pluginIds.IndexOf( info.PluginName ) != -1 )
						{
							if( info.MountLevel == -1 )
							{
								MountSource mSource = new MountSource();
								mSource.path = path;

								mSource.pluginId.Add( info.PluginName );
								mSource.sourceType = MountSourceType.FilePath;

								foundItems.Add( mSource );
								break;
							}
						}
					}
				}
			}
			return true;
		}

		private bool ProcessSource( SourceItem item, bool isRecursive )
		{
			// Blocking here makes a pause take effect before the next file or folder, not partway
			// through one.
			pauseEvent.WaitOne();
			if( cancelProcessing ) return true;
			if( item.sourceType == SourceItem.SourceType.Folder )
			{
				// The counter moves once per folder visited, so Progress and ProgressCount both
				// show the number of folders seen so far.
				taskInfo.Progress = String.Format( "{0}", foldersCount += 1 );
                taskInfo.ProgressCount = foldersCount.ToString();

				MountSource mSource = new MountSource();
				mSource.path = item.sourcePath;



				mSource.pluginId.AddRange( pluginIds );

				mSource.sourceType = MountSourceType.FilePath;

				// The folder entry is added before its contents are listed, so it stays even if
				// GetFiles fails; entries come out as the folder, then its files, then its
				// subfolders depth-first.
				foundItems.Add( mSource );
				try
				{
					DirectoryInfo dInfo = new DirectoryInfo( item.sourcePath );
					FileInfo[] fileInfos = dInfo.GetFiles();
					foreach( FileInfo fInfo in fileInfos )
					{
						if( cancelProcessing ) break;
						if( !ProcessSource( new SourceItem( fInfo.FullName, SourceItem.SourceType.File ), isRecursive ) )
							return false;
					}

					// Recursive scanning
					if( isRecursive )
					{
						if( !cancelProcessing )
						{
							DirectoryInfo[] dirInfos = dInfo.GetDirectories();
							foreach( DirectoryInfo dirInfo in dirInfos )
							{
								if( cancelProcessing ) break;
								ProcessSource( new SourceItem( dirInfo.FullName, SourceItem.SourceType.Folder ), isRecursive );
							}
						}
					}
				}
				catch( Exception e )
				{
					// A listing error, such as access being denied, is traced and the rest of that
					// folder is skipped; the walk continues with the next item.
					System.Diagnostics.Trace.WriteLine( e.Message );
				}
			}

			if( item.sourceType == SourceItem.SourceType.File )
			{
				try
				{
					if( !ProcessFile( item.sourcePath ) )
						return false;
				}
				catch( Exception e )
				{
					System.Diagnostics.Trace.WriteLine( e.Message );
				}
			}
			return true;
		}

		public List<MountSource> FoundItems
		{
			// Returns the same list the worker thread fills, so it grows while the task runs.
			get { return foundItems; }
		}
	}
}
