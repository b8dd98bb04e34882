/*
 * Detection manager variant that works on a caller-supplied node collection instead of the owner
 * node's children. For each undetected decorated node, it maps the wrapped storage node's URLName
 * to the detecting node and collects that storage. It then starts one session over the whole list.
 * When detection ends, each AdvancedSaAvailableNode in the collection refills its properties
 * before the base handling raises DetectFinished and mounts any recorded virtual folders.
 */
using System;
using System.Collections.Generic;
using LanneTra.Sessions;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Smart_Analyser;

namespace LanneTra.NodesLogic
{
    #region AdvancedSaDetectManager

	/// <summary>
	/// Класс определяющий детектируемые узлы известными объектами именно в Advanced_SA,
	/// в отличии от предыдущего StorageNode заполняет переданные объекты nodesToDetect
	/// </summary>
    internal class AdvancedSaDetectManager : NodeDetectManager
	{

        /// <summary>
        /// Held by reference, so its current contents are read at each StartDetection and at
        /// detection end, not at construction.
        /// </summary>
        INodeCollection nodesToDetect = null;

        public AdvancedSaDetectManager(StorageNode storageNode, INodeCollection nodesToDetect)
            : base(storageNode)
        {
            this.nodesToDetect = nodesToDetect;
        }

        protected override void detectSession_DetectFinished()
        {
            // Covers every AdvancedSaAvailableNode in the collection, including ones that were
            // already detected and were not part of this session.
            foreach (INode node in nodesToDetect)
	        {
                if (node is AdvancedSaAvailableNode)
	            {
                    AdvancedSaAvailableNode availableNode = node as AdvancedSaAvailableNode;
                    availableNode.RefillProperies();
	            }
	        }
            base.detectSession_DetectFinished();
        }

        public override void StartDetection()
        {
            // With a dead connection this returns without stopping an earlier session.
            if (!ownerNode.Connection.IsAlive)
                return;
            lock (this)
            {
                InternalStopDetection();
                List<StorageWrapper> storages = new List<StorageWrapper>();
                lock (detectingNodesMap)
                {
                    detectingNodesMap.Clear();
                    foreach (INode node in nodesToDetect)
                    {
                        IDecoratedNode decorNode = node as IDecoratedNode;
                        IDetectingNode detectingNode = node as IDetectingNode;
                        // The key is the wrapped storage node's URLName, so a detect result must
                        // carry that name to be matched.
                        if (decorNode != null && detectingNode != null && !detectingNode.IsDetected)
                        {
                            try
                            {
                                // Add throws on a duplicate key before storages.Add runs, so the
                                // duplicate's storage is not queued. The first node with that URL
                                // keeps the entry.
                                detectingNodesMap.Add(decorNode.StorageNode.URLName, detectingNode);
                                storages.Add(decorNode.StorageNode.Storage);
                                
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
                    // Start2 takes the collected storage list, whereas the base class calls Start
                    // with the owner's single storage.
                    detectSession.Start2(storages);
                }
            }
        }
    }
    #endregion
}
