/*
 * Context menu for report result nodes that adds two items to the CSV-export menu it inherits. One
 * exports the selected nodes. The other writes MD5 hashes of the selected index results into a
 * hash group chosen in a form. CheckMenus enables the MD5 item only when the active case has at
 * least one hash node.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using LanneTra.NodesLogic;
using LanneTra.Nodes.Types;
using LanneTra.Model;
using LanneTra.Nodes.Hashes;


using CommanderControlLib.Forms;

namespace CommanderControlLib.NodeControls.ContextMenus
{
	public class ReportResultContextMenu : CsvExportableContextMenu
	{
		private ToolStripMenuItem menuItemAcquireSelection;
		private ToolStripMenuItem menuItemAddMD5;


		public ReportResultContextMenu(INode node) : base(node)
		{

			menuItemAcquireSelection = new ToolStripMenuItem(Common.ResourceManager.GetHeader("Acquiring.AcquireStream"),
				Common.ImageKeeper.GetImage("export"), new EventHandler(AcquireIndexResult));
			menuItemAddMD5 = new ToolStripMenuItem(Common.ResourceManager.GetHeader("IndexResultContextMenu.AddMd5File"),
				Common.ImageKeeper.GetImage("addmd5"), new EventHandler(AddMd5));

			contextMenu.Items.Add(menuItemAcquireSelection);

			multiSelectItems.Add(menuItemAcquireSelection);
			multiSelectItems.Add(menuItemAddMD5);

			this.columnOffset = 2;			
		}

		protected void AcquireIndexResult(object sender, EventArgs e)
		{
			INodeCollection nodes = null;

			// Without a multi-select provider, only the node this menu was built for is exported.
			if(this.multiSelectProvider == null)
			{
				nodes = new INodeCollection(node);
			}
			else
			{
				nodes = multiSelectProvider.SelectedNodes;
			}

			if (nodes != null && nodes.Count>0)
			{
				Common.ExplorerManager.OnExportData(null, nodes);
			}
			
		}

		/// <summary>
		/// For each selected IndexResultNode, records its MD5 with a description; other node types
		/// are skipped. For example, URLfromDB "case/Pics_3/a.jpg" splits to [case, Pics_3, a.jpg].
		/// The second-to-last part, "Pics_3", is cut at its last underscore to "Pics", which gives
		/// "a.jpg from folder Pics".
		/// </summary>
		public void AddMd5(object sender, EventArgs e)
		{
			try
			{
				INodeCollection nodes = multiSelectProvider.SelectedNodes;
			
				IndexedMD5Form form = new IndexedMD5Form( nodes);
				if ( form.ShowDialog() == DialogResult.OK)
				{
					string group = form.Group;
					
					Dictionary<string,string> md5List = new Dictionary<string, string>();
					foreach(INode cn in nodes)
					{
						IndexResultNode irn = cn as IndexResultNode;
						if(irn!=null)
						{
							StringBuilder ss = new StringBuilder();
							ss.Append(irn.IndexResult.Name);
							ss.Append(" from folder ");
							String[] path = irn.URLfromDB.Split(new char[]{'/'});
							String folder = path[path.GetLength(0)-2];
							int indexOfUnderscore = folder.LastIndexOf('_');
							if(indexOfUnderscore>-1)
								folder = folder.Remove(folder.LastIndexOf('_'));
							ss.Append(folder);
							
							String investigator = LanneTra.Model.Model.MainModel.ActiveCase.Info.InvestigatorName;
							// The "was added by" part is appended only when an investigator name
							// is set.
							if(investigator.Length != 0)
							{
								ss.Append(" was added by ");
								ss.Append(investigator);
							}
							// A repeated MD5 keeps the description of the first result with
							// that hash.
							if (!md5List.ContainsKey(irn.IndexResult.MD5))
								md5List.Add(irn.IndexResult.MD5, ss.ToString());
						}
					}
					// The group gets all collected hashes in one call, and then the table node's
					// last-modified property is updated.
					form.tablenode.AddGroupMD5(group, md5List);
					
					form.tablenode.UpdateLastModifiedProperty();
				}
			}
			catch( Exception ex)
			{
				Common.ExplorerManager.OnProcessException(ex);
			}
		}

		public override void CheckMenus()
		{
			try
			{
				base.CheckMenus();
				// The MD5 item is enabled only when the active case's hashes root has child nodes
				// to choose a group from.
				menuItemAddMD5.Enabled = LanneTra.Model.Model.MainModel.ActiveCase.HashesRootNode.Nodes.Count>0;
			}
			catch( Exception e)
			{
				Common.ExplorerManager.OnProcessException(e);
			}
		}
	}
}
