/*
 * Chooses the viewers offered for a Firefox cache record. A missing record gets only the stream
 * viewer, any other record gets the base file-stream viewers, and in both cases a text-info viewer
 * is appended.
 */
using System.Collections.Generic;
using LanneTra.Nodes.Storage.Firefox;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
	public class FirefoxCacheRecordSelectProcessor : FileStreamSelectProcessor
	{
        #region StorageSelectProcessor override
        public override List<SelectViewer> GetSelectViewers(INode node)
        {
            // The cast throws if the node is not a FirefoxCacheRecordNode.
            FirefoxCacheRecordNode cacheNode = (FirefoxCacheRecordNode)node;
            List<SelectViewer> list = null;
            if (cacheNode.IsMissing)
            {
                list = new List<SelectViewer>();
                list.Add(SelectViewer.Streams);
            }
            else
            {
                list = base.GetSelectViewers(node);
            }
            list.Add(SelectViewer.TextInfo);
            return list;
        }
        #endregion
	}
}
