/*
 * Draws a stream as rows of sixteen bytes, with an offset column, a hex column and a character
 * column, and lets the mouse select a byte range that the context menu copies. Each paint reads
 * only the rows in view, starting at the row given by the scroll bar value. The scroll range is
 * recomputed when the stream, size or font changes. The selection is two byte positions: the mouse
 * handlers and SelectText write them, and painting, copying and GetSelectedBytes read them, with
 * -1 meaning no selection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TarpanNET.Controls
{
    /// <summary>
    /// Shows the bytes of the Reader stream sixteen to a row: the position, the bytes in hex and
    /// the bytes as characters. Dragging the mouse selects bytes; the context menu copies the
    /// selection as text or as hex.
    /// </summary>
    public class StreamHexView : UserControl
    {
        private const int BytesPerRow = 16;

        /// <summary>
        /// The Reader setter puts an EmptyReader in place of null, so members use Length, Seek and
        /// Read without a null check.
        /// </summary>
        private Stream reader = new Tarpan.Common.EmptyReader();
        private VScrollBar scrollBar = new VScrollBar();
        private Color positionBackColor = SystemColors.Control;
        private Color positionCharColor = SystemColors.ControlText;
        private Color charColor = SystemColors.WindowText;
        /// <summary>
        /// True from a left press on a byte until the next button release; mouse moves extend the
        /// selection only while it is true.
        /// </summary>
        private bool selecting;

        /// <summary>
        /// Both are -1 when nothing is selected. While dragging, firstSelectedByte is the anchor
        /// and may exceed lastSelectedByte until OnMouseUp orders them.
        /// </summary>
        protected long firstSelectedByte = -1;
        protected long lastSelectedByte = -1;
        protected ContextMenu contextMenu;

        public event EventHandler SelectionChanged;

        public StreamHexView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            Font = new Font(FontFamily.GenericMonospace, 9f);
            BackColor = SystemColors.Window;
            scrollBar.Dock = DockStyle.Right;
            // The scroll bar value is the first row shown, so any scroll needs only a repaint.
            scrollBar.Scroll += delegate { Invalidate(); };
            Controls.Add(scrollBar);
            InitContextMenu();
        }

        #region Properties
        /// <summary>
        /// The stream shown; null shows nothing.
        /// </summary>
        public Stream Reader
        {
            get { return reader; }
            set
            {
                reader = value ?? new Tarpan.Common.EmptyReader();
                // The old selection and scroll position belong to the previous stream, so both are
                // reset before the range is recomputed.
                firstSelectedByte = lastSelectedByte = -1;
                scrollBar.Value = 0;
                UpdateScrollBar();
                Invalidate();
            }
        }

        public long Length
        {
            get { return reader.Length; }
        }

        public long FirstSelectedByte
        {
            get { return firstSelectedByte; }
        }

        public long LastSelectedByte
        {
            get { return lastSelectedByte; }
        }

        public Color PositionBackColor
        {
            get { return positionBackColor; }
            set { positionBackColor = value; Invalidate(); }
        }

        public Color PositionCharColor
        {
            get { return positionCharColor; }
            set { positionCharColor = value; Invalidate(); }
        }

        public Color CharColor
        {
            get { return charColor; }
            set { charColor = value; Invalidate(); }
        }
        #endregion

        #region Selection
        /// <summary>
        /// Selects the bytes from first to last, both included, and scrolls to the first.
        /// </summary>
        public void SelectText(long firstSelectedByte, long lastSelectedByte)
        {
            this.firstSelectedByte = firstSelectedByte;
            this.lastSelectedByte = lastSelectedByte;
            // Scrolls only when the lower end's row is outside the rows in view; e.g. byte 40 lies
            // in row 40 / 16 = 2. No SelectionChanged is raised here.
            long row = Math.Max(0, Math.Min(firstSelectedByte, lastSelectedByte)) / BytesPerRow;
            if (row < scrollBar.Value || row >= scrollBar.Value + VisibleRows)
                scrollBar.Value = (int)Math.Min(row, Math.Max(0, scrollBar.Maximum));
            Invalidate();
        }

        protected virtual void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The selected bytes, lowest first; empty without a selection.
        /// </summary>
        protected byte[] GetSelectedBytes()
        {
            if (firstSelectedByte < 0 || lastSelectedByte < 0)
                return new byte[0];
            long first = Math.Min(firstSelectedByte, lastSelectedByte);
            // The upper end is clamped to the last byte, so a range past the end of the stream is
            // cut short.
            long last = Math.Min(Math.Max(firstSelectedByte, lastSelectedByte), Length - 1);
            if (last < first)
                return new byte[0];
            // The count is capped at int.MaxValue because ReadBytes takes an int.
            return ReadBytes(first, (int)Math.Min(last - first + 1, int.MaxValue));
        }
        #endregion

        #region Context menu
        /// <summary>
        /// Item 0 copies the selection as text, item 1 as hex.
        /// </summary>
        protected virtual void InitContextMenu()
        {
            contextMenu = new ContextMenu(new MenuItem[]
            {
                new MenuItem("Copy text", new EventHandler(CopyText)),
                new MenuItem("Copy hex", new EventHandler(CopyHex))
            });
        }

        /// <summary>
        /// Appended items follow the two copy items, so their indexes start at 2.
        /// </summary>
        protected void AddContexMenuItems(MenuItem[] items)
        {
            contextMenu.MenuItems.AddRange(items);
        }

        protected virtual void ShowContextMenu(MouseEventArgs e)
        {
            contextMenu.Show(this, e.Location);
        }

        private void CopyText(object sender, EventArgs e)
        {
            CopyToClipboard(CharsOf(GetSelectedBytes()));
        }

        private void CopyHex(object sender, EventArgs e)
        {
            byte[] bytes = GetSelectedBytes();
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
                sb.Append(b.ToString("X2")).Append(' ');
            CopyToClipboard(sb.ToString().TrimEnd());
        }

        private void CopyToClipboard(string text)
        {
            try
            {
                // An empty selection leaves the clipboard unchanged; clipboard errors go to
                // OnExceptionRaise rather than the menu handler's caller.
                if (text.Length > 0)
                    Clipboard.SetText(text);
            }
            catch (Exception ex)
            {
                OnExceptionRaise(ex);
            }
        }

        /// <summary>
        /// Errors of reading and drawing end here; the view itself does not show them.
        /// </summary>
        protected virtual void OnExceptionRaise(Exception ex)
        {
        }
        #endregion

        #region Layout and drawing
        private int RowHeight
        {
            get { return Font.Height; }
        }

        private int CharWidth
        {
            // The average width of ten digits, measured without padding; the layout treats every
            // character as this wide, as in a monospace font.
            get { return TextRenderer.MeasureText("0000000000", Font, Size.Empty, TextFormatFlags.NoPadding).Width / 10; }
        }

        private int VisibleRows
        {
            get { return Math.Max(1, ClientSize.Height / Math.Max(1, RowHeight)); }
        }

        /// <summary>
        /// The offset column is ten characters wide: eight hex digits plus a gap. Each byte takes
        /// three characters in the hex column, and one more separates it from the character column;
        /// e.g. with 7-pixel characters, HexLeft is 70 and CharsLeft is 70 + 7 * 49 = 413.
        /// </summary>
        private int HexLeft { get { return CharWidth * 10; } }
        private int CharsLeft { get { return HexLeft + CharWidth * (BytesPerRow * 3 + 1); } }

        private void UpdateScrollBar()
        {
            // Rounds up to whole rows, e.g. 33 bytes make 3 rows and Maximum 2; an empty stream
            // gives Maximum 0.
            long rows = (Length + BytesPerRow - 1) / BytesPerRow;
            scrollBar.Minimum = 0;
            scrollBar.LargeChange = VisibleRows;
            // The cap keeps Maximum plus VisibleRows within int range.
            scrollBar.Maximum = (int)Math.Min(int.MaxValue - VisibleRows, Math.Max(0, rows - 1));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBar();
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateScrollBar();
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Each wheel event moves three rows in the direction of Delta's sign, whatever its
            // size; a positive Delta scrolls up.
            int value = scrollBar.Value - Math.Sign(e.Delta) * 3;
            // Clamps to Maximum - LargeChange + 1, the highest value a WinForms scroll bar reaches
            // by user scrolling.
            scrollBar.Value = Math.Max(0, Math.Min(value, Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange + 1)));
            Invalidate();
            base.OnMouseWheel(e);
        }

        private byte[] ReadBytes(long position, int count)
        {
            // The count is cut to the bytes left after position; at or past the end, an empty
            // array comes back without seeking.
            byte[] buffer = new byte[Math.Max(0, (int)Math.Min(count, Length - position))];
            if (buffer.Length == 0)
                return buffer;
            reader.Seek(position, SeekOrigin.Begin);
            int read = 0;
            // Stream.Read may return fewer bytes than asked, so reading repeats until the buffer
            // is full or Read returns 0, and the buffer is then shrunk to what was read.
            while (read < buffer.Length)
            {
                int n = reader.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                    break;
                read += n;
            }
            if (read < buffer.Length)
                Array.Resize(ref buffer, read);
            return buffer;
        }

        private static string CharsOf(byte[] bytes)
        {
            char[] chars = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
                chars[i] = bytes[i] >= 32 && bytes[i] < 127 ? (char)bytes[i] : '.';
            return new string(chars);
        }

        private bool IsSelected(long position)
        {
            return firstSelectedByte >= 0 && lastSelectedByte >= 0 &&
                position >= Math.Min(firstSelectedByte, lastSelectedByte) &&
                position <= Math.Max(firstSelectedByte, lastSelectedByte);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                g.Clear(BackColor);
                int charWidth = CharWidth;
                using (Brush positionBack = new SolidBrush(positionBackColor))
                    g.FillRectangle(positionBack, 0, 0, HexLeft - charWidth, ClientSize.Height);
                long firstRow = scrollBar.Value;
                // One extra row is read so a partly visible bottom row is drawn too; near the end
                // fewer bytes come back, and the loops stop at data.Length.
                byte[] data = ReadBytes(firstRow * BytesPerRow, (VisibleRows + 1) * BytesPerRow);
                for (int row = 0; row * BytesPerRow < data.Length; row++)
                {
                    int y = row * RowHeight;
                    long position = (firstRow + row) * BytesPerRow;
                    TextRenderer.DrawText(g, position.ToString("X8"), Font, new Point(0, y), positionCharColor, TextFormatFlags.NoPadding);
                    for (int i = 0; i < BytesPerRow && row * BytesPerRow + i < data.Length; i++)
                    {
                        byte b = data[row * BytesPerRow + i];
                        Point hex = new Point(HexLeft + i * 3 * charWidth, y);
                        Point chr = new Point(CharsLeft + i * charWidth, y);
                        if (IsSelected(position + i))
                        {
                            // The highlight covers the two hex digits but not the space after
                            // them, so selected pairs show as separate blocks.
                            g.FillRectangle(SystemBrushes.Highlight, hex.X, y, charWidth * 2, RowHeight);
                            g.FillRectangle(SystemBrushes.Highlight, chr.X, y, charWidth, RowHeight);
                        }
                        Color color = IsSelected(position + i) ? SystemColors.HighlightText : charColor;
                        TextRenderer.DrawText(g, b.ToString("X2"), Font, hex, color, TextFormatFlags.NoPadding);
                        TextRenderer.DrawText(g, CharsOf(new byte[] { b }), Font, chr, color, TextFormatFlags.NoPadding);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are wrapped and handed to OnExceptionRaise, so a failing read does not
                // propagate out of OnPaint.
                OnExceptionRaise(new DrawTextViewException(ex.Message, ex));
            }
        }
        #endregion

        #region Mouse
        /// <summary>
        /// The byte under the point, in the hex or the character columns; -1 elsewhere.
        /// </summary>
        private long ByteAt(Point point)
        {
            int charWidth = CharWidth;
            int column;
            // The hex region ends where the gap before the character column starts. A point in the
            // space after a pair counts as that pair's byte; e.g. with 7-pixel characters, x = 100
            // gives column (100 - 70) / 21 = 1.
            if (point.X >= HexLeft && point.X < CharsLeft - charWidth)
                column = (point.X - HexLeft) / (3 * charWidth);
            else if (point.X >= CharsLeft && point.X < CharsLeft + BytesPerRow * charWidth)
                column = (point.X - CharsLeft) / charWidth;
            else
                return -1;
            // The row is the scroll value plus point.Y / RowHeight. Positions at or past Length,
            // as in an unfilled last row, give -1.
            long position = (scrollBar.Value + point.Y / RowHeight) * (long)BytesPerRow + Math.Min(column, BytesPerRow - 1);
            return position < Length ? position : -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Button != MouseButtons.Left)
                return;
            long position = ByteAt(e.Location);
            // A press outside every byte clears the selection to -1 and starts no drag.
            selecting = position >= 0;
            firstSelectedByte = lastSelectedByte = position;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!selecting)
                return;
            long position = ByteAt(e.Location);
            // Moving outside the bytes keeps the last byte reached.
            if (position >= 0 && position != lastSelectedByte)
            {
                lastSelectedByte = position;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A right release only opens the menu and leaves the selection as it is.
            if (e.Button == MouseButtons.Right)
                ShowContextMenu(e);
            else if (selecting)
            {
                selecting = false;
                // Swapping makes firstSelectedByte the lower end after a backward drag, before
                // listeners are told.
                if (firstSelectedByte > lastSelectedByte)
                {
                    long first = lastSelectedByte;
                    lastSelectedByte = firstSelectedByte;
                    firstSelectedByte = first;
                }
                OnSelectionChanged();
            }
        }
        #endregion
    }
}
