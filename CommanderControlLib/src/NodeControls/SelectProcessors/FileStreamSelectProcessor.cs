/*
 * Offers hex, text and file viewers for a file stream node. They are appended in that order after
 * the viewers the storage base processor returns.
 */
using System.Collections.Generic;

using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
    public class FileStreamSelectProcessor : StorageSelectProcessor
    {
        public override List<SelectViewer> GetSelectViewers(INode node)
        {
            List<SelectViewer> viewers = base.GetSelectViewers(node);

            viewers.Add(SelectViewer.Hex);
            viewers.Add(SelectViewer.Text);
            viewers.Add(SelectViewer.File);

            return viewers;
        }
    }
}
