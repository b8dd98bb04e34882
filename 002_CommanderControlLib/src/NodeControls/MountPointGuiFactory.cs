using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.TreeControls;
using System.Windows.Forms;
using System.Security.Cryptography;
using LanneTra.Nodes.ModuleBaseNodes;
using LanneTra.Nodes;
using CommanderControlLib.NodeControls.GridControls.Generic;
using LanneTra.Nodes.Email.Parsers.Utils;
using LanneTra.Nodes.CACHEAPI;
using CommanderControlLib.NodeControls.GridControls.IECache;
using CommanderControlLib.NodeControls.ContextMenus.CACHEAPI;
using LanneTra.NodesLogic.DisplayableProperties.DisplayableProperty;
using CommanderControlLib.NodeControls.GridControls;
using LanneTra.Nodes.Email;
using LanneTra.Nodes.Email.GridProperties;
using CommanderControlLib.Comparison;
using CommanderControlLib.NodeControls.LinksTreeControls;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.GridControls.NEMX.Calendar;
using LanneTra.Nodes.Email.Parsers.Thunderbird;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Storage.NEMX.GridItems;
using CommanderControlLib.NodeControls.GridControls.NEMX.Calendar.Appointments;
using LanneTra.Nodes.Storage.NEMX.GridItems.Calendar;
using CommanderControlLib.NodeControls.GridControls.NEMX.Calendar.Contacts;
using LanneTra.Nodes.Storage.NEMX.GridItems.Calendar.Contacts;
using CommanderControlLib.Utils.DynamicTreeViewer;
using LanneTra.Nodes.Cache.Js.Common;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// Node view factory for mount points; it inherits every default view from DefaultGuiFactory
    /// and swaps in only the context menu, so tree nodes and grids for mount points look like any
    /// other node.
    /// </summary>
    public class MountPointGuiFactory : DefaultGuiFactory
    {
        /// <summary>
        /// Returns a fresh MountPointContextMenu on each call, so no menu state is shared between
        /// nodes.
        /// </summary>
        public override CommanderControlLib.NodeControls.ContextMenus.IContextMenu CreateContextMenu(LanneTra.NodesLogic.INode node)
        {
            return new ContextMenus.MountPointContextMenu(node);
        }        
    }
}
