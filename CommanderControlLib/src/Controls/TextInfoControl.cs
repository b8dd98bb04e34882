using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Dockable pane showing the text information of the selected node, read only.
    /// </summary>
    public class TextInfoControl : DockContent
    {
        private TextBox textBox;

        public TextInfoControl()
        {
            textBox = new TextBox();
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.WordWrap = false;
            textBox.Dock = DockStyle.Fill;
            Controls.Add(textBox);

            TabText = Common.ResourceManager.GetHeaderExt("TextInfo.Title");
            Icon = Common.ImageKeeper.GetIcon("text_info");
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Replaces the shown text; null empties the pane.
        /// </summary>
        public void SetText(string text)
        {
            textBox.Text = text ?? String.Empty;
        }
    }
}
