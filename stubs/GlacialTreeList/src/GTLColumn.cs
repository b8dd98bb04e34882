// Stand-in for GlacialTreeList's column (GTLColumn): a ListView column header with the tree's own settings.
using System.Windows.Forms;
using GlacialComponents.Controls.GTLCommon;

namespace GlacialComponents.Controls.GlacialTreeList
{
    /// <summary>
    /// Column of the tree. CheckBoxes on the first column draws a check box before each node.
    /// </summary>
    public class GTLColumn : ColumnHeader
    {
        private bool checkBoxes;

        public SortTypes SortType { get; set; }

        public GTLCheckBoxTypes CheckBoxStyle { get; set; }

        public bool CheckBoxes
        {
            get { return checkBoxes; }
            set
            {
                checkBoxes = value;
                if (ListView != null)
                    ListView.Invalidate();
            }
        }
    }

    /// <summary>
    /// How check boxes are drawn: both show the node's CheckState, from the tree's CheckBoxImageList when it has one.
    /// </summary>
    public enum GTLCheckBoxTypes
    {
        CheckboxStateImages,
        ThreeStateCheckBoxes
    }
}
