using System.Collections.Generic;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
    /// <summary>
    /// An Internet Explorer cache record also shows its text information.
    /// </summary>
    public class IERecordSelectProcessor : FileStreamSelectProcessor
    {
        public override List<SelectViewer> GetSelectViewers(INode node)
        {
            List<SelectViewer> list = base.GetSelectViewers(node);
            list.Add(SelectViewer.TextInfo);
            return list;
        }
    }
}
