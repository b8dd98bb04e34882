using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.GridControls.NEMX.Calendar;
using CommanderControlLib.NodeControls.StorageFactories.NEMX;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX.Calendar
{
    /// <summary>
    /// A calendar folder: its appointments are listed in the calendar columns.
    /// </summary>
    public class NEMX_CalendarGuiFactory : NEMX_FolderGuiFactory
    {
        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new NEMX_AppointmentGridColumnsGenerator(node);
        }
    }
}
