/*
 * A ListView that tolerates an out-of-range item lookup in virtual mode and reports vertical
 * scrolling, by scroll bar or mouse wheel, through ScrollEvent with the current position.
 */
namespace CommanderControlLib.Controls
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class ListViewEx : ListView
    {
        public event ScrollEventHandler ScrollEvent;

        [DllImport("User32.dll")]
        private static extern int GetScrollPos(IntPtr hWnd, int nBar);

        /// <summary>
        /// Holds the last vertical position read in WndProc; it is refreshed only while ScrollEvent
        /// has a subscriber.
        /// </summary>
        public int ScrollValue;

        private const int WM_HSCROLL = 0x114;
        private const int WM_VSCROLL = 0x115;
        private const int WM_MOUSEWHEEL = 0x020A;

        private const int SB_HORZ = 0x0;
        private const int SB_VERT = 0x1;

        protected override void WndProc(ref Message m)
        {
            try
            {
                base.WndProc(ref m);
            }
            catch (System.ArgumentOutOfRangeException e)
            {
                // Only an index error from an item getter in virtual mode is swallowed, so message
                // handling finishes; any other such exception is thrown again.
                if (e.TargetSite.Name == "get_Item" && e.ParamName == "index" && VirtualMode)
                {
                }
                else
                    throw e;
            }

            if (m.Msg == WM_VSCROLL || m.Msg == WM_MOUSEWHEEL)
            {
                if (this.ScrollEvent != null)
                {
                    ScrollValue = GetScrollPos(this.Handle, SB_VERT);
                    // The event type is always ThumbTrack, whatever scroll action or wheel turn
                    // caused the message.
                    ScrollEventArgs e = new ScrollEventArgs(ScrollEventType.ThumbTrack, ScrollValue);
                    ScrollEvent(this, e);
                }
            }
            
            return;
        }
    }
}
