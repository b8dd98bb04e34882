/*
 * Offers the base storage select viewers for a node, with the text info viewer appended last.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
    public class TextInfoSelectProcessor : StorageSelectProcessor
    {
        public override List<SelectViewer> GetSelectViewers(INode node)
        {
            List<SelectViewer> list = base.GetSelectViewers(node);
            list.Add(SelectViewer.TextInfo);
            return list;
        }
    }
}
