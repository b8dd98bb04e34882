/*
 * A dockable panel that implements IDockViewer and holds an unbound grid with name and description
 * columns. It declares a node-viewing entry point, a thread routine that takes an object, and a
 * delegate type whose signature matches the grid-update method's list of result infos.
 */
using System.Collections.Generic;
using WeifenLuo.WinFormsUI.Docking;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Nodes.Types;

namespace CommanderControlLib.Controls
{
    public partial class WetstonePropertiesControl : DockContent, IDockViewer
    {
        private Elegant.Grid.UnboundGridControl unboundGridControl = new Elegant.Grid.UnboundGridControl();
        private Elegant.Grid.Column columnName = new Elegant.Grid.Column();
        private Elegant.Grid.Column columnDescription = new Elegant.Grid.Column();

        public WetstonePropertiesControl()
        {
        }

        public void ViewNode(WetstoneResultNode resultNode)
        {
        }

        private void QueryThreadRun(object obj)
        {
        }

        private delegate void UpdateGridDelegate(List<WetstoneResultInfo> resultInfos);
        private void Inv_UpdateGrid(List<WetstoneResultInfo> resultInfos)
        {
        }
    }
}
