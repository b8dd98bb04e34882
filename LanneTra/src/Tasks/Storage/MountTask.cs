using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using LanneTra.Nodes.Storage;

namespace LanneTra.Tasks.Storage
{
	/// <summary>
	/// Mounts the sources found by FolderProcessingTask on its own thread, each by the first of its
	/// plugins that mounts it, into mount points of their own outside any case. The sources that
	/// mounted are in MountedNodes and MountedPathes; the others are skipped.
	/// </summary>
	public class MountTask : BaseTask
	{
		private List<MountSource> sources;
		private List<MountPointNode> mountedNodes = new List<MountPointNode>();
		private List<string> mountedPathes = new List<string>();
		private Thread mountThread;
		private bool cancelMount = false;

		public MountTask( List<MountSource> sources )
		{
			this.sources = sources;
		}

		public override string IconName
		{
			get
			{
				return "addmountpoint";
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
			base.Start();
			lock( syncTask )
			{
				taskState = Tasks.TaskState.tsReady;
				cancelMount = false;
			}
			mountThread = new Thread( new ThreadStart( this.MountThreadRun ) );
			mountThread.IsBackground = true;
			mountThread.Start();
		}

		/// <summary>
		/// The source being mounted is finished; no further source is begun.
		/// </summary>
		public override void Stop()
		{
			lock( syncTask )
			{
				if( mountThread == null || !mountThread.IsAlive )
					return;
				cancelMount = true;
				taskState = Tasks.TaskState.tsStopped;
			}
			OnStateChanged();
		}

		public override void Pause()
		{
		}

		public override void Dispose()
		{
			Stop();
		}

		/// <summary>
		/// Worker entry point. The progress is the share of sources tried, in percent.
		/// </summary>
		private void MountThreadRun()
		{
			try
			{
				OnStateChanged( Tasks.TaskState.tsRunning );

				for( int i = 0; i < sources.Count; i++ )
				{
					if( cancelMount ) return;
					MountSource( sources[i] );
					taskInfo.ProgressCount = ( ( i + 1 ) * 100 / sources.Count ).ToString();
					taskInfo.Progress = taskInfo.ProgressCount + "%";
					OnUpdate();
				}

				if( !cancelMount )
					OnStateChanged( Tasks.TaskState.tsFinished );
			}
			catch( Exception e )
			{
				OnException( e );
			}
		}

		/// <summary>
		/// Tries the source's plugins in turn; the first that gives storages keeps the mount point.
		/// A plugin that fails or gives nothing is only traced.
		/// </summary>
		private void MountSource( MountSource source )
		{
			string name = Path.GetFileName( source.path.TrimEnd( '\\', '/' ) );
			foreach( string pluginId in source.pluginId )
			{
				MountPointNode node = new MountPointNode( null, name, Model.Model.MainModel.ConnectionManager.LocalConnection, null );
				try
				{
					node.Mount( source.path, source.sourceType, pluginId );
				}
				catch( Exception e )
				{
					System.Diagnostics.Trace.WriteLine( String.Format( "Mount of \"{0}\" by {1} failed: {2}", source.path, pluginId, e.Message ) );
				}

				if( node.Mounted )
				{
					mountedNodes.Add( node );
					mountedPathes.Add( source.path );
					return;
				}
				node.Dispose();
			}
		}

		public List<MountPointNode> MountedNodes
		{
			get { return mountedNodes; }
		}

		public List<string> MountedPathes
		{
			get { return mountedPathes; }
		}
	}
}
