/*
 * Shows a container node's contents as a docked view whose body is an IndexViewControl placed into
 * this control. The constructor subscribes to the node's Disposed and, if offered, UpdatedCounts
 * events; Dispose_ detaches those same handlers, so the two must stay paired. A count update
 * refreshes the view on the UI thread, and disposal of the node closes the view. When the control
 * first loads, it runs the index control's query.
 */
using System;
using LanneTra.NodesLogic;
using dorlafen.Interfaces;
using CommanderControlLib.Controls;
using System.Drawing;
using LanneTra.Model;
using Elegant.Grid;
using UtilsLib.Generic;
using System.Threading;
using dorlafen.Interfaces.Gui;
using LanneTra.Utils;
using System.Windows.Forms;
using System.Diagnostics;

namespace CommanderControlLib.Views
{
    public class TypesGroupNodeView : BaseView, ITableView
    {
        private BaseContainerNode activeNode = null;
        /// <summary>
        /// Wrapped in a reference object so it can serve as a lock target; Dispose_ sets it to true
        /// while holding that lock.
        /// </summary>
        private ObjectRef<bool> closed = new ObjectRef<bool>(false);

        IndexViewControl indexViewControl;
        IUpdatedCountsNode updatedCountsNode;
        string title;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelQueryControl;

        public TypesGroupNodeView(BaseContainerNode activeNode)
        {
            InitializeComponent();

            this.activeNode = activeNode;

            // Only nodes that implement IUpdatedCountsNode report count changes; the cast result
            // is kept so Dispose_ can detach from the same object.
            updatedCountsNode = activeNode as IUpdatedCountsNode;
            if (updatedCountsNode != null)
                updatedCountsNode.UpdatedCounts += new UpdatedCountsDelegate(activeNode_UpdatedCounts);
            
            this.activeNode.Disposed += new ICallDisposableDelegate(activeNode_Disposed);

            title = this.activeNode.Name;

            // A StorageNode gets an index control bound to it, and the title comes from a resource
            // format string with the node name as argument {0}; any other node gets an unbound
            // index control and its plain name as title.
            StorageNode mn = activeNode as StorageNode;
            if (mn != null)
            {
                indexViewControl = new IndexViewControl(mn, true);
                title = String.Format(Model.MainModel.ResourceManager.GetHeader("TypesGroupNodeView.SortedFilesTitle"), this.activeNode.Name);
            }
            else
                indexViewControl = new IndexViewControl();

            // The index control attaches itself to this view, which is why the designer panel is
            // not used to host it here.
            indexViewControl.PlaceSelfToParentControl(this, activeNode);

            Common.ExplorerManager.OnHideThumbnails();
        }


        /// <summary>
        /// The node may raise this event on a worker thread; BeginInvoke queues the refresh on the
        /// control's thread without blocking the caller.
        /// </summary>
        void activeNode_UpdatedCounts()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new ThreadStart(Inv_activeNode_UpdatedCounts));
                }
                else
                {
                    Inv_activeNode_UpdatedCounts();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        private void Inv_activeNode_UpdatedCounts()
        {
            try
            {
                Update();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        protected override void OnDocumentContainerSet(DocumentContainer doc)
        {
            base.OnDocumentContainerSet(doc);
            // A null container can be passed, so the status bar is hidden only when one exists.
            if (doc != null)
                doc.VisibleStatusBar = false;
        }
        public override string ImageName
        {
            get
            {
                return activeNode.IconName;
            }
        }
        public override string Title
        {
            get
            {
                return title;
            }
        }

        public override string URL
        {
            get
            {
                return activeNode.URL;
            }
        }

        public override LanneTra.NodesLogic.INode ActiveNode
        {
            get
            {
                return activeNode;
            }
        }

        public override NodeCategory Category
        {
            get
            {
                return activeNode.Category;
            }
        }

        public override void StopReadingNode()
        {
            Common.ExplorerManager.OnHideThumbnails();
        }

        public override void ReadNode()
        {
            base.ReadNode();

            indexViewControl.OpenThumbnails();
        }

        /// <summary>
        /// Order matters: the view is flagged closed, the index control is closed, then both node
        /// handlers are removed. Removing a freshly created delegate works because delegate
        /// equality compares target and method.
        /// </summary>
        public override void Dispose_(bool stopDetectSession)
        {
            try
            {
                lock (closed)
                    closed.Value = true;

                indexViewControl.OnClose();

                activeNode.Disposed -= new ICallDisposableDelegate(activeNode_Disposed);
                if (updatedCountsNode != null)
                    updatedCountsNode.UpdatedCounts -= new UpdatedCountsDelegate(activeNode_UpdatedCounts);
            }
            catch (Exception ex)
            {

                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #region ITableView Members

        public void UpdateTable()
        {
            this.Update();
        }

        #endregion

        /// <summary>
        /// Load fires when the control is first shown, after the constructor has placed the index
        /// control.
        /// </summary>
        private void TypesGroupNodeView_Load(object sender, EventArgs e)
        {
            indexViewControl.QueryClick();
        }

        void activeNode_Disposed(ICallDisposable node)
        {
            // Closing needs a window handle; if the node is disposed before the view was ever
            // shown, only a warning is traced.
            if (this.IsHandleCreated)
                base.OnClose();
            else
                Trace.WriteLine("Handle is not created : TypesGroupView.activeNode_Disposed", Common.ResourceManager.GetHeader("Warning"));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelQueryControl = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelQueryControl
            // 
            this.panelQueryControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelQueryControl.Location = new System.Drawing.Point(0, 38);
            this.panelQueryControl.Name = "panelQueryControl";
            this.panelQueryControl.Size = new System.Drawing.Size(557, 313);
            this.panelQueryControl.TabIndex = 1;
            // 
            // TypesGroupNodeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelQueryControl);
            this.Name = "TypesGroupNodeView";
            this.Size = new System.Drawing.Size(557, 351);
            this.Load += new System.EventHandler(this.TypesGroupNodeView_Load);
            this.ResumeLayout(false);
        }
    }
}
