using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.Chat;

namespace CommanderControlLib.Controls
{
    /// <summary>
    /// Dockable pane showing the messages of one chat as text, one line a message.
    /// </summary>
    public class ChatRTFControl : DockContent
    {
        private RichTextBox richTextBox;
        /// <summary>
        /// Where each shown message starts and ends in the text.
        /// </summary>
        private Dictionary<IChatMessageNode, int[]> messageRanges = new Dictionary<IChatMessageNode, int[]>();
        private IChatMessageNode lastViewChatNode;

        public ChatRTFControl()
        {
            richTextBox = new RichTextBox();
            richTextBox.ReadOnly = true;
            richTextBox.HideSelection = false;
            richTextBox.Dock = DockStyle.Fill;
            Controls.Add(richTextBox);

            TabText = Common.ResourceManager.GetHeaderExt("ChatRTF.Title");
            Icon = Common.ImageKeeper.GetIcon("chat_history");
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// The message last selected with SelectChatMessage; ShowRTF clears it.
        /// </summary>
        public IChatMessageNode LastViewChatNode
        {
            get { return lastViewChatNode; }
        }

        /// <summary>
        /// Shows the chat messages among the nodes; nodes of other kinds are skipped.
        /// </summary>
        public void ShowRTF(INodeCollection nodes, INode parent)
        {
            lastViewChatNode = null;
            messageRanges.Clear();
            richTextBox.Clear();

            System.Text.StringBuilder text = new System.Text.StringBuilder();
            foreach (INode node in nodes)
            {
                IChatMessageNode message = node as IChatMessageNode;
                if (message == null)
                {
                    continue;
                }

                string line = String.Format("[{0}] {1}: {2}", message.TimeStamp, message.NickName, message.MessageText);
                messageRanges[message] = new int[] { text.Length, line.Length };
                text.Append(line).Append('\n');
            }
            richTextBox.Text = text.ToString();
        }

        /// <summary>
        /// Selects the line of the message and scrolls to it.
        /// </summary>
        public void SelectChatMessage(IChatMessageNode chatNode, Dictionary<string, string> parameters)
        {
            lastViewChatNode = chatNode;

            int[] range;
            if (chatNode != null && messageRanges.TryGetValue(chatNode, out range))
            {
                richTextBox.Select(range[0], range[1]);
                richTextBox.ScrollToCaret();
            }
        }
    }
}
