/*
 * Shows one INode as a list view row with name, detected type and size columns, matching the
 * headers of the nested ColumnsGenerator. The constructor fills the row from the node and
 * subscribes to its Detected and Disposed events. A later detection is marshalled onto the list
 * view's thread, where the type, size and thumbnail are filled in. When the node is disposed, both
 * handlers are detached once. Selection, mouse and key handlers forward to the explorer manager,
 * the main factory's context menu or the view's document container.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using LanneTra.NodesLogic;

using dorlafen.Interfaces;

namespace CommanderControlLib.NodeControls.ListControls
{
    public class BaseListNode : ListViewItem
    {
        #region private part

        #region members

        protected INode node;
        protected IGuiFactory factory;
        protected IDetectingNode detectingNode;
        /// <summary>
        /// Set once Unhook has run, so a repeated call, such as an explicit call followed by node
        /// disposal, detaches nothing twice.
        /// </summary>
        private bool unhooked;

        #endregion
        
        #endregion

        #region public part

        #region constructor

        public BaseListNode(INode node, IGuiFactory factory)
        {            
            this.factory = factory;
            this.node = node;
           
            ForeColor = node.Color;
            BackColor = node.BackgroundColor;
            Font = Common.UpdateFont(Common.Config.DefaultFont);
            ImageIndex = Common.ImageKeeper.GetIconIndex(node.IconName);
            Text = node.Name;
            // SubItems[0] is the item text, so these two become indices 1 (type) and 2 (size),
            // which FillDetectInfo uses.
            SubItems.Add("");            
            SubItems.Add("");

            detectingNode = this.node as IDetectingNode;
            // A node already detected is filled at once; other nodes wait for the Detected event.
            if (detectingNode != null && detectingNode.IsDetected)
            {
                FillDetectInfo();
            }

            Hook();
        }
        #endregion

        #region public virtual members

        #region hook/unhook

        /// <summary>
        /// Subclasses that attach more handlers here must detach them in an Unhook override, since
        /// node disposal only calls Unhook.
        /// </summary>
        protected virtual void Hook()
        {
            if (detectingNode != null)
            {
                detectingNode.Detected += detectingNode_Detected;                
            }
            this.node.Disposed += node_Disposed;
        }

        public virtual void Unhook()
        {
            if (!unhooked)
            {
                unhooked = true;

                if (detectingNode != null)
                {
                    detectingNode.Detected -= detectingNode_Detected;
                }
                this.node.Disposed -= node_Disposed;                
            }
        }

        #endregion
        #region change ListViewItem
        
        public void UpdateImageIndex(bool useLargeIcons)
        {
            if (useLargeIcons)
            {
                ImageIndex = Common.ImageKeeper.GetIconIndexLarge(node.IconName);
            }
            else
            {
                ImageIndex = Common.ImageKeeper.GetIconIndex(node.IconName);
            }
        }

        protected void DoEnter(Views.BaseView view)
        {
            // Only container nodes open, and only from a view that has a document container.
            if (node.IsContainer && view != null && view.DocumentContainer != null)
            {
                Common.ExplorerManager.OnSetContentToFocus(view.DocumentContainer);               
                //for containers in list view
                if (this.node is LanneTra.NodesLogic.IAdvancedReading)
                {
                    (node as LanneTra.NodesLogic.IAdvancedReading).SetAdvancedReading();
                }
                view.DocumentContainer.SafeOpenURL(node.URL);                
            }
        }

        private void FillDetectInfo()
        {
            StringBuilder sb = new StringBuilder();

            // Types are joined with ", " and the trailing two characters are cut off; for example,
            // "JPEG" and "Image" give "JPEG, Image, " and then "JPEG, Image".
            foreach (string str in detectingNode.StrTypes)
            {
                sb.Append(str);
                sb.Append(", ");
            }

            string strTypes = sb.ToString();
            // With no types, the icon and the type column stay unchanged.
            if (strTypes != "")
            {
                ImageIndex = Common.ImageKeeper.GetIconIndex(node.IconName);               

                strTypes = strTypes.Substring(0, strTypes.Length - 2);
                SubItems[1].Text = strTypes;
            }

            // A size of -1 leaves the size column empty; any other size uses the localized byte
            // format with digit separators.
            if (detectingNode.Size != -1)
            {
                SubItems[2].Text =
                    String.Format
                        (strBytes,
                        UtilsLib.Utills.NumberWithSeparator.Convert(detectingNode.Size));
            }
            
            // Subclasses can turn thumbnails off through ThumbnailsShowingEnable.
            if (ThumbnailsShowingEnable && detectingNode.Thumbnail != null)
            {
                Common.ExplorerManager.OnAddThumbnail(detectingNode);
            }            
        }

        #region events from DetectingNode

        private void detectingNode_Detected(IDetectingNode detectingNode)
        {
            // The event can arrive off the UI thread, so the update is posted to the list view's
            // thread; an item not in a list view drops it.
            if (ListView != null)
            {
                ListView.BeginInvoke(new DetectedDelegate(Inv_detectingNode_Detected), detectingNode);    
            }
        }

        private void Inv_detectingNode_Detected(IDetectingNode detectingNode)
        {
            try
            {
                // This runs as a posted call with no caller to catch errors, so exceptions are
                // reported through the explorer manager.
                FillDetectInfo();
            }
            catch(Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion

        #endregion

        #region events from base node
        
        private void node_Disposed(ICallDisposable node)
        {
            Unhook();
        }

        #endregion

        #region describe programmers behaviour

        protected virtual bool ThumbnailsShowingEnable
        {
            get { return true; }
        }

        public virtual void OnSelected(object sender, EventArgs e)
        {          
            Common.ExplorerManager.OnNodeSelected(node);
        }

        public virtual void OnMouseUp(object sender, MouseEventArgs e)
        {
            // The menu is created by the main factory on each mouse up and shown at the mouse
            // location; nothing is shown when the factory returns null.
            NodeControls.ContextMenus.IContextMenu menu = MainFactory.CreateContextMenu(node);
            if (menu != null)
            {
                menu.ContextMenu.Show(e.Location);
            }
        }

        public virtual void OnDoubleClick(object sender, EventArgs e)
        {
            DoEnter(sender as Views.BaseView);            
        }

        public virtual void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Return acts the same as a double click.
            if (e.KeyData == Keys.Return)
            {
                DoEnter(sender as Views.BaseView);
            }
        }
        #endregion

        #region Properties

        public INode INode
        {
            get { return node; }
        }

        #endregion

        #endregion

        #endregion

        #region nested classes

        /// <summary>
        /// Column headers for this row layout, in subitem order: name (300 wide, alphabetical),
        /// type (200, alphabetical) and size (200, numeric sort).
        /// </summary>
        public class ColumnsGenerator : IColumnsGenerator
        {
            #region IColumnsGenerator Members

            public DORLAFENControlLib.Controls.ListViewSorted.ColumnHeaderSorterCollection Headers
            {
                get
                {
                    return new DORLAFENControlLib.Controls.ListViewSorted.ColumnHeaderSorterCollection
                    {
                        new DORLAFENControlLib.Controls.ListViewSorted.ColumnHeaderSorter
                            (Common.ResourceManager.GetHeader("BaseListNode.Columns.Name"), 300,
                                DORLAFENControlLib.Controls.ListViewSorted.SortingType.Alphabetical),
                        new DORLAFENControlLib.Controls.ListViewSorted.ColumnHeaderSorter
                            (Common.ResourceManager.GetHeader("BaseListNode.Columns.Type"), 200,
                                DORLAFENControlLib.Controls.ListViewSorted.SortingType.Alphabetical),
                        new DORLAFENControlLib.Controls.ListViewSorted.ColumnHeaderSorter
                            (Common.ResourceManager.GetHeader("BaseListNode.Columns.Size"), 200,
                                DORLAFENControlLib.Controls.ListViewSorted.SortingType.Numerical)
                    };
                }
            }

            #endregion
        }

        #endregion

        #region static part
        /// <summary>
        /// Format string for the size column, loaded once for the type and shared by all items.
        /// </summary>
        protected static string strBytes = Common.ResourceManager.GetHeader("BaseListNode.BytesStr");
        #endregion
    }
}
