using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using LanneTra.NativeWrappers;

namespace LanneTra.NodesLogic
{
	using Nodes.Storage.IECache;
	using Sessions;

	/// <summary>
	/// Runs file-type detection for the cached items under the owner node on a background thread,
	/// and routes results back to every node that shares a URL name.
	/// </summary>
	class IEDetectManager : NodeDetectManager
	{
		private Thread processThread;
		private INodeCollection nodesToDetect = new INodeCollection();
		private Dictionary<string, List<IECacheRecordNode>> nodeMapping = new Dictionary<string, List<IECacheRecordNode>>();
		public IEDetectManager(StorageNode ownerNode)
			: base(ownerNode)
		{

		}
		public override void StartDetection()
		{
			// Without a live connection nothing is started, so no thread exists and no detection
			// finished event is raised.
			if (!ownerNode.Connection.IsAlive)
			{
				return;
			}
			processThread = new Thread(DetectThreadRun);
			processThread.Start();
		}
		private void DetectThreadRun()
		{
			try
			{
				// Holding the manager lock for the whole setup means two overlapping detection
				// runs cannot rebuild the map and the node list at the same time.
				lock (this)
				{
					InternalStopDetection();
					List<StorageWrapper> urlsToDetection = new List<StorageWrapper>();
					lock (nodeMapping)
					{
						// The map is rebuilt from scratch on every run, so results can only reach
						// nodes that had a binary stream when the run started.
						nodeMapping.Clear();
						lock (nodesToDetect)
						{
							nodesToDetect.Clear();
							lock (ownerNode.Nodes)
							{
								foreach (IECacheRecordNode node in ownerNode.Nodes)
								{
									if (node.HasBinaryStream)
									{
										nodesToDetect.Add(node);
										List<IECacheRecordNode> nodeList = null;
										// Several nodes can share one URL name, and one detect
										// result is then applied to each node in the list.
										if (nodeMapping.TryGetValue(node.URLName, out nodeList) && nodeList != null)
										{
											nodeList.Add(node);
										}
										else
										{
											nodeMapping.Add(node.URLName, new List<IECacheRecordNode>(new IECacheRecordNode[] { node }));
										}
									}
								}
							}


							foreach (IECacheRecordNode node in nodesToDetect)
							{
								StorageNode sn = node as StorageNode;
								IDetectingNode dn = node as IDetectingNode;
								// Nodes that are already detected stay in the map but are not sent
								// for detection again.
								if (sn != null && dn != null && !dn.IsDetected)
								{
									try
									{
										StorageWrapper urlStorage = node.Storage;
										urlsToDetection.Add(urlStorage);
									}
									catch (Exception e)
									{
										string message = string.Format("Not unique URLName = \"{0}\" for node {1}", node.URLName, node.ToString());
										Trace.WriteLine(new Exception(message, e), Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
									}
								}
							}
						}

						// The count is taken from the map, not from the URL list, so a session can
						// start even when every node was already detected and the list is empty.
						if (nodeMapping.Count > 0)
						{
							// The session uses the connection of the first queued node, so every
							// node is expected to share one connection.
							detectSession = new DetectSession((nodesToDetect[0] as StorageNode).Connection);
							detectSession.SessionObserver.AsyncMod = false;
							detectSession.DetectResult += new DetectSession.DetectResultDelegate(detectSession_DetectResult);
							detectSession.DetectFinished += new DetectSession.DetectFinishedDelegate(detectSession_DetectFinished);
							detectSession.Start2(urlsToDetection);
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);
			}
		}
		protected override void detectSession_DetectResult(IEnumerable<DetectSession.DetectInfo> detectInfos)
		{
			foreach (DetectSession.DetectInfo info in detectInfos)
			{
				List<IECacheRecordNode> urlItems = null;
				lock (nodeMapping)
				{
					// Only the map lookup is locked; the node updates run outside the lock so the
					// map is not held while nodes change.
					nodeMapping.TryGetValue(info.UrlName, out urlItems);
				}
				if (urlItems != null)
				{
					foreach (IECacheRecordNode node in urlItems)
					{
						node.SetDetectData(this, info.Types, info.Thumbnail, info.Size);
					}
				}
			}
		}

		protected override void detectSession_DetectFinished()
		{
			OnDetectFinished();
		}
	}
}
