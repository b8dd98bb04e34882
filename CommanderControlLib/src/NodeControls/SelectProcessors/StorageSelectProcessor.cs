using System.Collections.Generic;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
    /// <summary>
    /// Every selected node shows its properties and streams; subclasses add their viewers to the
    /// list.
    /// </summary>
    public class StorageSelectProcessor : ISelectProcessor
    {
        public virtual List<SelectViewer> GetSelectViewers(INode node)
        {
            List<SelectViewer> viewers = new List<SelectViewer>();
            viewers.Add(SelectViewer.Properties);
            viewers.Add(SelectViewer.Streams);
            return viewers;
        }
    }
}
