/*
 * Presents a dialog in which the user picks an evidence source from a tree of categories, supplies
 * the file, folder or drive for it, and starts a mount of that source. On load, and again on
 * Refresh, the form is disabled while a worker thread fetches plugin and drive information from
 * the connection's agent. The worker then posts `Inv_LoadInfoThreadRun` back to the UI thread,
 * which re-enables the form and rebuilds the tree in `RefillItems`. Selecting a tree node copies
 * that node's prepared items into the list view. OK, or a double-click, collects paths through a
 * browse dialog chosen by the item's `SourceType` and hands them to a `MountPointThread`. The
 * shared `synClosed` flag, set when the form closes, keeps late callbacks and returning dialogs
 * from touching the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage;
using System.Threading;
using UtilsLib.Generic;

namespace CommanderControlLib.Forms
{
    public partial class NewEvidenceForm : Form
    {
        /// <summary>
        /// Topic path inside EMX.chm that the help button opens.
        /// </summary>
        private const string helpFileName = "/Adding_deleting_evidences.htm";

        /// <summary>
        /// List entry that carries everything OK needs: the plugin id passed to the mount, how
        /// paths are obtained (`sourceType`), a fixed path for embedded sources, and the text shown
        /// in the info box. The title is looked up as a resource header and the icon is resolved to
        /// an index in the shared small icon list.
        /// </summary>
        public class TypeListItem : ListViewItem
        {
            public readonly string description;
            public readonly SourceType sourceType;
            public readonly string source;
            public readonly string pluginId;

            /// <summary>
            /// Leaves `source` null, because OK obtains the paths through a browse dialog chosen by
            /// `sourceType`.
            /// </summary>
            public TypeListItem(string pluginId, string title, string description, string iconName, SourceType sourceType) : this(pluginId, title, description, iconName, sourceType, null) { }
            /// <summary>
            /// Giving a fixed source forces `stEmbedded`, so OK mounts `source` directly without
            /// showing any dialog.
            /// </summary>
            public TypeListItem(string pluginId, string title, string description, string iconName, string source) : this(pluginId, title, description, iconName, SourceType.stEmbedded, source) { }
            private TypeListItem(string pluginId, string title, string description, string iconName, SourceType sourceType, string source)
            {
                this.pluginId = pluginId;
                this.Text = Common.ResourceManager.GetHeader(title);
                this.ImageIndex = Common.ImageKeeper.GetIconIndex(iconName);
                this.description = description;
                this.source = source;
                this.sourceType = sourceType;
            }
        }

        /// <summary>
        /// Category node in the left tree. Its items are kept here and are copied into the list
        /// view only when the node is selected.
        /// </summary>
        public class TypeTreeNode : TreeNode
        {
            List<TypeListItem> listItems = new List<TypeListItem>();

            public TypeTreeNode(string title, string iconName)
            {
                this.Text = Common.ResourceManager.GetHeader(title);
                this.ImageIndex = this.SelectedImageIndex = Common.ImageKeeper.GetIconIndex(iconName);
            }

            public List<TypeListItem> ListItems { get { return listItems; } }
        }

        /// <summary>
        /// Decides how `buttonOK_Click` gets its paths: `stEmbedded` uses the item's own `source`,
        /// `stFilePath` opens a multi-select file dialog, `stFolderPath` opens a folder browser,
        /// `stSelect` first asks file or folder, and `stFolderDrive` opens a folder browser rooted
        /// at My Computer and mounts as `FolderDrive`.
        /// </summary>
        public enum SourceType
        {
            stEmbedded,
            stFilePath,
            stFolderPath,
            stSelect,
            stFolderDrive
        }

        /// <summary>
        /// Set from `MountPointThread.Start`. It is kept so `FormClosing` can abort the thread if
        /// it is still alive.
        /// </summary>
        private Thread mountThread;
        private Thread loadingInfoThread;
        /// <summary>
        /// These three lists are written by the loader thread and read by `RefillItems` on the UI
        /// thread, after the `BeginInvoke` hand-off.
        /// </summary>
        private List<PluginInfo> plugins;
        private List<LogicalDriveInfo> logicalDrives;
        private List<PhysicalDriveInfo> physicalDrives;

        /// <summary>
        /// Boxed so one reference can be locked and shared with the loader, the browse methods and
        /// `MountPointThread`. It becomes true only in `FormClosing`, and every reader checks it
        /// under the same lock.
        /// </summary>
        private ObjectRef<bool> synClosed = new ObjectRef<bool>(false);

        private Connection connection = Common.Model.ConnectionManager.LocalConnection;

        /// <summary>
        /// Keyed by `PluginInfo.Name`. `RefillItems` adds a plugin entry only when its id is found
        /// here, so unloaded plugins simply don't appear.
        /// </summary>
        private Dictionary<string, PluginInfo> pluginsMap = new Dictionary<string, PluginInfo>();
        /// <summary>
        /// Index of the last selected top-level tree node, so a refill can reselect it. A value of
        /// -1 means the first node is selected instead.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// Assigns the image lists before any items exist, so the `ImageIndex` values set in the
        /// item constructors resolve against `SmallIconsList`.
        /// </summary>
        public NewEvidenceForm()
        {
            InitializeComponent();

            this.Icon = Common.ImageKeeper.GetIcon("addmountpoint");

            this.Text = Common.ResourceManager.GetHeader("NewEvidenceForm.Title");
            this.buttonOK.Text = Common.ResourceManager.GetHeader("OK");
            this.buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");
            this.listViewPlugins.SmallImageList = Common.ImageKeeper.SmallIconsList;
            this.treeViewEvidenceType.ImageList = Common.ImageKeeper.SmallIconsList;
            Common.GetHeaderFromResources("NewEvidenceForm.", labelCategory, labelSourceType, buttonRefresh);
            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// Does nothing unless the refresh button is enabled. That happens only when the current
        /// category's first item is a `\\.\` drive source.
        /// </summary>
        public void ManualRefresh()
        {
            if (this.buttonRefresh.Enabled)
                this.buttonRefresh_Click(null, null);
        }

        /// <summary>
        /// The whole form stays disabled until `Inv_LoadInfoThreadRun` runs on the UI thread. Each
        /// call starts a fresh loader thread.
        /// </summary>
        private void UpdateConnection()
        {
            this.Enabled = false;
            loadingInfoThread = new Thread(LoadInfoThreadRun);
            loadingInfoThread.Start();
        }

        /// <summary>
        /// Runs on the loader thread. The outer `finally` posts the UI continuation even after a
        /// failure, so the form is re-enabled and rebuilt unless it has closed. A
        /// `ThreadAbortException` from `FormClosing` is swallowed here, and the `finally` then sees
        /// the closed flag.
        /// </summary>
        private void LoadInfoThreadRun()
        {
            try
            {
                try
                {
                    // Cleared first so that if the agent call throws before assigning them,
                    // `RefillItems` treats the drive lists as absent and shows no drive
                    // categories.
                    logicalDrives = null;
                    physicalDrives = null;
                    plugins = connection.AgentInfoProcessor.GetPluginsInfo();
                    connection.AgentInfoProcessor.GetAgentInfo(out logicalDrives, out physicalDrives);

                    // `Dictionary.Add` throws on a repeated plugin name. That exception lands in
                    // the general catch below, and the map keeps only the entries added before it.
                    pluginsMap.Clear();
                    if (plugins != null)
                    {
                        foreach (PluginInfo pluginInfo in plugins)
                            pluginsMap.Add(pluginInfo.Name, pluginInfo);
                    }
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    Common.ExplorerManager.OnProcessException(ex);
                }
            }
            finally
            {
                // Holding the same lock as `FormClosing` means that once the flag is set, no new
                // continuation is queued. `BeginInvoke` only posts the call and does not wait for
                // the UI thread.
                lock (synClosed)
                {
                    if (!synClosed.Value)
                    {
                        this.BeginInvoke((ThreadStart)Inv_LoadInfoThreadRun);
                    }
                }
            }
        }

        /// <summary>
        /// UI-thread continuation of the loader. It checks the flag again because the form can
        /// close between the post and its execution.
        /// </summary>
        void Inv_LoadInfoThreadRun()
        {
            try
            {
                lock (synClosed)
                {
                    if (synClosed.Value)
                        return;
                }
                this.Enabled = true;
                RefillItems();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Shorthand overload in which the plugin id doubles as the title, giving the resource key
        /// `"EvidenceType." + pluginId`.
        /// </summary>
        private bool CreateListItem(List<TypeListItem> list, string pluginId, string iconName, SourceType sourceType)    
        {
            return CreateListItem(list, pluginId, iconName, sourceType, pluginId);
        }
        /// <summary>
        /// Adds an entry only if the plugin was reported by the agent, using the plugin's own
        /// description. The return value lets the caller try a fallback plugin.
        /// </summary>
        private bool CreateListItem(List<TypeListItem> list, string pluginId, string iconName, SourceType sourceType, string title)
        {
            PluginInfo info = null;

            if (pluginsMap.TryGetValue(pluginId, out info))
            {
                list.Add(new TypeListItem(pluginId, "EvidenceType." + title, info.Description, iconName, sourceType));

                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Like the overload above, but with a caller-supplied description. Here the plugin lookup
        /// only checks that the plugin is present.
        /// </summary>
        private bool CreateListItem(List<TypeListItem> list, string pluginId, string iconName, SourceType sourceType, string title, string description)
        {
            PluginInfo info = null;

            if (pluginsMap.TryGetValue(pluginId, out info))
            {
                list.Add(new TypeListItem(pluginId, "EvidenceType." + title, description, iconName, sourceType));

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Puts a `group:` entry at the top of the category. `buttonOK_Click` skips file-filter
        /// lookup for such ids, but still passes the id to the mount.
        /// </summary>
        private void CreateListItemGroup(List<TypeListItem> list, string groupId, string iconName, SourceType sourceType)
        {
            list.Insert(0, new TypeListItem(groupId, "EvidenceType." + groupId, Common.ResourceManager.GetHeader("EvidenceType." + groupId + ".description"), iconName, sourceType));
        }

        /// <summary>
        /// Rebuilds the tree from `pluginsMap` and the drive lists. Drive categories need
        /// `partition_plugin`. Most other categories appear only if they gained an item, while
        /// Registry, browser and Other are always added.
        /// </summary>
        private void RefillItems()
        {
            this.listViewPlugins.Items.Clear();
            this.treeViewEvidenceType.Nodes.Clear();

            TypeTreeNode parent = null;
            List<TypeTreeNode> parents = new List<TypeTreeNode>();
            if (this.pluginsMap.ContainsKey("partition_plugin"))
            {
                if (this.logicalDrives != null && this.logicalDrives.Count > 0)
                {
                    parent = new TypeTreeNode("EvidenceType.LogicalDrive", "logicaldrive");
                    foreach (LogicalDriveInfo logicalDrive in this.logicalDrives)
                    {
                        // Only fixed and removable drives are listed. Each gets `\\.\` prefixed to
                        // its mount path, so a mount path of `C:` becomes `\\.\C:`, the prefix the
                        // Refresh button test looks for.
                        if (logicalDrive.Type == DriveType.Fixed || logicalDrive.Type == DriveType.Removable)
                        {
                            parent.ListItems.Add(new TypeListItem(null, logicalDrive.MountPath, logicalDrive.BuildInfoString(), "logicaldrive", @"\\.\" + logicalDrive.MountPath));
                        }
                    }
                    // The separate-folder entry is appended only when at least one drive was
                    // listed. It browses from My Computer and mounts as `FolderDrive`.
                    if (parent.ListItems.Count > 0)
                    {
                        parent.ListItems.Add(new TypeListItem(null, "EvidenceType.SeparateFolder", Common.ResourceManager.GetHeader("EvidenceType.SeparateFolder.description"), "folder", SourceType.stFolderDrive));
                        parents.Add(parent);
                    }
                }

                if (this.physicalDrives != null && this.physicalDrives.Count > 0)
                {
                    parent = new TypeTreeNode("EvidenceType.PhysicalDrive", "physicaldrive");
                    foreach (PhysicalDriveInfo physicalDrive in this.physicalDrives)
                    {
                        // The title drops the first four characters of the name, and is passed
                        // without the `EvidenceType.` prefix. The full name becomes the embedded
                        // source, and the entry mounts under the `group:image` id.
                        parent.ListItems.Add(new TypeListItem("group:image", physicalDrive.Name.Substring(4), physicalDrive.Info, "physicaldrive", physicalDrive.Name));
                    }
                    parents.Add(parent);
                }
            }

            parent = new TypeTreeNode("EvidenceType.ImageFile", "imagefile");
            CreateListItem(parent.ListItems, "partition_plugin", "plugin", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "fat_plugin", "filesystem", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "ntfs_plugin", "filesystem", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "ext_plugin", "filesystem", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "hfs_plugin", "filesystem", SourceType.stFilePath);
            // The group entry is inserted only if at least one of the five image plugins is
            // loaded, so it never appears alone.
            if (parent.ListItems.Count > 0)
            {
                CreateListItemGroup(parent.ListItems, "group:image", "plugin", SourceType.stFilePath);
                parents.Add(parent);
            }

            parent = new TypeTreeNode("EvidenceType.EmailDatabase", "mail");
            CreateListItem(parent.ListItems, "aol_import", "AOL", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "edb_import", "Exchange", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "edb_5.5_import", "Exchange", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "gw_import", "Group_Wise", SourceType.stFolderPath);
            // The newer Lotus Notes plugin is tried only when the older one is missing, so at most
            // one Lotus Notes entry is listed.
            if (!CreateListItem(parent.ListItems, "nsf_import", "Lotus_Notes", SourceType.stFilePath))
                CreateListItem(parent.ListItems, "nsf_import_new", "Lotus_Notes", SourceType.stFilePath);

            CreateListItem(parent.ListItems, "pst_import", "outlookmsg", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "bat_plugin", "thebat", SourceType.stSelect);
            CreateListItem(parent.ListItems, "thunderbird_plugin", "Thunderbird", SourceType.stFolderPath);
            CreateListItem(parent.ListItems, "dbx_import", "email", SourceType.stSelect);
            CreateListItem(parent.ListItems, "eudora_plugin", "eudora", SourceType.stSelect);
            CreateListItem(parent.ListItems, "eml_plugin", "mailsent", SourceType.stSelect);
            CreateListItem(parent.ListItems, "emx_plugin", "emx", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "windows_mail_plugin", "winmail", SourceType.stFolderPath);

            // `group:nemx` is placed first, with `stSelect`, so it asks whether to browse for a
            // file or a folder.
            if (parent.ListItems.Count > 0)
            {
                CreateListItemGroup(parent.ListItems, "group:nemx", "mail", SourceType.stSelect);
                parents.Add(parent);
            }

            parent = new TypeTreeNode("EvidenceType.ChatDatabase", "chat");
            CreateListItem(parent.ListItems, "yahoo_import", "chat_yahoo", SourceType.stFolderPath);
            CreateListItem(parent.ListItems, "skype_import", "chat_skype", SourceType.stSelect);
            CreateListItem(parent.ListItems, "icq03bImport", "chat_isq2003", SourceType.stFolderPath);
            CreateListItem(parent.ListItems, "icq_1999-2003a_import", "chat_isq", SourceType.stFolderPath);
            CreateListItem(parent.ListItems, "icq6Import", "chat_isq", SourceType.stFolderPath);
            CreateListItem(parent.ListItems, "icq7Import", "chat_isq", SourceType.stFolderPath);
            CreateListItem(parent.ListItems, "miranda_import", "chat_miranda", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "hello_import", "chat_hello", SourceType.stFolderPath);
            CreateListItem(parent.ListItems, "trillian_import", "chat_trillian", SourceType.stFolderPath);
            CreateListItem(parent.ListItems, "msnImport", "msn_new", SourceType.stFolderPath);

            // The chat group entry is likewise added only when some chat plugin is present.
            if (parent.ListItems.Count > 0)
            {
                CreateListItemGroup(parent.ListItems, "group:chat", "chat", SourceType.stSelect);
                parents.Add(parent);
            }
           
            parent = new TypeTreeNode("EvidenceType.Registry", "registry");
            CreateListItem(parent.ListItems, "registry_plugin", "registry", SourceType.stFilePath);
            // Added even when `registry_plugin` is missing. Selecting the empty node then clears
            // the list and disables Refresh.
            parents.Add(parent);

            parent = new TypeTreeNode("EvidenceType.IE","internet_explorer");
            CreateListItem(parent.ListItems, "ie_cache_plugin", "internet_explorer", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "firefox_plugin", "firefox", SourceType.stFolderPath);
            // The same plugin is listed a second time as a file-based history source, with its own
            // title key and a fixed English description.
            CreateListItem(parent.ListItems, "firefox_plugin", "firefox", SourceType.stFilePath, "firefox_plugin_history", "Add Firefox history evidence");
            parents.Add(parent);

            parent = new TypeTreeNode("EvidenceType.Other", "document");
            CreateListItem(parent.ListItems, "storage_plugin", "olestorage", SourceType.stFilePath);
            CreateListItem(parent.ListItems, "archive_plugin", "archive", SourceType.stFilePath);

            // The Unknown entry is always inserted with a null plugin id, so the count check below
            // always passes for this category.
            parent.ListItems.Insert(0, new TypeListItem(null,"EvidenceType.Unknown", Common.ResourceManager.GetHeader("EvidenceType.Unknown.description"), "plugin", SourceType.stSelect));
            if (parent.ListItems.Count > 0)
                parents.Add(parent);

            this.treeViewEvidenceType.Nodes.AddRange(parents.ToArray());

            // Setting `SelectedNode` raises `AfterSelect`, which fills the list view for the
            // restored or first category.
            if (this.treeViewEvidenceType.Nodes.Count > 0)
            {
                if (this.selectedIndex == -1)
                    this.treeViewEvidenceType.SelectedNode = this.treeViewEvidenceType.Nodes[0];
                else
                    this.treeViewEvidenceType.SelectedNode = this.treeViewEvidenceType.Nodes[this.selectedIndex];
            }
        }

        /// <summary>
        /// Returns null if the form closed while the dialog was open, an empty list on cancel, and
        /// otherwise every selected file name.
        /// </summary>
        private List<string> BrowseFile(string pluginId)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = Common.Config.LastEvidenceFolder;
            dlg.Multiselect = true;


            StringBuilder sb;
            // For the IE cache plugin, the dialog opens in the per-user cache folder on the system
            // drive. The drive is the part of `SystemDirectory` before its first backslash, for
            // example `C:`. This folder is used only if it exists.
            if (pluginId == "ie_cache_plugin")
            {
                sb = new StringBuilder();
                sb.Append(Environment.SystemDirectory.Substring(0, Environment.SystemDirectory.IndexOf("\\")));
                sb.Append("\\Documents and Settings\\");
                sb.Append(Environment.UserName);
                sb.Append("\\Local Settings\\Temporary Internet Files\\Content.IE5");
                if (Directory.Exists(sb.ToString()))
                    dlg.InitialDirectory = sb.ToString();
            }

            // Builds the filter from the plugin's own filter, a `|` separator and a catch-all. For
            // example, `Mail (*.pst)|*.pst` becomes `Mail (*.pst)|*.pst|Any files (*.*)|*.*`. A
            // null or group id gives only the catch-all.
            sb = new StringBuilder();
            if (pluginId != null)
            {
                PluginFileFilter filter = null;
                if (this.connection.FileFilters.TryGetValue(pluginId, out filter))
                    sb.Append(filter.Filter);
            }
            if (sb.Length > 0)
                sb.Append("|");
            sb.Append("Any files (*.*)|*.*");

            dlg.Filter = sb.ToString();

            DialogResult result = dlg.ShowDialog(this);
            // Checked after the modal dialog returns, because the form may have started closing
            // while the dialog was open.
            ObjectRef<bool> synClosed = this.synClosed;

            lock (synClosed)
            {
                if (synClosed.Value)
                    return null;
            }

            if (result == DialogResult.OK)
            {
                // Remembers the folder of the first selected file for next time. A name with no
                // backslash leaves the stored folder unchanged.
                int i = dlg.FileName.LastIndexOf('\\');
                if (i != -1) Common.Config.LastEvidenceFolder = dlg.FileName.Substring(0, i);
                return new List<string>(dlg.FileNames);
            }
            return new List<string>();            
        }

        /// <summary>
        /// A null `specialFolder` keeps the dialog's default root. The result holds at most the one
        /// chosen folder, or null if the form closed during the dialog.
        /// </summary>
        private List<string> BrowseFolder(Environment.SpecialFolder? specialFolder)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = false;
            if (specialFolder != null) dlg.RootFolder = (Environment.SpecialFolder)specialFolder;
            dlg.SelectedPath = Common.Config.LastEvidenceFolder;
            dlg.Description = Common.ResourceManager.GetMessage("SelectFolderForMount");

            DialogResult result = dlg.ShowDialog(this);
            ObjectRef<bool> synClosed = this.synClosed;

            lock (synClosed)
            {
                if (synClosed.Value)
                    return null;
            }

            if (result == DialogResult.OK)
            {
                Common.Config.LastEvidenceFolder = dlg.SelectedPath;
                return new List<string>(new string[] { dlg.SelectedPath });
            }
            return new List<string>();
        }

        /// <summary>
        /// Asks whether the source is a file or a folder and delegates to the matching browse
        /// method. The folder branch ignores `pluginId` and uses the default root.
        /// </summary>
        private List<string> BrowseSelect(string pluginId)
        {
            SelectSourceForm dlg = new SelectSourceForm();

            DialogResult result = dlg.ShowDialog(this);
            ObjectRef<bool> synClosed = this.synClosed;

            lock (synClosed)
            {
                if (synClosed.Value)
                    return null;
            }

            if (result == DialogResult.OK)
            {
                if (dlg.Source == SelectSourceForm.SourceType.ssFile) return BrowseFile(pluginId);
                else return BrowseFolder(null);
            }

            return new List<string>();            
        }

        /// <summary>
        /// Starts the first background load. The list stays empty until the continuation runs.
        /// </summary>
        private void NewEvidenceForm_Load(object sender, EventArgs e)
        {
            try
            {
                UpdateConnection();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// The flag is set under the lock before the threads are aborted, so a continuation that is
        /// already posted, or a dialog that returns, sees the form as closed.
        /// </summary>
        private void NewEvidenceForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                lock (synClosed)
                    synClosed.Value = true;
                if (loadingInfoThread != null && loadingInfoThread.IsAlive) loadingInfoThread.Abort();
                if (mountThread != null && mountThread.IsAlive) mountThread.Abort();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Copies the selected category's items into the list view, then selects the first one,
        /// which updates the info box through `SelectedIndexChanged`. Refresh is enabled only when
        /// that first item's source starts with `\\.\`, as the logical drive entries do.
        /// </summary>
        private void treeViewEvidenceType_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (this.treeViewEvidenceType.SelectedNode is TypeTreeNode)
                {
                    try
                    {
                        this.listViewPlugins.BeginUpdate();

                        this.listViewPlugins.Items.Clear();
                        foreach (TypeListItem item in ((TypeTreeNode)this.treeViewEvidenceType.SelectedNode).ListItems)
                        {
                            this.listViewPlugins.Items.Add(item);
                        }

                        if (this.listViewPlugins.Items.Count > 0)
                        {
                            this.listViewPlugins.Items[0].Selected = true;
                            this.buttonRefresh.Enabled = ((TypeTreeNode)this.treeViewEvidenceType.SelectedNode).ListItems[0].source != null && ((TypeTreeNode)this.treeViewEvidenceType.SelectedNode).ListItems[0].source.StartsWith(@"\\.\");
                        }
                        else
                            this.buttonRefresh.Enabled = false;
                    }
                    finally
                    {
                        this.listViewPlugins.EndUpdate();
                    }
                    // Remembered so `RefillItems` can reselect the same category after a refresh.
                    selectedIndex = ((TypeTreeNode)this.treeViewEvidenceType.SelectedNode).Index;
                }
                else
                {
                    selectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// When the selection is cleared, the info box keeps its previous text.
        /// </summary>
        private void listViewPlugins_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.listViewPlugins.SelectedItems.Count > 0)
                {
                    if (this.listViewPlugins.SelectedItems[0] is TypeListItem)
                        this.textBoxInfo.Text = ((TypeListItem)this.listViewPlugins.SelectedItems[0]).description;
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// A double-click behaves exactly like pressing OK on the selected item.
        /// </summary>
        private void listViewPlugins_DoubleClick(object sender, EventArgs e)
        {
            buttonOK_Click(sender, e);
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateConnection();
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// Gathers paths according to the selected item's `SourceType`, then disables the form and
        /// starts the mount. Embedded sources mount as `DrivePath`, `stFolderDrive` mounts as
        /// `FolderDrive`, and all others mount as `FilePath`.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.listViewPlugins.SelectedItems.Count > 0)
                {
                    if (this.listViewPlugins.SelectedItems[0] is TypeListItem)
                    {
                        TypeListItem item = this.listViewPlugins.SelectedItems[0] as TypeListItem;

                        List<string> paths = new List<string>();

                        if (item.sourceType == SourceType.stEmbedded) paths.Add(item.source);
                        else
                        {
                            string pluginId = null;
                            // A `group:` id or a null id means no plugin-specific file filter. The
                            // item's original id is still passed to `MountPointThread` below.
                            if (item.pluginId != null && !item.pluginId.StartsWith("group:")) pluginId = item.pluginId;
                            if (item.sourceType == SourceType.stFilePath) paths.AddRange(BrowseFile(pluginId));
                            else if (item.sourceType == SourceType.stFolderPath) paths.AddRange(BrowseFolder(null));
                            else if (item.sourceType == SourceType.stFolderDrive) paths.AddRange(BrowseFolder(Environment.SpecialFolder.MyComputer));
                            else if (item.sourceType == SourceType.stSelect) paths.AddRange(BrowseSelect(pluginId));
                        }

                        // Nothing is mounted when the user cancelled or selected nothing.
                        if (paths.Count != 0)
                        {
                            MountSourceType mountType = MountSourceType.FilePath;
                            if (item.sourceType == SourceType.stEmbedded) mountType = MountSourceType.DrivePath;
                            else if (item.sourceType == SourceType.stFolderDrive) mountType = MountSourceType.FolderDrive;

                            this.Enabled = false;

                            // The thread reference is kept so `FormClosing` can abort it. The
                            // thread also receives the form, the connection and the shared closed
                            // flag.
                            MountPointThread mountThread = new MountPointThread(paths, (int)mountType, item.pluginId, this, this.connection, this.synClosed);
                            this.mountThread = mountThread.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void NewEvidenceForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Opens the help topic from `EMX.chm` in the application's base directory.
                Help.ShowHelp(this, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EMX.chm"), helpFileName);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
    }
}
