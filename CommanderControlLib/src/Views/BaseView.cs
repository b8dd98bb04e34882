using System.Collections.Generic;
using System.Windows.Forms;
using LanneTra.NodesLogic;

namespace CommanderControlLib.Views
{
    /// <summary>
    /// A view shown in a document: it loads the content of its node and reports progress,
    /// completion and closing to the document that holds it.
    /// </summary>
    public class BaseView : UserControl
    {
        #region Events
        public event ProgressDelegate Progress;
        public event FinishedDelegate Finished;
        public event FinishedDelegate Close;
        public event EnableProgressDelegate EnableProgress;
        public event ChangeDocumentURLDelegate ChangeDocumentURL;
        #endregion

        private DocumentContainer documentContainer;
        private INodeFilter nodeFilter;

        #region Properties
        /// <summary>
        /// The document holding the view; set when the view is opened in it and cleared when it
        /// leaves.
        /// </summary>
        public DocumentContainer DocumentContainer
        {
            get { return documentContainer; }
            set
            {
                documentContainer = value;
                OnDocumentContainerSet(value);
            }
        }

        /// <summary>
        /// Filters the children the view lists; null lists all of them.
        /// </summary>
        public INodeFilter NodeFilter
        {
            get { return nodeFilter; }
            set { nodeFilter = value; }
        }

        public virtual INode ActiveNode
        {
            get { return null; }
        }

        public virtual INode SelectedNode
        {
            get { return null; }
            set { }
        }

        public virtual string URL
        {
            get { return ActiveNode != null ? ActiveNode.URL : null; }
        }

        public virtual string URLToSelectedNode
        {
            get { return null; }
        }

        public virtual string Title
        {
            get { return ActiveNode != null ? ActiveNode.Name : ""; }
        }

        public virtual string ImageName
        {
            get { return ActiveNode != null ? ActiveNode.IconName : null; }
        }

        public virtual NodeCategory Category
        {
            get { return ActiveNode != null ? ActiveNode.Category : NodeCategory.Unknown; }
        }

        /// <summary>
        /// Whether the status bar shows the item count when loading finishes.
        /// </summary>
        public virtual bool IsShowTotal
        {
            get { return false; }
        }

        public virtual int ItemCount
        {
            get { return 0; }
        }

        /// <summary>
        /// The status bar text when loading finishes.
        /// </summary>
        public virtual string FinishedText
        {
            get { return Common.ResourceManager.GetHeader("DocumentContainer.Finished"); }
        }
        #endregion

        #region Content
        public virtual void LoadContent()
        {
        }

        public virtual void ProcessParameters(INode node, Dictionary<string, string> parameters)
        {
        }

        public virtual void ReadNode()
        {
        }

        public virtual void StopReadingNode()
        {
        }

        public new virtual void Update()
        {
            base.Update();
        }

        public virtual void Stop()
        {
        }

        /// <summary>
        /// When the document becomes active again, needPopulate asks the tree to show its node.
        /// </summary>
        public virtual void OnActiveDocumentChanged(bool needPopulate)
        {
            if (needPopulate && ActiveNode != null)
                Common.ExplorerManager.OnPopulateNode(ActiveNode);
        }
        #endregion

        #region Closing
        public virtual void PrepareForUndock()
        {
        }

        public virtual void UnhookNode()
        {
        }

        /// <summary>
        /// Releases what the view holds; stopDetectSession also stops the detection of its node.
        /// </summary>
        public virtual void Dispose_(bool stopDetectSession)
        {
        }

        /// <summary>
        /// Runs on a worker thread after the view was disposed, to free what it still holds.
        /// </summary>
        public virtual void PostDisposedClean()
        {
        }

        public new virtual void Dispose()
        {
            Dispose_(true);
            base.Dispose();
        }
        #endregion

        #region Raising events
        protected virtual void OnDocumentContainerSet(DocumentContainer doc)
        {
        }

        protected void OnProgress(int percent)
        {
            if (Progress != null)
                Progress(percent);
        }

        protected void OnFinished()
        {
            if (Finished != null)
                Finished();
        }

        protected void OnClose()
        {
            if (Close != null)
                Close();
        }

        public void OnEnableProgress(bool enable)
        {
            if (EnableProgress != null)
                EnableProgress(enable);
        }

        protected void OnChangeDocumentURL(string url)
        {
            if (ChangeDocumentURL != null)
                ChangeDocumentURL(url);
        }
        #endregion
    }
}
