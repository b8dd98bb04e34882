/*
 * Records which hash databases contain each indexed MD5 in the active case. The constructor keeps
 * only connected databases and refuses to start while another linking task is running. WorkFunc
 * pulls index records from the case provider in batches of maxCount, ORs one bit per matching
 * database into each record's external link and writes it back, advancing lastId so each batch
 * resumes after the previous one. BeforeFinish marks last-modified state and refreshes the listed
 * storages, and Clear drops the Disposed subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;

using LanneTra.Model;
using LanneTra.Nodes;
using LanneTra.Nodes.Hashes;
using LanneTra.Nodes.Storage;
using LanneTra.NodesLogic;

namespace LanneTra.Tasks
{
	public class IndexLinkingTask : ThreadTask
	{
		/// <summary>
		/// Add merges new bits into each record's existing link and writes only changed records;
		/// both update modes rebuild the link from zero and write every record, passing true to
		/// UpdateExternalLink only for FullUpdate.
		/// </summary>
		public enum LinkingMode
		{
			Add,
			PartialUpdate,
			FullUpdate,
		}

		private static string strName =				Model.Model.MainModel.ResourceManager.GetMessage( "IndexLinkingTask.Name" );
		private static string strAlreadyRunning =	Model.Model.MainModel.ResourceManager.GetMessage( "IndexLinkingTask.AlreadyRunning" );
		private static string strHashesLinked =		Model.Model.MainModel.ResourceManager.GetMessage( "IndexLinkingTask.HashesLinked" );

		private const int maxCount = 50;

		private static string strZeroFileHash = "D41D8CD98F00B204E9800998ECF8427E";

		/// <summary>
		/// Seeds each GetIndexMD5 batch and is moved forward by the callback, so the loop resumes
		/// after the newest record handled.
		/// </summary>
		private int lastId = 0;
		private List<DatabaseRootNode> hashesDBNodes = new List<DatabaseRootNode>();
		private LinkingMode linkingMode;
		private int counter;
		private int linkedCounter;

		List<StorageNode> storagesForUpdate;

		public IndexLinkingTask( int lastId, IEnumerable<DatabaseRootNode> hashesDBNodes, LinkingMode linkingMode )
			: this( lastId, hashesDBNodes, linkingMode, null ) { }

		public IndexLinkingTask( int lastId, IEnumerable<DatabaseRootNode> hashesDBNodes, LinkingMode linkingMode, List<StorageNode> storagesForUpdate )
		{
			// The same check runs again in WorkFunc, so a second task is refused both when built
			// and when its thread starts.
			if( Model.Model.MainModel.TaskPool.CheckRunningIndexLinkingTask() )
				throw new Exception( strAlreadyRunning );

			this.linkingMode = linkingMode;

			this.lastId = lastId;
			if( storagesForUpdate != null ) this.storagesForUpdate = new List<StorageNode>( storagesForUpdate );
			foreach( DatabaseRootNode hashesDBNode in hashesDBNodes )
			{
				if( hashesDBNode.IsConnected )
					this.hashesDBNodes.Add( hashesDBNode );
			}

			taskInfo.Name = strName;
		}

		override public string IconName
		{
			get
			{
				return "external_link";
			}
		}

		override public string SessionId
		{
			get { return ""; }
		}

		override public bool IsAgentTask
		{
			get 
			{ 
				return false; 
			}
		}

		protected override void WorkFunc()
		{
			if( Model.Model.MainModel.TaskPool.CheckRunningIndexLinkingTask() )
				throw new Exception( strAlreadyRunning );

            StringBuilder sb = new StringBuilder();

            string category = Model.Model.MainModel.ResourceManager.GetHeader( "LinkinWithHashesDB" );

			sb.Append( "Linking task started" );
			Trace.WriteLine( sb.ToString(), category );
			sb.Remove( 0, sb.Length );

			try
			{
				GetIndexMD5Delegate callBack = null;

				IDataProvider provider;

				// Iterates a copy so that disposed or disconnected databases can be removed during
				// the loop; each kept database gets a Disposed handler that stops the task.
				foreach( DatabaseRootNode node in new ArrayList( hashesDBNodes ) )
				{
					if( node.IsDisposed || !node.IsConnected )
						hashesDBNodes.Remove( node );
					else
						node.Disposed += new ICallDisposableDelegate( this.databaseRootNode_Disposed );
				}
				// With no usable database, progress reports zero and the task finishes without
				// touching the provider.
				if( hashesDBNodes.Count == 0 )
				{
					taskInfo.Progress = String.Format( strHashesLinked, counter );
					this.OnUpdate( TaskState.tsFinished );
					return;
				}

				provider = Model.Model.MainModel.ActiveCase.Provider;
				int beginId = lastId;
				int end = provider.LastIndexMD5Id();
				// Used for progress: with lastId 100 and end 300, length is 200, and after record
				// 150 the text reads "50/200 (25 %)".
				int length =  end - lastId;
				counter = 0;
				linkedCounter = 0;

				if( length > 0 )
					while( provider.GetIndexMD5( callBack ?? ( callBack =
						delegate( IndexMd5 md5, ref bool _continue ) {
							runEvent.WaitOne();
							_continue = !CheckAbort();

							lock( syncTask )
								taskState = TaskState.tsRunning;

							lastId = md5.Id;

							// On abort the current record is skipped; records whose Md5 equals
							// strZeroFileHash are passed over and not counted.
							if( _continue && md5.Md5 != strZeroFileHash )
							{
								int progress = (int)( 100.0 * ( lastId - beginId ) / length );
								taskInfo.Progress = String.Format( "{0}/{1} ({2} %)", lastId - beginId, length, progress );
								OnUpdate();

								int newLink = 0;
								if( linkingMode == LinkingMode.Add )
									newLink = md5.ExternalLink;

								foreach( DatabaseRootNode hashesDBNode in hashesDBNodes )
								{
									if( hashesDBNode.CheckMd5( md5.Md5 ) > 0 )
									{
										// Each database owns the bit at its attached hash's Id: Id
										// 3 sets value 8, and matches on Ids 0 and 3 give 9.
										newLink |= 1 << hashesDBNode.AttachedHash.Id;
										// In update modes linkedCounter grows once per matching
										// database; in Add mode it grows once per record whose
										// link changed.
										if( linkingMode != LinkingMode.Add )
											linkedCounter++;
									}
								}
								if( linkingMode == LinkingMode.Add )
								{
									if( newLink != md5.ExternalLink )
									{
										provider.AddExternalLink( md5.Id, newLink );
										linkedCounter++;
									}
								}
								else
								{
									provider.UpdateExternalLink( md5.Id, newLink, linkingMode == LinkingMode.FullUpdate );
								}

								counter++;
							}
					} ), lastId, maxCount ) > 0 )
					{
						// Between batches the loop waits on runEvent again and leaves with a log
						// line if aborted; otherwise it restores the running state.
						runEvent.WaitOne();

						if( CheckAbort() )
						{
							sb.Append( "Linking task aborted" );
							Trace.WriteLine( sb.ToString(), category );
							break;
						}

						lock( syncTask )
							taskState = TaskState.tsRunning;
					}
			}
			finally
			{
				// Any state other than error or stopped is reported with the two counters.
				switch( taskState )
				{
					case Tasks.TaskState.tsError:
						sb.Append( "Linking task finished with error" );
						break;
					case Tasks.TaskState.tsStopped:
						sb.Append( "Linking task stopped" );
						break;
					case Tasks.TaskState.tsRunning:
					default:
						sb.Append( "Linking task finished - " );
						sb.Append( linkedCounter );
						sb.Append( " items linked, " );
						sb.Append( counter );
						sb.Append( " items processed" );
						break;
				}
				Trace.WriteLine( sb.ToString(), category );
			}
		}
		
		private void Clear()
		{
			foreach( DatabaseRootNode hashesDBNode in hashesDBNodes )
				hashesDBNode.Disposed -= new ICallDisposableDelegate( databaseRootNode_Disposed );
			hashesDBNodes.Clear();
		}

		override public void Dispose()
		{
			lock( this )
			{
				base.Dispose();
				Clear();
			}
		}

		protected override void BeforeFinish()
		{
			try
			{
				// Last-modified marking happens only after a finished run, through the first
				// database's parent, which is cast to HashesRootNode.
				if( taskState == TaskState.tsFinished )
				{
					if( hashesDBNodes.Count > 0 )
						( (HashesRootNode)hashesDBNodes[0].Parent ).MakeValidLastModified( hashesDBNodes );
				}
				taskInfo.Progress = String.Format( strHashesLinked, counter, linkedCounter );
				if( storagesForUpdate != null )
				{
					// Storages that are disposed or lack a live parent are skipped; the others
					// re-read their indexed data to show the new links.
					foreach( StorageNode storageNode in storagesForUpdate )
						if( !storageNode.IsDisposed && storageNode.Parent != null && !storageNode.Parent.IsDisposed )
						{
							StorageNode.StorageNodeReader reader = storageNode.Reader as StorageNode.StorageNodeReader;
							if( reader != null )
								reader.UpdateIndexedData();
						}
				}
			}
			finally
			{
				Clear();
			}
		}

		/// <summary>
		/// Any watched database being disposed stops the whole task.
		/// </summary>
		private void databaseRootNode_Disposed( ICallDisposable node )
		{
			ThreadStop( false );
		}
	}
}
