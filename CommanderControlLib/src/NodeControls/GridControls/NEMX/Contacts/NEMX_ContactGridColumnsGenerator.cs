/*
 * Sets up the grid for a folder of mail contacts by reusing the message-folder generator and then
 * discarding its layout. The base constructor first builds the full message layout. This
 * constructor then clears both the grid columns and the data table and rebuilds them with a check
 * column, a message-class icon column and seven contact fields. Contact record nodes get contact
 * grid items, and every other node falls back to the base's message handling.
 */
using System.Collections.Generic;
using System.Data;
using CommanderControlLib.NodeControls.GridControls.ContentViewers;
using Elegant.Grid;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Storage.NEMX.Contacts;
using LanneTra.NodesLogic;

namespace CommanderControlLib.NodeControls.GridControls.NEMX.Contacts
{
	public class NEMX_ContactGridColumnsGenerator : NEMX_FolderGridColumnsGenerator
	{
		/// <summary>
		/// Assigned near the end of the constructor when the data table is rebuilt, so the
		/// properties below return null until construction finishes.
		/// </summary>
		protected DataColumn dataColumnNickName, dataColumnEmail, dataColumnFirstName,
			dataColumnLastName, dataColumnCountry, dataColumnCity, dataColumnAddress;

		public DataColumn  DataColumnNickName
		{
			get { return dataColumnNickName;  }
		}
		public DataColumn DataColumnEmail
		{
			get { return dataColumnEmail;  }
		}
		public DataColumn DataColumnFirstName
		{
			get { return dataColumnFirstName;  }
		}
		public DataColumn DataColumnLastName
		{
			get { return dataColumnLastName;  }
		}
		public DataColumn DataColumnCountry
		{
			get { return dataColumnCountry;  }
		}
		public DataColumn DataColumnCity
		{
			get { return dataColumnCity;  }
		}
		public DataColumn DataColumnAddress
		{
			get { return dataColumnAddress;  }
		}

		/// <summary>
		/// Field initializers run before the base constructor, so these columns already exist when
		/// the base constructor calls the RestoreColumnsSizes override.
		/// </summary>
		protected Column columnNickName = new Column();
		protected Column columnEmail = new Column();
		protected Column columnFirstName = new Column();
		protected Column columnLastName = new Column();
		protected Column columnCountry = new Column();
		protected Column columnCity = new Column();
		protected Column columnAddress = new Column();

		public NEMX_ContactGridColumnsGenerator(INode node)
			: base(node)
		{
			// Drops the priority, flag, attach and other message columns the base constructor
			// added; they stay as fields but are not shown.
			columns.Clear();

			TextCellStyle tcs;

			// A fresh message-class column replaces the one the base created, so none of the base
			// instance's settings carry over.
			columnMessageClass = new ImageHeaderColumn(Common.ImageKeeper.GetIconIndex("document"));
			tcs = (TextCellStyle)columnMessageClass.CellStyles[typeof(TextCellStyle)];
			tcs.CustomContentViewerType = typeof(NEMX_MessageClassContentViewer);

			//headers
			columnMessageClass.HeaderText = Common.ResourceManager.GetHeader("EmailView.columnMessageClass");
			columnNickName.HeaderText = Common.ResourceManager.GetHeader(Common.ResourceManager.GetHeader("Properties.NEMX.contacts_nick_name"));
			columnEmail.HeaderText = Common.ResourceManager.GetHeader(Common.ResourceManager.GetHeader("Properties.NEMX.contacts_email"));
			columnFirstName.HeaderText = Common.ResourceManager.GetHeader(Common.ResourceManager.GetHeader("Properties.NEMX.contacts_first_name"));
			columnLastName.HeaderText = Common.ResourceManager.GetHeader(Common.ResourceManager.GetHeader("Properties.NEMX.contacts_last_name"));
			columnCountry.HeaderText = Common.ResourceManager.GetHeader(Common.ResourceManager.GetHeader("Properties.NEMX.contacts_country"));
			columnCity.HeaderText = Common.ResourceManager.GetHeader(Common.ResourceManager.GetHeader("Properties.NEMX.contacts_city"));
			columnAddress.HeaderText = Common.ResourceManager.GetHeader(Common.ResourceManager.GetHeader("Properties.NEMX.contacts_address"));

			// Widths are set before the columns are added; see the override below for the values.
			RestoreColumnsSizes();

			// Display order: check, message class, then the seven contact fields.
			columns.AddRange(new Column[] {
				columnCheck, columnMessageClass, 

				columnNickName, columnEmail, columnFirstName, columnLastName,
				columnCountry, columnCity, columnAddress
				});


			SetColumnsDataProperties();

			// Removes the table columns the base added. Each data column is named from the
			// matching grid column's DataPropertyName, so this must follow
			// SetColumnsDataProperties, and the table order here need not match the display order.
			table.Columns.Clear();
			dataColumnCheck = table.Columns.Add(columnCheck.DataPropertyName, typeof(DataValue));

			dataColumnNickName = table.Columns.Add(columnNickName.DataPropertyName, typeof(DataValue));
			dataColumnMessageClass = table.Columns.Add(columnMessageClass.DataPropertyName, typeof(DataValue));

			dataColumnFirstName = table.Columns.Add(columnFirstName.DataPropertyName, typeof(DataValue));
			dataColumnLastName  = table.Columns.Add(columnLastName.DataPropertyName, typeof(DataValue));
			dataColumnCountry   = table.Columns.Add(columnCountry.DataPropertyName, typeof(DataValue));
			dataColumnCity      = table.Columns.Add(columnCity.DataPropertyName, typeof(DataValue));
			dataColumnAddress   = table.Columns.Add(columnAddress.DataPropertyName, typeof(DataValue));
			dataColumnEmail     = table.Columns.Add(columnEmail.DataPropertyName, typeof(DataValue));
		}

		/// <summary>
		/// A contact record gets an NEMX_ContactGridItem; any other node goes to the base, which
		/// makes a message grid item for messages and returns null for everything else.
		/// </summary>
		public override BaseGridItem CreateGridItem(INode node)
		{
			if (node is NEMX_ContactRecordNode)
			{
				return new NEMX_ContactGridItem(node, this);
			}
			return base.CreateGridItem(node);
		}

		/// <summary>
		/// This override also runs from the base constructor's RestoreColumnsSizes call, before
		/// this constructor's body. The null checks keep it from failing on any column not yet
		/// assigned. Icon columns get 32 and text columns 140.
		/// </summary>
		public override void RestoreColumnsSizes()
		{
			if (columnMessageClass != null) columnMessageClass.Width = 32;

			if (columnCheck != null) columnCheck.Width = 32; 
			if (columnNickName != null) columnNickName.Width = 140;
			if (columnEmail != null) columnEmail.Width = 140;
			if (columnFirstName != null) columnFirstName.Width = 140;
			if (columnLastName != null) columnLastName.Width = 140;
			if (columnCountry != null) columnCountry.Width = 140;
			if (columnCity != null) columnCity.Width = 140;
			if (columnAddress != null) columnAddress.Width = 140;
		}

		/// <summary>
		/// Only NEMX_MessageNode instances have their parameters parsed; any other node leaves the
		/// dictionary as passed.
		/// </summary>
		public override void OnProcessParameters(INode node, Dictionary<string, string> parameters)
		{
			NEMX_MessageNode message = node as NEMX_MessageNode;
			if (message != null)
			{
				Common.ExplorerManager.OnParseMailContentParameters(message, parameters);
			}
		}

		protected override void SetGridOptions(BoundGridControl grid)
		{
			// Base options apply first, then only the vertical border color is changed to the
			// system control color.
			base.SetGridOptions(grid);
			grid.CellVerticalBorderColor = System.Drawing.SystemColors.Control;
		}
	}
}
