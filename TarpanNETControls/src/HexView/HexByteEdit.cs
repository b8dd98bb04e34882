/*
 * Keeps the text as hex digits in space-separated pairs and converts between that text and a byte
 * array. Keys are filtered first; then every text change, including pastes and HexData
 * assignments, is rebuilt from its digits, and the caret is put back after the same number of
 * digits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace TarpanNET.Controls.HexView
{
    /// <summary>
    /// Text box for bytes written in hex: it takes only hex digits and shows them in pairs
    /// separated by spaces, e.g. "4A 3F".
    /// </summary>
    public class HexByteEdit : TextBox
    {
        /// <summary>
        /// True while OnTextChanged rewrites Text, so the change event raised by that rewrite
        /// passes through without being formatted again.
        /// </summary>
        private bool formatting;

        /// <summary>
        /// The bytes written; a last single digit counts as a byte of its own.
        /// </summary>
        public byte[] HexData
        {
            get
            {
                string digits = Digits(Text);
                List<byte> bytes = new List<byte>();
                // Digits are read two at a time, and an odd last digit is parsed alone, so "4A 3"
                // gives 0x4A, 0x03.
                for (int i = 0; i < digits.Length; i += 2)
                    bytes.Add(byte.Parse(digits.Substring(i, Math.Min(2, digits.Length - i)), NumberStyles.HexNumber));
                return bytes.ToArray();
            }
            set
            {
                StringBuilder sb = new StringBuilder();
                if (value != null)
                    foreach (byte b in value)
                        sb.Append(b.ToString("X2")).Append(' ');
                // TrimEnd drops the space after the last pair; null or empty input leaves the box
                // empty.
                Text = sb.ToString().TrimEnd();
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Control keys such as backspace and Ctrl+V pass. A typed space is accepted here but
            // removed when the text is reformatted.
            if (!char.IsControl(e.KeyChar) && Uri.IsHexDigit(e.KeyChar) == false && e.KeyChar != ' ')
                e.Handled = true;
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!formatting)
            {
                formatting = true;
                try
                {
                    // Counts the hex digits left of the caret, e.g. three for "4A 3|F", so the
                    // caret can be restored at 3 + 3 / 2 = 4, right after the "3".
                    int digitsBefore = Digits(Text.Substring(0, Math.Min(SelectionStart, Text.Length))).Length;
                    string digits = Digits(Text).ToUpperInvariant();
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < digits.Length; i++)
                    {
                        if (i > 0 && i % 2 == 0)
                            sb.Append(' ');
                        sb.Append(digits[i]);
                    }
                    // Text is set only when it differs, so the caret the user placed stays put
                    // when nothing changes.
                    if (sb.ToString() != Text)
                    {
                        Text = sb.ToString();
                        SelectionStart = Math.Min(Text.Length, digitsBefore + digitsBefore / 2);
                    }
                }
                finally
                {
                    formatting = false;
                }
            }
            base.OnTextChanged(e);
        }

        private static string Digits(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
                if (Uri.IsHexDigit(c))
                    sb.Append(c);
            return sb.ToString();
        }
    }
}
