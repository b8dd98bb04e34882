/*
 * Offers an NTFS file stream the same hex, text and file viewers as a plain file stream, plus hex
 * and text views of its file slack. All five are appended after the base processor's viewers.
 */
using System.Collections.Generic;

using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
    public class NTFSFileStreamSelectProcessor : StorageSelectProcessor
    {
        public override List<SelectViewer> GetSelectViewers(INode node)
        {
            List<SelectViewer> viewers = base.GetSelectViewers(node);

            viewers.Add(SelectViewer.Hex);
            viewers.Add(SelectViewer.Text);
            viewers.Add(SelectViewer.File);
            viewers.Add(SelectViewer.HexFileSlack);
            viewers.Add(SelectViewer.TextFileSlack);

            return viewers;
        }
    }
}
