/*
 * Overrides two choices of DefaultGuiFactory: the view is always a new GridView of the node, and
 * its columns come from a new WetstoneResultColumnGenerator. Everything else is inherited.
 */
using LanneTra.NodesLogic;
using CommanderControlLib.Views;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.GridControls.Types;

namespace CommanderControlLib.NodeControls
{
    /// <summary>
    /// Wetstone results open as a grid of their records.
    /// </summary>
    public class WetstoneViewGuiFactory : DefaultGuiFactory
    {
        public override BaseView CreateView(INode node)
        {
            return new GridView(node);
        }

        public override IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
        {
            return new WetstoneResultColumnGenerator(node);
        }
    }
}
