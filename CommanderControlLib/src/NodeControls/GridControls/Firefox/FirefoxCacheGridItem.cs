/*
 * Grid row for a Firefox cache record that paints its text cells a pale red background when the
 * record is flagged missing. The node is cast once in the constructor, so a node of any other type
 * throws there rather than at paint time.
 */
using LanneTra.NodesLogic;
using CommanderControlLib.NodeControls.GridControls;
using LanneTra.Nodes.Storage.Firefox;
using Elegant.Grid;


namespace CommanderControlLib.NodeControls.GridControls.Firefox
{
    public class FirefoxCacheGridItem : PropertiesGridItem
    {
        private FirefoxCacheRecordNode recordNode;


        public FirefoxCacheGridItem(INode node, IGridColumnsGenerator columnsGenerator)
            : base(node, columnsGenerator,false)
        {
            recordNode = (FirefoxCacheRecordNode)node;
        }
        
        public override void OnModifyCellStyle(object sender, ModifyCellStyleEventArgs e)
        {
            // The base style is applied first, so the missing colour set below overrides its
            // background.
            base.OnModifyCellStyle(sender, e);

            if (node!= null )
            {
                if (recordNode.IsMissing)
                {
                    TextCellStyle cellStyle = e.Style as TextCellStyle;
                    if (cellStyle != null)
                    {
                        cellStyle.BackgroundColor = missingColor;
                    }                 
                }

            }
        }


        private static System.Drawing.Color missingColor = 
            System.Drawing.Color.FromArgb(255, 240, 240);
    }
}
