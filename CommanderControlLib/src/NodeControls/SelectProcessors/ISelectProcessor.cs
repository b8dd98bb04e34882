using System.Collections.Generic;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
    /// <summary>
    /// Decides which viewers show a selected node.
    /// </summary>
    public interface ISelectProcessor
    {
        List<SelectViewer> GetSelectViewers(INode node);
    }
}
