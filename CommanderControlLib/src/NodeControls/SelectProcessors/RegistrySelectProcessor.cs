using System.Collections.Generic;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.SelectProcessors
{
    /// <summary>
    /// A registry key also shows in the registry security viewer.
    /// </summary>
    public class RegistrySelectProcessor : StorageSelectProcessor
    {
        public override List<SelectViewer> GetSelectViewers(INode node)
        {
            List<SelectViewer> list = base.GetSelectViewers(node);
            list.Add(SelectViewer.Registry);
            return list;
        }
    }
}
