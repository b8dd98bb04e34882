using System.Collections.Generic;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
    /// <summary>
    /// A mail message shows in the mail viewer.
    /// </summary>
    public class EmailMessageSelectProcessor : StorageSelectProcessor
    {
        public override List<SelectViewer> GetSelectViewers(INode node)
        {
            List<SelectViewer> list = base.GetSelectViewers(node);
            list.Add(SelectViewer.Email);
            return list;
        }
    }
}
