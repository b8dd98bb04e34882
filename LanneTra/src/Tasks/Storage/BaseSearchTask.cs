/*
 * Runs a content search over storage nodes as a queued session task, with most of the search logic
 * delegated to SearchHelper. A task is built from a live node, from a URL plus name path (opening
 * the storage itself and owning the node), or from serialized case data, in which case it comes
 * back stopped. Start asks the helper to prepare and, in its callback, creates a FindSession and
 * starts it. Session observer callbacks keep the progress string and the helper's state up to
 * date. Events from the base node, the helper and the model are subscribed in the constructors and
 * removed in Dispose. SearchCreator builds processors for one node or for several siblings.
 */
using System;
using System.Collections.Generic;
using dorlafen.Interfaces;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Sessions;
using LanneTra.Tasks;
using LanneTra.Tasks.Helpers;
using UtilsLib.Generic;

namespace LanneTra.Tasks.Storage
{
	public class SearchTask: SessionTask, ISearchStarter
	{
		private string nodeName;
		private string url;
		private string namePath;
		private List<string> baseNodeTypes;
		private SearchHelper searchHelper;
		/// <summary>
		/// Filled by the URL constructor when it opens storage; released through URLNavigator in
		/// Dispose or when construction fails.
		/// </summary>
		private List<IDisposable> objectsToDispose;
		/// <summary>
		/// Set only by the URL constructor, which creates this node itself, so Dispose releases it.
		/// </summary>
		private INode nodeToDispose;
		private StorageWrapper storage;

		/// <summary>
		/// The base node types come from GetTypes, so a node that is not a StorageNode reports the
		/// types found among its children.
		/// </summary>
		public SearchTask(INode node): base(Model.Model.MainModel.Config.EnableTaskQueue)
		{
			nodeName = node.Name;
			url      = node.URL;
			namePath = node.NamePath;
			taskInfo.Name = SearchHelper.strName;
			taskInfo.Source = url;
			taskInfo.Progress = "";
			searchHelper = new SearchHelper(this, node, Model.Model.MainModel.ActiveCase.Provider);
			baseNodeTypes = GetTypes(searchHelper.BaseNode);
			taskState = TaskState.tsReady;
			// Disposing the base node disposes this task through baseNode_Disposed; Dispose
			// removes this handler again.
			searchHelper.BaseNode.Disposed += new ICallDisposableDelegate(baseNode_Disposed);
			searchHelper.Error += new ErrorDelegate(searchHelper_Error);
			searchHelper.ManySearchResult += new ManySearchResultDelegate(searchHelper_ManySearchResult);
			Model.Model.MainModel.ActiveCaseClosing += new CaseDelegate(MainModel_ActiveCaseClosing);
		}

		/// <summary>
		/// Opens the storage named by the URL, creates a node for it on the local connection, and
		/// then wires the task like the node constructor. If storage is null, none of these fields
		/// is set.
		/// </summary>
		public SearchTask(string url, string namePath): base(Model.Model.MainModel.Config.EnableTaskQueue)
		{
			try
			{
				ObjectRef<URLNavigator.OpenByURLParam> opened = new ObjectRef<URLNavigator.OpenByURLParam>(null);

				storage = URLNavigator.OpenStorageByURL(url, out objectsToDispose, opened);
				if (storage != null)
				{
					StorageNode node  = Model.Model.MainModel.StorageNodeFactory.CreateNode(storage.StorageType,
																							opened.Value.PluginNode,
																							storage);
					Connection connection = null;
					connection = Model.Model.MainModel.ConnectionManager.LocalConnection;

					node.InjectionInit(connection, url, namePath);
					nodeName = node.Name;
					this.url = node.URL;
					this.namePath = namePath;
					taskInfo.Name = SearchHelper.strName;
					taskInfo.Source = node.URL;
					taskInfo.Progress = "";

					searchHelper = new SearchHelper(this, node, Model.Model.MainModel.ActiveCase.Provider);
					baseNodeTypes = NodeTypeAttribute.GetNodeTypes(searchHelper.BaseNode);
					taskState = TaskState.tsReady;
					searchHelper.BaseNode.Disposed += new ICallDisposableDelegate(baseNode_Disposed);
					searchHelper.Error += new ErrorDelegate(searchHelper_Error);
					searchHelper.ManySearchResult += new ManySearchResultDelegate(searchHelper_ManySearchResult);
					nodeToDispose = node;
					Model.Model.MainModel.ActiveCaseClosing += new CaseDelegate(MainModel_ActiveCaseClosing);
				}
			}
			catch(Exception ex)
			{
				// Any failure releases the storage and the objects opened along the way, and the
				// exception is only traced, not rethrown.
				if(storage != null)
				{
					storage.Dispose();
					storage = null;
				}

				URLNavigator.ClearObjectsToDispose(objectsToDispose);
				objectsToDispose = null;
				System.Diagnostics.Trace.WriteLine(ex);
			}
		}

		/// <summary>
		/// Restores a saved task in the stopped state under its case database id. The helper is
		/// built while holding the active case. If saved results are present they are cleared and
		/// the task state is saved again, so the stored record matches the emptied list. No
		/// base-node Disposed handler is attached on this path.
		/// </summary>
		internal SearchTask(SearchSerInfo serInfo, int id): base(serInfo, Model.Model.MainModel.Config.EnableTaskQueue)
		{
			nodeName = serInfo.NodeName;
			url      = serInfo.URL;
			taskInfo.Name = SearchHelper.strName;
			taskInfo.Source = url;
			taskInfo.Progress = "";
			SetStoppedState(serInfo);
			this.id  = id;
			baseNodeTypes = serInfo.BaseNodeTypes;
			Model.Model.MainModel.ActiveCaseInterlockedAccess(delegate(Case _case)
																{
																	searchHelper = new SearchHelper(this, serInfo, _case);
																	if(serInfo.SearchResults.Count > 0)
																	{
																		serInfo.SearchResults.Clear();
																		Model.Model.MainModel.TaskPool.SaveTaskState(this, _case);
																	}
																});
			searchHelper.Error += new ErrorDelegate(searchHelper_Error);
			searchHelper.ManySearchResult += new ManySearchResultDelegate(searchHelper_ManySearchResult);
			Model.Model.MainModel.ActiveCaseClosing += new CaseDelegate(MainModel_ActiveCaseClosing);
			BuildProgressStr();
		}

		public ISearchProcessor SearchProcessor
		{
			get
			{
				return searchHelper;
			}
		}

		public List<string> BaseNodeTypes
		{
			get { return baseNodeTypes; }
		}

		public string NodeName
		{
			get { return nodeName; }
		}

		public string URL
		{
			get { return url; }
		}

		public SearchInfo SearchInfo
		{
			get { return searchHelper.SearchInfo; }
		}

		/// <summary>
		/// Acts only when no session exists, so a repeat call on a running task does nothing, and the
		/// helper ignores one made while it prepares. The callback creates the session once the
		/// helper has prepared storages and contexts. The task state is saved and earlier provider
		/// data for this id is cleared before the session starts, so a rerun writes from scratch
		/// under the same id.
		/// </summary>
		public override void Start()
		{
			lock(sync)
			{
				try
				{
					if(session == null)
					{
						searchHelper.Start(delegate(Connection connection,
													List<StorageWrapper> storages,
													List<PluginContexts.UserContext> contexts,
													byte[] buffer)
											{
												OnUpdate(TaskState.tsQueuedToRun);
												OnStateChanged(TaskState.tsQueuedToRun);
												FindSession _session = new FindSession(connection);
												HookToSession(_session);
												Model.Model.MainModel.TaskPool.SaveTaskState(this);
												searchHelper.Provider.ClearTaskData(id);
												searchHelper.Id = id;
												System.Text.StringBuilder logMessage = new System.Text.StringBuilder();
												logMessage.Append("Starting search task for source(s):");
												foreach(INode node in searchHelper.NodesToSearchIn)
												{
													logMessage.Append("\r\n\t    ");
													logMessage.Append(node.URL);
												}

												logMessage.Append("\r\n\t");
												logMessage.Append(searchHelper.SearchInfo.ToString().Replace("\t", "\t    "));
												_session.SessionObserver.AsyncMod = false;
												_session.Start(storages, contexts, buffer);
												// Tabs inside SearchInfo were widened to tab plus
												// four spaces above, so here they become eight
												// spaces while the message's own tabs become four.
												System.Diagnostics.Trace.WriteLine(logMessage.Replace("\t", "    ").ToString(), SearchHelper.strCategorySearch);
											});
						BuildProgressStr();
					}
				}
				catch(Exception ex)
				{
					OnException(ex);
				}
			}
		}

		/// <summary>
		/// Cancels the helper's preparation before the base class stops any session, so a callback
		/// still pending cannot start a session after Stop.
		/// </summary>
		public override void Stop()
		{
			searchHelper.StopPrepareToRun();
			base.Stop();
		}

		/// <summary>
		/// Removes handlers using new delegate instances; this works because delegates compare
		/// equal by target and method. base.Dispose runs in finally even if an earlier step throws.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if(searchHelper.BaseNode != null)
				{
					searchHelper.BaseNode.Disposed -= new ICallDisposableDelegate(baseNode_Disposed);
				}

				// BaseNode is unhooked above only when it is not null.
				Model.Model.MainModel.ActiveCaseClosing -= new CaseDelegate(MainModel_ActiveCaseClosing);
				searchHelper.Error -= new ErrorDelegate(searchHelper_Error);
				searchHelper.ManySearchResult -= new ManySearchResultDelegate(searchHelper_ManySearchResult);
				searchHelper.Dispose();
				URLNavigator.ClearObjectsToDispose(objectsToDispose);
				objectsToDispose = null;
				if(nodeToDispose != null)
				{
					nodeToDispose.Dispose();
					nodeToDispose = null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}

		/// <summary>
		/// The provider is swapped only while the task is not running, so a search in progress
		/// keeps writing to one provider.
		/// </summary>
		public override void UpdateProvider(dorlafen.Interfaces.CaseDB.IDataProvider provider)
		{
			if(!TaskStates.IsRunning(this.TaskState))
			{
				searchHelper.Provider = provider;
			}
		}

		public override string IconName
		{
			get { return "search"; }
		}

		public override bool IsAgentTask
		{
			get{return true;}
		}

		#region ITaskSerializable Members

		public override bool IsSerializable
		{
			get {return true;}
		}

		public override string TaskSerializationInfo
		{
			get
			{
				return dorlafen.Interfaces.Serializer<SearchSerInfo>.Serialize(new SearchSerInfo(this));
			}
		}

		#endregion

		/// <summary>
		/// Progress that arrives before the task has started is dropped.
		/// </summary>
		protected override void ProcessProgress(byte[] data)
		{
			try
			{
				if(TaskStates.IsNotStarted(taskState))
					return;
				
				searchHelper.OnProgress(data);
				UpdateProgressQueue();
			}
			catch(Exception ex)
			{
				OnException(ex);
			}
		}

		/// <summary>
		/// Progress is refreshed first so the logged line and the state the base class reports
		/// carry the latest counts.
		/// </summary>
		protected override void OnError(string message)
		{
			UpdateProgressQueue();
			BuildProgressStr();
			System.Diagnostics.Trace.WriteLine(
				string.Format("Search task finished with error \"{0}\" - {1}", message, taskInfo.Progress),
				SearchHelper.strCategorySearch);
			base.OnError(message);
		}

		protected override void OnStopped()
		{
			UpdateProgressQueue();
			System.Diagnostics.Trace.WriteLine("Search task stopped - " + taskInfo.Progress, SearchHelper.strCategorySearch);
			OnStateChanged(TaskState.tsStopped);
		}

		protected override void OnFinished()
		{
			UpdateProgressQueue();
			System.Diagnostics.Trace.WriteLine("Search task finished - " + taskInfo.Progress, SearchHelper.strCategorySearch);
			OnStateChanged(TaskState.tsFinished);
		}

		protected override void SessionObserver_Started()
		{
			System.Diagnostics.Trace.WriteLine("Search task started", SearchHelper.strCategorySearch);
			base.SessionObserver_Started();
		}

		protected override void SessionObserver_Paused()
		{
			base.SessionObserver_Paused();
			OnStateChanged(TaskState);
		}

		protected override void SessionObserver_Resumed()
		{
			base.SessionObserver_Resumed();
			OnStateChanged(TaskState);
		}

		/// <summary>
		/// The session's error bytes are read as ASCII, and an empty or missing payload becomes
		/// "Unknown error". A message starting with "SearchSessionUser." is treated as a resource
		/// key: it is translated and also passed to the helper before the error path runs.
		/// </summary>
		protected override void SessionObserver_FinishedWithError(byte[] data)
		{
			lock(syncObserver)
			{
				string message = "Unknown error";
				if(data!=null && data.Length>0)
					message = System.Text.Encoding.ASCII.GetString(data);
				if(message.StartsWith("SearchSessionUser."))
				{
					message = Model.Model.MainModel.ResourceManager.GetMessage(message);
					searchHelper.OnSearchUserMessage(message);
				}
				OnError(message);
			}
		}

		/// <summary>
		/// The helper is told about the resume only when a session exists, that is, after Start has
		/// created one.
		/// </summary>
		public override void Resume()
		{
			if(session != null)
			{
				searchHelper.OnResume();
			}
			base.Resume();
		}

		protected override void OnRestarted()
		{
			searchHelper.OnRestarted();
		}

		/// <summary>
		/// Reads the finished flag under syncTask but calls the helper outside that lock.
		/// </summary>
		protected override void OnStateChanged()
		{
			bool fin = false;
			lock(syncTask)
				fin = TaskStates.IsFinished(taskState);
			searchHelper.OnStateChanged(fin);
			base.OnStateChanged ();
		}

		private void MainModel_ActiveCaseClosing(Case _case)
		{
			try
			{
				if(!TaskStates.IsFinished(taskState))
				{
					Stop();
				}
			}
			catch(Exception ex)
			{
				OnException(ex);
			}
		}

		private void searchHelper_Error(Exception ex)
		{
			OnException(ex);
		}

		/// <summary>
		/// Fires when the helper reports too many results. Unless the task has finished, it updates
		/// progress, pauses the session and lets the model ask the user how to continue.
		/// </summary>
		private void searchHelper_ManySearchResult()
		{
			try
			{
				if(!TaskStates.IsFinished(taskState))
				{
					BuildProgressStr();
					Pause();
					Model.Model.MainModel.OnManyResultSearchReached(this);
				}
			}
			catch(Exception ex)
			{
				OnException(ex);
			}
		}

		private void baseNode_Disposed(ICallDisposable node)
		{
			try
			{
				Dispose();
			}
			catch(Exception ex)
			{
				OnException(ex);
			}
		}

		/// <summary>
		/// Stops at the first StorageNode on each branch. For a non-storage node it concatenates
		/// its children's types, so duplicates can appear.
		/// </summary>
		private List<string> GetTypes(INode node)
		{
			List<string> result = new List<string>();
			if(node is StorageNode)
			{
				return NodeTypeAttribute.GetNodeTypes(node);
			}
			foreach(INode child in node.Nodes)
			{
				result.AddRange(GetTypes(child));
			}
			return result;
		}

		private void BuildProgressStr()
		{
			this.taskInfo.Progress = searchHelper.BuildProgressStr();
		}

		/// <summary>
		/// The progress string is rebuilt only when the helper reports that the queue changed
		/// something.
		/// </summary>
		private void UpdateProgressQueue()
		{
			bool applyUpdate = searchHelper.ProcessProgressQueue();
			if(applyUpdate)
				BuildProgressStr();
		}
		#region Implementation of ISearchStarter

		/// <summary>
		/// A task that has never started is added to the pool, which handles its queuing; any other
		/// task is restarted through the pool.
		/// </summary>
		public void StartTask()
		{
			if(TaskStates.IsNotStarted(this.TaskState))
				Model.Model.MainModel.TaskPool.Add(new ITask[] { this });
			else
				Model.Model.MainModel.TaskPool.Start(this);
		}

		public void ResumeTask()
		{
			Resume();
		}

		/// <summary>
		/// Builds a fresh task over the same source: from the base node if it is still alive,
		/// otherwise by reopening the stored URL and name path.
		/// </summary>
		public ISearchProcessor CreateNew()
		{
			if(searchHelper.BaseNode == null || searchHelper.BaseNode.IsDisposed)
				return new SearchTask(url, namePath).SearchProcessor;
		
			return new SearchTask(searchHelper.BaseNode).SearchProcessor;
		}

		#endregion
		/// <summary>
		/// Recreates a task from a stored case database record, reusing the record's id.
		/// </summary>
		public class SearchTaskCreator: ITaskCreator
		{
			public ITask Create(dorlafen.Interfaces.CaseDB.Task taskData)
			{
				SearchSerInfo serInfo = dorlafen.Interfaces.Serializer<SearchSerInfo>.Deserialize(taskData.Value);
				SearchTask task = new SearchTask(serInfo, taskData.Id);
				return task;
			}
		}		
	}

	public class SearchCreator: ISearchCreator
	{
		public ISearchProcessor Create(INode node)
		{
			return new SearchTask(node).SearchProcessor;
		}

		/// <summary>
		/// Throws for an empty collection and delegates a single node to the node overload. Several
		/// nodes must share exactly the same parent object, checked by reference; the task is built
		/// on that parent, which must be a StorageNode or the cast throws, and the chosen nodes are
		/// then added as the search targets.
		/// </summary>
		public ISearchProcessor Create(INodeCollection nodes)
		{
			if(nodes.Count < 1)
				throw new ArgumentException("Empty nodes collection");
			if(nodes.Count == 1)
				return Create(nodes[0]);

			StorageNode parent = (StorageNode)nodes[0].Parent;
			foreach(INode node in nodes)
			{
				if((object)node.Parent != (object)parent)
					throw new ArgumentException("Nodes to search are from different parent");
			}

			SearchTask task = new SearchTask(parent);
			foreach(INode node in nodes)
			{
				task.SearchProcessor.NodesToSearchIn.Add(node);
			}
			return task.SearchProcessor;
		}
	}
}
