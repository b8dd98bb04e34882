/*
 * Runs a DetectSession over the undetected children of an owner storage node and hands each result
 * to the matching child, found by URLName. StartDetection stops any running session and rebuilds
 * the map, and detection results are looked up in that map. When the session finishes,
 * DetectFinished is raised. If AddVirtualFolder recorded any mounters, a new thread then asks each
 * one to check its plugins. Disposing the owner node stops detection. Locks are taken in this
 * order: this, then detectingNodesMap, then the owner's child collection.
 */
using System;
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Smart_Analyser;
using LanneTra.Sessions;
using dorlafen.Interfaces;

namespace LanneTra.NodesLogic
{
	#region NodeDetectManager

	/// <summary>
	/// Класс определяющий и маркирующий видимые детектируемые узлы известными объектами
	/// ownerNode - узел, которому подчиняется детект-менеджер.
	/// Ассоциированные с ownerNode объекты типа IDetectingNode уже должны быть созданы
	///  
	/// </summary>
	internal class NodeDetectManager : IDetectManager
	{
		protected StorageNode ownerNode;
		protected DetectSession detectSession;
		/// <summary>
		/// Keyed by URLName. A duplicate key is logged as a warning and skipped, so the first node
		/// wins.
		/// </summary>
		protected Dictionary<string, IDetectingNode> detectingNodesMap = new Dictionary<string, IDetectingNode>();

		public NodeDetectManager(StorageNode ownerNode)
		{
			this.ownerNode = ownerNode;
			this.ownerNode.Disposed += new ICallDisposableDelegate(ownerNode_Disposed);
		}

		void ownerNode_Disposed(ICallDisposable self)
		{
			// Unsubscribes first, so this handler runs at most once per subscription.
			ownerNode.Disposed -= new ICallDisposableDelegate(ownerNode_Disposed);
			StopDetection();
		}

		event DetectFinishedDelegate detectFinished;
		/// <summary>
		/// The Synchronized accessors lock on this instance, the same monitor that StartDetection
		/// and InternalStopDetection take.
		/// </summary>
		public event DetectFinishedDelegate DetectFinished
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { detectFinished += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { detectFinished -= value; }
		}

		protected void OnDetectFinished()
		{
			if (detectFinished != null)
				detectFinished();
		}

		public virtual void StartDetection()
		{
			if (!ownerNode.Connection.IsAlive)
				return;
			lock (this)
			{
				// The earlier session is detached and disposed before the map is rebuilt, so its
				// results cannot land in the new map.
				InternalStopDetection();
				lock (detectingNodesMap) 
				{
					detectingNodesMap.Clear();
					lock (ownerNode.Nodes)
						foreach (INode node in ownerNode.Nodes)
						{
							StorageNode storageNode = node as StorageNode;
							IDetectingNode detectNode = node as IDetectingNode;
							// Only children that are both StorageNode and IDetectingNode and not
							// yet detected take part. If there are none, no session starts and
							// DetectFinished is not raised.
							if (storageNode != null && detectNode != null && !detectNode.IsDetected)
							{
								try
								{
									detectingNodesMap.Add(node.URLName, detectNode);
								}
								catch (Exception ex)
								{
									string msg = string.Format("Not unique URLName = \"{0}\" for node {1}", node.URLName, node.ToString());
									System.Diagnostics.Trace.WriteLine(new Exception(msg, ex), LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
								}
							}
						}
				}

				if (detectingNodesMap.Count > 0)
				{
					detectSession = new DetectSession(ownerNode.Connection);
					detectSession.SessionObserver.AsyncMod = false;
					detectSession.DetectResult += new DetectSession.DetectResultDelegate(detectSession_DetectResult);
					detectSession.DetectFinished += new DetectSession.DetectFinishedDelegate(detectSession_DetectFinished);
					detectSession.Start(ownerNode.Storage);
				}
			}
		}

		public void StopDetection()
		{
			InternalStopDetection();
		}

		/// <summary>
		/// The lookup runs under the map lock, but SetDetectData is called after the lock is
		/// released. Results with unknown UrlNames, including ones that arrive after the map was
		/// cleared, are dropped.
		/// </summary>
		protected virtual void detectSession_DetectResult(IEnumerable<DetectSession.DetectInfo> detectInfos)
		{
			IDetectingNode detectingNode;
			foreach (DetectSession.DetectInfo info in detectInfos)
			{
				detectingNode = null;
				lock (detectingNodesMap)
					detectingNodesMap.TryGetValue(info.UrlName, out detectingNode);
				if (detectingNode != null)
					detectingNode.SetDetectData(this, info.Types, info.Thumbnail, info.Size);
			}
		}

		/// <summary>
		/// Listeners are notified before mounting starts, so they run while recorded folders are
		/// still unmounted. The count check and the thread start are separate steps.
		/// </summary>
		protected virtual void detectSession_DetectFinished()
		{
			if(detectFinished != null)
				detectFinished();

			lock (detectedFolders)
			{
				if (detectedFolders.Count == 0)
					return;
			}

			mountFolderThread = new System.Threading.Thread(new System.Threading.ThreadStart(MountFolderThreadRun));
			mountFolderThread.Start();
		}

		protected void InternalStopDetection()
		{
			lock (this)
			{
				lock (detectingNodesMap)
					detectingNodesMap.Clear();
				if (detectSession != null)
				{
					// A new delegate with the same target and method removes the existing
					// subscription, so both handlers are detached before Dispose.
					detectSession.DetectResult -= new DetectSession.DetectResultDelegate(detectSession_DetectResult);
                    detectSession.DetectFinished -= new DetectSession.DetectFinishedDelegate(detectSession_DetectFinished);
					detectSession.Dispose();
					detectSession = null;
				}
			}
		}

		Dictionary<IVirtualFolderMounter, List<string>> detectedFolders = new Dictionary<IVirtualFolderMounter, List<string>>();
		
		/// <summary>
		/// Records plugin ids per mounter without repeats, so a second call with the same pair does
		/// nothing. The entries are consumed and cleared by the next mount thread.
		/// </summary>
		public void AddVirtualFolder(IVirtualFolderMounter storageFolder, string pluginId)
		{
			List<string> pluginIds;
			lock (detectedFolders)
			{
				pluginIds = null;
				if (detectedFolders.TryGetValue(storageFolder, out pluginIds))
				{
					if (pluginIds.Contains(pluginId))
						return;
					pluginIds.Add(pluginId);
				}
				else
				{
					pluginIds = new List<string>();
					pluginIds.Add(pluginId);
					detectedFolders.Add(storageFolder, pluginIds);
				}
			}
		}

		System.Threading.Thread mountFolderThread = null;

		/// <summary>
		/// Holds the detectedFolders lock for the whole pass, so AddVirtualFolder waits until it
		/// ends. Disposed mounters are skipped but still removed by Clear. An exception other than
		/// a thread abort is traced and leaves the remaining entries in place.
		/// </summary>
		void MountFolderThreadRun()
		{
			try
			{
				lock (detectedFolders)
				{
					List<string> mounted;
					foreach (KeyValuePair<IVirtualFolderMounter, List<string>> item in detectedFolders)
					{
						if (!item.Key.IsDisposed)
						{
							mounted = item.Key.CheckVFMPlugins(item.Value);
							// Only a non-null, non-empty list is reported to the model and then
							// handed back to the mounter.
							if (mounted != null && mounted.Count > 0)
							{
								LanneTra.Model.Model.MainModel.OnMountVirtualFolder(item.Key, mounted);
								if (mounted.Count > 0)
									item.Key.AddDetectedVirtualFolder(mounted);
							}
						}
					}

					detectedFolders.Clear();
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex);
			}
		}
	}

	#endregion

}
