// Stand-in for GlacialComponents' GlacialTreeList control: only what the code calls. A WinForms ListView in
// details view holds one row per shown node and draws each row itself.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace GlacialComponents.Controls.GlacialTreeList
{
    /// <summary>
    /// Tree with columns. The nodes whose parents are all expanded are laid out as ListView rows; each row is drawn
    /// with its indent, expand box, check box (when the first column has CheckBoxes), image and column texts.
    /// A click on the expand box expands or collapses, a click on the check box changes the check state; Left and
    /// Right do the same from the keyboard.
    /// </summary>
    public class GlacialTreeList : ListView
    {
        private const int Indent = 16;
        private readonly GTLTreeNodeCollection nodes;
        private readonly GTLScrollBar verticalScrollbar = new GTLScrollBar();
        private readonly GTLScrollBar horizontalScrollbar = new GTLScrollBar();
        private Color gridColor = SystemColors.Control;
        private ImageList checkBoxImageList;
        /// <summary>
        /// The selected node, also while a collapsed parent hides it.
        /// </summary>
        private GTLTreeNode current;
        private int listChangeCount;
        private bool rebuildPending;
        private bool rebuilding;
        /// <summary>
        /// Where the pointer was at the last mouse-down or move passed on.
        /// </summary>
        private Point mouseLocation;

        public GlacialTreeList()
        {
            nodes = new GTLTreeNodeCollection(null, this);
            View = View.Details;
            OwnerDraw = true;
            MultiSelect = false;
            HeaderStyle = ColumnHeaderStyle.Nonclickable;
            DoubleBuffered = true;
        }

        #region Events
        public event GTLBeforeSelectDelegate BeforeSelect;
        public event GTLEventHandler BeforeExpand;
        public event GTLCheckChangeEventHandler BeforeCheck;
        public new event GTSelectionChangedEventHandler SelectedIndexChanged;
        #endregion

        #region Properties
        public GTLTreeNodeCollection Nodes
        {
            get { return nodes; }
        }

        public SelectedGTLTreeNodeCollection SelectedNodes
        {
            get
            {
                List<GTLTreeNode> selected = new List<GTLTreeNode>();
                foreach (ListViewItem item in SelectedItems)
                    selected.Add((GTLTreeNode)item.Tag);
                return new SelectedGTLTreeNodeCollection(selected);
            }
        }

        /// <summary>
        /// Colour of the lines between columns.
        /// </summary>
        public Color GridColor
        {
            get { return gridColor; }
            set { gridColor = value; Invalidate(); }
        }

        public ImageList ImageList
        {
            get { return SmallImageList; }
            set { SmallImageList = value; }
        }

        /// <summary>
        /// Check box images by CheckState: unchecked, checked, indeterminate.
        /// </summary>
        public ImageList CheckBoxImageList
        {
            get { return checkBoxImageList; }
            set { checkBoxImageList = value; Invalidate(); }
        }

        public bool HeaderVisible
        {
            get { return HeaderStyle != ColumnHeaderStyle.None; }
            set { HeaderStyle = value ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.None; }
        }

        public Rectangle HeaderRect
        {
            get
            {
                if (!HeaderVisible)
                    return Rectangle.Empty;
                int height = IsHandleCreated && TopItem != null ? TopItem.Bounds.Top : Font.Height + 8;
                return new Rectangle(0, 0, ClientSize.Width, height);
            }
        }

        public GTLScrollBar VerticalScrollbar
        {
            get { return verticalScrollbar; }
        }

        public GTLScrollBar HorizontalScrollbar
        {
            get { return horizontalScrollbar; }
        }

        /// <summary>
        /// Kept for the designer; rows are only made for shown nodes in any case.
        /// </summary>
        public bool OptimizeForHighNodeCount { get; set; }

        private bool HasCheckBoxes
        {
            get
            {
                GTLColumn first = Columns.Count > 0 ? Columns[0] as GTLColumn : null;
                return first != null && first.CheckBoxes;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Holds back showing node changes until the matching EndNodeListChange.
        /// </summary>
        public void BeginNodeListChange()
        {
            listChangeCount++;
        }

        public void EndNodeListChange()
        {
            if (listChangeCount > 0 && --listChangeCount == 0 && rebuildPending)
                Rebuild();
        }

        /// <summary>
        /// The node in the row at y, or null.
        /// </summary>
        public GTLTreeNode GetNodeAt(int x, int y)
        {
            int first = TopItem != null ? TopItem.Index : 0;
            for (int i = first; i < Items.Count; i++)
            {
                Rectangle bounds = Items[i].Bounds;
                if (bounds.Top > y)
                    break;
                if (y < bounds.Bottom)
                    return (GTLTreeNode)Items[i].Tag;
            }
            return null;
        }

        /// <summary>
        /// Area of a column in the node's row; for the first column it starts after the indent and expand box.
        /// </summary>
        public Rectangle GetSubItemClientRect(int subItem, GTLTreeNode node)
        {
            if (!node.IsShown || subItem < 0 || subItem >= Columns.Count)
                return Rectangle.Empty;
            Rectangle row = node.item.Bounds;
            int x = row.X;
            for (int i = 0; i < subItem; i++)
                x += Columns[i].Width;
            int left = subItem == 0 ? row.X + node.Level * Indent + Indent : x;
            return new Rectangle(left, row.Y, x + Columns[subItem].Width - left, row.Height);
        }

        /// <summary>
        /// Makes a column as wide as its widest shown text, header included.
        /// </summary>
        public void SnapColumnToMaxWidth(int column)
        {
            if (column < 0 || column >= Columns.Count)
                return;
            int width = TextRenderer.MeasureText(Columns[column].Text ?? "", Font).Width + 8;
            foreach (ListViewItem item in Items)
            {
                GTLTreeNode node = (GTLTreeNode)item.Tag;
                string text = column < node.SubItems.Count ? node.SubItems[column].Text : "";
                int textWidth = TextRenderer.MeasureText(text, node.Font ?? Font).Width + 6;
                if (column == 0)
                    textWidth += TextLeft(node, 0);
                width = Math.Max(width, textWidth);
            }
            Columns[column].Width = width;
        }
        #endregion

        #region Node events
        internal void OnBeforeExpand(GTLTreeNode node)
        {
            if (BeforeExpand != null)
                BeforeExpand(this, new GTLEventArgs(node));
        }

        internal bool AllowCheck(GTLTreeNode node)
        {
            GTLCheckChangeEventArgs args = new GTLCheckChangeEventArgs(node);
            if (BeforeCheck != null)
                BeforeCheck(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// Only one node is selected at a time.
        /// </summary>
        internal void MakeCurrent(GTLTreeNode node)
        {
            if (current != null && current != node)
                current.selected = false;
            current = node;
        }

        internal void NodesChanged()
        {
            if (listChangeCount > 0)
                rebuildPending = true;
            else
                Rebuild();
        }

        internal void InvalidateNode(GTLTreeNode node)
        {
            if (IsHandleCreated)
                Invalidate(node.item.Bounds);
        }
        #endregion

        #region Rows
        /// <summary>
        /// Lays the shown nodes out as rows again, keeping the selection and the first row in view.
        /// </summary>
        private void Rebuild()
        {
            rebuildPending = false;
            int top = IsHandleCreated && TopItem != null ? TopItem.Index : 0;
            List<ListViewItem> rows = new List<ListViewItem>();
            AddRows(nodes, rows);
            rebuilding = true;
            BeginUpdate();
            try
            {
                Items.Clear();
                Items.AddRange(rows.ToArray());
                foreach (ListViewItem item in rows)
                    if (((GTLTreeNode)item.Tag).selected)
                        item.Selected = true;
                if (IsHandleCreated && top > 0 && top < rows.Count)
                    TopItem = rows[top];
            }
            finally
            {
                EndUpdate();
                rebuilding = false;
            }
            UpdateScrollbars();
        }

        private void AddRows(GTLTreeNodeCollection collection, List<ListViewItem> rows)
        {
            foreach (GTLTreeNode node in collection)
            {
                node.item = new ListViewItem(node.Text);
                node.item.Tag = node;
                // The list's own hit test then finds the text where the row draws it, after the expand and check boxes.
                node.item.IndentCount = node.Level + (HasCheckBoxes ? 2 : 1);
                rows.Add(node.item);
                if (node.IsExpanded)
                    AddRows(node.Nodes, rows);
            }
        }

        private void UpdateScrollbars()
        {
            if (!IsHandleCreated)
                return;
            int width = 0;
            foreach (ColumnHeader column in Columns)
                width += column.Width;
            int rowHeight = Items.Count > 0 ? Items[0].Bounds.Height : 0;
            horizontalScrollbar.Update(width > ClientSize.Width, Items.Count > 0 ? -Items[0].Bounds.X : 0);
            // The vertical bar's Value is always 0 in this stub, since only its visibility is
            // worked out here, unlike a real scroll bar, whose Value follows the scroll position.
            verticalScrollbar.Update(Items.Count * rowHeight > ClientSize.Height - HeaderRect.Height, 0);
        }

        private int TextLeft(GTLTreeNode node, int rowX)
        {
            int left = rowX + node.Level * Indent + Indent;
            if (HasCheckBoxes)
                left += Indent;
            if (SmallImageList != null)
                left += SmallImageList.ImageSize.Width + 2;
            return left;
        }
        #endregion

        #region ListView overrides
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            base.OnDrawItem(e);
            GTLTreeNode node = e.Item.Tag as GTLTreeNode;
            if (node == null)
                return;
            Graphics g = e.Graphics;
            Rectangle row = e.Bounds;
            bool selected = e.Item.Selected && (Focused || !HideSelection);
            Font font = node.Font ?? Font;
            using (SolidBrush brush = new SolidBrush(node.BackColor.IsEmpty ? BackColor : node.BackColor))
                g.FillRectangle(brush, row);

            int glyph = row.X + node.Level * Indent;
            int middle = row.Y + row.Height / 2;
            if (node.Nodes.Count > 0)
            {
                Rectangle box = new Rectangle(glyph + 4, middle - 4, 8, 8);
                g.FillRectangle(SystemBrushes.Window, box);
                g.DrawRectangle(SystemPens.ControlDark, box);
                g.DrawLine(SystemPens.ControlText, box.X + 2, middle, box.X + 6, middle);
                if (!node.IsExpanded)
                    g.DrawLine(SystemPens.ControlText, box.X + 4, middle - 2, box.X + 4, middle + 2);
            }
            int x = glyph + Indent;
            if (HasCheckBoxes)
            {
                Rectangle check = new Rectangle(x + 1, middle - 7, 14, 14);
                int state = (int)node.CheckState;
                if (checkBoxImageList != null && state < checkBoxImageList.Images.Count)
                    g.DrawImage(checkBoxImageList.Images[state], check);
                else if (node.CheckState == CheckState.Indeterminate)
                    ControlPaint.DrawMixedCheckBox(g, check, ButtonState.Checked);
                else
                    ControlPaint.DrawCheckBox(g, check, node.Checked ? ButtonState.Checked : ButtonState.Normal);
                x += Indent;
            }
            if (SmallImageList != null)
            {
                int image = selected && node.SelectedImageIndex >= 0 ? node.SelectedImageIndex : node.ImageIndex;
                if (image >= 0 && image < SmallImageList.Images.Count)
                    SmallImageList.Draw(g, x, middle - SmallImageList.ImageSize.Height / 2, image);
                x += SmallImageList.ImageSize.Width + 2;
            }

            int columnX = row.X;
            for (int i = 0; i < Columns.Count; i++)
            {
                int width = Columns[i].Width;
                int left = i == 0 ? x : columnX;
                Rectangle cell = new Rectangle(left, row.Y, Math.Max(0, columnX + width - left), row.Height);
                string text = i < node.SubItems.Count ? node.SubItems[i].Text : "";
                Color color = node.ForeColor.IsEmpty ? ForeColor : node.ForeColor;
                if (selected && (i == 0 || FullRowSelect))
                {
                    Rectangle highlight = i == 0 ? new Rectangle(left, row.Y, Math.Min(cell.Width, TextRenderer.MeasureText(text, font).Width + 4), row.Height) : cell;
                    g.FillRectangle(SystemBrushes.Highlight, highlight);
                    color = SystemColors.HighlightText;
                }
                TextRenderer.DrawText(g, text, font, cell, color,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
                using (Pen pen = new Pen(gridColor))
                    g.DrawLine(pen, columnX + width - 1, row.Y, columnX + width - 1, row.Bottom - 1);
                columnX += width;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Mono's list forgets a click only on its mouse-up, which the loop of a drag started meanwhile takes; a
            // click kept from then names a row that a rebuild may have removed since.
            FieldInfo itemControlField = typeof(ListView).GetField("item_control",
                BindingFlags.Instance | BindingFlags.NonPublic);
            object itemControl = itemControlField == null ? null : itemControlField.GetValue(this);
            MethodInfo resetMouseState = itemControl == null ? null :
                itemControl.GetType().GetMethod("ResetMouseState", BindingFlags.Instance | BindingFlags.NonPublic);
            if (resetMouseState != null)
                resetMouseState.Invoke(itemControl, null);
            mouseLocation = e.Location;
            GTLTreeNode node = e.Button == MouseButtons.Left ? GetNodeAt(e.X, e.Y) : null;
            if (node != null)
            {
                int glyph = node.item.Bounds.X + node.Level * Indent;
                if (e.X >= glyph && e.X < glyph + Indent && node.Nodes.Count > 0)
                {
                    if (node.IsExpanded)
                        node.Collapse();
                    else
                        node.Expand();
                }
                else if (HasCheckBoxes && e.X >= glyph + Indent && e.X < glyph + 2 * Indent)
                    node.Checked = !node.Checked;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Mono also sends moves in which the pointer stays where it is, while a button is held too; only a move to
        /// another place is passed on, so that a click is not taken for a drag.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Location == mouseLocation)
                return;
            mouseLocation = e.Location;
            base.OnMouseMove(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            GTLTreeNode node = FocusedItem == null ? null : FocusedItem.Tag as GTLTreeNode;
            if (node != null)
            {
                if ((e.KeyCode == Keys.Right || e.KeyCode == Keys.Add) && !node.IsExpanded && node.Nodes.Count > 0)
                {
                    node.Expand();
                    e.Handled = true;
                }
                else if ((e.KeyCode == Keys.Left || e.KeyCode == Keys.Subtract) && node.IsExpanded)
                {
                    node.Collapse();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Left && node.ParentNode != null)
                {
                    node.ParentNode.Selected = true;
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Space && HasCheckBoxes)
                {
                    node.Checked = !node.Checked;
                    e.Handled = true;
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// BeforeSelect is raised while the node's Selected is still false.
        /// </summary>
        protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
        {
            GTLTreeNode node = e.Item == null ? null : e.Item.Tag as GTLTreeNode;
            if (!rebuilding && node != null)
            {
                if (e.IsSelected && !node.selected && BeforeSelect != null)
                    BeforeSelect(this, new GTLBeforeSelectEventArgs(node));
                if (e.IsSelected)
                    MakeCurrent(node);
                node.selected = e.IsSelected;
            }
            base.OnItemSelectionChanged(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!rebuilding && SelectedIndexChanged != null)
                SelectedIndexChanged(this, new GTSelectionChangedEventArgs());
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            Invalidate();
            UpdateScrollbars();
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            UpdateScrollbars();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UpdateScrollbars();
        }
        #endregion
    }
}
