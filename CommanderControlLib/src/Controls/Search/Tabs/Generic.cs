using System.ComponentModel;
using System.Windows.Forms;

namespace CommanderControlLib.Controls.Search.Tabs
{
    /// <summary>
    /// Helpers shared by the search tabs
    /// </summary>
    public static class Generic
    {
        /// <summary>
        /// Puts the new controls where the designer placeholder stands (same parent, cell, bounds,
        /// anchor and dock) and removes the placeholder. All of them share that place; the caller
        /// decides which one is visible.
        /// </summary>
        public static void ReplaceControl(Control placeHolder, params Control[] controls)
        {
            Control parent = placeHolder.Parent;
            TableLayoutPanel table = parent as TableLayoutPanel;
            TableLayoutPanelCellPosition cell = table != null ? table.GetCellPosition(placeHolder) : new TableLayoutPanelCellPosition();

            parent.SuspendLayout();
            foreach (Control control in controls)
            {
                control.Bounds = placeHolder.Bounds;
                control.Anchor = placeHolder.Anchor;
                control.Dock = placeHolder.Dock;
                control.Margin = placeHolder.Margin;
                control.TabIndex = placeHolder.TabIndex;

                if (table != null)
                    table.Controls.Add(control, cell.Column, cell.Row);
                else
                    parent.Controls.Add(control);
            }
            parent.Controls.Remove(placeHolder);
            placeHolder.Dispose();
            parent.ResumeLayout();
        }

        /// <summary>
        /// The value of the property the control's type marks as its default one (Text for a text
        /// box, Checked for a check box), or null when it has none.
        /// </summary>
        public static object GetValOfDefaultProperty(Control control)
        {
            PropertyDescriptor property = TypeDescriptor.GetDefaultProperty(control);
            return property != null ? property.GetValue(control) : null;
        }

        /// <summary>
        /// Brings the tab page holding the control to the front, shows the warning message with the
        /// given resource key and puts the focus on the control to correct.
        /// </summary>
        public static void BringTabToFrontAndWarning(Control tab, string messageKey, Control focusControl)
        {
            Control child = tab;
            for (Control parent = tab.Parent; parent != null; child = parent, parent = parent.Parent)
            {
                TabControl tabControl = parent as TabControl;
                if (tabControl != null)
                {
                    tabControl.SelectedTab = (TabPage)child;
                    break;
                }
            }

            MessageBox.Show(tab.FindForm(), Common.ResourceManager.GetMessage(messageKey),
                Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

            if (focusControl != null)
                focusControl.Focus();
        }
    }
}
