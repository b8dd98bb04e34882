/*
 * One grid row for an index search result. It fills the link, size, hash and time cells from the
 * node's IndexResult, starts the generator's navigation when selected, and opens a URL on
 * double-click. Once the generator marks it deleted, it paints its text in the missing-item color.
 */
using System;
using LanneTra.NodesLogic;
using Elegant.Grid;
using LanneTra.Nodes.Types;
using LanneTra.Model;
using CommanderControlLib.NodeControls.GridControls.ContentViewers;

namespace CommanderControlLib.NodeControls.GridControls.Types
{
    public class IndexResultGridItem : BaseGridItem
    {
        private IndexResultNode indexResultNode;
        private bool deleted;

        public IndexResultGridItem(INode node, IGridColumnsGenerator columnsGenerator)
            :
            base(node, columnsGenerator)
        {
            // The node must be an IndexResultNode. FillData assigns this field again itself, so
            // the cells read the current node even if FillData runs before this line.
            this.indexResultNode = (IndexResultNode)this.node;
        }

        protected override void FillData()
        {
            base.FillData();
            IndexResultGridColumnGenerator igcg = (IndexResultGridColumnGenerator)this.columnsGenerator;
            this.indexResultNode = (IndexResultNode)this.node;
            // The link cell is true when ExternalLink is above zero, and false for zero or less.
            row[igcg.dataColumnLink] = new DataValue(this, this.indexResultNode.IndexResult.ExternalLink > 0);
            row[igcg.dataColumnSize] = new DataValue(this, this.indexResultNode.IndexResult.Size);
            row[igcg.dataColumnMd5] = new DataValue(this, this.indexResultNode.IndexResult.MD5);
            row[igcg.dataColumnSHA1] = new DataValue(this, this.indexResultNode.IndexResult.SHA1);
            // A missing time becomes an empty string. The cast to object lets both branches of the
            // conditional share a type.
            row[igcg.dataColumnCreationTime] = new DataValue(this,
                this.indexResultNode.IndexResult.CreationTime.HasValue ?
                (object)this.indexResultNode.IndexResult.CreationTime : "");
            row[igcg.dataColumnLastAccessTime] = new DataValue(this,
                this.indexResultNode.IndexResult.LastAccessTime.HasValue ?
                (object)this.indexResultNode.IndexResult.LastAccessTime : "");
            row[igcg.dataColumnLastModificationTime] = new DataValue(this,
                this.indexResultNode.IndexResult.LastModificationTime.HasValue ?
                (object)this.indexResultNode.IndexResult.LastModificationTime : "");
        }

        public override void OnDoubleClick(object sender, EventArgs e)
        {
            // The last path segment becomes an item query: "a/b/c.txt" opens as "a/b?item=c.txt".
            // A URL with no '/' is opened unchanged.
            string url = this.indexResultNode.URLfromDB;
            int index = url.LastIndexOf("/");
            if (index != -1)
            {
                url = string.Format("{0}?item={1}",
                    url.Substring(0, index),
                    url.Substring(index + 1));
            }
            Common.ExplorerManager.OnOpenURL(url);
        }

        /// <summary>
        /// Selecting a row starts navigation, which the generator runs on a worker thread or serves
        /// from its cache.
        /// </summary>
        public override void OnSelected(object sender, EventArgs e)
        {
            IndexResultGridColumnGenerator igcg = (IndexResultGridColumnGenerator)this.columnsGenerator;
            igcg.NavigateIndexResult(this);
        }

        public override void OnModifyCellStyle(object sender, ModifyCellStyleEventArgs e)
        {
            // This local hides the field. It tells the base whether the missing-item color was
            // applied, which happens only when the row is marked and the style is a TextCellStyle.
            bool deleted = false;
            if (this.deleted)
            {
                TextCellStyle style = e.Style as TextCellStyle;
                if (style != null)
                {
                    System.Drawing.Color color = Common.Config.MissingItemColor;
                    style.TextColor = color;
                    style.HoveredTextColor = color;
                    style.SelectedTextColor = color;
                    style.SelectedHoveredTextColor = color;
                    deleted = true;
                }
            }
            base.OnModifyCellStyle(sender, e, deleted);
        }

        /// <summary>
        /// A result counts as invalid only when the extension checker is on and the result is
        /// flagged as having an invalid extension.
        /// </summary>
        protected override bool IsExtensionValid()
        {
            if (Model.MainModel.Config.UseExtensionChecker
                && !this.indexResultNode.IndexResult.ValidExtension)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Nothing here clears the mark again. The generator sets it when navigation finds no
        /// storage, then repaints the grid.
        /// </summary>
        public void SetDeletedColor()
        {
            this.deleted = true;
        }

        public IndexResultNode IndexResultNode
        {
            get { return this.indexResultNode; }
        }
    }
}
