/*
 * Formats a stream as a hex dump in a monospaced, read-only text box, built once in the
 * constructor. The nested StreamEditor opens it from a property grid: it takes the stream from the
 * StreamProperties being edited, shows the form modally and hands back the value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Shows the bytes of a stream as a hex dump, read only: a seekable stream whole, another
    /// one its first kilobyte.
    /// </summary>
    public class StreamEditorForm : Form
    {
        /// <summary>
        /// Opens the form from the Value row of a stream's property grid.
        /// </summary>
        public class StreamEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Nothing is shown when there is no context, when the instance is not
                // StreamProperties, or when it holds no stream.
                Controls.StreamsViewControl.StreamProperties properties = context == null ? null : context.Instance as Controls.StreamsViewControl.StreamProperties;
                if (properties != null && properties.Stream != null)
                {
                    using (StreamEditorForm form = new StreamEditorForm(properties.Stream))
                    {
                        form.ShowDialog();
                    }
                }
                return value;
            }
        }

        private TextBox textBoxDump = new TextBox();

        public StreamEditorForm(Stream stream)
        {
            textBoxDump.Multiline = true;
            textBoxDump.ReadOnly = true;
            textBoxDump.WordWrap = false;
            textBoxDump.ScrollBars = ScrollBars.Both;
            textBoxDump.Font = new Font(FontFamily.GenericMonospace, 9F);
            textBoxDump.SetBounds(12, 12, 576, 380);
            Controls.Add(textBoxDump);
            DialogLayout.Build(this, 600, 392, false);
            Common.SetCommonFormOptions(this);

            textBoxDump.Text = Dump(stream);
        }

        private static string Dump(Stream stream)
        {
            // Reading moves the position, so a seekable stream is rewound to start at byte 0. A
            // non-seekable one is dumped from where it stands, up to 1024 bytes.
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            long count = stream.CanSeek ? stream.Length : 1024;

            StringBuilder text = new StringBuilder();
            byte[] line = new byte[16];
            for (long offset = 0; offset < count; offset += 16)
            {
                // Each pass asks for at most 16 bytes, and for fewer at the end: with a 20-byte
                // stream the pass at offset 16 asks for min(16, 4) = 4.
                int read = stream.Read(line, 0, (int)Math.Min(16, count - offset));
                if (read <= 0)
                {
                    break;
                }
                text.Append(offset.ToString("X8")).Append("  ");
                for (int i = 0; i < 16; i++)
                {
                    // Missing bytes are padded with three spaces each, so the character column
                    // lines up even on a short last line.
                    text.Append(i < read ? line[i].ToString("X2") + " " : "   ");
                }
                text.Append(' ');
                for (int i = 0; i < read; i++)
                {
                    // Bytes 32 to 126 print as their ASCII character and all others as a dot.
                    text.Append(line[i] >= 32 && line[i] < 127 ? (char)line[i] : '.');
                }
                text.Append("\r\n");
            }
            return text.ToString();
        }
    }
}
