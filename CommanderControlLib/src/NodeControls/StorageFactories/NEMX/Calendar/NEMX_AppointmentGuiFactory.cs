/*
 * Builds GUI pieces for calendar appointment nodes by reusing the message factory with two
 * changes. An appointment is given no tree node, and its grid columns come from the appointment
 * column generator instead of the folder one. List node, select processor and context menu are
 * still inherited from NEMX_MessageGuiFactory.
 */
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;

using Common;

using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.GridControls.NEMX;
using CommanderControlLib.NodeControls.GridControls.NEMX.Calendar;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.ContextMenus.Storage.NEMX;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX.Calendar
{
    class NEMX_AppointmentGuiFactory : NEMX_MessageGuiFactory
    {
        public override BaseTreeNode CreateTreeNode(INode node)
        {
            return null;
        }
        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new NEMX_AppointmentGridColumnsGenerator(node);
        }
    }
}
