/*
 * Defines the grid layout for a mail folder view: fifteen display columns, a matching DataTable of
 * DataValue columns, and a grid item for each message node. The constructor runs in a fixed order.
 * It creates the icon columns and their content viewers, sets headers, then widths, adds the
 * columns in display order and assigns data properties. Last, it rebuilds the table columns from
 * those property names. The DataColumn fields filled at the end are exposed through read-only
 * properties, and subclasses can clear and rebuild both lists.
 */
using System.Collections.Generic;
using System.Data;
using CommanderControlLib.NodeControls.GridControls.ContentViewers;
using Elegant.Grid;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls.NEMX
{
	public class NEMX_FolderGridColumnsGenerator : BaseGridColumnsGenerator
	{
		public NEMX_FolderGridColumnsGenerator(INode node)
			: base(node)
		{
			// Starts from an empty column list, so only the columns added below are shown.
			columns.Clear();

			//priority
			columnPriority = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("mailpriority"));
			// Each icon column renders through its own content viewer type, set on the column's
			// TextCellStyle; the cast throws if the style stored for that type is not a
			// TextCellStyle.
			TextCellStyle tcs = (TextCellStyle)columnPriority.CellStyles[typeof(TextCellStyle)];
			tcs.CustomContentViewerType = typeof(NEMX_PriorityContentViewer);

			//attach
			columnAttach = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("attach"));
			TextCellStyle tcsA = (TextCellStyle)columnAttach.CellStyles[typeof(TextCellStyle)];
			tcsA.CustomContentViewerType = typeof(NEMX_AttachContentViewer);

			//deleted
			columnFlag = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("mailflag"));
			TextCellStyle tcsD = (TextCellStyle)columnFlag.CellStyles[typeof(TextCellStyle)];
			tcsD.CustomContentViewerType = typeof(NEMX_DeletedContentViewer);

			//MessageClass
			columnMessageClass = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("document"));
			TextCellStyle tcsM = (TextCellStyle)columnMessageClass.CellStyles[typeof(TextCellStyle)];
			tcsM.CustomContentViewerType = typeof(NEMX_MessageClassContentViewer);

			//check
			TextCellStyle tcsC = (TextCellStyle)columnCheck.CellStyles[typeof(TextCellStyle)];
			// columnCheck comes from the base class and only gets its checkbox viewer here.
			tcsC.CustomContentViewerType = typeof(CheckBoxContentViewer);

			//headers
			columnPriority.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnPriority");
			columnMessageClass.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnMessageClass");
			columnFlag.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnFlag");
			columnAttach.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnAttach");
			columnSubject.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnSubject");
			columnFrom.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnFrom");
			columnTo.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnTo");
			columnCreated.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnCreated");
			columnSent.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnSent");
			columnReceived.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnReceived");
			columnLastModified.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnLastModified");
			columnDeleted.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnDeleted");
			columnSize.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnSize");
			columnInfo.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnInfo");

			// Must come after the four icon columns are created, because RestoreColumnsSizes in
			// this class does no null checks.
			RestoreColumnsSizes();

			// This is the left-to-right display order, with the check column first.
			columns.AddRange(new Column[] {
															columnCheck, 
															columnPriority, columnMessageClass, columnFlag, columnAttach,
								columnSubject, columnFrom, columnTo, 
								columnCreated, columnSent, columnReceived, columnLastModified, 
								columnDeleted, columnSize, columnInfo
			});


			// Runs before the table is built, since each data column below is named from a grid
			// column's DataPropertyName.
			SetColumnsDataProperties();

			// Removes any table columns from the base. It then adds one DataValue column per
			// display column, fifteen in all, in the same order as the grid.
			table.Columns.Clear();
			dataColumnCheck = table.Columns.Add(columnCheck.DataPropertyName, typeof(DataValue));

			dataColumnPriority = table.Columns.Add(columnPriority.DataPropertyName, typeof(DataValue));
			dataColumnMessageClass = table.Columns.Add(columnMessageClass.DataPropertyName, typeof(DataValue));
			dataColumnFlag = table.Columns.Add(columnFlag.DataPropertyName, typeof(DataValue));
			dataColumnAttach = table.Columns.Add(columnAttach.DataPropertyName, typeof(DataValue));
			
			dataColumnSubject = table.Columns.Add(columnSubject.DataPropertyName, typeof(DataValue));
			dataColumnFrom = table.Columns.Add(columnFrom.DataPropertyName, typeof(DataValue));
			dataColumnTo			= table.Columns.Add(columnTo.DataPropertyName, typeof(DataValue));
			dataColumnCreated		= table.Columns.Add(columnCreated.DataPropertyName, typeof(DataValue));
			dataColumnSent			= table.Columns.Add(columnSent.DataPropertyName, typeof(DataValue));
			dataColumnReceived		= table.Columns.Add(columnReceived.DataPropertyName, typeof(DataValue));
			dataColumnLastModified	= table.Columns.Add(columnLastModified.DataPropertyName, typeof(DataValue));
			dataColumnDeleted		= table.Columns.Add(columnDeleted.DataPropertyName, typeof(DataValue));
			dataColumnSize			= table.Columns.Add(columnSize.DataPropertyName, typeof(DataValue));
			dataColumnInfo			= table.Columns.Add(columnInfo.DataPropertyName, typeof(DataValue));
		}

		/// <summary>
		/// Only message nodes get a grid item; any other node returns null.
		/// </summary>
		public override BaseGridItem CreateGridItem(INode node)
		{
			if (node is NEMX_MessageNode)
			{
				return new NEMX_MessageGridItem(node, this);
			}
			return null;
		}

		/// <summary>
		/// The four icon columns are created in the constructor, while the text columns below are
		/// created by their field initializers.
		/// </summary>
		protected Column columnPriority;
		public DataColumn DataColumnPriority
		{
			get { return dataColumnPriority; }
		}
		protected Column columnMessageClass;
		public DataColumn DataColumnMessageClass
		{
			get { return dataColumnMessageClass; }
		}
		protected Column columnFlag;
		public DataColumn DataColumnFlag
		{
			get { return dataColumnFlag; }
		}
		protected Column columnAttach;
		public DataColumn DataColumnAttach
		{
			get { return dataColumnAttach; }
		}

		protected Column columnSubject = new Column();
		public DataColumn DataColumnSubject
		{
			get { return dataColumnSubject; }
		}
		protected Column columnFrom = new Column();
		public DataColumn DataColumnFrom
		{
			get { return dataColumnFrom; }
		}
		protected Column columnTo = new Column();
		public DataColumn DataColumnTo
		{
			get { return dataColumnTo; }
		}
		protected Column columnCreated = new Column();
		public DataColumn DataColumnCreated
		{
			get { return dataColumnCreated; }
		}
		protected Column columnSent = new Column();
		public DataColumn DataColumnSent
		{
			get { return dataColumnSent; }
		}
		protected Column columnReceived = new Column();
		public DataColumn DataColumnReceived
		{
			get { return dataColumnReceived; }
		}
		protected Column columnLastModified = new Column();
		public DataColumn DataColumnLastModified
		{
			get { return dataColumnLastModified; }
		}
		protected Column columnDeleted = new Column();
		public DataColumn DataColumnDeleted
		{
			get { return dataColumnDeleted; }
		}
		protected Column columnSize = new Column();
		public DataColumn DataColumnSize
		{
			get { return dataColumnSize; }
		}
		protected Column columnInfo = new Column();
		public DataColumn DataColumnInfo
		{
			get { return dataColumnInfo; }
		}

		/// <summary>
		/// Assigned from table.Columns.Add at the end of the constructor.
		/// </summary>
		protected DataColumn dataColumnPriority, dataColumnMessageClass, dataColumnFlag, dataColumnAttach, dataColumnSubject,
			dataColumnFrom, dataColumnTo, dataColumnCreated, dataColumnSent, dataColumnReceived, dataColumnLastModified,
			dataColumnDeleted, dataColumnSize, dataColumnInfo;

		/// <summary>
		/// Icon columns are 32 wide, the subject 300 and every other text column 140. There are no
		/// null checks, so the icon columns must already exist when this is called.
		/// </summary>
		public override void RestoreColumnsSizes()
		{
			columnCheck.Width = 32;
			columnPriority.Width = 32;
			columnMessageClass.Width = 32;
			columnFlag.Width = 32;
			columnAttach.Width = 32;

			columnSubject.Width = 300;
			columnFrom.Width = 140;
			columnTo.Width = 140;
			columnCreated.Width = 140;
			columnSent.Width = 140;
			columnReceived.Width = 140;
			columnLastModified.Width = 140;
			columnDeleted.Width = 140;
			columnSize.Width = 140;
			columnInfo.Width = 140;
		}

		/// <summary>
		/// Fills parameters only for message nodes, through the explorer manager; any other node
		/// leaves them as passed.
		/// </summary>
		public override void OnProcessParameters(INode node, Dictionary<string, string> parameters)
		{
			NEMX_MessageNode message = node as NEMX_MessageNode;
			if (message != null)
			{
				Common.ExplorerManager.OnParseMailContentParameters(message, parameters);
			}
		}

		/// <summary>
		/// Calls the base first so its options stay in force, then changes only the vertical cell
		/// border color.
		/// </summary>
		protected override void SetGridOptions(BoundGridControl grid)
		{
			base.SetGridOptions(grid);
			grid.CellVerticalBorderColor = System.Drawing.SystemColors.Control;
		}
	}
}
