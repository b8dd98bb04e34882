/*
 * Lists the mail evidence types that the local agent has plugins for, lets the user pick one and
 * choose its source files or folder, and starts a MountPointThread to mount them. Load disables
 * the form and starts a background thread that fetches plugin info into pluginsMap, then marshals
 * back to the UI thread to build TypeListItem entries, but only for plugins the agent reported. On
 * OK the item's SourceType decides which browse dialog runs, and the chosen paths go to the mount
 * thread. The shared synClosed flag, checked under a lock, stops background threads and returning
 * dialogs from touching the form once it starts closing; FormClosing also aborts both threads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using P2CDatabase;
using LanneTra.NativeWrappers;
using Tarpan.Common;
using DORLAFENControlLib;
using TarpanViewManager;
using UtilsLib.Generic;
using System.Threading;

namespace CommanderControlLib.Forms
{
    public partial class AddNemxEvidenceForm : Form
    {
        /// <summary>
        /// List entry that carries what buttonOK_Click needs: the plugin id, how the source is
        /// chosen, a fixed source path for embedded entries, and the text shown in textBoxInfo.
        /// </summary>
        public class TypeListItem : ListViewItem
        {
            public readonly string description;
            public readonly SourceType sourceType;
            public readonly string source;
            public readonly string pluginId;

            /// <summary>
            /// Entry whose source is chosen by browsing, so source stays null.
            /// </summary>
            public TypeListItem(string pluginId, string title, string description, string iconName, SourceType sourceType)
                : this(pluginId, title, description, iconName, sourceType, null)
            {
            }

            /// <summary>
            /// Entry with a fixed source path that is mounted as is, without any dialog.
            /// </summary>
            public TypeListItem(string pluginId, string title, string description, string iconName, string source)
                : this(pluginId, title, description, iconName, SourceType.stEmbedded, source)
            {
            }

            private TypeListItem(string pluginId, string title, string description, string iconName, SourceType sourceType, string source)
            {
                this.pluginId = pluginId;
                // The title is a resource key such as "EvidenceType.aol_import", and the icon name
                // becomes an index into the shared small image list.
                Text = Common.ResourceManager.GetHeader(title);
                ImageIndex = Common.ImageKeeper.GetIconIndex(iconName);
                this.description = description;
                this.source = source;
                this.sourceType = sourceType;
            }
        }

        /// <summary>
        /// In buttonOK_Click, stEmbedded uses the item's own source, stFilePath opens a file
        /// dialog, stFolderPath and stFolderDrive open a folder dialog (the latter rooted at My
        /// Computer), and stSelect first asks whether to pick a file or a folder.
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
        /// Help topic opened inside EMX.chm from the application's base directory.
        /// </summary>
        private static string helpFileName = "/Adding_deleting_evidences.htm";

        /// <summary>
        /// Set to true under its own lock when the form starts closing; every background thread and
        /// dialog checks it before touching the form again.
        /// </summary>
        private ObjectRef<bool> synClosed = new ObjectRef<bool>(false);

        /// <summary>
        /// Taken once at construction and used for plugin info, file filters and the mount thread.
        /// </summary>
        private LanneTra.NativeWrappers.Connection connection = Common.Model.ConnectionManager.LocalConnection;

        public AddNemxEvidenceForm()
        {
            InitializeComponent();
            Text = Common.ResourceManager.GetHeader("NewEvidenceForm.Title");
            buttonOK.Text = Common.ResourceManager.GetHeader("OK");
            buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");
            listViewPlugins.SmallImageList = Common.ImageKeeper.SmallIconsList;
            labelSourceType.Text = Common.ResourceManager.GetHeader("NewEvidenceForm.labelSourceType");
            // Makes the window 30 pixels taller than the designer size.
            Height += 30;
        }

        private void AddNemxEvidenceForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Returns at once; the list is filled later on the UI thread once the plugin info
                // arrives.
                UpdateConnection();
            }
            catch (System.Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        private void AddNemxEvidenceForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Raised before the threads are aborted, so a thread that reaches its finally
                // block sees the flag and posts nothing to the form.
                lock (synClosed)
                {
                    synClosed.Value = true;
                }
                if (loadingInfoThread != null && loadingInfoThread.IsAlive)
                {
                    loadingInfoThread.Abort();
                }

                if (mountThread != null && mountThread.IsAlive)
                {
                    mountThread.Abort();
                }
            }
            catch (System.Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        
        /// <summary>
        /// When the selection is cleared, the previous description is left in the box.
        /// </summary>
        private void listViewPlugins_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (listViewPlugins.SelectedItems.Count > 0)
                {
                    TypeListItem item = listViewPlugins.SelectedItems[0] as TypeListItem;
                    if (item != null)
                    {
                        textBoxInfo.Text = item.description;
                    }
                }
            }
            catch (System.Exception exc)
            { 
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Double-clicking an entry acts the same as pressing OK on the current selection.
        /// </summary>
        private void listViewPlugins_DoubleClick(object sender, EventArgs e)
        {
            buttonOK_Click(sender, e);
        }

        private void AddNemxEvidenceForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                Help.ShowHelp(this, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EMX.chm"), helpFileName);
            }
            catch (System.Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Collects source paths for the selected type and starts the mount; an empty list, from a
        /// cancelled dialog, leaves the form as it is.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (listViewPlugins.SelectedItems.Count > 0)
                {
                    TypeListItem item = listViewPlugins.SelectedItems[0] as TypeListItem;
                    if (item != null)
                    {
                        List<string> newSourceFileNames = new List<string>();
                        if (item.sourceType == SourceType.stEmbedded)
                        {
                            newSourceFileNames.Add(item.source);
                        }
                        else
                        {
                            String pluginId = null;
                            // Group entries such as "group:nemx" have no file filter of their own,
                            // so browsing uses a null plugin id and offers only "Any files". The
                            // original id is still passed to the mount thread.
                            if (item.pluginId != null && !item.pluginId.StartsWith("group:"))
                            {
                                pluginId = item.pluginId;
                            }

                            if (item.sourceType == SourceType.stFilePath)
                            {
                                // The OST entry shares the pst_import plugin, so it can only be
                                // told apart by its displayed title; it gets a filter built from a
                                // resource string instead of the plugin's registered one.
                                if (item.Text == Common.ResourceManager.GetHeader("EvidenceType.ost_import"))
                                {
                                    string filter = Common.ResourceManager.GetHeader("EvidenceType.ost_import.file_filter");
                                    newSourceFileNames.AddRange(BrowseFile(pluginId, filter));
                                }
                                else
                                {
                                    newSourceFileNames.AddRange(BrowseFile(pluginId));
                                }
                            }
                            else if (item.sourceType == SourceType.stFolderPath)
                            {
                                newSourceFileNames.AddRange(BrowseFolder(null));
                            }
                            else if (item.sourceType == SourceType.stFolderDrive)
                            {
                                newSourceFileNames.AddRange(BrowseFolder(Environment.SpecialFolder.MyComputer));
                            }
                            else if (item.sourceType == SourceType.stSelect)
                            {
                                newSourceFileNames.AddRange(BrowseSelect(pluginId));
                            }
                        }

                        if (newSourceFileNames.Count > 0)
                        {
                            // Embedded entries mount as DrivePath and folder-drive entries as
                            // FolderDrive; file, folder and select choices all mount as FilePath.
                            LanneTra.Nodes.Storage.MountSourceType sourceType = LanneTra.Nodes.Storage.MountSourceType.FilePath;
                            if (item.sourceType == SourceType.stEmbedded)
                            {
                                sourceType = LanneTra.Nodes.Storage.MountSourceType.DrivePath;
                            }
                            else if (item.sourceType == SourceType.stFolderDrive)
                            {
                                sourceType = LanneTra.Nodes.Storage.MountSourceType.FolderDrive;
                            }

                            // Disabled before the thread starts, so no second mount can be started
                            // from this form.
                            Enabled = false;
                            MountPointThread mountPointThread = new MountPointThread(newSourceFileNames, (int)sourceType, item.pluginId, this, connection, synClosed);
                            mountThread = mountPointThread.Start();
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Disables the form until Inv_LoadInfoThreadRun re-enables it on the UI thread.
        /// </summary>
        private void UpdateConnection()
        {
            Enabled = false;
            loadingInfoThread = new Thread(new ThreadStart(LoadInfoThreadRun));
            loadingInfoThread.Start();
        }

        /// <summary>
        /// Runs on loadingInfoThread. A ThreadAbortException from FormClosing is swallowed, and
        /// other errors are reported. The finally block still posts the UI update, so the form is
        /// re-enabled even when loading fails.
        /// </summary>
        private void LoadInfoThreadRun()
        {
            try
            {
                plugins = connection.AgentInfoProcessor.GetPluginsInfo();
                // Cleared before filling. A plugin name that appears twice makes Add throw, which
                // the general catch reports.
                pluginsMap.Clear();
                if (plugins != null)
                {
                    foreach (PluginInfo item in plugins)
                    {
                        pluginsMap.Add(item.Name, item);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (System.Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
            finally
            {
                // BeginInvoke is only called while the flag is still false, so nothing is queued
                // to a form that is closing.
                lock (synClosed)
                {
                    if (!synClosed.Value)
                    {
                        BeginInvoke(new ThreadStart(Inv_LoadInfoThreadRun));
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. It checks the flag again, because the form may have started
        /// closing after the call was posted.
        /// </summary>
        private void Inv_LoadInfoThreadRun()
        {
            try
            { 
                lock (synClosed)
                {
                    if (synClosed.Value)
                    {
                        return;
                    }
                }

                Enabled = true;
                // Entries are first added to types and then copied into the view, so the group
                // entry inserted at index 0 appears first.
                listViewPlugins.Items.Clear();

                CreateListItem("aol_import", "AOL", SourceType.stFilePath);
                CreateListItem("pst_import", "outlookmsg", SourceType.stFilePath);
                // Second entry for the pst_import plugin, shown under the ost_import title with
                // its own resource description.
                CreateListItem("pst_import", "outlookmsg", SourceType.stFilePath, "ost_import", Common.ResourceManager.GetHeader("EvidenceType.ost_import.description"));
                CreateListItem("bat_plugin", "thebat", SourceType.stSelect);
                CreateListItem("thunderbird_plugin", "Thunderbird", SourceType.stFolderPath);
                CreateListItem("dbx_import", "email", SourceType.stSelect);
                CreateListItem("eudora_plugin", "eudora", SourceType.stSelect);
                CreateListItem("eml_plugin", "mailsent", SourceType.stSelect);
                CreateListItem("emx_plugin", "emx", SourceType.stFilePath);
                CreateListItem("windows_mail_plugin", "winmail", SourceType.stFolderPath);
                CreateListItem("maildir_plugin", "mailsent", SourceType.stFolderPath);
                // Only when at least one plugin-backed type exists is a "group:nemx" entry
                // inserted at the top.
                if (types.Count > 0)
                {
                    CreateListItemGroup(types, "group:nemx", "mail", SourceType.stSelect);
                }
                foreach (TypeListItem item in types)
                {
                    listViewPlugins.Items.Add(item);
                }
                // Selecting the first entry fires SelectedIndexChanged, which fills textBoxInfo.
                if (listViewPlugins.Items.Count > 0)
                {
                    listViewPlugins.Items[0].Selected = true;
                }
            }
            catch (System.Exception exc)
            {
                Common.ExplorerManager.OnProcessException(exc);
            }
        }

        /// <summary>
        /// Adds an entry only when the agent reported this plugin, using the plugin's own
        /// description; it returns whether an entry was added.
        /// </summary>
        private bool CreateListItem(string pluginId, string iconName, SourceType sourceType)
        {
            PluginInfo pluginInfo = null;
            if (pluginsMap.TryGetValue(pluginId, out pluginInfo))
            {
                types.Add(new TypeListItem(pluginId, "EvidenceType." + pluginId, pluginInfo.Description, iconName, sourceType));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same check on the plugin id, but the title key and description come from the caller, so
        /// one plugin can appear under several titles.
        /// </summary>
        private bool CreateListItem(string pluginId, string iconName, SourceType sourceType, string title, string description)
        {
            PluginInfo pluginInfo = null;
            if (pluginsMap.TryGetValue(pluginId, out pluginInfo))
            {
                types.Add(new TypeListItem(pluginId, "EvidenceType." + title, description, iconName, sourceType));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts a group entry at index 0, with its description read from the resource key
        /// "EvidenceType.&lt;groupId&gt;.description".
        /// </summary>
        private void CreateListItemGroup(List<TypeListItem> list, string groupId, string iconName, SourceType sourceType)
        {
            list.Insert(0, new TypeListItem(groupId, "EvidenceType." + groupId, Common.ResourceManager.GetHeaderExt("EvidenceType." + groupId + ".description"), iconName, sourceType));
        }

        #region Browse...
        
        /// <summary>
        /// Starts in the last folder used for evidence, and allows several files to be picked.
        /// </summary>
        private OpenFileDialog CreateFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Common.Config.LastEvidenceFolder;
            openFileDialog.Multiselect = true;
            return openFileDialog;
        }

        /// <summary>
        /// Appends a catch-all filter, shows the dialog and returns the chosen files. For example,
        /// "PST (*.pst)|*.pst" becomes "PST (*.pst)|*.pst|Any files (*.*)|*.*", and an empty filter
        /// becomes just "Any files (*.*)|*.*". It returns null if the form closed while the dialog
        /// was open, and an empty list on cancel.
        /// </summary>
        private List<String> MakeFileNamesList(OpenFileDialog openFileDialog, StringBuilder filter)
        {
            if (filter.Length > 0)
            {
                filter.Append("|");
            }
            filter.Append("Any files (*.*)|*.*");
            openFileDialog.Filter = filter.ToString();
            DialogResult dialogResult = openFileDialog.ShowDialog(this);
            lock (synClosed) { if (synClosed.Value) { return null; } }
            if (dialogResult == DialogResult.OK)
            {
                int lastDirSeparatorPos;
                // Saves the folder of the first selected file, for example "C:\mail\a.pst" gives
                // "C:\mail"; a name with no backslash leaves the saved folder unchanged.
                lastDirSeparatorPos = openFileDialog.FileName.LastIndexOf('\\');
                if (lastDirSeparatorPos != -1)
                {
                    Common.Config.LastEvidenceFolder = openFileDialog.FileName.Substring(0, lastDirSeparatorPos);
                }
                return new List<string>(openFileDialog.FileNames);
            }
            else
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Uses the file filter the connection has registered for the plugin, if there is one;
        /// otherwise only "Any files" is offered.
        /// </summary>
        private List<String> BrowseFile(string pluginId)
        {
            OpenFileDialog openFileDialog = CreateFileDialog();
            StringBuilder filter = new StringBuilder();
            if (pluginId != null)
            {
                PluginFileFilter pluginFileFilter = null;
                if (connection.FileFilters.TryGetValue(pluginId, out pluginFileFilter))
                {
                    filter.Append(pluginFileFilter.Filter);
                }
            }
            return MakeFileNamesList(openFileDialog, filter);
        }

        /// <summary>
        /// Builds the filter from the given filter string instead of the connection's registered
        /// filters; a null plugin id gives only "Any files".
        /// </summary>
        private List<String> BrowseFile(string pluginId, string ostFilter)
        {
            OpenFileDialog openFileDialog = CreateFileDialog();
            StringBuilder filter = new StringBuilder();
            if (pluginId != null)
            {
                // MAKE THE FILTER
                PluginFileFilter pluginFileFilter = new PluginFileFilter(pluginId, ostFilter);
                filter.Append(pluginFileFilter.Filter);
            }
            return MakeFileNamesList(openFileDialog, filter);
        }

        /// <summary>
        /// Shows a folder picker that cannot create folders and starts at the last evidence folder.
        /// It returns one path, an empty list on cancel, or null if the form closed meanwhile.
        /// </summary>
        private List<String> BrowseFolder(Environment.SpecialFolder? specialFolder)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = false;
            if (specialFolder.HasValue)
            {
                // Without a value, the dialog keeps its default root.
                folderBrowserDialog.RootFolder = specialFolder.Value;
            }
            folderBrowserDialog.SelectedPath = Common.Config.LastEvidenceFolder;
            folderBrowserDialog.Description = Common.ResourceManager.GetMessage("SelectFolderForMount");
            DialogResult dialogResult = folderBrowserDialog.ShowDialog(this);
            lock (synClosed) { if (synClosed.Value) { return null; } }
            if (dialogResult == DialogResult.OK)
            {
                Common.Config.LastEvidenceFolder = folderBrowserDialog.SelectedPath;
                return new List<String>(new String[] { folderBrowserDialog.SelectedPath });
            }
            else
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Lets SelectSourceForm decide between a file and a folder, then runs the matching browse
        /// with the same plugin id.
        /// </summary>
        private List<String> BrowseSelect(string pluginId)
        {
            SelectSourceForm selectSource = new SelectSourceForm();
            DialogResult dialogResult = selectSource.ShowDialog(this);
            lock (synClosed) { if (synClosed.Value) { return null; } }
            if (dialogResult == DialogResult.OK)
            {
                // Any choice other than ssFile is treated as a folder.
                if (selectSource.Source == SelectSourceForm.SourceType.ssFile)
                {
                    return BrowseFile(pluginId);
                }
                else
                {
                    return BrowseFolder(null);
                }
            }
            else
            {
                return new List<String>();
            }
        }

        #endregion
        /// <summary>
        /// Both threads are kept so that FormClosing can abort them if they are still alive.
        /// </summary>
        Thread mountThread = null;
        Thread loadingInfoThread = null;
        /// <summary>
        /// The raw plugin list from the agent; it may be null, in which case pluginsMap stays empty
        /// and no entries are listed.
        /// </summary>
        List<PluginInfo> plugins = null;

        /// <summary>
        /// Keyed by PluginInfo.Name; CreateListItem looks plugin ids up here.
        /// </summary>
        Dictionary<string, PluginInfo> pluginsMap = new Dictionary<string, PluginInfo>();

        /// <summary>
        /// Built by the CreateListItem methods and copied into listViewPlugins.
        /// </summary>
        List<TypeListItem> types = new List<TypeListItem>();

    }
}
