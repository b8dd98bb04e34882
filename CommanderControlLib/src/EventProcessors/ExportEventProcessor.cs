/*
 * Connects export and search events raised by the explorer manager to modal dialogs, and turns the
 * user's choices into background tasks in the model's task pool. Hook subscribes four handlers and
 * Unhook removes them. Each public handler moves the call onto the UI thread through
 * parentForm.Invoke, then calls its Inv_ counterpart, which catches exceptions and reports them
 * through OnProcessException. The export-data path picks a helper based on the kind of the first
 * selected node. That helper asks for a destination with a FolderBrowserDialog, a RecursiveForm or
 * an ExportWizard, then queues an ExportTask, DataAcquisitionTask, StreamAcquiringTask or
 * IndexResultsAcquiringTask. MakeNEMXStorageContainer copies the wizard's settings into the
 * options object that every ExportTask receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CommanderControlLib.Controls;
using CommanderControlLib.Forms;
using CommanderControlLib.Wizards.NewWizard.ExportWizard;
using CommanderControlLib.Wizards.SearchWizard;
using LanneTra;
using LanneTra.Model;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.FS;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Types;
using LanneTra.NodesLogic;
using LanneTra.Tasks;
using LanneTra.Tasks.Storage;
using ExportTaskParams = LanneTra.Tasks.Storage.ExportTask.ExportTaskParams;
// using TarpanControls.Base; -- no such namespace in 008 and no type of it is used here
// using TarpanControls.UI.StorageTree; -- the storage tree used here is CommanderControlLib.Controls.BranchedTreeViewControl
using UtilsLib.Utills;
using dorlafen.Framework.File;
using dorlafen.Interfaces.CaseDB;
// using LanneTra.Model.Content; -- no such namespace in LanneTra and no type of it is used here
using LanneTra.Tasks.Helpers;
using WeifenLuo.WinFormsUI.Docking;
using UI = CommanderControlLib;
using Model = LanneTra.Model;

namespace CommanderControlLib.EventProcessors
{
    /// <summary>
    /// Event processor that owns no state beyond the owner form and the dock panel. It does nothing
    /// until Hook is called, and it stays subscribed to the static ExplorerManager events until
    /// Unhook is called.
    /// </summary>
    public class ExportEventProcessor:IEventProcessor
    {
        /// <summary>
        /// Owner of every modal dialog shown with an owner argument, and the control used to
        /// marshal handlers onto its UI thread.
        /// </summary>
        private Form parentForm;
        /// <summary>
        /// Read only by ExportNEMXNodes, to find the tree view that is currently active and ask it
        /// for its email root nodes.
        /// </summary>
        private DockPanel dockPanel;

  /// <summary>
  /// Only stores the references; no event is subscribed here, so Hook must follow before any export
  /// request is handled.
  /// </summary>
  public ExportEventProcessor(Form parent, DockPanel panel)
  {
      this.parentForm = parent;
      this.dockPanel = panel;
  }

        /// <summary>
        /// Calling Hook twice subscribes every handler twice, so each export request would then
        /// open its dialogs twice.
        /// </summary>
        public void Hook()
        {
            UI.Common.ExplorerManager.ExportSearchResults+=new ExportSearchResultsDelegate(ExplorerManager_ExportSearchResults);
            UI.Common.ExplorerManager.ExportData += new ExportDataDelegate(ExplorerManager_ExportData);
            UI.Common.ExplorerManager.RunSearchWizard += new INodeDelegate(ExplorerManager_RunSearchWizard);
            UI.Common.ExplorerManager.ExportAllAttachments += new ExportAllAttachmentsDelegate(ExplorerManager_ExportAllAttachments);
        }

        /// <summary>
        /// The new delegate instances compare equal to the ones added by Hook, because delegate
        /// equality uses target and method, so each matching subscription is removed.
        /// </summary>
        public void Unhook()
  {
      UI.Common.ExplorerManager.ExportSearchResults -= new ExportSearchResultsDelegate(ExplorerManager_ExportSearchResults);
            UI.Common.ExplorerManager.ExportData -= new ExportDataDelegate(ExplorerManager_ExportData);
            UI.Common.ExplorerManager.RunSearchWizard -= new INodeDelegate(ExplorerManager_RunSearchWizard);
            UI.Common.ExplorerManager.ExportAllAttachments -= new ExportAllAttachmentsDelegate(ExplorerManager_ExportAllAttachments);
  }

        /// <summary>
        /// Invoke blocks the raising thread until the handler returns, which includes the whole
        /// time a modal dialog stays open.
        /// </summary>
        private void ExplorerManager_ExportSearchResults(IEnumerable<SearchResultData> nodes)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ExportSearchResultsDelegate(Inv_ExplorerManager_ExportSearchResults), new object[] { nodes });
                return;
            }

            Inv_ExplorerManager_ExportSearchResults(nodes);
        }
        /// <summary>
        /// Sorts the search hits into three buckets by type. NEMX hits go through an ExportWizard,
        /// and file or folder hits go through a RecursiveForm. A single call can open both dialogs,
        /// one after the other.
        /// </summary>
        private void Inv_ExplorerManager_ExportSearchResults(IEnumerable<SearchResultData> nodes)
        {
            try
            {
                // Types are tested in the order NEMX, File, Folder with Contains, so a type string
                // holding both "NEMX" and "File" lands only in the NEMX bucket. A type matching
                // none of the three is skipped. A URL already in its bucket is not added again.
                Dictionary<String, List<string>> urlDict = new Dictionary<string, List<string>>();
                urlDict.Add("NEMX", new List<string>());
                urlDict.Add("File", new List<string>());
                urlDict.Add("Folder", new List<string>());

                foreach (SearchResultData node in nodes)
                {
                    if (node.Type.Contains("NEMX"))
                    {
                        if (!urlDict["NEMX"].Contains(node.Url))
                        {
                            urlDict["NEMX"].Add(node.Url);
                        }
                    }
                    else if (node.Type.Contains("File"))
                    {
                        if (!urlDict["File"].Contains(node.Url))
                        {
                            urlDict["File"].Add(node.Url);
                        }
                    }
                    else if (node.Type.Contains("Folder"))
                    {
                        if (!urlDict["Folder"].Contains(node.Url))
                        {
                            urlDict["Folder"].Add(node.Url);
                        }
                    }
                }

                // NEMX URLs are grouped by their root storage node. For example, three URLs under
                // root A and one under root B give two entries with lists of three and one.
                if (urlDict["NEMX"].Count != 0)
                {
                    Dictionary<StorageNode, List<string>> result = new Dictionary<StorageNode, List<string>>();
                    foreach (string id in urlDict["NEMX"])
                    {
                        StorageNode node = URLNavigator.GetRootStorageNode(id);
                        if (!result.ContainsKey(node)) result.Add(node, new List<string>());
                        result[node].Add(id);
                    }
                    // The wizard is opened with only the first root group that the dictionary
                    // enumerates. The settings chosen in it are still applied to every root group
                    // when the tasks are built below.
                    StorageNode node1 = null;
                    List<string> list = null;
                    foreach (StorageNode root in result.Keys)
                    {
                        node1 = root;
                        list = result[root];
                        break;
                    }
                    var exportWizard = new ExportWizard(node1,
                    list);
                    // Splitting into separate files is not offered here, so ToSeparateFiles keeps
                    // the wizard's value without user input.
                    exportWizard.SeparateFilesOptionEnabled = false;
                    if (exportWizard.ShowDialog(parentForm) == DialogResult.OK)
                    {
                        List<ExportTaskParams> tasksToExport = new List<ExportTaskParams>();
                        foreach (StorageNode key in result.Keys)
                        {
                            // The root's URL is removed from each id to get a path relative to
                            // that root. For example, root URL "R/" and id "R/a/b" give "a/b".
                            // Replace removes every occurrence, not just a leading one.
                            List<String> relativeListOfId = new List<string>();
                            foreach (String id in result[key])
                            {
                                relativeListOfId.Add(id.Replace(key.URL, ""));
                            }

                            // One parameter set per root carries the relative ids, the full ids
                            // and the root node. All roots share one ExportTask and one
                            // destination.
                            tasksToExport.Add(new ExportTaskParams(relativeListOfId, result[key], key));
                        }
                        Model.Model.MainModel.TaskPool.Add(new ExportTask(exportWizard.OutputFormat,
                                                                          tasksToExport,
                                                                          MakeNEMXStorageContainer(exportWizard),
                                                                          exportWizard.Path));
                    }
                }

                // Files and folders share one RecursiveForm. The option to include folders is
                // shown only when at least one folder hit exists.
                if (urlDict["File"].Count != 0 || urlDict["Folder"].Count != 0)
                {
                    using (var exportWizard = new
                        RecursiveForm(urlDict["Folder"].Count != 0
                                      ? RecursiveForm.RecursiveFormState.PathAndIncludeFolders
                                      : RecursiveForm.
                                            RecursiveFormState.PathOnly))
                    {
                        if (exportWizard.ShowDialog(parentForm) == DialogResult.OK)
                        {
                            // With only file hits, recursive stays false whatever the form
                            // reports.
                            bool recursive = false;
                            if (urlDict["Folder"].Count != 0) recursive = exportWizard.Recursive;

                            string path = exportWizard.SelectedPath;

                            // Each file or folder URL gets its own DataAcquisitionTask, all
                            // writing to the same selected path with the same recursive flag.
                            foreach(string item in urlDict["File"])
                            {
                                Model.Model.MainModel.TaskPool.Add(new DataAcquisitionTask(item, path, recursive));
                            }

                            foreach (string item in urlDict["Folder"])
                            {
                                Model.Model.MainModel.TaskPool.Add(new DataAcquisitionTask(item, path, recursive));
                            }
                        }
                    }
                }
            }
            catch(Exception exception)
            {
                UI.Common.ExplorerManager.OnProcessException(exception);
            }
        }
 
        /// <summary>
        /// Same marshaling as the search-results handler; the caller waits until any dialog opened
        /// below is closed.
        /// </summary>
        private void ExplorerManager_ExportData(INode parentNode, INodeCollection nodes)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ExportDataDelegate(Inv_ExplorerManager_ExportData), new object[] { parentNode, nodes });
                return;
            }

    Inv_ExplorerManager_ExportData(parentNode, nodes);
        }
        /// <summary>
        /// Chooses the export route in this order: an empty or null selection exports the checked
        /// tree nodes; a bookmark parent exports the bookmark; an NEMX-typed first node exports
        /// attachments or NEMX items; an Index-typed first node exports index results; a single
        /// drive node is saved as a raw stream; anything else is exported as storage nodes. Only
        /// nodes[0] decides the route for the whole selection.
        /// </summary>
        private void Inv_ExplorerManager_ExportData(INode parentNode, INodeCollection nodes)
        {
      try
            {
                if (nodes == null || nodes.Count == 0)                    ExportChecked();
                else
                    if (parentNode is BookmarkNode)                        ExportBookmark((BookmarkNode)parentNode);
                    else
                        if (NodeTypeAttribute.ContainsNodeType(nodes[0], "NEMX"))
                        {
                            if (nodes[0] is NEMX_AttachmentNode)                                ExportAttachmentNodes(parentNode, nodes);
                            else                                ExportNEMXNodes(nodes, true); 
                        }
                        else
                            if (NodeTypeAttribute.ContainsNodeType(nodes[0], "Index"))                                ExportIndexResultNodes(nodes);
                            else
                                if (nodes.Count == 1 && nodes[0] is FS_DriveNode)                                    ExportStream((StorageNode)nodes[0], "binary_file", nodes[0].Parent.Name);
                                else//storage
                                    ExportStorageNodes(parentNode, nodes);

            }
            catch (Exception exception)
            {
                UI.Common.Model.OnProcessException(exception);
            }
        }

        private void ExplorerManager_ExportAllAttachments(INode parentNode)
        {
            // When the form has no handle yet, the handler runs directly on the raising thread
            // instead of being marshaled.
            if (parentForm.InvokeRequired && parentForm.IsHandleCreated)
            {
                parentForm.Invoke(new ExportAllAttachmentsDelegate(Inv_ExplorerManager_ExportAllAttachments), new object[] { parentNode });
                return;
            }

            Inv_ExplorerManager_ExportAllAttachments(parentNode);
        }
        /// <summary>
        /// Exports every item under one node straight to a folder picked with a plain folder
        /// browser, without showing the export wizard.
        /// </summary>
        private void Inv_ExplorerManager_ExportAllAttachments(INode node)
        {
            try
            {
                ExportNEMXNodes(new INodeCollection(node), false);
            }
            catch(Exception exception)
            {
                UI.Common.Model.OnProcessException(exception);
            }
        }

        /// <summary>
        /// An ExportWizard is built in both modes. When it is not shown, its default property
        /// values still feed the log text and the export options. Cancelling any dialog, or failing
        /// to find a connection, returns without queueing anything. Otherwise one ExportTask with
        /// all parameter sets is queued, and its log text lists sources and options.
        /// </summary>
        private void ExportNEMXNodes(INodeCollection nodes, bool showWizard)
        {
            try
            {
                INode parent = nodes[0].Parent;
                INode rootFolder = null;
                // If the active tree reports more than one email root, those roots replace the
                // passed nodes, and the original parent becomes the root folder given to the
                // wizard.
                BranchedTreeViewControl activeControl = dockPanel.ActiveContent as BranchedTreeViewControl;
                if (activeControl != null)
                {
                    INodeCollection emailRoots = activeControl.GetRootEmailNodes();
                    if (emailRoots != null && emailRoots.Count > 1)
                    {
                        nodes = emailRoots;
                        rootFolder = parent;
                    }
                }

                // The connection comes from the parent when it is a mount point or storage node,
                // otherwise from the first node. A first node that is not a StorageNode makes the
                // cast throw, and the exception is caught and reported below.
                LanneTra.NativeWrappers.IConnection connection;
                if (parent is MountPointNode) connection = ((MountPointNode)parent).Connection;
                else if (parent is StorageNode) connection = ((StorageNode)parent).Connection;
                else connection = ((StorageNode)nodes[0]).Connection;
                ExportWizard exportWizard =
                    new ExportWizard(parent,
                                     nodes, rootFolder,
                                     connection);

                // Collects the human-readable log of sources and options that is attached to the
                // task at the end.
                StringBuilder builder = new StringBuilder();
                builder.Append("Starting export task for source(s):");
                String destination;
                LanneTra.NativeWrappers.Connection selectedConnection = null;

                // AttachOnly is kept only on the no-wizard path; the wizard path overwrites it
                // with the chosen format.
                var outFormat = ExportOutputFormat.AttachOnly;
                var selectedNodes = new List<StorageNode>();
                var selectedNodesPaths = new List<String>();

                List<ExportTaskParams> wizardTasks = null;

                if (showWizard)
                {
                    if (exportWizard.ShowDialog(parentForm) != DialogResult.OK) return;
                    destination = exportWizard.Path;
                    outFormat = exportWizard.OutputFormat;

                    // Takes the first wizard-selected node's connection. If nothing was selected
                    // in the wizard, it takes the first StorageNode among the passed nodes. If
                    // neither exists, the connection stays null.
                    if (exportWizard.SelectedNodes.Count > 0)
                        selectedConnection = exportWizard.SelectedNodes[0].Connection;
                    else if(nodes.Count >0)
                    {
                        foreach (INode node in nodes)
                        {
                            StorageNode snode = node as StorageNode;
                            if(snode!=null)
                            {
                                selectedConnection = snode.Connection;
                                break;
                            }
                        }
                    }

                    // Parameter sets built by the wizard itself are added after the ones built
                    // here.
                    wizardTasks = exportWizard.TasksToExport;
                }
                else
                {
                    // The dialog starts at the last email export folder. The chosen folder, with a
                    // trailing backslash, is written back to the config before the export runs.
                    var dialog = new FolderBrowserDialog();
                    dialog.SelectedPath = UI.Common.Config.EMAIL_ExportFolderLocation;
                    if (dialog.ShowDialog(parentForm) != DialogResult.OK) return;
                    destination = dialog.SelectedPath+"\\";
                    UI.Common.Config.EMAIL_ExportFolderLocation = destination;
                    selectedConnection = ((StorageNode)nodes[0]).Connection;
                    StorageNode snode = (StorageNode)nodes[0];
                    builder.Append("\r\n\t\t" + snode.URL);
                }

                // Without a connection nothing is queued and no message is shown.
                if (selectedConnection == null) return;

                // The folder-browser path always ends in a backslash, so an empty destination can
                // only come from the wizard's Path.
                if (destination != "")
                {
                    List<ExportTaskParams> tasksToExport =
                        new List<ExportTaskParams>();
                    bool splitTasks = false;

                    // Separate files are produced per item only when the first selected node is a
                    // mailbox or a database. A database is split into its child nodes, and a
                    // mailbox selection into each selected node. Each item then gets its own
                    // parameter set.
                    if (exportWizard.ToSeparateFiles && exportWizard.SelectedNodes.Count > 0)
                    {
                        if (exportWizard.SelectedNodes[0] is NEMX_MailboxNode || exportWizard.SelectedNodes[0] is NEMX_DatabaseNode)
                        {
                            splitTasks = true;
                            INodeCollection exportNodes;
                            if (exportWizard.SelectedNodes[0] is NEMX_DatabaseNode)
                                exportNodes = ((NEMX_DatabaseNode)exportWizard.SelectedNodes[0]).Nodes;
                            else
                                exportNodes = new INodeCollection(exportWizard.SelectedNodes);

                            foreach (StorageNode node in exportNodes)
                            {
                                selectedNodes.Add(node);
                                builder.Append("\r\n\t\t" + node.URL);

                                // Builds the folder path above a node by walking up its parents
                                // until a database node or a non-storage parent is reached. Each
                                // name is prepended with a backslash, and the trailing backslash
                                // is then trimmed. For example, parents Inbox, then Box1, then a
                                // database give "Inbox\", then "Box1\Inbox\", then "Box1\Inbox".
                                StorageNode parentnode = node.Parent as StorageNode;
                                StringBuilder pathBuilder = new StringBuilder();
                                while (parentnode != null && !(parentnode is NEMX_DatabaseNode))
                                {
                                    pathBuilder.Insert(0, @"\");
                                    pathBuilder.Insert(0, parentnode.Name);
                                    parentnode = parentnode.Parent as StorageNode;
                                }
                                if (pathBuilder.Length > 1)
                                    pathBuilder.Remove(pathBuilder.Length - 1, 1);

                                // A one-node parameter set, so every split item carries its own
                                // path.
                                tasksToExport.Add(new ExportTaskParams(
                                    new List<StorageNode>(new[] { node }),
                                    new List<string>(new[] { pathBuilder.ToString() })));
                            }
                        }
                        else
                            foreach (StorageNode node in exportWizard.SelectedNodes)
                            {
                                selectedNodes.Add(node);
                                builder.Append("\r\n\t\t" + node.URL);

                                StorageNode parentnode = node.Parent as StorageNode;
                                StringBuilder pathBuilder = new StringBuilder();
                                while (parentnode != null && !(parentnode is NEMX_DatabaseNode))
                                {
                                    pathBuilder.Insert(0, @"\");
                                    pathBuilder.Insert(0, parentnode.Name);
                                    parentnode = parentnode.Parent as StorageNode;
                                }
                                if (pathBuilder.Length > 1)
                                    pathBuilder.Remove(pathBuilder.Length - 1, 1);
                                selectedNodesPaths.Add(pathBuilder.ToString());
                            }
                    }
                    else
                        foreach (StorageNode node in exportWizard.SelectedNodes)
                        {
                            selectedNodes.Add(node);
                            builder.Append("\r\n\t\t" + node.URL);

                            StorageNode parentnode = node.Parent as StorageNode;
                            StringBuilder pathBuilder = new StringBuilder();
                            while (parentnode != null && !(parentnode is NEMX_DatabaseNode))
                            {
                                pathBuilder.Insert(0, @"\");
                                pathBuilder.Insert(0, parentnode.Name);
                                parentnode = parentnode.Parent as StorageNode;
                            }
                            if (pathBuilder.Length > 1)
                                pathBuilder.Remove(pathBuilder.Length - 1, 1);
                            selectedNodesPaths.Add(pathBuilder.ToString());
                        }

                    // In the split case, the per-item sets already exist, so no combined set is
                    // added.
                    if (!splitTasks && selectedNodes.Count > 0)
                    {
                        var commonTaskParams = new ExportTaskParams(selectedNodes, selectedNodesPaths);

                        tasksToExport.Add(commonTaskParams);
                    }

                        // Log lines are resource templates filled with the wizard's values, so
                        // their wording and placeholders come from the resource manager.
                        builder.Append(string.Format(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.Common"),
                                exportWizard.Recursive, exportWizard.SaveAttachments));
                    if (!string.IsNullOrEmpty(exportWizard.XTagsPrefics))
                    {
                        builder.Append("\r\n\t\t");
                        builder.Append(
                            string.Format(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.X-Tags"),
                                          exportWizard.XTagsPrefics));
                    }

                    builder.Append(string.Format(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.Common1"),
                                                exportWizard.SaveFoldersHier, exportWizard.MD5Filenames));
                    if(exportWizard.LimitFileName != -1)
                    {
                        builder.Append("\r\n\t\t");
                        builder.Append(string.Format(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.LimitFileNames"),
                                exportWizard.LimitFileName));
                    }

                    builder.Append("\r\n\t\t");
                    builder.Append(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.DuplicatedData"));
                    // Values 0 to 3 add the matching duplicate-handling text; any other value
                    // leaves only the header line.
                    switch (exportWizard.ExportAllMessages)
                    {
                        case 0: builder.Append(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.DuplicateAll")); break;
                        case 1: builder.Append(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.DuplicateFolder")); break;
                        case 2: builder.Append(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.DuplicateMailbox")); break;
                        case 3: builder.Append(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.DuplicateStorage")); break;
                    }
                    if (exportWizard.EMLXTags.Length != 0)
                    {
                        builder.Append("\r\n\t\t");
                        builder.Append(string.Format(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.EMLX-Tags"),
                        exportWizard.EMLXTags));
                    }

                    if(!string.IsNullOrEmpty(exportWizard.StrFilters))
                    {
                        builder.Append("\r\n\t\t");
                    // Tabs in the filter text are doubled for indentation, and every tab is later
                    // turned into four spaces when the log is finalized.
                    builder.Append(string.Format(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.Filters"), exportWizard.StrFilters.Replace("\t", "\t\t    ")));
                    }

                    builder.Append("\r\n\t\t ");
                    builder.Append(string.Format(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.SeparateFiles"), exportWizard.ToSeparateFiles));
                    builder.Append("\r\n\t\t ");
                    builder.Append(string.Format(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.LimitFileSize"), exportWizard.LimitFileSize));

                    // If neither the wizard nor the code above produced a parameter set, no task
                    // is queued.
                    if (wizardTasks != null) tasksToExport.AddRange(wizardTasks);
                    if(tasksToExport.Count > 0)
                    {
                        // The task is created before the last log line because that line reads
                        // task.StrFormat from it.
                        var task = new ExportTask(outFormat,
                                                  tasksToExport,
                                                  MakeNEMXStorageContainer(exportWizard),
                                                  destination,
                                                  selectedConnection);
                        builder.Append(string.Format(Model.Model.MainModel.ResourceManager.GetMessage("ExportTask.Parameters.PathFormat"), destination, task.StrFormat));
                        // StringBuilder.Replace changes the builder in place before the text is
                        // taken, and converts all tabs to four spaces.
                        task.log = builder.Replace("\t", "    ").ToString();
                        UI.Common.Model.TaskPool.Add(new ITask[] { task });
                    }
                }
            }
            catch (Exception exception)
            {
                UI.Common.ExplorerManager.OnProcessException(exception);
            }
        }

        /// <summary>
        /// Copies every export option from the wizard into a fresh options object for the
        /// ExportTask. SeparateFileNames is filled from the Value of each FileNames entry, in
        /// enumeration order. The wizard's LimitFileSize becomes LimitPstSize.
        /// </summary>
        private static ExportTask.ExportOptions MakeNEMXStorageContainer(ExportWizard wizard)
        {
            ExportTask.ExportOptions container = new ExportTask.ExportOptions();
            container.Recursive = wizard.Recursive;
            container.SaveAttachments = wizard.SaveAttachments;
            container.XTagsPrefics = wizard.XTagsPrefics;
            container.SaveFoldersHierarchy = wizard.SaveFoldersHier;
            container.MD5FileNames = wizard.MD5Filenames;
            container.LimitFileName = wizard.LimitFileName;

            container.ExportAllMessages = wizard.ExportAllMessages;
            container.ExportSubFolders = wizard.ExportSubFolder;
            container.BookMarkMessagesWithErrorsLimit = wizard.BookMarkMessagesWithErrorsLimit;

            container.Filters = wizard.Filters;
            container.EMLXTags = wizard.EMLXTags;

            container.ToSeparateFiles = wizard.ToSeparateFiles;
            container.SeparateFileNames = new List<string>();
            foreach (var fileName in wizard.FileNames) container.SeparateFileNames.Add(fileName.Value); 
            container.LimitPstSize = wizard.LimitFileSize;

            return container;
        }

        /// <summary>
        /// The message is taken as the grandparent of the first selected attachment; the cast
        /// throws if it is not a message node. The chosen folder becomes the new acquiring folder
        /// before the task is queued.
        /// </summary>
        private void ExportAttachmentNodes(INode parentNode,INodeCollection selectedNodes)
        {
            try
            {
                if (selectedNodes != null)
                {
                    NEMX_MessageNode messageNode = (NEMX_MessageNode)(selectedNodes[0].Parent).Parent;
                    FolderBrowserDialog dlg = new FolderBrowserDialog();
                    dlg.RootFolder = Environment.SpecialFolder.MyComputer;
                    dlg.SelectedPath = UI.Common.Config.AcquiringFolder;
                    dlg.Description = UI.Common.ResourceManager.GetMessage("SelectFolderForExport");
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        UI.Common.Config.AcquiringFolder = dlg.SelectedPath;
                        UI.Common.Model.TaskPool.Add(new DataAcquisitionTask((StorageNode)messageNode.Attachments, selectedNodes, dlg.SelectedPath, false));
                    }
                }
            }
            catch(Exception exception)
            {
                UI.Common.ExplorerManager.OnProcessException(exception);
            }
          
             
        }
         
        /// <summary>
        /// The tree is scanned for checked nodes only after the user confirms the path. The task
        /// receives whatever URLs were gathered, which can be none or a partial list if gathering
        /// reported an exception.
        /// </summary>
        private void ExportChecked()
        {
            List<string> urls = new List<string>();
            using (RecursiveForm window = new RecursiveForm(RecursiveForm.RecursiveFormState.PathOnly))
            {
                if (window.ShowDialog(parentForm) == DialogResult.OK)
                {
                    GatherCheckedNodes(urls);

                    Model.Model.MainModel.TaskPool.Add(new DataAcquisitionTask((System.Collections.Generic.IList<string>)urls, window.SelectedPath, window.Recursive));
                }
            }
        }

        /// <summary>
        /// A checked child adds its URL and is not descended into. An Intermediate child is
        /// searched recursively. Unchecked children are skipped together with their subtrees.
        /// </summary>
        private void RecursiveGatherCheckedStep(INode node, List<string> urls)
        {
            foreach (INode child in node.Nodes)
            {
                if ((child.CheckState == NodeCheckState.Checked))
                    urls.Add(child.URL);
                else
                    if ((child.CheckState == NodeCheckState.Intermediate))
                        RecursiveGatherCheckedStep(child, urls);
            }
        }

        /// <summary>
        /// Runs under the model's interlocked access to the active case. Only top-level children
        /// whose first child has the FS type are scanned. The foreach casts each case child to
        /// MountPointNode, so another node type throws and the exception is reported here.
        /// </summary>
        private void GatherCheckedNodes(List<string> urls)
        {
            try
            {
                Model.Model.MainModel.ActiveCaseInterlockedAccess(delegate(Case case_)
                {
                    foreach (MountPointNode FS_Root in case_.CaseNode.Nodes)
                    {
                        if (FS_Root.Nodes.Count > 0 && NodeTypeAttribute.ContainsNodeType(FS_Root.Nodes[0], "FS"))
                            RecursiveGatherCheckedStep(FS_Root, urls);
                    }
                });
            }
            catch (Exception exception)
            {
                UI.Common.ExplorerManager.OnProcessException(exception);
            }
             
        }
        
        /// <summary>
        /// Handles three kinds of bookmark: checkbox bookmarks go to a plain folder, file bookmarks
        /// go through RecursiveForm, and email or evidence bookmarks go through the export wizard.
        /// Other kinds do nothing.
        /// </summary>
        private void ExportBookmark(BookmarkNode bookmarkNode)
        {
            try
            {
                if (bookmarkNode.Datatype == Bookmark.BookmarkDataType.Checkbox)
                {
                    FolderBrowserDialog dlg = new FolderBrowserDialog();
                    dlg.SelectedPath = UI.Common.Config.AcquiringFolder;
                    dlg.Description = UI.Common.ResourceManager.GetMessage("SelectFolderForExport");
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        String destination = dlg.SelectedPath;
                        UI.Common.Config.AcquiringFolder = destination;

                        Model.Model.MainModel.TaskPool.Add(new DataAcquisitionTask(bookmarkNode.URL, destination, false));
                    }
                }
                else if (bookmarkNode.Datatype == Bookmark.BookmarkDataType.File)
                {
                    // Built with the parameterless constructor, so the form's default state
                    // decides which options are shown.
                    using (RecursiveForm window = new RecursiveForm())
                    {

                        if (window.ShowDialog(parentForm) == DialogResult.OK)
                        {
                            String destination = window.SelectedPath;
                            Boolean recursive = window.Recursive;

                            UI.Common.Model.TaskPool.Add(new DataAcquisitionTask(bookmarkNode.URL, destination, recursive));
                        }
                    }
                }
                else if (bookmarkNode.Datatype == Bookmark.BookmarkDataType.EmailID || bookmarkNode.Datatype == Bookmark.BookmarkDataType.EvidenceID)
                {
                    // The root is found from the first source URL only, and every URL is made
                    // relative to that root's URL. An empty list throws, and the exception is
                    // reported below.
                    List<string> urls = bookmarkNode.SourceURL;

                    StorageNode node = URLNavigator.GetRootStorageNode(urls[0]);

                    var exportWizard = new ExportWizard(node,
                    urls);

                    List<string> relativeURLS = new List<string>();

                    exportWizard.SeparateFilesOptionEnabled = false;
                    foreach (string url in urls)
                    {
                        relativeURLS.Add(url.Replace(node.URL,""));
                    }


                    if (exportWizard.ShowDialog(parentForm) == DialogResult.OK)
                    {
                        Model.Model.MainModel.TaskPool.Add(new ExportTask(exportWizard.OutputFormat,
                            relativeURLS,
                            urls,  
                                                              MakeNEMXStorageContainer(exportWizard),
                                                              exportWizard.Path, node));
                    }
                }
            }
            catch (Exception exception)
            {
                UI.Common.ExplorerManager.OnProcessException(exception);
            }
        }
          
        /// <summary>
        /// A single file node is saved as one stream to a file named after the node. Any other
        /// selection is copied as a whole with DataAcquisitionTask. The recursive option is offered
        /// only when the selection holds a folder.
        /// </summary>
        private void ExportStorageNodes(INode parentNode, INodeCollection nodes)
        {
            try
            {
                bool showRecursive = false;

                bool isSingleCaseNameFile = (nodes.Count == 1 && nodes[0] is StorageFileNode);

                if (!isSingleCaseNameFile)
                {
                    foreach (INode node in nodes)
                    {
                        if (node is StorageFolderNode)
                        {
                            showRecursive = true;
                            break;
                        }
                    }
                }

                using (RecursiveForm window = new RecursiveForm(showRecursive ?
                    RecursiveForm.RecursiveFormState.PathAndIncludeFolders : RecursiveForm.RecursiveFormState.PathOnly))
                {
                    if (window.ShowDialog(parentForm) == DialogResult.OK)
                    {
                        if (isSingleCaseNameFile)
                        {
                            StorageFileNode fileNode = (StorageFileNode)nodes[0];
                            // The node name is passed through FixWinName before it is joined to
                            // the chosen folder, so it can be used as a Windows file name.
                            String destFilePath = NameChecker.PathCombine(window.SelectedPath,
                                                                          NameChecker.FixWinName(fileNode.Name));
                            UI.Common.Model.TaskPool.Add(new ITask[] { new StreamAcquiringTask(fileNode, fileNode.StreamNameForAcquire,
                                                                             destFilePath) });
                        }
                        else
                        {
                            bool recursive = false;
                            if (showRecursive)
                            {
                                recursive = window.Recursive;
                            }
                            // The parent of the first node is used as the source for the whole
                            // selection.
                            StorageNode node = nodes[0].Parent as StorageNode;
                            UI.Common.Model.TaskPool.Add(new ITask[] { new DataAcquisitionTask(node,
                                                             nodes,
                                                             window.SelectedPath, recursive) });
                        }
                    }
                }
            } catch(Exception exception)
            {
                UI.Common.ExplorerManager.OnProcessException(exception);
            }
        }

        /// <summary>
        /// Writes one named stream of a storage node to the chosen folder joined with fileName by a
        /// backslash, and remembers the folder as the acquiring folder.
        /// </summary>
        private void ExportStream(StorageNode storage, String streamName, String fileName)
        {
            try
            {
                FolderBrowserDialog dlg = new FolderBrowserDialog();
                dlg.SelectedPath = UI.Common.Config.AcquiringFolder;
                dlg.Description = UI.Common.ResourceManager.GetMessage("SelectFolderForExport");
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    UI.Common.Config.AcquiringFolder = (dlg.SelectedPath);
                    StreamAcquiringTask acquire = new StreamAcquiringTask(storage, streamName, dlg.SelectedPath + "\\" + fileName);
                    UI.Common.Model.TaskPool.Add(new ITask[] { acquire });
                }
            }
            catch (Exception exception)
            {
                UI.Common.ExplorerManager.OnProcessException(exception);
            }
        }
        /// <summary>
        /// Index results are marked as not clearable while the folder dialog is open. On cancel the
        /// flag is set back to true. On OK it is left false and the nodes are handed to the
        /// acquiring task.
        /// </summary>
        private void ExportIndexResultNodes(INodeCollection nodes)
        {
            try
            {
                FolderBrowserDialog dlg = new FolderBrowserDialog();
                dlg.SelectedPath = UI.Common.Config.AcquiringFolder;
                dlg.Description = UI.Common.ResourceManager.GetMessage("SelectFolderForExport");

                foreach(INode indNode in nodes)
                {
                    IndexResultNode iNode = indNode as IndexResultNode;
                    if(iNode !=null)
                    {
                      iNode.CanClearIndexResult = false;
                    }
                }
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                foreach (INode indNode in nodes)
                {
                    IndexResultNode iNode = indNode as IndexResultNode;
                    if (iNode != null)
                    {
                        iNode.CanClearIndexResult = true;
                    }
                }
                    return;
                }

                UI.Common.Config.AcquiringFolder = dlg.SelectedPath;

                UI.Common.Model.TaskPool.Add(new ITask[] { new IndexResultsAcquiringTask(dlg.SelectedPath, nodes) });
            }
            catch (Exception exception)
            {
                UI.Common.ExplorerManager.OnProcessException(exception);
            }

        }
        /// <summary>
        /// Same marshaling as the other handlers, passing the node through to the UI-thread
        /// version.
        /// </summary>
        private void ExplorerManager_RunSearchWizard(INode node)
        {
            if (parentForm.InvokeRequired)
            {
                parentForm.Invoke(new INodeDelegate(Inv_ExplorerManager_RunSearchWizard), new object[] { node });
                return;
            }

            Inv_ExplorerManager_RunSearchWizard(node);
        }
        /// <summary>
        /// Opens a new SearchWizard constructed with false, modally owned by the main form. Its
        /// dialog result is not checked.
        /// </summary>
        private void Inv_ExplorerManager_RunSearchWizard(INode node)
        {
         try
            {
                SearchWizard wizard = new SearchWizard(false);
                wizard.ShowDialog(parentForm);
            }
            catch(Exception exception)
            {
                UI.Common.ExplorerManager.OnProcessException(exception);
            }
        }
    }
}
