// Stand-in for the scroll bars GlacialTreeList exposes: what the ListView shows of its own scroll bars.
using System;

namespace GlacialComponents.Controls.GlacialTreeList
{
    /// <summary>
    /// Whether a scroll bar of the tree is shown, and its position in pixels.
    /// </summary>
    public class GTLScrollBar
    {
        private bool visible;
        private int value;

        public event EventHandler VisibleChanged;

        public bool Visible
        {
            get { return visible; }
        }

        public int Value
        {
            get { return value; }
        }

        internal void Update(bool visible, int value)
        {
            this.value = value;
            if (this.visible == visible)
                return;
            this.visible = visible;
            if (VisibleChanged != null)
                VisibleChanged(this, EventArgs.Empty);
        }
    }
}
