/*
 * Bridges events raised by the shared Common.Model onto the WinForms UI. Hook subscribes one
 * handler per model event and Unhook removes the same set, so the two lists must be kept in step.
 * Most handlers check InvokeRequired and use a blocking Invoke to move to parentForm's thread,
 * then call an Inv_ method that shows dialogs, closes dock documents, or edits a list or ObjectRef
 * the model passed in, so those edits are done by the time the event call returns. Failures are
 * passed either to the processException callback given to the constructor or to
 * Common.ExplorerManager.OnProcessException. DevLog lines are written to the file trace listener
 * when one was supplied.
 */
using CommanderControlLib.Forms;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.Views;
using LanneTra.Model;
using LanneTra.NodesLogic;
using LanneTra.Nodes;
using LanneTra.Nodes.Hashes;
using System.Diagnostics;
using System;
using System.Collections.Generic;
using UtilsLib.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;
using LanneTra.Nodes.Storage;
using LanneTra.Tasks;

namespace CommanderControlLib.EventProcessors
{
    /// <summary>
    /// Опрабатывает события Model и его дочерних классов
    /// </summary>
    public class ModelProcessor : IEventProcessor
    {
        /// <summary>
        /// Owner window for every dialog and message box here, and the control whose thread Invoke
        /// and BeginInvoke marshal to.
        /// </summary>
        private Form parentForm;
        /// <summary>
        /// Its Documents collection is scanned when evidence is deleted.
        /// </summary>
        private DockPanel dockPanel;
        /// <summary>
        /// May be null, in which case ProcessException discards the exception.
        /// </summary>
        private ProcessExceptionDelegate processException;
        /// <summary>
        /// May be null, in which case DevLog output is dropped.
        /// </summary>
        private TraceListener fileTraceListener;

        /// <summary>
        /// Only stores the dependencies; no model events are received until Hook is called.
        /// </summary>
        public ModelProcessor(Form parentForm, DockPanel dockPanel, ProcessExceptionDelegate processException, TraceListener fileTraceListener)
        {
            this.parentForm = parentForm;
            this.dockPanel = dockPanel;
            this.processException = processException;
            this.fileTraceListener = fileTraceListener;
        }

        #region Hooking
        /// <summary>
        /// подписывает события
        /// </summary>
        public void Hook()
        {
            // Each call adds another subscription, so calling Hook twice without Unhook makes
            // every handler run twice per event.
            Common.Model.LinkAttachedHashes += new LinkAttachedHashesDelegate(Model_LinkAttachedHashes);
            Common.Model.FoundNotValidHashes += new DatabaseRootNodesDelegate(Model_FoundNotValidHashes);
            Common.Model.FoundChangedHashes += new DatabaseRootNodesDelegate(Model_FoundChangedHashes);
            //обработка событий DevLog
            Common.Model.DevLog.Log += new LanneTra.NativeWrappers.LogWrapper.LogDelegate(devLog_Log);

            Common.Model.ProcessException += new ProcessExceptionDelegate(ProcessException);
            Common.Model.AddNativeImage += new AddNativeImageDelegate(Model_AddNativeImage);
            Common.Model.SyncronizeImageLists += new ThreadStart(Model_SyncronizeImageLists);

            // Монтирование образа
            Common.Model.MountVirtualFolder += new MountVirtualFolderDelegate(Model_MountVirtualFolder);

            Common.Model.GetEvidenceNameEvent += new GetEvidenceNameDelegate(Model_GetEvidenceName);
            Common.Model.ManyResultSearchReached += new ManyResultSearchReachedDelegate(Model_ManyResultSearchReached);
            Common.Model.EvidenceDeleted += Model_EvidenceDeleted;

            Common.Model.UpdateEvidenceSource += Model_UpdateEvidenceSource;
        }

        /// <summary>
        /// отписывает события
        /// </summary>
        public void Unhook()
        {
            // A freshly created delegate still removes the one Hook added, because delegate
            // equality compares target and method.
            Common.Model.LinkAttachedHashes -= new LinkAttachedHashesDelegate(Model_LinkAttachedHashes);
            Common.Model.FoundNotValidHashes -= new DatabaseRootNodesDelegate(Model_FoundNotValidHashes);
            Common.Model.FoundChangedHashes -= new DatabaseRootNodesDelegate(Model_FoundChangedHashes);
            //обработка событий DevLog
            Common.Model.DevLog.Log -= new LanneTra.NativeWrappers.LogWrapper.LogDelegate(devLog_Log);

            Common.Model.ProcessException -= new ProcessExceptionDelegate(ProcessException);
            Common.Model.AddNativeImage -= new AddNativeImageDelegate(Model_AddNativeImage);
            Common.Model.SyncronizeImageLists -= new ThreadStart(Model_SyncronizeImageLists);

            // Монтирование образа
            Common.Model.MountVirtualFolder -= new MountVirtualFolderDelegate(Model_MountVirtualFolder);

            Common.Model.GetEvidenceNameEvent -= new GetEvidenceNameDelegate(Model_GetEvidenceName);
            Common.Model.ManyResultSearchReached -= new ManyResultSearchReachedDelegate(Model_ManyResultSearchReached);
            Common.Model.EvidenceDeleted -= Model_EvidenceDeleted;

            Common.Model.UpdateEvidenceSource -= Model_UpdateEvidenceSource;
        }
        #endregion

        #region Model
        /// <summary>
        /// Unlike the other marshalled handlers, this uses BeginInvoke, so the raising thread does
        /// not wait; startLink later runs on the UI thread.
        /// </summary>
        private void Model_LinkAttachedHashes(ThreadStart startLink)
        {
            parentForm.BeginInvoke(new LinkAttachedHashesDelegate(Inv_Model_LinkAttachedHashes), new Object[] { startLink });
        }

        /// <summary>
        /// Starts the linking of the indexed files with the attached databases.
        /// </summary>
        private void Inv_Model_LinkAttachedHashes(ThreadStart startLink)
        {
            try
            {
                startLink();
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// Invoke blocks the raising thread until the dialog closes, so the caller's list is
        /// already trimmed when the event returns.
        /// </summary>
        private void Model_FoundNotValidHashes(List<DatabaseRootNode> nodes)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new DatabaseRootNodesDelegate(Inv_Model_FoundNotValidHashes), new Object[] { nodes });
                return;
            }
            Inv_Model_FoundNotValidHashes(nodes);
        }

        /// <summary>
        /// Same marshalling pattern as Model_FoundNotValidHashes.
        /// </summary>
        private void Model_FoundChangedHashes(List<DatabaseRootNode> nodes)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new DatabaseRootNodesDelegate(Inv_Model_FoundChangedHashes), new Object[] { nodes });
                return;
            }
            Inv_Model_FoundChangedHashes(nodes);
        }

        /// <summary>
        /// Shows each node as a checkable item; on OK every checked node is removed from the
        /// caller's list, e.g. A, B, C with B checked leaves A, C. Any other dialog result leaves
        /// the list unchanged.
        /// </summary>
        private void Inv_Model_FoundNotValidHashes(List<DatabaseRootNode> nodes)
        {
            try
            {
                ChooseForm form = new CommanderControlLib.Forms.ChooseForm(false);
                form.Icon = Common.ImageKeeper.GetIcon("storages");
                form.Text = Common.ResourceManager.GetHeader("ChooseForm.ValidateDatabases.Title");
                form.LabelMessage.Text = Common.ResourceManager.GetHeader("ChooseForm.ValidateDatabases.Message");
                form.HelpFileName = "/Adding_hash_codes_table.htm";
                foreach (DatabaseRootNode node in nodes)
                {
                    form.CheckedListBox.Items.Add(node);
                }
                if (form.ShowDialog(parentForm) == DialogResult.OK)
                {
                    // The loop indexes the list box items rather than nodes, so removing from
                    // nodes does not shift the indices being read.
                    for (int i = 0; i < form.CheckedListBox.Items.Count; i++)
                    {
                        if (form.CheckedListBox.GetItemChecked(i))
                        {
                            nodes.Remove((DatabaseRootNode)form.CheckedListBox.Items[i]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        private void Inv_Model_FoundChangedHashes(List<DatabaseRootNode> nodes)
        {
        }

        /// <summary>
        /// Runs on the raising thread with no marshalling. The large icon is stored only when added
        /// is true. If AddNativeImage throws, key is not reassigned.
        /// </summary>
        private void Model_AddNativeImage(byte[] imageData, byte[] imageDataLarge, ref string key, ref bool added)
        {
            try
            {
                key = Common.ImageKeeper.AddNativeImage(imageData, ref added);
                if (added && imageDataLarge != null)
                {
                    Common.ImageKeeper.AddNativeIconBig(key, imageDataLarge);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Same marshalling pattern; ImageKeeper's lists are synchronised on the UI thread.
        /// </summary>
        private void Model_SyncronizeImageLists()
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ThreadStart(Inv_Model_SyncronizeImageLists));
                return;
            }
            Inv_Model_SyncronizeImageLists();
        }

        private void Inv_Model_SyncronizeImageLists()
        {
            try
            {
                Common.ImageKeeper.SyncronizeImageLists();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// ThreadAbortException is caught around the Invoke so an aborted waiting thread does not
        /// report it; on the .NET Framework the runtime still re-raises it at the end of the catch
        /// block.
        /// </summary>
        private void Model_MountVirtualFolder(IVirtualFolderMounter storageNode, List<String> pluginNames)
        {
            try
            {
                if (parentForm.InvokeRequired)
                {
                    parentForm.Invoke(new MountVirtualFolderDelegate(Inv_Model_MountVirtualFolder), new Object[] { storageNode, pluginNames });
                }
                else
                {
                    Inv_Model_MountVirtualFolder(storageNode, pluginNames);
                }
            }
            catch (ThreadAbortException)
            {
            }
        }

        /// <summary>
        /// Asks one yes/no question per plugin name and removes every name not answered Yes from
        /// the caller's list. If the storage node is disposed, no question is asked and the list is
        /// left as is.
        /// </summary>
        private void Inv_Model_MountVirtualFolder(IVirtualFolderMounter storageNode, List<String> pluginNames)
        {
            try
            {
                if (!storageNode.IsDisposed)
                {
                    // Enumerates a ToArray copy because removing from the list while enumerating
                    // the list itself would throw InvalidOperationException.
                    foreach (String name in pluginNames.ToArray())
                    {
                        // The message is filled with the node name and the localized header for
                        // "EvidenceType." plus the plugin name.
                        if (MessageBox.Show(parentForm, String.Format(Common.ResourceManager.GetMessage("VirtualFolderMountQuestion"), storageNode.Name, Common.ResourceManager.GetHeader("EvidenceType." + name)), Common.ResourceManager.GetHeader("Question"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            pluginNames.Remove(name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }
        #endregion

        /// <summary>
        /// WriteLine(message, category) puts buffer as the text and pluginId as the category.
        /// </summary>
        private void devLog_Log(string pluginId, string buffer)
        {
            if (fileTraceListener != null)
            {
                fileTraceListener.WriteLine(buffer, pluginId);
            }
        }

        /// <summary>
        /// The result travels back in outName, which the dialog has filled by the time Invoke
        /// returns.
        /// </summary>
        private void Model_GetEvidenceName(string name, ObjectRef<string> outName)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new GetEvidenceNameDelegate(Inv_Model_GetEvidenceName), new Object[] { name, outName });
                return;
            }
            Inv_Model_GetEvidenceName(name, outName);
        }

        /// <summary>
        /// The suggested name is the full path minus its directory and last extension, so
        /// "C:\cases\disk.E01" and "/cases/disk.E01" become "disk". The dialog title keeps the full value.
        /// </summary>
        private void Inv_Model_GetEvidenceName(string name, ObjectRef<string> outName)
        {
            EditForm form = new EditForm();
            form.Text = name;
            int n;
            // With no separator, n is -1 and the Substring keeps the whole string.
            n = name.LastIndexOfAny(new char[] { '\\', '/' });
            name = name.Substring(n + 1, name.Length - n - 1);
            n = name.LastIndexOf('.');
            if (n != -1)
                name = name.Substring(0, n);
            if (name == null)
                name = "";
            // Fixed dialog size, with the entered name limited to 50 characters.
            form.Size = new Size(484, 142);
            form.LabelMessage = Common.ResourceManager.GetMessage("EnterNewEvidenceName");
            form.EditText = name;
            form.EditTextMaxLength = 50;
            form.SetMultiLine(false);
            // Each OK is validated. A rejected name shows a warning and the dialog opens again.
            // Only Cancel or closing the dialog leaves the loop without a name, and then
            // outName.Value is set to null.
            while (form.ShowDialog(parentForm) == DialogResult.OK)
            {
                name = form.EditText;
                string errMessage = "";
                if (name == "")
                {
                    errMessage = Common.ResourceManager.GetMessage("EvidenceNameIsEmpty");
                }
                else if (name.Split(new char[] { '/', '?', '*' }).Length > 1)
                {
                    errMessage = Common.ResourceManager.GetMessage("EvidenceNameForbiddenSymbols");
                }
                else if (!Model.MainModel.ActiveCase.CaseNode.CheckUniqueMapName(name))
                {
                    errMessage = Common.ResourceManager.GetMessage("SuchEvidenceNameAlredyExists");
                }
                if (errMessage != "")
                {
                    MessageBox.Show(errMessage, Common.ResourceManager.GetMessage("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    continue;
                }
                // Stores form.EditText, the same value just validated through name.
                outName.Value = form.EditText;
                return;
            }
            outName.Value = null;
        }

        /// <summary>
        /// Same marshalling pattern as the other handlers.
        /// </summary>
        private void Model_ManyResultSearchReached(ITask task)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ManyResultSearchReachedDelegate(Inv_Model_ManyResultSearchReached), new Object[] { task });
                return;
            }
            Inv_Model_ManyResultSearchReached(task);
        }

        /// <summary>
        /// Yes resumes the task and any other answer stops it. The TaskPool call runs on a new
        /// thread so the UI thread does not wait for Resume or Stop.
        /// </summary>
        private void Inv_Model_ManyResultSearchReached(ITask task)
        {
            try
            {
                DialogResult res = MessageBox.Show(Common.ResourceManager.GetMessage("SearchTask.ManyResults"), Common.ResourceManager.GetMessage("Info"), MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                // Packs the task and the decision into an object array, which StopTaskThread
                // unpacks by position.
                new Thread(new ParameterizedThreadStart(StopTaskThread)).Start(new object[] { task, res == DialogResult.Yes });
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Expects an object array holding an ITask at index 0 and a bool at index 1, as built by
        /// Inv_Model_ManyResultSearchReached.
        /// </summary>
        private void StopTaskThread(object obj)
        {
            try
            {
                object[] arr = (object[])obj;
                ITask task = (ITask)arr[0];
                bool resume = (bool)arr[1];
                if (resume)
                {
                    Model.MainModel.TaskPool.Resume(task);
                }
                else
                {
                    Model.MainModel.TaskPool.Stop(task);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Same marshalling pattern; the work is done on the UI thread.
        /// </summary>
        private void Model_EvidenceDeleted(INode node)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new INodeDelegate(Inv_Model_EvidenceDeleted), new Object[] { node });
                return;
            }
            Inv_Model_EvidenceDeleted(node);
        }

        /// <summary>
        /// Closes every open document whose view has the ImageFile category.
        /// </summary>
        private void Inv_Model_EvidenceDeleted(INode node)
        {
            try
            {
                // Copies Documents first, because closing a document changes the panel's
                // collection while it is being enumerated.
                List<IDockContent> docs = new List<IDockContent>(dockPanel.Documents);
                foreach (IDockContent doc in docs)
                {
                    //закроем все дочерние окна
                    DocumentContainer container = doc as DocumentContainer;
                    if (container != null && container.View != null && container.View.Category == NodeCategory.ImageFile)
                    {
                        container.DockHandler.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        private void Model_UpdateEvidenceSource(MountPointNode node)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new UpdateEvidenceSourceDelegate(Inv_Model_UpdateEvidenceSource), new Object[] { node });
                return;
            }
            Inv_Model_UpdateEvidenceSource(node);
        }

        /// <summary>
        /// On Yes, the node's source is changed through MountPointContextMenu.ChangeSource; any
        /// other answer leaves the node as it was.
        /// </summary>
        private void Inv_Model_UpdateEvidenceSource(MountPointNode node)
        {
            try
            {
                DialogResult dr = MessageBox.Show(parentForm, String.Format(Common.ResourceManager.GetMessage("EvidenceSourceMovedMessage"), node.Name), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (DialogResult.Yes == dr)
                {
                    MountPointContextMenu mp = new MountPointContextMenu(node);
                    mp.ChangeSource();
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
        }

        /// <summary>
        /// Forwards to the callback supplied to the constructor; with no callback the exception is
        /// silently dropped.
        /// </summary>
        private void ProcessException(Exception ex)
        {
            if (this.processException != null)
            {
                this.processException(ex);
            }
        }
    }
}
