/*
 * A dialog listing ready-made regular expressions by name. Picking one enables OK and stores its
 * expression in selectedRegExTemplate, and a double-click confirms the choice.
 */
using System;
using System.Windows.Forms;

using CommanderControlLib.Forms;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Lets the user pick a ready regular expression; on OK it is in selectedRegExTemplate.
    /// </summary>
    public class RegExTemplatesControl : Form
    {
        /// <summary>
        /// Template names and their expressions, in pairs
        /// </summary>
        private static readonly string[] templates = new string[] {
            "E-mail address", @"[\w.%+-]+@[\w.-]+\.[A-Za-z]{2,}",
            "IP address", @"\b(?:\d{1,3}\.){3}\d{1,3}\b",
            "URL", @"https?://[^\s""'<>]+",
            "Credit card number", @"\b(?:\d{4}[ -]?){3}\d{4}\b",
            "Phone number", @"\+?\d[\d ()-]{6,}\d",
            "Date", @"\b\d{1,2}[./-]\d{1,2}[./-]\d{2,4}\b"
        };

        private ListBox listBox = new ListBox();

        /// <summary>
        /// The chosen expression, or null
        /// </summary>
        public string selectedRegExTemplate;

        public RegExTemplatesControl()
        {
            listBox.SetBounds(12, 12, 376, 180);
            // Steps two at a time, so list entry k shows the name templates[2k] with the
            // expression templates[2k+1]. The selection handler relies on this to map
            // SelectedIndex back to an expression.
            for (int i = 0; i < templates.Length; i += 2)
                listBox.Items.Add(templates[i] + "    " + templates[i + 1]);
            Controls.Add(listBox);
            Button buttonOK = DialogLayout.Build(this, 400, 192, true);
            // OK stays disabled until an entry is selected, so the button cannot confirm an empty
            // choice.
            buttonOK.Enabled = false;
            listBox.SelectedIndexChanged += delegate
            {
                buttonOK.Enabled = listBox.SelectedIndex >= 0;
                selectedRegExTemplate = listBox.SelectedIndex >= 0 ? templates[listBox.SelectedIndex * 2 + 1] : null;
            };
            listBox.DoubleClick += delegate
            {
                // Setting DialogResult on a modal form closes it; a double-click with nothing
                // selected does nothing.
                if (listBox.SelectedIndex >= 0)
                    DialogResult = DialogResult.OK;
            };
            Text = Common.ResourceManager.GetHeader("RegExTemplatesControl.Title");
            Common.SetCommonFormOptions(this);
        }
    }
}
