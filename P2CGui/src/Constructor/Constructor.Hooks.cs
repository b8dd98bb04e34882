using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CommanderControlLib.CmdProcessing;
using CommanderControlLib.EventProcessors;
using CommanderControlLib.Forms;
using LanneTra.Model;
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
			Common.Model.ActiveCaseChanged += new CaseDelegate(Model_ActiveCaseChanged);
			Common.ExplorerManager.PipeProcessArguments += new CommanderControlLib.ProcessPipeArgumentsDelegate(ExplorerManager_PipeProcessArguments);
			Common.Config.LogOptions.LogOptionsChanged += new LogOptionsChangedDelegate(LogOptions_LogOptionsChanged);
			foreach (IEventProcessor processor in eventProcessors)
			{
				processor.Hook();
			}
			treeViewExplorer.Hook();
			treeViewHashes.Hook();
			treeViewBookmarks.Hook();
			treeViewTypes.Hook();
			taskList.Hook();
		}

		private void Unhook()
		{
			Common.ExplorerManager.ProcessException -= new LanneTra.Model.ProcessExceptionDelegate(ProcessException);
			Common.ExplorerManager.UpdateToolButtons -= new INodeDelegate(ExplorerManager_UpdateToolButtons);
			Common.ExplorerManager.AddNewEvidence -= new CommanderControlLib.AddNewEvidenceDelegate(ExplorerManager_AddNewEvidence);
			Common.Model.ActiveCaseChanged -= new CaseDelegate(Model_ActiveCaseChanged);
			Common.ExplorerManager.PipeProcessArguments -= new CommanderControlLib.ProcessPipeArgumentsDelegate(ExplorerManager_PipeProcessArguments);
			Common.Config.LogOptions.LogOptionsChanged -= new LogOptionsChangedDelegate(LogOptions_LogOptionsChanged);
			foreach (IEventProcessor processor in eventProcessors)
			{
				processor.Unhook();
			}
			treeViewExplorer.Unhook();
			treeViewHashes.Unhook();
			treeViewBookmarks.Unhook();
			treeViewTypes.Unhook();
			taskList.Unhook();
		}

		/// <summary>
		/// A second start handed its command line over the pipe: once this start has finished, the window
		/// takes it up as its own, after the user agrees to leave the active case.
		/// </summary>
		private void ExplorerManager_PipeProcessArguments(string commandLine)
		{
			pipeCommandLine = commandLine;
			pipeProcessingThread = new Thread(delegate()
			{
				waitForInitialization.WaitOne();
				UtilsLib.Generic.ObjectRef<bool> doContinue = new UtilsLib.Generic.ObjectRef<bool>(true);
				if (Common.Model.ActiveCase != null)
				{
					parentForm.Invoke(new ShowPipeWarningMessageDelegate(ShowPipeWarningMessage), new object[] { doContinue });
				}
				if (doContinue.Value)
				{
					parentForm.BeginInvoke(new ProcessPipeArguments2(ProcessPipeArguments));
				}
			});
			pipeProcessingThread.IsBackground = true;
			pipeProcessingThread.Start();
		}

		private void ShowPipeWarningMessage(UtilsLib.Generic.ObjectRef<bool> doContinue)
		{
			doContinue.Value = MessageBox.Show(parentForm, Common.ResourceManager.GetMessage("PipeArgumentsWarning"),
				Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
		}

		/// <summary>
		/// Opens the case of the handed command line and mounts its items, as the start does with its own.
		/// </summary>
		private void ProcessPipeArguments()
		{
			try
			{
				commandParser = new CommandParser(pipeCommandLine);
				if (commandParser.CasePath != "")
				{
					OpenCase(commandParser.CasePath, delegate(Case newCase)
					{
						if (commandParser.ToOpen.Count > 0)
						{
							StartAutoWork();
						}
					});
				}
				else if (commandParser.ToOpen.Count > 0)
				{
					if (Common.Model.ActiveCase != null)
					{
						StartAutoWork();
					}
					else
					{
						DoNewCase(delegate(Case newCase) { StartAutoWork(); });
					}
				}
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		private void Model_ActiveCaseChanged(Case _case)
		{
			parentForm.BeginInvoke(new CaseDelegate(Inv_Model_ActiveCaseChanged), new object[] { _case });
		}

		/// <summary>
		/// Gives the trees and the task list the nodes of the case that is active now, and the title its file name; with
		/// no case they are emptied, and the properties too.
		/// </summary>
		private void Inv_Model_ActiveCaseChanged(Case _case)
		{
			try
			{
				if (_case != null)
				{
					treeViewExplorer.RefillRootNode(_case.CaseNode);
					treeViewHashes.RefillRootNode(_case.HashesRootNode);
				}
				else
				{
					treeViewExplorer.TreeView.Nodes.Clear();
					treeViewHashes.TreeView.Nodes.Clear();
					((INodeProcessor)dockViewEventProcessor).OnNodeSelected(null);
				}
				parentForm.Text = CommanderControlLib.Common.GetApplicationTitle() + (_case != null ? " - " + System.IO.Path.GetFileName(_case.Path) : "");
				treeViewTypes.ActiveCaseChanged(_case);
				treeViewBookmarks.ActiveCaseChanged(_case);
				taskList.ActiveCaseChanged(_case);
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		/// <summary>
		/// Restores the viewer buttons as they were when the program last closed, and shows the
		/// logging state on its button.
		/// </summary>
		private void InitFinished()
		{
			toolStripButtonEmailData.Checked = Common.Config.EmailDataVisible;
			toolStripButtonText.Checked = Common.Config.TextViewerVisible;
			toolStripButtonHex.Checked = Common.Config.HexViewerVisible;
			toolStripButtonFileViewer.Checked = Common.Config.FileViewerVisible;
			Inv_LogOptions_LogOptionsChanged();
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
		/// Shows the new evidence form, which mounts the chosen sources into the active case.
		/// </summary>
		private void Inv_ExplorerManager_AddNewEvidence()
		{
			if (Common.Model.ActiveCase == null)
			{
				return;
			}
			using (NewEvidenceForm form = new NewEvidenceForm())
			{
				form.ShowDialog(parentForm);
			}
		}

		#endregion
	}
}
