/*
 * Context menu for NEMX database nodes; it adds nothing beyond the container menu, and
 * menuItemGenerateReport is never assigned here.
 */
using System.Windows.Forms;

using UtilsLib.Generic;
using UtilsLib;
using LanneTra.NodesLogic;
using CommanderControlLib.Forms;


namespace CommanderControlLib.NodeControls.ContextMenus.Storage.NEMX
{
    public class NEMX_DatabaseContextMenu : NEMX_ContainerContextMenu
    {
        protected ToolStripMenuItem menuItemGenerateReport;

        public NEMX_DatabaseContextMenu(INode node)
          :base(node)
        {

        }

    }
}
