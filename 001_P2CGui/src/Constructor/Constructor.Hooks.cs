using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommanderControlLib.CmdProcessing;
using LanneTra.NodesLogic;

namespace P2CGui.Constructor
{
	public partial class Constructor
	{
		#region Explorer manager events

		/// <summary>
		/// Joins the main window to the events of ExplorerManager.
		/// </summary>
		private void Hook()
		{
			Common.ExplorerManager.ProcessException += new LanneTra.Model.ProcessExceptionDelegate(ProcessException);
			Common.ExplorerManager.UpdateToolButtons += new INodeDelegate(ExplorerManager_UpdateToolButtons);
			Common.ExplorerManager.AddNewEvidence += new CommanderControlLib.AddNewEvidenceDelegate(ExplorerManager_AddNewEvidence);
		}

		private void Unhook()
		{
			Common.ExplorerManager.ProcessException -= new LanneTra.Model.ProcessExceptionDelegate(ProcessException);
			Common.ExplorerManager.UpdateToolButtons -= new INodeDelegate(ExplorerManager_UpdateToolButtons);
			Common.ExplorerManager.AddNewEvidence -= new CommanderControlLib.AddNewEvidenceDelegate(ExplorerManager_AddNewEvidence);
		}

		/// <summary>
		/// Restores the viewer buttons as they were when the program last closed.
		/// </summary>
		private void InitFinished()
		{
			toolStripButtonEmailData.Checked = Common.Config.EmailDataVisible;
			toolStripButtonText.Checked = Common.Config.TextViewerVisible;
			toolStripButtonHex.Checked = Common.Config.HexViewerVisible;
			toolStripButtonFileViewer.Checked = Common.Config.FileViewerVisible;
		}

		/// <summary>
		/// The case commands are enabled only while a case is open.
		/// </summary>
		private void ExplorerManager_UpdateToolButtons(INode node)
		{
			if (parentForm.InvokeRequired)
			{
				parentForm.BeginInvoke(new INodeDelegate(ExplorerManager_UpdateToolButtons), new object[] { node });
				return;
			}
			bool caseOpen = Common.Model.ActiveCase != null;
			foreach (ToolStripItem item in new ToolStripItem[] { toolStripButtonAddEvidence, toolStripButtonRefresh, toolStripButtonRefreshAll,
				toolStripButtonAddToSearch, toolStripButtonSearchWizard, toolStripButtonExport, toolStripButtonStartIndexing,
				toolStripButtonIndexReport, toolStripButtonGenerateReport, toolStripButtonStartCounting, toolStripButtonAddBookmark })
			{
				item.Enabled = caseOpen;
			}
			toolStripButtonBack.Enabled = caseOpen;
			toolStripButtonForward.Enabled = caseOpen;
		}

		private void ExplorerManager_AddNewEvidence()
		{
			parentForm.BeginInvoke(new MethodInvoker(Inv_ExplorerManager_AddNewEvidence));
		}

		/// <summary>
		/// Asks for an evidence file and mounts it into the active case.
		/// </summary>
		private void Inv_ExplorerManager_AddNewEvidence()
		{
			if (Common.Model.ActiveCase == null)
			{
				return;
			}
			using (OpenFileDialog openFileDialog = new OpenFileDialog())
			{
				openFileDialog.InitialDirectory = Common.Config.LastEvidenceFolder;
				openFileDialog.Multiselect = true;
				if (openFileDialog.ShowDialog(parentForm) != DialogResult.OK)
				{
					return;
				}
				List<SourceItem> items = new List<SourceItem>();
				foreach (string fileName in openFileDialog.FileNames)
				{
					items.Add(new SourceItem(fileName, false));
				}
				Common.Config.LastEvidenceFolder = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
				new EvidenceMounter().MountItems(items, false);
			}
		}

		#endregion
	}
}
