/*
 * Gives nodes a mount-point context menu. Only the menu differs: tree nodes and every other GUI
 * part come unchanged from DefaultGuiFactory, which this factory extends.
 */
using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using System.Windows.Forms;
using System.Security.Cryptography;
using LanneTra.Nodes;
using CommanderControlLib.NodeControls.GridControls.IECache;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.GridControls.NEMX.Calendar;
using LanneTra.Nodes.Storage.NEMX;

namespace CommanderControlLib.NodeControls
{
    public class MountPointGuiFactory : DefaultGuiFactory
    {
        public override CommanderControlLib.NodeControls.ContextMenus.IContextMenu CreateContextMenu(LanneTra.NodesLogic.INode node)
        {
            return new ContextMenus.MountPointContextMenu(node);
        }        
    }
}
