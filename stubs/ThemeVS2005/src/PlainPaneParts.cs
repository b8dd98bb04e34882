// Stand-in for the tab strip and caption of the DockPanelSuite.ThemeVS2005 package: plain text tabs and a plain title
// bar, drawn with the system colours; the dock panel's own base classes do the clicking, dragging and closing.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// The tabs of a pane, side by side, the active one on the window colour.
    /// </summary>
    internal class PlainPaneStrip : DockPaneStripBase
    {
        public PlainPaneStrip(DockPane pane)
            : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override int MeasureHeight()
        {
            return Font.Height + 8;
        }

        /// <summary>
        /// The body is empty, so tabs never scroll in this stub. The VS2005 theme's strip scrolls
        /// its document tabs to bring the given content's tab into view.
        /// </summary>
        protected override void EnsureTabVisible(IDockContent content)
        {
        }

        protected override int HitTest(Point point)
        {
            for (int i = 0; i < Tabs.Count; i++)
            {
                if (GetTabBounds(Tabs[i]).Contains(point))
                    return i;
            }
            return -1;
        }

        public override GraphicsPath GetOutline(int index)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(RectangleToScreen(GetTabBounds(Tabs[index])));
            return path;
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            int x = 0;
            foreach (Tab each in Tabs)
            {
                int width = TextRenderer.MeasureText(each.Content.DockHandler.TabText, Font).Width + 12;
                if (each == tab)
                    return new Rectangle(x, 0, width, Height);
                x += width;
            }
            return Rectangle.Empty;
        }

        protected override void OnRefreshChanges()
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Control);
            foreach (Tab tab in Tabs)
            {
                Rectangle bounds = GetTabBounds(tab);
                e.Graphics.FillRectangle(tab.Content == DockPane.ActiveContent ? SystemBrushes.Window : SystemBrushes.Control, bounds);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                TextRenderer.DrawText(e.Graphics, tab.Content.DockHandler.TabText, Font, bounds, SystemColors.ControlText);
            }
        }
    }

    /// <summary>
    /// The title bar of a tool pane: its caption on the active-caption colour while the pane is active.
    /// </summary>
    internal class PlainPaneCaption : DockPaneCaptionBase
    {
        public PlainPaneCaption(DockPane pane)
            : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override int MeasureHeight()
        {
            return Font.Height + 6;
        }

        protected override void OnRefreshChanges()
        {
            Invalidate();
        }

        /// <summary>
        /// Only the caption text is drawn here. The VS2005 theme's caption also draws its close,
        /// auto-hide and options buttons.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            bool active = DockPane.IsActivated;
            e.Graphics.Clear(active ? SystemColors.ActiveCaption : SystemColors.InactiveCaption);
            TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, ClientRectangle,
                active ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }

    internal class PlainPaneStripFactory : DockPanelExtender.IDockPaneStripFactory
    {
        public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
        {
            return new PlainPaneStrip(pane);
        }
    }

    internal class PlainPaneCaptionFactory : DockPanelExtender.IDockPaneCaptionFactory
    {
        public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane)
        {
            return new PlainPaneCaption(pane);
        }
    }
}
