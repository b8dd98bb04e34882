/*
 * A panel that paints its own background as a top-to-bottom gradient built from BackColor and
 * draws Text over it. Double buffering and redraw on resize keep the gradient whole as the panel
 * changes size.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CommanderControlLib.Controls.Custom
{
    /// <summary>
    /// Header panel with a gradient background and its Text drawn at the left.
    /// </summary>
    public class GradientPanel : Panel
    {
        public GradientPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>
        /// Panel hides Text in the designer, so these attributes show it there. The setter
        /// invalidates because the text is drawn only in OnPaint.
        /// </summary>
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                Invalidate();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // LinearGradientBrush throws for an empty rectangle, so a collapsed panel paints
            // nothing.
            if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
                return;
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle,
                ControlPaint.LightLight(BackColor), ControlPaint.Dark(BackColor, 0.05f), LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Leaves a 4-pixel left margin, centres the text vertically and ends it with an
            // ellipsis when it is too wide.
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(4, 0, ClientSize.Width - 4, ClientSize.Height),
                ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }
}
