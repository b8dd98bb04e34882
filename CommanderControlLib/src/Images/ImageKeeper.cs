/*
 * Loads icons and images embedded in the assembly's manifest resources and serves them by name: as
 * Image objects, as indexes into 16x16, 32x32 and 14x14 ImageLists, or as newly loaded Icon
 * objects. The constructor sorts the resources into these stores by name prefix and builds
 * "_deleted" and "_recovered" overlay variants for some small icons. Images added at run time from
 * raw bytes are decoded at once but only queued; SyncronizeImageLists later moves the queued
 * records into the ImageLists and index maps, so an index for such a key exists only after that
 * call. Lookups by a missing key fall back to the "unknown" entry. The same file also holds a
 * dialog that shows a storage node tree with the small icon list and returns the node the user
 * picks.
 */
using System;

using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using System.Security.Cryptography;

namespace CommanderControlLib.Images
{
    public class ImageKeeper : IImageKeeper, dorlafen.Interfaces.Gui.IImageKeeper
    {
        /// <summary>
        /// Frees the native icon handle that Bitmap.GetHicon creates in the overlay builders;
        /// Icon.FromHandle does not take ownership of that handle, so it must be destroyed here.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto)]
        static extern bool DestroyIcon(IntPtr handle);

        /// <summary>
        /// Resource name prefixes. The constructor assigns each resource by the prefix it starts
        /// with, and the rest of the name becomes its key.
        /// </summary>
        private string resourceIconsPrefix;
        private string resourceCheckboxesIconsPrefix;
        private string resourceTypesIconsPrefix;
        private string resourceIconsLargePrefix;
        private string resourceCommonPrefix;
        private string resourceBigImagesPrefix;
        /// <summary>
        /// Name-to-Image map holding both embedded images and images added from bytes; accessed
        /// under lock(images).
        /// </summary>
        private Dictionary<string, Image> images;

        private ImageList smallIconsList;
        private ImageList largeIconsList;
        /// <summary>
        /// Key-to-position map for smallIconsList. A position is taken as Count - 1 right after an
        /// Add, so the list and this map must always be changed together and in the same order.
        /// </summary>
        private Dictionary<string,int> iconIndexes;
        private Dictionary<string,int> iconIndexesLarge;
        /// <summary>
        /// Decoded images waiting for SyncronizeImageLists to add them to the small and large
        /// ImageLists.
        /// </summary>
        private List<ImageRecord> imageListToAdd;
        private List<ImageRecord> imageListToAddLarge;
        private Dictionary<string, string> typesNames;

        private Assembly assembly;
        /// <summary>
        /// Overlay icons drawn over base icons. Each stays null if loading failed, and
        /// AddAdditionalIcons then skips that variant.
        /// </summary>
        private Icon deletedIcon;
        private Icon recoveredIcon;

        /// <summary>
        /// Pairs a key with its decoded image while it waits in a queue.
        /// </summary>
        private class ImageRecord
        {
            public string Key;
            public Image Image;

            public ImageRecord(string Key, Image Image)
            {
                this.Key = Key;
                this.Image = Image;
            }
        }

        private static Regex regParse = new Regex(@"^\s\S+\s+(?<oi_type>\d+)\s+(?<icon_name>[^ \f\n\r\t\v\\\*/]+)");

        /// <summary>
        /// Three 14x14 checkbox state images at fixed positions, filled at the end of the
        /// constructor.
        /// </summary>
        private ImageList checkBoxesIcons;

        public ImageKeeper()
        {
          try
          {

            resourceIconsPrefix = "CommanderControlLib.Images.Icons.";
            resourceCheckboxesIconsPrefix = "CommanderControlLib.Images.CheckboxesIcons.";
            resourceTypesIconsPrefix = "CommanderControlLib.Images.TypeIcons.";
            resourceIconsLargePrefix = "CommanderControlLib.Images.IconsLarge.";
            resourceCommonPrefix = "CommanderControlLib.Images.Common.";
            resourceBigImagesPrefix = "CommanderControlLib.Images.EmxBig.";

            images = new Dictionary<string, Image>();

            smallIconsList = new ImageList();
            smallIconsList.ColorDepth = ColorDepth.Depth32Bit;
            smallIconsList.ImageSize = new Size(16, 16);

            largeIconsList = new ImageList();
            largeIconsList.ColorDepth = ColorDepth.Depth32Bit;
            largeIconsList.ImageSize = new Size(32, 32);

            iconIndexes = new Dictionary<string,int>();
            iconIndexesLarge = new Dictionary<string,int>();
            imageListToAdd = new List<ImageRecord>();
            imageListToAddLarge = new List<ImageRecord>();
            typesNames = new Dictionary<string, string>();
            // Resources are looked up in the assembly that defines the runtime type of this
            // instance.
            assembly = Assembly.GetAssembly(this.GetType());

            checkBoxesIcons = new ImageList();
            checkBoxesIcons.ColorDepth = ColorDepth.Depth32Bit;
            checkBoxesIcons.ImageSize = new Size(14,14);

            string[] resourceNames = assembly.GetManifestResourceNames();

            try
            {
                // The overlays are loaded before the resource loop because AddAdditionalIcons,
                // called inside the loop, reads them. A failure is only traced, so the rest of the
                // loading still runs.
                deletedIcon = LoadIcon("deleted");
            }
            catch(Exception e)
            {
                Trace.WriteLine(new Exception("\"deleted\" icon not found", e),
                    Common.ResourceManager.GetHeader("Error"));
            }
            try
            {
                recoveredIcon = LoadIcon("recovered");
            }
            catch (Exception e)
            {
                Trace.WriteLine(new Exception("\"recovered\" icon not found", e),
                    Common.ResourceManager.GetHeader("Error"));
            }

            // Each resource is tested against the prefixes in this order. Resources that match
            // none of them, including the checkbox icons, are ignored here.
            foreach(string resourceName in resourceNames)
            {
              if(resourceName.StartsWith(this.resourceIconsPrefix))
              {
                string rn=resourceName.Substring(resourceIconsPrefix.Length);
                // Drops the last four characters, the ".ico" extension. For example
                // "CommanderControlLib.Images.Icons.text.ico" becomes "text".
                rn=rn.Substring(0,rn.Length-4);

                // Icons-folder entries go both into the Image map and into the small list, under
                // the same key.
                images.Add(rn, this.LoadIconAsImage(rn));

                          Icon icon=this.LoadIcon(rn);
                          smallIconsList.Images.Add(icon);
                          // A duplicate key makes Dictionary.Add throw, which ends the whole
                          // constructor through the outer catch.
                          iconIndexes.Add(rn,smallIconsList.Images.Count-1);
                                        // Of the Icons-folder entries, only "text" and
                                        // "chat_message" get deleted and recovered variants. The
                                        // type icons below all get them.
                                        if(rn == "text"||rn =="chat_message")
                                           AddAdditionalIcons(rn, icon);
              }
                          else if(resourceName.StartsWith(this.resourceTypesIconsPrefix))
                          {
                              string rn=resourceName.Substring(resourceTypesIconsPrefix.Length);
                              rn=rn.Substring(0,rn.Length-4);

                              Icon icon=this.LoadIcon(rn,this.resourceTypesIconsPrefix);
                              smallIconsList.Images.Add(icon);
                              iconIndexes.Add(rn,smallIconsList.Images.Count-1);
                              AddAdditionalIcons(rn, icon);
                          }

              else if(resourceName.StartsWith(this.resourceIconsLargePrefix))
              {
              string rn=resourceName.Substring(this.resourceIconsLargePrefix.Length);
              rn=rn.Substring(0,rn.Length-4);
              // Large icons go only into the 32x32 list and its index map, not into the Image map.
              largeIconsList.Images.Add(this.LoadIconLarge(rn));
                            iconIndexesLarge.Add(rn,largeIconsList.Images.Count-1);
              }
                          else if(resourceName.StartsWith(this.resourceBigImagesPrefix))
                          {
                              // Big and common images keep the full rest of the name, extension
                              // included, as their key. For example a Common resource "logo.png"
                              // is stored under "logo.png".
                              string rn=resourceName.Substring(this.resourceBigImagesPrefix.Length);
                              images.Add(rn, this.LoadBigImage(rn));
                          }
                          else if(resourceName.StartsWith(this.resourceCommonPrefix) )
                          {
                              string rn=resourceName.Substring(this.resourceCommonPrefix.Length);

                              images.Add(rn, this.LoadCommonImage(rn));
                          }
            }
                // The add order fixes the positions: 0 is unchecked, 1 is checked and 2 is
                // intermediate.
                checkBoxesIcons.Images.Add(LoadIcon("unchecked", resourceCheckboxesIconsPrefix));
                checkBoxesIcons.Images.Add(LoadIcon("checked", resourceCheckboxesIconsPrefix));
                checkBoxesIcons.Images.Add(LoadIcon("intermediate", resourceCheckboxesIconsPrefix));
          }
          catch(Exception e)
          {
            // Any failure stops loading. The stores keep whatever had been added up to that point.
            Common.ExplorerManager.OnProcessException(e);
          }
        }

    private Icon LoadIcon(string name, string prefics)
    {
      return new Icon(assembly.GetManifestResourceStream(prefics+name+".ico"));
    }

        /// <summary>
        /// Looks in the Icons folder first and then in TypeIcons. Returns null for a null name or
        /// for a name found in neither folder.
        /// </summary>
        private Icon LoadIcon(string name)
        {
                if (name == null) return null;
                Stream stream = assembly.GetManifestResourceStream(resourceIconsPrefix + name + ".ico");
                if (stream == null)
                        stream = assembly.GetManifestResourceStream(resourceTypesIconsPrefix + name + ".ico");
                if (stream != null)
                        return new Icon(stream);
                else
                        return null;
        }

    private Icon LoadIconLarge(string name)
    {
      return new Icon(assembly.GetManifestResourceStream(resourceIconsLargePrefix+name+".ico"));
    }

        private Image LoadIconAsImage(string name, string prefics)
        {
            return new Bitmap(assembly.GetManifestResourceStream(prefics + name + ".ico"));
        }

        private Image LoadIconAsImage(string name)
        {
            return new Bitmap(assembly.GetManifestResourceStream(resourceIconsPrefix + name + ".ico"));
        }

        private Image LoadCommonImage(string name)
        {
            // No extension is appended, so the name must already include it.
            return new Bitmap(assembly.GetManifestResourceStream(resourceCommonPrefix + name));
        }

        private Image LoadBigImage(string name)
        {
            return new Bitmap(assembly.GetManifestResourceStream(resourceBigImagesPrefix + name));
        }
        /// <summary>
        /// Функция возвращает индекс иконки найденной по указанному ключу
        /// </summary>
        /// <param name="name">Ключ иконки</param>
        /// <returns>Индекс иконки</returns>
    public int GetIconIndex(string name)
    {
            // This lock is the one SyncronizeImageLists holds while it changes both index maps. An
            // unknown name returns the "unknown" index; if that entry is also missing, the indexer
            // throws KeyNotFoundException.
            lock (iconIndexes)
            {
                    int temp= 0;
                    if (iconIndexes.TryGetValue(name, out temp))
                            return temp;
                    else
                            return iconIndexes["unknown"];
            }
    }

        public string GetTypeIconName(string type)
        {
                lock (typesNames)
                {    
                        string temp= null;
                        // A missing type leaves temp as null, so null is returned instead of
                        // throwing.
                        typesNames.TryGetValue(type, out temp);
                        return temp;
                }
        }
    /// <summary>
    /// Функция возвращает индекс иконки в списке больших иконок
    /// </summary>
    /// <param name="name">Ключ иконки</param>
    /// <returns>Индекс найденной иконки</returns>
        public int GetIconIndexLarge(string name)
        {
            // Locks iconIndexes rather than iconIndexesLarge. That is the same lock
            // SyncronizeImageLists holds while it updates iconIndexesLarge, so reads never overlap
            // those updates.
            lock (iconIndexes)
            {
                int temp = 0;
                if (iconIndexesLarge.TryGetValue(name, out temp))
                    return temp;
                else
                    return iconIndexesLarge["unknown"];
            }
        }

        public Image GetImage(string name)
        {
            lock (images)
            {
                Image temp = null;
                // Falls back to the "unknown" image, so callers get a placeholder rather than null
                // for a missing name.
                if (images.TryGetValue(name, out temp))
                    return temp;
                else
                    return images["unknown"];
            }
        }
    /// <summary>
    /// Функция возвращает иконку по указанному ключу
    /// </summary>
    /// <param name="name">Ключ иконки</param>
    public Icon GetIcon(string name)
    {
      // Creates a new Icon from the resource on every call; nothing is cached.
      return this.LoadIcon(name);
    }
    /// <summary>
    /// Список маленьких иконок 16х16
    /// </summary>
    public ImageList SmallIconsList
    {
      get
      {
        return smallIconsList;
      }
    }
    /// <summary>
    /// Список больших иконок 32х32
    /// </summary>
    public ImageList LargeIconsList
    {
      get
      {
        return largeIconsList;
      }
    }

        /// <summary>
        /// Gets checkboxes icons list
        /// </summary>
        public ImageList CheckBoxesIconsList
        {
                get
                {
                        return checkBoxesIcons;
                }
        }

        /// <summary>
        /// Keys an image by a hash of its bytes, so the same data always yields the same key and is
        /// stored only once. added is set to true only for new data and is otherwise left as the
        /// caller passed it. Returns null when the data cannot be decoded or another error occurs.
        /// </summary>
        public string AddNativeImage(byte[] imageData, ref bool added)
        {
            try
            {
                MD5 m = new MD5CryptoServiceProvider();

                byte[] h = m.ComputeHash(imageData);

                // The 16 hash bytes are turned into a string to serve as the dictionary key.
                String key = System.Text.Encoding.ASCII.GetString(h);
                
                lock (images)
                {
                    if (!images.ContainsKey(key))
                    {
                        using (MemoryStream ms = new MemoryStream(imageData))
                        {
                            Bitmap i;
                            // A Bitmap built on a stream needs that stream to stay open. Copying
                            // it gives an image that outlives the disposed MemoryStream.
                            using (Bitmap decoded = new Bitmap(ms))
                                i = new Bitmap(decoded);
                            images.Add(key, i);

                            // The image is available through GetImage at once, but gets a
                            // small-list index only after the next SyncronizeImageLists call.
                            lock (imageListToAdd)
                                imageListToAdd.Add(new ImageRecord(key, i));
                            added = true;
                        }
                    }
                }

                return key;
            }
            catch (ArgumentException)
            {
                //not handled exception: some images can not be deserialized
                return null;
            }
            catch (Exception e)
            {
                Common.ExplorerManager.OnProcessException(e);
                //принципиально важная ошибка: библиотека может потерять или переопределить иконки
            }
            return null;
        }

        /// <summary>
        /// Queues an image for the 32x32 list under a key the caller chooses. Unlike
        /// AddNativeImage, nothing here checks whether the key is already in use.
        /// </summary>
        public void AddNativeIconBig(string key, byte[] imageData)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(imageData))
                {
                    Bitmap i;
                    using (Bitmap decoded = new Bitmap(ms))
                        i = new Bitmap(decoded);

                    lock (imageListToAddLarge)
                        imageListToAddLarge.Add(new ImageRecord(key, i));
                }

            }
            catch (Exception e)
            {
                Common.ExplorerManager.OnProcessException(e);
            }
        }

        /// <summary>
        /// Moves the queued images into the ImageLists, holding the index lock so that readers
        /// never see a list and its map out of step. The small queue is handled before the large
        /// one.
        /// </summary>
        public void SyncronizeImageLists()
        {
            lock (iconIndexes)
            {
                lock (imageListToAdd)
                {
                    foreach (ImageRecord ir in imageListToAdd)
                    {
                        try
                        {
                            // If a GDI+ error stops the Add, the record gets no index, and
                            // clearing the queue afterwards drops it for good.
                            this.smallIconsList.Images.Add(ir.Image);
                            iconIndexes.Add(ir.Key, this.smallIconsList.Images.Count - 1);
                        }
                        catch(ExternalException)
                        {
                        }
                    }
                    imageListToAdd.Clear();
                }
                lock (imageListToAddLarge)
                {
                    foreach (ImageRecord ir in imageListToAddLarge)
                    {
                        try
                        {
                            this.largeIconsList.Images.Add(ir.Image);
                            iconIndexesLarge.Add(ir.Key, this.largeIconsList.Images.Count - 1);
                        }
                        catch (ExternalException)
                        {
                        }
                    }
                    imageListToAddLarge.Clear();
                }
            }
        }

        /// <summary>
        /// Adds up to two variants of a small icon, keyed by the name plus a suffix; for "text"
        /// these are "text_deleted" and "text_recovered". A failure is only traced, and a variant
        /// added before the failure stays in the list.
        /// </summary>
        private void AddAdditionalIcons(string name, Icon icon)
        {
                try
                {
                        if (deletedIcon != null)
                        {
                                Icon icoDeleted = CreateDeletedIcon(icon);
                                smallIconsList.Images.Add(icoDeleted);
                                iconIndexes.Add(name + "_deleted", smallIconsList.Images.Count - 1);
                        }

                        if (recoveredIcon != null)
                        {
                                smallIconsList.Images.Add(CreateRecoveredIcon(icon));
                                iconIndexes.Add(name + "_recovered", smallIconsList.Images.Count - 1);
                        }
                }
                catch (Exception e)
                {
                        Trace.WriteLine(new Exception(String.Format("Failed creation additional icons for \"{0}\"", name), e));
                }
        }

        private Icon CreateDeletedIcon(Icon baseIcon )
        {
                // Draws the overlay at the top-left of a bitmap copy of the base icon and turns
                // the result into an icon. The Clone is taken before the finally block destroys
                // the native handle, so the returned Icon stays valid.
                using (Bitmap bitmap = baseIcon.ToBitmap())
                {
                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                                g.DrawIcon(deletedIcon, 0, 0);

                                IntPtr iconHandler = IntPtr.Zero;
                                try
                                {
                                        iconHandler = bitmap.GetHicon();
                                        Icon icon = Icon.FromHandle(iconHandler);
                                        return (Icon)icon.Clone();
                                }
                                finally
                                {
                                        if(iconHandler != IntPtr.Zero ) DestroyIcon(iconHandler);
                                }
                        }
                }
        }

        private Icon CreateRecoveredIcon(Icon baseIcon)
        {
                // Same steps as CreateDeletedIcon, with the recovered overlay.
                using (Bitmap bitmap = baseIcon.ToBitmap())
                {
                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                                g.DrawIcon(recoveredIcon, 0, 0);

                                IntPtr iconHandler = IntPtr.Zero;
                                try
                                {
                                        iconHandler = bitmap.GetHicon();
                                        Icon icon = Icon.FromHandle(iconHandler);
                                        return (Icon)icon.Clone();
                                }
                                finally
                                {
                                        if (iconHandler != IntPtr.Zero) DestroyIcon(iconHandler);
                                }
                        }
                }
        }
    }
}

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Modal dialog that lists a storage node tree and lets the user pick a node below the root.
    /// The caller reads SelectedNode or FilePath after an OK result.
    /// </summary>
    public class RemoteBrowseFolderDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private CommanderControlLib.Controls.GTLTreeView treeView;
        private Button buttonCancel;
        private Button buttonOK;
        private Panel panelTree;
        private Label labelMessage;

        protected override void Dispose( bool disposing )
        {
            if( disposing )
                {
                        if (components != null) 
                {
                                components.Dispose();
                        }
                }
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
                                this.buttonCancel = new System.Windows.Forms.Button();
                                this.buttonOK = new System.Windows.Forms.Button();
                                this.panelTree = new System.Windows.Forms.Panel();
                                this.labelMessage = new System.Windows.Forms.Label();
                                this.SuspendLayout();
                                // 
                                // buttonCancel
                                // 
                                this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                                this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                                this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
                                this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
                                this.buttonCancel.Location = new System.Drawing.Point(262, 318);
                                this.buttonCancel.Name = "buttonCancel";
                                this.buttonCancel.Size = new System.Drawing.Size(75, 23);
                                this.buttonCancel.TabIndex = 4;
                                this.buttonCancel.Text = "buttonCancel";
                                this.buttonCancel.UseVisualStyleBackColor = true;
                                // 
                                // buttonOK
                                // 
                                this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                                this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
                                this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
                                this.buttonOK.Location = new System.Drawing.Point(181, 318);
                                this.buttonOK.Name = "buttonOK";
                                this.buttonOK.Size = new System.Drawing.Size(75, 23);
                                this.buttonOK.TabIndex = 3;
                                this.buttonOK.Text = "buttonOK";
                                this.buttonOK.UseVisualStyleBackColor = true;
                                this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
                                // 
                                // panelTree
                                // 
                                this.panelTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
                                this.panelTree.Location = new System.Drawing.Point(13, 44);
                                this.panelTree.Name = "panelTree";
                                this.panelTree.Size = new System.Drawing.Size(324, 259);
                                this.panelTree.TabIndex = 5;
                                // 
                                // labelMessage
                                // 
                                this.labelMessage.AutoSize = true;
                                this.labelMessage.Location = new System.Drawing.Point(10, 17);
                                this.labelMessage.Name = "labelMessage";
                                this.labelMessage.Size = new System.Drawing.Size(72, 13);
                                this.labelMessage.TabIndex = 6;
                                this.labelMessage.Text = "labelMessage";
                                // 
                                // RemoteBrowseFolderDialog
                                // 
                                this.AcceptButton = this.buttonOK;
                                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                                this.CancelButton = this.buttonCancel;
                                this.ClientSize = new System.Drawing.Size(349, 353);
                                this.Controls.Add(this.labelMessage);
                                this.Controls.Add(this.panelTree);
                                this.Controls.Add(this.buttonCancel);
                                this.Controls.Add(this.buttonOK);
                                this.MaximizeBox = false;
                                this.MinimizeBox = false;
                                this.MinimumSize = new System.Drawing.Size(357, 387);
                                this.Name = "RemoteBrowseFolderDialog";
                                this.ShowIcon = false;
                                this.ShowInTaskbar = false;
                                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                                this.Text = "RemoteBrowseFolderDialog";
                                this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RemoteBrowseFolderDialog_FormClosed);
                                this.ResumeLayout(false);
                                this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the RemoteBrowseFolderDialog class.
        /// </summary>
        public RemoteBrowseFolderDialog(LanneTra.NodesLogic.StorageNode rootNode)
        {
                InitializeComponent();

                this.Text = Common.ResourceManager.GetHeader("RemoteBrowseFolderDialog.Title");

                this.labelMessage.Text = Common.ResourceManager.GetHeader("RemoteBrowseFolderDialog.labelMessage");
                this.buttonOK.Text = Common.ResourceManager.GetHeader("OK");
                this.buttonCancel.Text = Common.ResourceManager.GetHeader("Cancel");

                
                // The tree is built in code rather than by the designer and fills panelTree. It
                // uses the shared small icon list so that node icon indexes match.
                treeView = new CommanderControlLib.Controls.GTLTreeView(null);
                treeView.Dock = DockStyle.Fill;
                treeView.ImageList = Common.ImageKeeper.SmallIconsList;
                treeView.HeaderVisible = false;
                treeView.CountersColumnsEnabled = false;
                treeView.PasiveMode = true;
                
                // Only the first column is visible; the other two get zero width.
                treeView.Columns[0].Width = panelTree.Width;
                treeView.Columns[1].Width = 0;
                treeView.Columns[2].Width = 0;

                panelTree.SuspendLayout();
                panelTree.Controls.Add(treeView);
                panelTree.ResumeLayout();

                // The root is selected and expanded from the start, so OK begins disabled until
                // another node is chosen.
                treeView.Nodes.Add(CommanderControlLib.NodeControls.MainFactory.CreateTreeNode(rootNode));
                
                treeView.Nodes[0].Selected = true;
                treeView.Nodes[0].Expand();
                treeView.SelectedIndexChanged += new GlacialComponents.Controls.GlacialTreeList.GTSelectionChangedEventHandler(treeView_SelectedIndexChanged);

                this.buttonOK.Enabled = false;

                Common.SetCommonFormOptions(this);
        }

        public LanneTra.NodesLogic.StorageNode SelectedNode
        {
                get
                {
                        // Reads the first selected node, so there must be a selection, which the
                        // OK button requires.
                        return (LanneTra.NodesLogic.StorageNode)(treeView.SelectedNodes[0] as CommanderControlLib.NodeControls.TreeControls.BaseTreeNode).INode;
                }
        }

        public string FilePath
        {
                get
                {
                        // The selected node's INode must implement IFilePath; otherwise this cast
                        // throws.
                        return ((LanneTra.NodesLogic.IFilePath)(treeView.SelectedNodes[0] as 
                                CommanderControlLib.NodeControls.TreeControls.BaseTreeNode).INode).FilePath;
                }
        }

        public string Message
        {
                get
                {
                        return labelMessage.Text;
                }
                set
                {
                        labelMessage.Text = value;
                }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
                this.DialogResult = DialogResult.OK;
                this.Close();
        }

        private void treeView_SelectedIndexChanged(object source, GlacialComponents.Controls.GlacialTreeList.GTSelectionChangedEventArgs e)
        {
                try
                {
                        if(treeView.SelectedNodes.Count>0)
                        {
                                // Compares by reference, so only the root node itself keeps OK
                                // disabled.
                                buttonOK.Enabled =  !((object)treeView.SelectedNodes[0] == (object)treeView.Nodes[0]);
                        }
                        else
                        {
                                buttonOK.Enabled = false;
                        }
                }
                catch (Exception ex)
                {
                        Common.ExplorerManager.OnProcessException(ex);
                }
        }

        private void RemoteBrowseFolderDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
                try
                {
                        // Unhooks the selection handler when the dialog closes.
                        treeView.SelectedIndexChanged -= new GlacialComponents.Controls.GlacialTreeList.GTSelectionChangedEventHandler(treeView_SelectedIndexChanged);
                }
                catch (Exception ex)
                {
                        Common.ExplorerManager.OnProcessException(ex);
                }
        }
    }
}
