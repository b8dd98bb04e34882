/*
 * Shows a node's stream as text in a dockable window, driven by a shared ViewManager, and adds a
 * bookmark command through the nested P2CStreamTextView. SetViewManager has to run before
 * ViewNode, CheckEncoding or SelectText, since they read viewManager. ViewNode builds a
 * UnicodeIndexator for the stream in the manager's current encoding and opens the text view. When
 * the manager reports an encoding change, the indexator is torn down and ViewNode reruns on the
 * same node and stream. ClearView closes the view, disposes the indexator and stream, and unhooks
 * the node. Color and font changes from Common.Config are applied on the UI thread.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TarpanViewManager;
using SessionsWrapper;
using TarpanNET.Controls;
using LanneTra.Nodes;
using CommanderControlLib.Forms;
using System.Collections.Generic;
using System.Threading;
namespace CommanderControlLib.Controls
{
    using LanneTra.NodesLogic;
    using UtilsLib.Generic;
    using dorlafen.Interfaces;
    using LanneTra;
    using System.Drawing;

    /// <summary>
    /// TextViewerControl - object.
    /// </summary>
    public class TextViewerControl : WeifenLuo.WinFormsUI.Docking.DockContent, IDockViewer
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Null until SetViewManager assigns it.
        /// </summary>
        private ViewManager viewManager;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hides the close button and hooks FormClosing and Load; Load fills the encoding list.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(292, 266);
            this.CloseButton = false;
            this.Name = "TextViewerControl";
            this.FormClosing += new FormClosingEventHandler(this.TextViewerControl_FormClosing);
            this.Load += new EventHandler(this.TextViewerControl_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// P2CStreamTextView - object.
        /// </summary>
        public class P2CStreamTextView : StreamTextView
        {
            /// <summary>
            /// Created in InitContextMenu. SetCurrent shows this item only while a node is set.
            /// </summary>
            private MenuItem menuItemAddBookmark;
            private INode currentNode;
            private string _encoding;

            /// <summary>
            /// When true, the bookmark name gains "/Slack" and the URL target becomes "slacktext".
            /// </summary>
            public bool IsSlack;

            /// <summary>
            /// Stores the node and encoding that AddBookmark uses. ClearView passes nulls, which
            /// hides the bookmark item.
            /// </summary>
            public void SetCurrent(INode currentNode, string encoding)
            {
                this.currentNode = currentNode;
                _encoding = encoding;
                menuItemAddBookmark.Visible = currentNode != null;
            }

            protected override void OnExceptionRaise(Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }

            /// <summary>
            /// Selects the range through the base view, then raises the selection-changed
            /// notification so programmatic selections are reported like user ones.
            /// </summary>
            public void SelectText(long firstSelectedByte, long lastSelectedByte)
            {
                base.SelectText(firstSelectedByte, lastSelectedByte);
                OnSelectionChanged();
            }

            protected override void InitContextMenu()
            {
                base.InitContextMenu();
                menuItemAddBookmark = new MenuItem(Common.ResourceManager.GetHeader("Bookmarks.AddBookmark"), AddBookmark);
                // Relabels the first item of the base menu, so base.InitContextMenu must run first
                // and create at least one item.
                contextMenu.MenuItems[0].Text = Common.ResourceManager.GetHeader("TextViewer.CopyText");
                base.AddContexMenuItems(new MenuItem[] { menuItemAddBookmark });
            }

            protected override void ShowContextMenu(MouseEventArgs e)
            {
                // Enabled only for a valid range. For example, first=10 and last=10 (one byte)
                // enables it; first=-1 disables it.
                menuItemAddBookmark.Enabled = (LastSelectedByte >= FirstSelectedByte) && (FirstSelectedByte >= 0);
                base.ShowContextMenu(e);
            }

            private void AddBookmark(
                object sender,
                EventArgs e)
            {
                try
                {
                    // If any of these four checks fails, the click does nothing.
                    if ((currentNode != null)&&(_encoding != null)&&(LastSelectedByte >= FirstSelectedByte)&&(FirstSelectedByte >= 0))
                    {
                        string data = GetSelectedText();
                        // Caps the stored text. For example, a limit of 100 with 250 selected
                        // characters keeps the first 100.
                        if( data.Length > Common.Config.BookmarkDataMaxSize )
                        {
                            data = data.Substring(0, Common.Config.BookmarkDataMaxSize );
                        }
                        AddBookmarkForm form = new AddBookmarkForm();
                        // For a node named "mail", this gives "mail/Slack/Text" in slack mode and
                        // "mail/Text" otherwise.
                        form.BookmarkName = string.Format("{0}{1}/Text", currentNode.Name, IsSlack ? "/Slack" : "");
                        form.DataNode = currentNode;
                        StringBuilder source = new StringBuilder();
                        source.Append(Common.ResourceManager.GetHeader("Bookmark.SourceTextView"));
                        source.Append(": ");
                        source.Append(currentNode.NamePath);
                        form.Source = source.ToString();
                        // The URL is wrapped so OnGetNodeURL can replace it; it starts as the
                        // node's own URL.
                        ObjectRef<string> url = new ObjectRef<string>(currentNode.URL);
                        Common.ExplorerManager.OnGetNodeURL(currentNode, url);
                        string target = (IsSlack) ? "slack" : "";
                        // The separator is '&' when the URL already has '?', and '?' otherwise. A
                        // target parameter is added only if "stream=" is absent. Example: URL "x"
                        // (not slack), first=5, last=9, encoding "UTF-8" gives
                        // "x?target=text&first=5&last=9&enc=UTF-8".
                        form.URL = string.Format("{0}{1}{2}first={3}&last={4}&enc={5}", 
                            url.Value, 
                            url.Value.Contains("?")?'&':'?',
                            url.Value.Contains("stream=")? "":"target="+target+"text&",
                            firstSelectedByte,
                            lastSelectedByte,
                            _encoding);
                        form.Data = data;
                        // The bookmark is stored only on OK; the chosen node is cast to a folder,
                        // and any exception is reported below.
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            BookmarkFolderNode folder = (BookmarkFolderNode)form.SelectedNode;
                            folder.AddBookmark(form.BookmarkName, form.URL, form.Description, form.Data, form.Source, form.DataType, form.GetPropList());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the menu click are reported through ExplorerManager instead of
                    // propagating.
                    Common.ExplorerManager.OnProcessException(ex);
                }

            }
        }

        /// <summary>
        /// Matches entries shaped like "UTF-8 (Unicode)": group 1 is the first non-space token and
        /// group 2 is the text inside the parentheses.
        /// </summary>
        private static Regex encodingRegex = new Regex(@"(\S+)\s+\(([^\(\)]+)\)");

        /// <summary>
        /// Detection type codes compared against IDetectingNode.Types in CheckFileType; xmlutf16le
        /// is treated the same as utf16letype.
        /// </summary>
        enum TextViewerDetectTypes
        {
            /// <summary>
            /// Pure Ascii type.
            /// </summary>
            pureASCIItype = 90000000,
            /// <summary>
            /// Local Ascii type.
            /// </summary>
            localASCIItype = 90000004,
            /// <summary>
            /// Utf8 type.
            /// </summary>
            utf8type = 90000001,
            /// <summary>
            /// Utf16le type.
            /// </summary>
            utf16letype = 90000002,
            /// <summary>
            /// utf16be type.
            /// </summary>
            utf16betype = 90000003,
            /// <summary>
            /// Utf32le type.
            /// </summary>
            utf32letype = 90000008,
            /// <summary>
            /// Utf32be type.
            /// </summary>
            utf32betype = 90000009,
            /// <summary>
            /// Utf7 type.
            /// </summary>
            utf7type = 90000010,
            xmlutf16le = 1458,
        }

        /// <summary>
        /// Gets StreamTextView object.
        /// </summary>
        public P2CStreamTextView StreamTextView
        {
            get { return streamTextView; }
        }

        /// <summary>
        /// Created at field initialization, so it exists before the constructor docks it and adds
        /// it to Controls.
        /// </summary>
        P2CStreamTextView streamTextView = new P2CStreamTextView();

        /// <summary>
        /// TextViewerControl - constructor.
        /// </summary>
        public TextViewerControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            TabText = Common.ResourceManager.GetHeader("TextViewerControl.Title");
            Icon = Common.ImageKeeper.GetIcon("text");
            // XOR flips the Document flag in DockAreas, so this clears it only if it was set
            // beforehand.
            this.DockAreas ^= WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            streamTextView.Dock = DockStyle.Fill;
            SuspendLayout();
            Controls.Add(streamTextView);
            ResumeLayout(false);

            // Common.Config holds these handlers until OnClosed removes them; both subscriptions
            // must stay paired with those removals.
            Common.Config.ColorOptionsChanged += ColorOptions_Changed;

            Common.Config.FontSizeOptionsChanged += FontSizeOptions_Changed;

            streamTextView.Font = Common.UpdateFont(streamTextView.Font);

            streamTextView.BackColor = Common.Config.DefaultBackgroundColor;
            streamTextView.CharColor = Common.Config.TextViewerTextColor;
        }
        #region Experimental methods
        /// <summary>
        /// Checks file type.
        /// </summary>
        /// <param name="node">Current node <see cref="LanneTra.NodesLogic.INode"/>.</param>
        public void CheckFileType(LanneTra.NodesLogic.INode node)
        {
            // Exceptions are reported, not thrown. Nodes that are not IDetectingNode, or are not
            // yet detected, leave the encoding unchanged.
            try
            {
                if (node is IDetectingNode)
                {
                    IDetectingNode n = node as IDetectingNode;
                    if (n.IsDetected)
                    {
                        
                        // The first recognized code in Types decides the encoding and returns;
                        // unrecognized codes are skipped. If none match, the local encoding name
                        // is used, or "ASCII" when that name is null.
                        foreach (int type in n.Types)
                        {
                            switch (type)
                            {
                                case (int)TextViewerDetectTypes.pureASCIItype:
                                    CheckEncoding("ASCII");
                                    return;
                                case (int)TextViewerDetectTypes.localASCIItype:
                                    // Unlike the fallback after the loop, a null local name here
                                    // returns without switching to ASCII.
                                    if (Common.ResourceManager.CurrentEncName != null)
                                    {
                                        CheckEncoding(Common.ResourceManager.CurrentEncName);
                                    }
                                    return;
                                case (int)TextViewerDetectTypes.utf8type:
                                    CheckEncoding("UTF-8");
                                    return;
                                case (int)TextViewerDetectTypes.utf16betype:
                                    CheckEncoding("UTF-16");
                                    return;
                                case (int)TextViewerDetectTypes.utf16letype:
                                case (int)TextViewerDetectTypes.xmlutf16le:
                                    CheckEncoding("UTF-16LE");
                                    return;
                                case (int)TextViewerDetectTypes.utf32betype:
                                    CheckEncoding("UTF-32");
                                    return;
                                case (int)TextViewerDetectTypes.utf32letype:
                                    CheckEncoding("UTF-32LE");
                                    return;
                                case (int)TextViewerDetectTypes.utf7type:
                                    CheckEncoding("UTF-7");
                                    return;
                            }

                        }

                        if (Common.ResourceManager.CurrentEncName != null)
                        {
                            CheckEncoding(Common.ResourceManager.CurrentEncName);
                        }
                        else
                        {
                            CheckEncoding("ASCII");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Checks encoding.
        /// </summary>
        /// <param name="encoding">The name of the encoding.</param>
        public void CheckEncoding(string encoding)
        {
            // Works only when the name differs exactly from the current one. If the name is not
            // among streamTextView.Encodings, it is added to the configured code pages first and
            // the list is rebuilt. If adding fails, the encoding stays unchanged.
            if (viewManager.Encoding != encoding)
            {
                bool encodingOk = false;
                if (streamTextView.Encodings != null)
                {
                    foreach (TarpanNET.Controls.EncodingItem ei in streamTextView.Encodings)
                    {
                        if (ei.EncodingName == encoding)
                        {
                            encodingOk = true;
                            break;
                        }
                    }
                }
                bool flag = true;
                if (!encodingOk )
                {
                    flag = Common.Config.AddCodePageToSelected(encoding);
                    if (flag)
                    {
                        UpdateEncodingsList();
                    }
                }
                if( flag )
                {
                    viewManager.Encoding = encoding;
                }
            }
        }

        /// <summary>
        /// Selects the given range of data.
        /// </summary>
        /// <param name="encoding">The encoding name that selected range of data uses.</param>
        /// <param name="firstSelectedByte">First byte of the range.</param>
        /// <param name="lastSelectedByte">Last byte of the range.</param>
        public void SelectText(string encoding, long firstSelectedByte, long lastSelectedByte)
        {
            // The encoding is switched before selecting, so the range is selected in the requested
            // encoding.
            CheckEncoding(encoding);
            streamTextView.SelectTextProc(firstSelectedByte, lastSelectedByte);
        }

        /// <summary>
        /// Updates list of encodings.
        /// </summary>
        public void UpdateEncodingsList()
        {
            // Rebuilds the whole list from Common.Config.SelectedCodePages each call. Entries the
            // regex matches pass group 2 then group 1; other entries pass the raw string for both.
            List<EncodingItem> encodings = new List<EncodingItem>();
            foreach (string s in Common.Config.SelectedCodePages)
            {
                Match match = encodingRegex.Match(s);
                if (match.Success)
                {
                    encodings.Add(new EncodingItem(match.Groups[2].Value, match.Groups[1].Value));
                }
                else
                {
                    encodings.Add(new EncodingItem(s, s));
                }
            }
            streamTextView.Encodings = encodings.ToArray();
        }
        #endregion

        #region IDockViewer Members

        /// <summary>
        /// Current node <see cref="LanneTra.NodesLogic.INode"/>.
        /// </summary>
        public INode CurrentNode
        {
            get { return currentNode; }
        }
        private INode currentNode;

        /// <summary>
        /// Views the specified node.
        /// </summary>
        /// <param name="node">Node to view.</param>
        /// <param name="nStream">Node stream.</param>
        public void ViewNode(INode node, IStream nStream)
        {
            // node must be non-null, because its Disposed event is hooked here. Each call adds
            // that subscription once, so viewManager_EncodingChanged removes it before calling
            // again.
            currentNode = node;
            this.nStream = nStream;
            currentNode.Disposed += currentNode_Disposed;
            // The indexator takes the manager's encoding at this moment, so an encoding change
            // needs a new indexator; viewManager_EncodingChanged builds one by rerunning this
            // method.
            indexator = new UnicodeIndexator(nStream, viewManager.Encoding, "en", 1000);
            indexator.IndexationStarted += indexator_IndexationStarted;
            indexator.IndexationProcess += indexator_IndexationProcess;
            indexator.IndexationFinished += indexator_IndexationFinished;
            viewManager.OpenTextView(nStream, indexator);
            viewManager.IsTextViewOpened = true;
            // Passes the encoding to the view, which puts it into bookmark URLs as enc=.
            streamTextView.SetCurrent(node, viewManager.Encoding);
        }

        /// <summary>
        /// Unhooks the handlers, stops the indexator only if it started, then disposes it. Setting
        /// the field to null makes repeated calls do nothing.
        /// </summary>
        void CloseIndexator()
        {
            if (indexator != null)
            {
                indexator.IndexationStarted -= indexator_IndexationStarted;
                indexator.IndexationProcess -= indexator_IndexationProcess;
                indexator.IndexationFinished -= indexator_IndexationFinished;
                if (indexator.IsStarted)
                {
                    indexator.Stop();
                }
                indexator.Dispose();
                indexator = null;
            }
        }

        /// <summary>
        /// Clears the node info view.
        /// </summary>
        public void ClearView()
        {
            try
            {
                // The text view was opened over the indexator and stream disposed below, so it is
                // closed first.
                viewManager.CloseTextView();
                CloseIndexator();
                if(nStream != null)
                {
                    nStream.Dispose();
                    nStream = null;
                }
                if(currentNode != null)
                {
                    currentNode.Disposed -= currentNode_Disposed;
                    currentNode = null;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
            finally
            {
                // Runs even if cleanup throws, so the bookmark item is always hidden once the view
                // is cleared.
                streamTextView.SetCurrent(null, null);
            }
        }
        #endregion


        #region IDock members
        /// <summary>
        /// Sets view manager.
        /// </summary>
        /// <param name="viewManager"><see cref="TarpanViewManager.ViewManager" /> object.</param>
        public void SetViewManager(ViewManager viewManager)
        {
            // Must be called before ViewNode and the encoding methods; FormClosing removes this
            // subscription.
            this.viewManager = viewManager;
            this.viewManager.EncodingChanged += viewManager_EncodingChanged;
        }
        #endregion
        #region Indexator 
        private UnicodeIndexator indexator;
        IStream nStream;
        /// <summary>
        /// Invoke runs ClearView on the UI thread and waits for it to finish, whichever thread
        /// disposed the node.
        /// </summary>
        private void currentNode_Disposed(ICallDisposable node)
        {
            this.Invoke(new ThreadStart(ClearView));
        }
        private void ExplorerManager_EncodingListChanged()
        {
            // Queues the update without waiting; when the handle does not exist yet, the
            // notification is dropped.
            if (IsHandleCreated)
            {
                BeginInvoke(new EncodingListChangedDelegate(Inv_ExplorerManager_EncodingListChanged));
            }
        }

        private void Inv_ExplorerManager_EncodingListChanged()
        {
            try
            {
                UpdateEncodingsList();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Reopens the same node and stream in the new encoding, reusing the stream without
        /// disposing it. The Disposed handler is removed because ViewNode adds it again. With no
        /// stream open, the change is ignored.
        /// </summary>
        private void viewManager_EncodingChanged(object sender, string encoding)
        {
            try
            {
                if (nStream != null)
                {
                    CloseIndexator();
                    currentNode.Disposed -= currentNode_Disposed;
                    ViewNode(currentNode, nStream);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Indexing progress is not shown; these empty handlers only give ViewNode and
        /// CloseIndexator something to attach and detach.
        /// </summary>
        void indexator_IndexationFinished(object sender, EventArgs e)
        {
        }

        void indexator_IndexationProcess(object sender, long indexed_offset)
        {
        }

        void indexator_IndexationStarted(object sender, EventArgs e)
        {
        }
        #endregion
        #region Font & Colors
        private void Inv_FontSizeOptions_Changed()
        {
            try
            {
                // Rebuilds the font with FontFactor, then scales the view by the same factor in
                // both directions.
                streamTextView.Font = Common.UpdateFont(streamTextView.Font, Common.Config.FontFactor);
                SizeF factor = new SizeF(Common.Config.FontFactor, Common.Config.FontFactor);
                streamTextView.Scale(factor);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }

        }
        /// <summary>
        /// Reapplies the same two colors the constructor sets.
        /// </summary>
        private void Inv_ColorOptions_Changed()
        {
            try
            {
                streamTextView.BackColor = Common.Config.DefaultBackgroundColor;
                streamTextView.CharColor = Common.Config.TextViewerTextColor;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
      #endregion
        #region Handlers
        /// <summary>
        /// Runs the update synchronously on the UI thread when called from another thread, and
        /// directly otherwise.
        /// </summary>
        void ColorOptions_Changed()
        {
            if (InvokeRequired)
            {
                Invoke(new LanneTra.Model.ColorOptionsChangedDelegate(Inv_ColorOptions_Changed));
                return;
            }
            Inv_ColorOptions_Changed();
        }
        /// <summary>
        /// Same thread marshalling as ColorOptions_Changed, applied to the font update.
        /// </summary>
        void FontSizeOptions_Changed()
        {
            if (InvokeRequired)
            {
                Invoke(new LanneTra.Model.FontSizeOptionsChangedDelegate(Inv_FontSizeOptions_Changed));
                return;
            }
            Inv_FontSizeOptions_Changed();
        }
        #endregion

        /// <summary>
        /// Detaches from the view manager current at close time; any exception, including one from
        /// an unset manager, is reported.
        /// </summary>
        private void TextViewerControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                viewManager.EncodingChanged -= viewManager_EncodingChanged;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Fills the encoding list once the window loads.
        /// </summary>
        private void TextViewerControl_Load(object sender, EventArgs e)
        {
            try
            {
                UpdateEncodingsList();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #region Events
        /// <summary>
        /// Removes the two Common.Config subscriptions made in the constructor.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Common.Config.ColorOptionsChanged -= ColorOptions_Changed;

            Common.Config.FontSizeOptionsChanged -= FontSizeOptions_Changed;
            base.OnClosed(e);
        }
        #endregion
    }
}
