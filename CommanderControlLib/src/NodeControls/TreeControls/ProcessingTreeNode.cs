using System.Windows.Forms;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.TreeControls
{
    /// <summary>
    /// The placeholder item shown under a container while its children are read, with the
    /// reading progress after its caption. It follows no node events and has no context menu.
    /// </summary>
    public class ProcessingTreeNode : BaseTreeNode
    {
        private static string strProcessing = Common.ResourceManager.GetHeader("ProcessingTreeNode.Processing");

        public ProcessingTreeNode(INode node)
            : base(node, null)
        {
            ImageIndex = SelectedImageIndex = Common.ImageKeeper.GetIconIndex("processing");
            SetProgress(null);
        }

        /// <summary>
        /// Null or an empty list shows only the caption.
        /// </summary>
        public void SetProgress(string[] progress)
        {
            if (progress == null || progress.Length == 0)
                Text = strProcessing;
            else
                Text = strProcessing + " " + string.Join(", ", progress);
        }

        protected override void Hook()
        {
        }

        protected override void Unhook()
        {
        }

        public override bool OnMouseUp(object sender, MouseEventArgs e)
        {
            return false;
        }
    }
}
