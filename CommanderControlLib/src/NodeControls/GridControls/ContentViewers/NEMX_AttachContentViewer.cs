/*
 * Paints the attachment icon in a message grid cell. It draws the deleted-attachment icon when the
 * message had attachments, the normal icon when it only has them, and nothing for non-message rows
 * or messages with neither flag.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using CommanderControlLib.NodeControls.GridControls;
using Elegant.Grid;
using LanneTra.Nodes.Storage.NEMX;

namespace CommanderControlLib.NodeControls.GridControls.ContentViewers
{
	public class NEMX_AttachContentViewer : ICellContentViewer
	{
		public  NEMX_AttachContentViewer()
		{
		}

		public Size Measure(Cell cell, Graphics g)
		{
			return new Size(36, 16);
		}

		/// <summary>
		/// Icon indices are looked up once, when the type is first used, and are shared by every
		/// viewer instance.
		/// </summary>
		static private int attIndex = Common.ImageKeeper.GetIconIndex("attach");
		static private int attIndexDeleted = Common.ImageKeeper.GetIconIndex("attach_deleted");

		public void Paint(Cell cell, Graphics g)
		{
			try
			{
				Rectangle r = cell.ContentRectangle;
				if (cell.GridControl.ImageList != null)
				{
					DataValue dataValue = (DataValue)cell.DataValue;
					NEMX_MessageNode message = dataValue.GridItem.Node as NEMX_MessageNode;
					if (message != null)
					{
						if (message.HasAttachments || message.HadAttachments)
						{
							Image image = null;
							// HadAttachments wins over HasAttachments when both are true.
							if (message.HadAttachments)
							{
								image = cell.GridControl.ImageList.Images[attIndexDeleted];
							}
							else
							{
								image = cell.GridControl.ImageList.Images[attIndex];
							}
							// Centers a 16-pixel-wide icon horizontally: a 36-pixel-wide content
							// rectangle gives delx 10, and the icon's top edge stays at the cell's
							// top.
							int delx = (r.Width - 16) / 2;
							g.DrawImage(image, r.X + delx, r.Y);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a bad DataValue cast, only goes to trace output, and
				// painting stops for this cell.
				Trace.WriteLine(ex);
			}
		}
	}
}
