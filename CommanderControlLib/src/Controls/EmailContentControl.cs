using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using dorlafen.Interfaces.Email;
using LanneTra.Nodes.Storage.NEMX;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Dockable pane showing the header fields and the text body of one e-mail message.
    /// </summary>
    public class EmailContentControl : DockContent
    {
        private RichTextBox richTextBox;
        private IEmailMessage messageNode;

        public EmailContentControl()
        {
            richTextBox = new RichTextBox();
            richTextBox.ReadOnly = true;
            richTextBox.HideSelection = false;
            richTextBox.Dock = DockStyle.Fill;
            Controls.Add(richTextBox);

            TabText = Common.ResourceManager.GetHeaderExt("EmailContent.Title");
            Icon = Common.ImageKeeper.GetIcon("mail");
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// The message shown, or null when the pane is empty.
        /// </summary>
        public IEmailMessage MessageNode
        {
            get { return messageNode; }
        }

        /// <summary>
        /// Shows the message; null empties the pane.
        /// </summary>
        public void ShowEmail(IEmailMessage message)
        {
            messageNode = message;
            richTextBox.Clear();

            NEMX_MessageNode node = message as NEMX_MessageNode;
            if (node == null)
            {
                return;
            }

            StringBuilder text = new StringBuilder();
            text.AppendLine("From: " + node.From);
            text.AppendLine("To: " + node.To);
            text.AppendLine("Subject: " + node.Subject);
            text.AppendLine("Sent: " + node.SentDate);
            text.AppendLine("Received: " + node.ReceivedDate);
            text.AppendLine();

            // The bodies are the message's children, there once it is read (as the printer reads it).
            node.Read();
            if (node.Bodies != null && node.Bodies.Unicode != null)
            {
                using (SessionsWrapper.IStream iStream = node.Bodies.Unicode.GetFileStream())
                {
                    using (StreamReader reader = new StreamReader(iStream.CsStream, Encoding.Unicode))
                    {
                        text.Append(reader.ReadToEnd());
                    }
                }
            }

            richTextBox.Text = text.ToString();
        }

        /// <summary>
        /// Selects the text that "start" and "len" give, when the message is the one shown.
        /// </summary>
        public void ParseParameters(IEmailMessage message, Dictionary<string, string> parameters)
        {
            string start;
            string len;
            if (message != messageNode || parameters == null
                || !parameters.TryGetValue("start", out start) || !parameters.TryGetValue("len", out len))
            {
                return;
            }

            int startVal = Math.Min(Int32.Parse(start), richTextBox.TextLength);
            richTextBox.Select(startVal, Math.Min(Int32.Parse(len), richTextBox.TextLength - startVal));
            richTextBox.ScrollToCaret();
        }
    }
}
