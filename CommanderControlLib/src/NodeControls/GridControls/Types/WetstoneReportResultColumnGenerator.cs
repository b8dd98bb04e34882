/*
 * Index result grid whose finished navigations show Wetstone properties for the selected row and
 * the opened node when that row holds a WetstoneResultNode; any other row gets the base behavior.
 */
using LanneTra.NodesLogic;
using LanneTra.Nodes.Types;

namespace CommanderControlLib.NodeControls.GridControls.Types
{
    public class WetstoneReportResultColumnGenerator : IndexResultGridColumnGenerator
    {
        public WetstoneReportResultColumnGenerator(INode node)
            :
            base(node)
        {

        }

        protected override void OnNavigationSuccess(INode node)
        {
            // No null or disposed check comes first, so the node goes to OnShowWetStoneProperties
            // as received. The base call happens after the lock is released, and the base takes
            // that lock again itself.
            lock (this.navigatingGridItem)
            {
                if (this.navigatingGridItem.Value != null
                    && this.navigatingGridItem.Value.Node is WetstoneResultNode)
                {
                    Common.ExplorerManager.OnShowWetStoneProperties(this.navigatingGridItem.Value.Node, node);
                    return;
                }
            }
            base.OnNavigationSuccess(node);
        }
    }
}
