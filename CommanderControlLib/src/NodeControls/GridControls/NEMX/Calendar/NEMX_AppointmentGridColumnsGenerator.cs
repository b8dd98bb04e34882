/*
 * Builds the grid columns and the backing DataTable for appointment listings. It replaces the
 * inherited folder layout with eleven columns: check, priority, message class, flag, attachment,
 * recurrence, subject, location, start, end and created. The constructor clears the inherited grid
 * columns and creates image-header columns with custom content viewers. It then sets header texts
 * and widths and adds the columns in display order. Only after that does it rebuild the table
 * columns from each column's DataPropertyName, so the data columns line up with the grid columns.
 */
using System.Drawing;
using System.Data;
using Elegant.Grid;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Storage.NEMX.Calendar;

using System.Collections.Generic;
using CommanderControlLib.NodeControls.GridControls.ContentViewers;

namespace CommanderControlLib.NodeControls.GridControls.NEMX.Calendar
{
	public class NEMX_AppointmentGridColumnsGenerator : NEMX_FolderGridColumnsGenerator
	{
		/// <summary>
		/// Null until the constructor body assigns them, which is why RestoreColumnsSizes checks
		/// them for null before setting widths.
		/// </summary>
		protected Column columnRecurence;
		protected Column columnAttach;

		/// <summary>
		/// Each is the table column named after the matching grid column's DataPropertyName. A row
		/// indexed with it fills that grid column's cells.
		/// </summary>
		protected DataColumn dataColumnRecurence;
		protected DataColumn dataColumnLocation;
		protected DataColumn dataColumnStart;
		protected DataColumn dataColumnEnd;
		protected DataColumn dataColumnAttach;

        public DataColumn DataColumnRecurence { get { return this.dataColumnRecurence; } }
        public DataColumn DataColumnAttach { get { return dataColumnAttach; } }
        public DataColumn DataColumnLocation { get { return dataColumnLocation; } }
        public DataColumn DataColumnStart { get { return dataColumnStart; } }
        public DataColumn DataColumnEnd { get { return dataColumnEnd; } }

		/// <summary>
		/// Field initializers run before the base constructor, so these three columns exist even if
		/// a virtual call reaches them early.
		/// </summary>
		protected Column columnLocation = new Column();
        protected Column columnStart = new Column();
        protected Column columnEnd = new Column();

        public NEMX_AppointmentGridColumnsGenerator(INode node)
            : base(node)
        {
            // Drops the folder columns the base set up, so that only the list added below is
            // shown.
            this.columns.Clear();

			// The cast assumes the style stored under TextCellStyle really is a TextCellStyle.
			// Swapping its viewer type changes how every cell in the column is drawn.
			this.columnPriority = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("mailpriority"));
			TextCellStyle cellStylePriority = (TextCellStyle)this.columnPriority.CellStyles[typeof(TextCellStyle)];
			cellStylePriority.CustomContentViewerType = typeof(NEMX_PriorityContentViewer);

			this.columnAttach = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("attach"));
			TextCellStyle cellStyleAttach = (TextCellStyle)this.columnAttach.CellStyles[typeof(TextCellStyle)];
			cellStyleAttach.CustomContentViewerType = typeof(ContentViewers.NEMX_AttachContentViewer);

			// The flag slot is drawn with NEMX_DeletedContentViewer.
			this.columnFlag = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("mailflag"));
			TextCellStyle cellStyleFlag = (TextCellStyle)this.columnFlag.CellStyles[typeof(TextCellStyle)];
			cellStyleFlag.CustomContentViewerType = typeof(ContentViewers.NEMX_DeletedContentViewer);

			this.columnRecurence = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("recurence"));
			TextCellStyle cellStyleRecurence = (TextCellStyle)this.columnRecurence.CellStyles[typeof(TextCellStyle)];
			cellStyleRecurence.CustomContentViewerType = typeof(NEMX_AppointmentRecurenceContentView);

			this.columnMessageClass = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("document"));
			TextCellStyle cellStyleClass = (TextCellStyle)this.columnMessageClass.CellStyles[typeof(TextCellStyle)];
			cellStyleClass.CustomContentViewerType = typeof(NEMX_MessageClassContentViewer);

			// The inherited check column is reused unchanged, except that its cells are drawn by
			// the checkbox viewer.
			TextCellStyle cellStyleChecked = (TextCellStyle)this.columnCheck.CellStyles[typeof(TextCellStyle)];
            cellStyleChecked.CustomContentViewerType = typeof(NodeControls.GridControls.ContentViewers.CheckBoxContentViewer);

			this.columnPriority.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnPriority");
			this.columnMessageClass.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnMessageClass");
			this.columnFlag.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnFlag");
			this.columnAttach.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnAttach");
			this.columnSubject.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnSubject");
			this.columnRecurence.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnRecurence");
			this.columnStart.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnStart");
			this.columnEnd.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnEnd");
			this.columnCreated.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnCreated");
			this.columnLocation.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnLocation");


			// Sets the inherited widths first and then the appointment overrides. This happens
			// before the columns are added.
			this.RestoreColumnsSizes();

			// The order of this array is the display order of the columns.
			this.columns.AddRange(new Column[] {	this.columnCheck,
													this.columnPriority,
													this.columnMessageClass,
													this.columnFlag,
													this.columnAttach,
													this.columnRecurence,
													this.columnSubject,
													this.columnLocation,
													this.columnStart,
													this.columnEnd,
													this.columnCreated});

            // Must run before the table columns are created, because each table column takes its
            // name from DataPropertyName.
            SetColumnsDataProperties();

            // Removes the inherited table columns. The base data-column fields are then reassigned
            // below, in the same order as the grid columns.
            this.table.Columns.Clear();

            this.dataColumnCheck = this.table.Columns.Add(this.columnCheck.DataPropertyName, typeof(DataValue));
            this.dataColumnPriority = this.table.Columns.Add(this.columnPriority.DataPropertyName, typeof(DataValue));
			this.dataColumnMessageClass = this.table.Columns.Add(this.columnMessageClass.DataPropertyName, typeof(DataValue));
			this.dataColumnFlag = this.table.Columns.Add(this.columnFlag.DataPropertyName, typeof(DataValue));
			this.dataColumnAttach = this.table.Columns.Add(this.columnAttach.DataPropertyName, typeof(DataValue));
			this.dataColumnRecurence = this.table.Columns.Add(this.columnRecurence.DataPropertyName, typeof(DataValue));
            this.dataColumnSubject = this.table.Columns.Add(this.columnSubject.DataPropertyName, typeof(DataValue));
			this.dataColumnLocation = this.table.Columns.Add(this.columnLocation.DataPropertyName, typeof(DataValue));
            this.dataColumnStart = this.table.Columns.Add(this.columnStart.DataPropertyName, typeof(DataValue));
            this.dataColumnEnd = this.table.Columns.Add(this.columnEnd.DataPropertyName, typeof(DataValue));
            this.dataColumnCreated = this.table.Columns.Add(this.columnCreated.DataPropertyName, typeof(DataValue));
		}

		/// <summary>
		/// Appointment nodes get an appointment grid item bound to this generator. Any other node
		/// falls back to the folder generator's item.
		/// </summary>
		public override BaseGridItem CreateGridItem(LanneTra.NodesLogic.INode node)
		{
			if (node is NEMX_AppointmentNode)
			{
			    return new NEMX_AppointmentGridItem(node, this);
			}
			else
			{
				return base.CreateGridItem(node);
			}
		}

		/// <summary>
		/// Takes the folder widths from the base and then fixes the appointment columns, in pixels:
		/// recurrence 30, attachment 32, subject 300, start and end 140 each.
		/// </summary>
		public override void RestoreColumnsSizes()
		{
			base.RestoreColumnsSizes();
			if (this.columnRecurence != null)
			{
				this.columnRecurence.Width = 30;
			}
			if (this.columnAttach != null)
			{
				this.columnAttach.Width = 32;
			}
			if (this.columnSubject != null)
			{
				this.columnSubject.Width = 300;
			}
			if (this.columnStart != null)
			{
				this.columnStart.Width = 140;
			}
			if (this.columnEnd != null)
			{
				this.columnEnd.Width = 140;
			}
		}

		/// <summary>
		/// Only message nodes are passed on for mail content parsing. Other nodes and null are
		/// ignored, and the base handler is not called.
		/// </summary>
		public override void OnProcessParameters(INode node, System.Collections.Generic.Dictionary<string, string> parameters)
		{
			NEMX_MessageNode mail = node as NEMX_MessageNode;
			if (mail != null)
			{
				Common.ExplorerManager.OnParseMailContentParameters(mail, parameters);
			}
		}

		protected override void SetGridOptions(Elegant.Grid.BoundGridControl grid)
		{
			base.SetGridOptions(grid);
			// Vertical cell borders use the system control colour, on top of the base grid
			// options.
			grid.CellVerticalBorderColor = System.Drawing.SystemColors.Control;
		}
	}
}
