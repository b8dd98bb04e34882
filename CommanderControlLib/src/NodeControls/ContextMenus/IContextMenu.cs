using System.Windows.Forms;

namespace CommanderControlLib.NodeControls.ContextMenus
{
    /// <summary>
    /// The context menu of a node. MultiSelectItems are the items offered when several nodes are
    /// selected; MultiSelectProvider gives those items the selected nodes.
    /// </summary>
    public interface IContextMenu
    {
        ContextMenuStrip ContextMenu { get; }

        ToolStripItem[] MultiSelectItems { get; }

        IMultiSelectProvider MultiSelectProvider { set; }
    }
}
