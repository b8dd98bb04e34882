/*
 * Builds the right-click menu for a mount-point node in the case tree and carries out its
 * commands: reload, delete, change settings, change source, add to search, start or clear
 * indexing, and start or stop counting. The Opening handler runs before each display. It enables
 * items from the node's context data, its storage child and its counter child, and it sets isNTFS,
 * which ChangeSettings later reads to pick a settings form. Delete gathers the node's completed
 * tasks through TaskListHelper and TaskListFilter, asks about those tasks and about bookmarks, and
 * removes what the user agreed to before removing the mount point. Reload hands ReloadThread to a
 * WaitingForm, which that method closes when it ends, and mount failures are reported as formatted
 * exceptions through OnProcessException.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;

using Common = CommanderControlLib.Common;
using UtilsLib.Generic;
using LanneTra.Tasks;
using LanneTra.Tasks.Storage;
using LanneTra.CounterLogic;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.Chat;
using LanneTra.NodesLogic;
using LanneTra.Utils;
using P2C = LanneTra;
using dorlafen.Interfaces.CaseDB;

namespace CommanderControlLib.NodeControls.ContextMenus
{
    /// <summary>
    /// Decides that a task belongs to a mount point when the task's source string begins with the
    /// mount point's URL; for example, URL "x:/a" accepts source "x:/a/b".
    /// </summary>
    class TaskListFilter : LanneTra.Tasks.ITaskFilter
    {
        private LanneTra.Nodes.Storage.MountPointNode _mountPointNode;
        public TaskListFilter(LanneTra.Nodes.Storage.MountPointNode mountPointNode)
        {
            _mountPointNode = mountPointNode;
        }

        #region ITaskFilter Members

        public bool Validate(LanneTra.Tasks.ITask task)
        {
            // With no mount point, every task is rejected.
            if (_mountPointNode != null && task.Info.Source.StartsWith(_mountPointNode.URL))
                return true;

            return false;
        }

        #endregion
    }

    /// <summary>
    /// A task list that fills itself through a callback: TaskCollectionCallback is handed to the
    /// task pool together with a filter, and every task the filter accepts is appended. The list is
    /// read only after the pool call returns.
    /// </summary>
    class TaskListHelper : List<LanneTra.Tasks.ITask>
    {
        private LanneTra.Tasks.TaskCollectionWithFilterDelegate taskCollectionCallback;

        public TaskListHelper()
            : base()
        {
            // The delegate is created once and kept, so the property returns the same instance on
            // every read.
            taskCollectionCallback = new LanneTra.Tasks.TaskCollectionWithFilterDelegate(OnTaskCollection);
        }

        public LanneTra.Tasks.TaskCollectionWithFilterDelegate TaskCollectionCallback
        {
            get { return taskCollectionCallback; }
        }

        /// <summary>
        /// Tasks are appended in the order the pool supplies them, and rejected ones are skipped;
        /// Validate is called on taskFilter without a null check.
        /// </summary>
        private void OnTaskCollection(IEnumerable<LanneTra.Tasks.ITask> tasks, LanneTra.Tasks.ITaskFilter taskFilter)
        {
            foreach (LanneTra.Tasks.ITask task in tasks)
            {
                if (taskFilter.Validate(task))
                    base.Add(task);
            }
        }

    }

    public class MountPointContextMenu : DefaultContextMenu
    {
        /// <summary>
        /// Plugin ids whose evidence can be a folder. ChangeSource uses them to decide what
        /// EditSourceForm may browse for, and several ids also appear in FilePlugins, so such a
        /// source may be either.
        /// </summary>
        private static string[] FolderPlugins = { "hello_import", "icq_1999-2003a_import", "icq03bImport", "icq6Import", "icq7Import", "skype_import", "msnImport", "yahoo_import", "trillian_import", "gw_import", "bat_plugin", "thunderbird_plugin", "dbx_plugin", "eudora_plugin", "ntfs_plugin", "fat_plugin", "ext_plugin", "windows_mail_plugin", "firefox_plugin" };

        /// <summary>
        /// Plugin ids whose evidence can be a file, read by ChangeSource in the same way as
        /// FolderPlugins.
        /// </summary>
        private static string[] FilePlugins = { "miranda_import", "skype_import", "aol_import", "nsf_import", "nsf_import_new", "edb_import", "pst_import", "bat_plugin", "dbx_import", "storage_plugin", "archive_plugin", "partition_plugin", "ntfs_plugin", "fat_plugin", "ie_cach_plugin", "registry_plugin", "ext_plugin", "eml_plugin", "emx_plugin", "firefox_plugin" };

        /// <summary>
        /// Lookup sets filled from the two arrays by the static constructor; key and value are the
        /// same id, only ContainsKey is used, and the default comparer makes the lookup
        /// case-sensitive.
        /// </summary>
        private static Dictionary<string, string> CanMountFolderPlugins = new Dictionary<string, string>();
        private static Dictionary<string, string> CanMountFilePlugins = new Dictionary<string, string>();

        protected ToolStripMenuItem menuItemReload;
        protected ToolStripMenuItem menuItemDeleteMountPoint;
        protected ToolStripMenuItem menuItemChangeSettings;
        protected ToolStripMenuItem menuItemChangeSource;
        protected ToolStripMenuItem menuItemStartIndexing;
        protected ToolStripMenuItem menuItemClearIndexing;
        protected ToolStripMenuItem menuItemStartCounting;
        protected ToolStripMenuItem menuItemStartSearch;

        /// <summary>
        /// Written by contextMenu_Opening and read by ChangeSettings: true opens the NTFS settings
        /// form, false the database form. If neither context flag is set, the field keeps its
        /// previous value, but the settings item is then disabled.
        /// </summary>
        protected bool isNTFS;

        /// <summary>
        /// Non-null only while Reload's dialog is showing, so that ReloadThread can close it.
        /// </summary>
        Forms.WaitingForm waitingForm;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each array may list an id only once; a
        /// repeated id would make type initialization fail.
        /// </summary>
        static MountPointContextMenu()
        {
            foreach (string plugin in FolderPlugins)
            {
                CanMountFolderPlugins.Add(plugin, plugin);
            }

            foreach (string plugin in FilePlugins)
            {
                CanMountFilePlugins.Add(plugin, plugin);
            }
        }

        /// <summary>
        /// Appends the mount-point items after the base menu's items, separated into groups for
        /// source handling, search, indexing and counting. Their enabled states are left to
        /// contextMenu_Opening.
        /// </summary>
        public MountPointContextMenu(INode node)
            : base(node)
        {
            menuItemReload = new ToolStripMenuItem(Common.ResourceManager.GetHeader("MountPointContextMenu.Reload"), Common.ImageKeeper.GetImage("reloadmountpoint"), new System.EventHandler(Reload));
            menuItemDeleteMountPoint = new ToolStripMenuItem(Common.ResourceManager.GetHeader("MountPointContextMenu.Delete"), Common.ImageKeeper.GetImage("removemountpoint"), new System.EventHandler(this.DeleteMountPoint));
            menuItemChangeSettings = new ToolStripMenuItem(Common.ResourceManager.GetHeader("MountPointContextMenu.ChangeSettings"), Common.ImageKeeper.GetImage("options"), new System.EventHandler(ChangeSettings));
            menuItemChangeSource = new ToolStripMenuItem(Common.ResourceManager.GetHeader("MountPointContextMenu.ChangeSource"), Common.ImageKeeper.GetImage("edittext"), new System.EventHandler(ChangeSource));
            menuItemStartIndexing = new ToolStripMenuItem(Common.ResourceManager.GetHeaderExt("menuItemStartIndexing"), Common.ImageKeeper.GetImage("indexing"), new System.EventHandler(this.StartIndexing));
            menuItemStartSearch = new ToolStripMenuItem(Common.ResourceManager.GetHeader("toolStripButtonAddToSearch"), Common.ImageKeeper.GetImage("addtosearch"), new System.EventHandler(this.StartSearch));
            menuItemClearIndexing = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemClearIndexing"), Common.ImageKeeper.GetImage("indexclear"), new System.EventHandler(this.ClearIndexing));
            menuItemStartCounting = new ToolStripMenuItem(Common.ResourceManager.GetHeader("menuItemStartCounting"), Common.ImageKeeper.GetImage("counting"), new System.EventHandler(this.StartCounting));

            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(menuItemReload);
            contextMenu.Items.Add(menuItemDeleteMountPoint);
            contextMenu.Items.Add(this.menuItemChangeSettings);
            contextMenu.Items.Add(this.menuItemChangeSource);
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(menuItemStartSearch);
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(menuItemStartIndexing);
            contextMenu.Items.Add(menuItemClearIndexing);
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(menuItemStartCounting);

            contextMenu.Opening += new CancelEventHandler(contextMenu_Opening);
        }

        /// <summary>
        /// This menu offers nothing for multiple selection, and the provider setter discards its
        /// value.
        /// </summary>
        public override ToolStripItem[] MultiSelectItems
        {
            get { return null; }
        }

        public override IMultiSelectProvider MultiSelectProvider
        {
            set { }
        }

        #region Реакция на выбор меню

        #region Удалить доказательство

        /// <summary>
        /// Asks for confirmation, stops if the node is no longer a child of its case, and warns
        /// when tasks on it are still running; Cancel on either of those dialogs aborts everything.
        /// It then asks separately about associated bookmarks and completed tasks. Answering No
        /// keeps them, but the mount point is still deleted, and the tasks are removed before the
        /// bookmarks and the mount point.
        /// </summary>
        public void DeleteMountPoint(object sender, System.EventArgs e)
        {
            try
            {
                if (MessageBox.Show(Common.ResourceManager.GetMessage("DeleteMountPoint"), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                    return;

                // The node must be a MountPointNode whose parent is a CaseNode; otherwise the cast
                // throws, and the catch below reports the error.
                MountPointNode mountPoint = (MountPointNode)this.node;
                CaseNode currentCase = (CaseNode)this.node.Parent;

                // A mount point already removed from the case returns silently.
                if (!currentCase.Nodes.Contains(mountPoint))
                    return;

                // Сообщаем о необходимости завершения обработки, если дока в таком состоянии
                if (Common.Model.TaskPool.RunningTaskCheck(mountPoint) && MessageBox.Show(Common.ResourceManager.GetMessage("RunningTasksWarning"), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    return;

                // Вычисляем связанные с докой закладки и сообщаем о том, что их надо будет удалить
                List<Bookmark> associatedBookmarks = currentCase.AssociatedBookmarks(mountPoint);

                // Starts as true, so when there are no bookmarks no question is asked.
                bool deleteBookmarks = true;
                if (associatedBookmarks.Count > 0)
                    deleteBookmarks = (MessageBox.Show(Common.ResourceManager.GetMessage("DeleteAssociatedBookmarks"), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);

                // The callback fills the list inside the pool's interlocked access, and the
                // deletion loop below iterates this separate list rather than the pool's own
                // collection.
                TaskListHelper tempTaskList = new TaskListHelper();
                Common.Model.TaskPool.CompletedTasksInterlockedAccess(tempTaskList.TaskCollectionCallback, new TaskListFilter(mountPoint));

                // Starts as true, so when there are no tasks no question is asked.
                bool deleteTasks = true;
                if (tempTaskList.Count > 0)
                    deleteTasks = (MessageBox.Show(Common.ResourceManager.GetMessage("DeleteAssociatedTasks"), Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);

                // Удаляем задачи, связанные с докой
                if (tempTaskList.Count > 0)
                    if (deleteTasks)
                        foreach (LanneTra.Tasks.ITask task in tempTaskList)
                            Common.Model.TaskPool.Delete(task);

                //Удаляем закладки, связанные с докой
                if (associatedBookmarks.Count > 0)
                    if (deleteBookmarks)
                        currentCase.DeleteBookmarks(associatedBookmarks);


                //Удаляем доку
                currentCase.DeleteMountPoint(mountPoint);


            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }

        }

        #endregion

        #region Перезагрузить

        /// <summary>
        /// Shows a modal waiting dialog whose work is ReloadThread. The form is kept in the field
        /// so that ReloadThread can close it, and the field is cleared once ShowDialog returns.
        /// </summary>
        void Reload(object sender, System.EventArgs e)
        {
            try
            {
                waitingForm = new Forms.WaitingForm(new ThreadStart(ReloadThread));
                waitingForm.Message = Common.ResourceManager.GetHeader("WaitingForm.ReloadEvidence");
                waitingForm.ShowDialog();
                waitingForm = null;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Announces the reload, reloads the node and treats a zero result as a failure. Thread
        /// aborts and interruptions end quietly, and OpenFailedException goes to the outer catch.
        /// Any other error becomes a localized mount-failure message built from source, error text
        /// and name. The finally block always refreshes the node and closes the dialog.
        /// </summary>
        void ReloadThread()
        {
            try
            {
                MountPointNode mountPoint = (MountPointNode)this.node;
                try
                {
                    Common.ExplorerManager.OnReloadEvidence(mountPoint.URL);
                    // A zero result from ReLoad is reported as a mount that produced nothing, with
                    // the source in the message.
                    if (mountPoint.ReLoad() == 0)
                        Common.ExplorerManager.OnProcessException(new Exception(string.Format(Common.Model.ResourceManager.GetMessage("Exception.MountFailedZeroResult"), mountPoint.Source)));
                }
                catch (ThreadAbortException)
                {
                }
                catch (P2C.NativeWrappers.InterruptedException)
                {
                }
                catch (P2C.NativeWrappers.OpenFailedException)
                {
                    // Rethrown after the finally block has run, so the outer catch reports the
                    // original exception unchanged.
                    throw;
                }
                catch (Exception ex)
                {
                    string errorMessage = ex.Message;
                    LanneTra.NativeWrappers.StdNativeException exceptionNative = ex as P2C.NativeWrappers.StdNativeException;
                    // A native failure whose original message is the generic method-call failure
                    // is shown with the localized open-failed text instead of its raw message.
                    if (exceptionNative != null && exceptionNative.OriginalMessage == "Exception.MethodCallFailed")
                    {
                        errorMessage = Common.ResourceManager.GetMessage("EvidenceOpenFailed");
                    }
                    Common.ExplorerManager.OnProcessException(new Exception(string.Format(Common.Model.ResourceManager.GetMessage("Exception.MountFailed"), mountPoint.Source, errorMessage, mountPoint.Name), ex));
                }
                finally
                {
                    // Runs on success and on failure, so the waiting dialog closes even when
                    // reloading throws.
                    mountPoint.OnUpdate();
                    if (waitingForm != null)
                        waitingForm.SafeClose();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion

        #region Изменить настройки

        /// <summary>
        /// Opens the NTFS or database settings form according to isNTFS. On OK, and only if the
        /// node was not disposed while the dialog was open, it marks the active case changed and
        /// remounts. Errors are handled as in ReloadThread, except that interruptions are not
        /// treated separately.
        /// </summary>
        private void ChangeSettings(object sender, System.EventArgs e)
        {

            try
            {
                MountPointNode mountPoint = null;
                try
                {
                    mountPoint = (MountPointNode)this.node;
                    Form rememberForm = null;
                    if (isNTFS)
                        rememberForm = new Forms.NTFSSettingsForm(mountPoint);
                    else
                        rememberForm = new Forms.NEMXDatabaseSettingsForm(mountPoint);

                    // The dialog is owned by the context menu.
                    if (rememberForm.ShowDialog(this.contextMenu) == DialogResult.OK)
                        if (!mountPoint.IsDisposed)
                        {
                            Common.Model.ActiveCase.SetChanged(true);

                            if (mountPoint.ReMount() == 0)
                                Common.ExplorerManager.OnProcessException(new Exception(string.Format(Common.Model.ResourceManager.GetMessage("Exception.MountFailedZeroResult"), mountPoint.Source)));
                        }

                }
                catch (LanneTra.NativeWrappers.OpenFailedException)
                {
                    throw;
                }
                catch (Exception exc)
                {
                    string errorMessage = exc.Message;
                    LanneTra.NativeWrappers.StdNativeException exceptionNative = exc as LanneTra.NativeWrappers.StdNativeException;
                    if (exceptionNative != null && exceptionNative.OriginalMessage == "Exception.MethodCallFailed")
                    {
                        errorMessage = Common.ResourceManager.GetMessage("EvidenceOpenFailed");
                    }
                    Common.ExplorerManager.OnProcessException(new Exception(string.Format(Common.Model.ResourceManager.GetMessage("Exception.MountFailed"), mountPoint.Source, errorMessage, mountPoint.Name), exc));
                }
                finally
                {
                    mountPoint.OnUpdate();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion

        #region Изменить наименование дока-ва

        /// <summary>
        /// Lets code start the source change without a menu click; the handler ignores sender and
        /// event arguments.
        /// </summary>
        public void ChangeSource()
        {
            ChangeSource(this, null);
        }

        /// <summary>
        /// Drive-path sources get the drive chooser; every other source gets EditSourceForm,
        /// limited to file or folder by plugin id. A changed, non-empty source is applied and the
        /// node reloaded. The case record is updated only when ReLoad returns non-zero. Cancel or
        /// an unchanged source only triggers the refresh in finally.
        /// </summary>
        void ChangeSource(object sender, System.EventArgs e)
        {
            try
            {
                // Изменение наименования может быть вызвано вручную или при помощи контекстного меню
                MountPointNode mountPoint = null;
                try
                {
                    mountPoint = (MountPointNode)this.node;
                    CaseNode currentCase = (CaseNode)this.node.Parent;

                    string newSource = null;

                    if (mountPoint.MountSourceType == MountSourceType.DrivePath)
                    {
                        Forms.ChooseDriveForm rememberForm = new Forms.ChooseDriveForm(mountPoint.Connection, mountPoint.Source.Length > 7, mountPoint.Source);
                        if (rememberForm.ShowDialog() == DialogResult.OK)
                            newSource = rememberForm.SelectedMountPath;
                    }
                    else
                    {
                        // По умочанию, дока-во может быть папкой или файлом
                        bool isFile = false;
                        bool isFolder = false;
                        // Folder-drive sources are folders only. Otherwise the plugin id decides:
                        // an id in both arrays allows both kinds, and a null id, or one found in
                        // neither array, falls through to the rule below.
                        if (mountPoint.MountSourceType == MountSourceType.FolderDrive)
                            isFolder = true;
                        else if (mountPoint.PluginId != null)
                        {
                            if (CanMountFolderPlugins.ContainsKey(mountPoint.PluginId))
                                isFolder = true;
                            if (CanMountFilePlugins.ContainsKey(mountPoint.PluginId))
                                isFile = true;
                        }
                        // With nothing known, the form allows both a file and a folder.
                        if (!isFile && !isFolder)
                            isFile = isFolder = true;

                        Forms.EditSourceForm rememberForm = new Forms.EditSourceForm(isFile, isFolder, mountPoint.PluginId);
                        rememberForm.Source = mountPoint.Source;
                        if (rememberForm.ShowDialog() == DialogResult.OK)
                            newSource = rememberForm.Source.Trim();
                    }

                    if (newSource != null)
                        if (newSource != mountPoint.Source)
                        {
                            // An empty source is thrown as an exception, and the catch below
                            // reports it as a mount failure.
                            if (newSource == "")
                                throw new Exception(Common.ResourceManager.GetHeader("EvidenceOpenFailed"));

                            mountPoint.SetSource(newSource);

                            // After a zero result the node keeps the new source, but the case
                            // record is not updated.
                            if (mountPoint.ReLoad() == 0)
                                Common.ExplorerManager.OnProcessException(new Exception(string.Format(Common.Model.ResourceManager.GetMessage("Exception.MountFailedZeroResult"), mountPoint.Source)));
                            else
                                currentCase.UpdateMountPointSource(mountPoint, newSource);

                        }
                }
                catch (LanneTra.NativeWrappers.OpenFailedException)
                {
                    throw;
                }
                catch (P2C.NativeWrappers.InterruptedException)
                {
                }
                catch (Exception exc)
                {
                    string errorMessage = exc.Message;
                    LanneTra.NativeWrappers.StdNativeException exceptionNative = exc as LanneTra.NativeWrappers.StdNativeException;
                    if (exceptionNative != null && exceptionNative.OriginalMessage == "Exception.MethodCallFailed")
                    {
                        errorMessage = Common.ResourceManager.GetMessage("EvidenceOpenFailed");
                    }
                    Common.ExplorerManager.OnProcessException(new Exception(string.Format(Common.Model.ResourceManager.GetMessage("Exception.MountFailed"), mountPoint.Source, errorMessage, mountPoint.Name), exc));
                }
                finally
                {
                    mountPoint.OnUpdate();
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        #endregion

        /// <summary>
        /// Enables Change Settings only for database or NTFS-image context data; when both flags
        /// are set, NTFS wins, since it is checked second. Indexing items follow the first child of
        /// the storage child: Start when that child is not in an index checkpoint and can be
        /// indexed, Clear when it is in one; with no such child both are disabled. Counting is
        /// enabled only when a counter child exists, and its text and image switch between start
        /// and stop.
        /// </summary>
        void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                MountPointNode mountPoint = (MountPointNode)this.node;

                bool activateMenuItems = false;
                if (mountPoint.ContextData != null && mountPoint.ContextData.IsNEMXDatabase)
                {
                    activateMenuItems = true;
                    isNTFS = false;
                }
                if (mountPoint.ContextData != null && mountPoint.ContextData.IsNTFSImage)
                {
                    activateMenuItems = true;
                    isNTFS = true;
                }
                menuItemChangeSettings.Enabled = activateMenuItems;

                StorageNode parentStorage = mountPoint.GetStorageChild();
                StorageNode storageNode;
                if ((parentStorage != null) && (parentStorage.Nodes.Count != 0))
                {
                    // Throws if the first child is not a StorageNode, and the catch below reports
                    // it.
                    storageNode = (StorageNode)parentStorage.Nodes[0];
                    if (storageNode != null)
                    {
                        menuItemStartIndexing.Enabled = !storageNode.BelongsToIndexCheckpoint && storageNode.CanBeIndexed; ;
                        menuItemClearIndexing.Enabled = storageNode.BelongsToIndexCheckpoint;
                    }
                }
                else
                    menuItemStartIndexing.Enabled = menuItemClearIndexing.Enabled = false;


                ICounterManager counterNode = GetCounterChild(mountPoint);

                menuItemStartCounting.Enabled = counterNode != null;

                if (counterNode != null)
                {
                    if (counterNode.ForceComputingRunning)
                    {
                        menuItemStartCounting.Text = Common.ResourceManager.GetHeader("NEMX_DatabaseContextMenu.StopForceComputing");
                        menuItemStartCounting.Image = Common.ImageKeeper.GetImage("taskstop");
                    }
                    else
                    {
                        menuItemStartCounting.Text = Common.ResourceManager.GetHeader("NEMX_DatabaseContextMenu.StartForceComputing");
                        menuItemStartCounting.Image = Common.ImageKeeper.GetImage("counting");
                    }
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Returns the first direct child that implements ICounterManager, or null when the mount
        /// point is null or has no such child; grandchildren are not searched.
        /// </summary>
        private ICounterManager GetCounterChild(MountPointNode mountPoint)
        {
            if (mountPoint == null)
                return null;

            ICounterManager node = null;
            foreach (INode node_ in mountPoint.Nodes)
            {
                node = node_ as ICounterManager;
                if (node != null)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Asks first for the case to be saved: the flag starts as true and is passed by reference
        /// to OnSaveCaseAs, and indexing proceeds only if it is still true. Indexing of the storage
        /// child then starts with default options.
        /// </summary>
        private void StartIndexing(object sender, System.EventArgs e)
        {
            ObjectRef<bool> check = new ObjectRef<bool>(true);
            Common.ExplorerManager.OnSaveCaseAs(check);
            if (!(bool)check)
                return;

            StorageNode storageNode = (this.node as MountPointNode).GetStorageChild();
            if (storageNode != null)
            {
                LanneTra.Tasks.Storage.IndexTask.IndexingOptions options = new LanneTra.Tasks.Storage.IndexTask.IndexingOptions();
                Common.ExplorerManager.OnStartIndexing(new LanneTra.NodesLogic.INodeCollection(storageNode), options);
            }
        }

        /// <summary>
        /// Clears the storage child's indexing without asking for a save first.
        /// </summary>
        private void ClearIndexing(object sender, System.EventArgs e)
        {
            StorageNode storageNode = (this.node as MountPointNode).GetStorageChild();
            if (storageNode != null)
                Common.ExplorerManager.OnClearIndexing(new LanneTra.NodesLogic.INodeCollection(storageNode));
        }

        /// <summary>
        /// Toggles forced computing on the first counter child, matching the label that
        /// contextMenu_Opening set.
        /// </summary>
        private void StartCounting(object sender, System.EventArgs e)
        {
            try
            {
                ICounterManager counterNode = GetCounterChild(this.node as MountPointNode);

                if (counterNode != null)
                {
                    if (counterNode.ForceComputingRunning)
                        counterNode.StopForceCompute();
                    else
                        counterNode.StartForceCompute();
                }
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void StartSearch(object sender, System.EventArgs e)
        {
            try
            {
                Common.ExplorerManager.OnOpenSearch(this.node);
            }
            catch (Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        #endregion

        ~MountPointContextMenu()
        {
            Dispose();
        }
    }
}
