/*
 * Keeps the detected content type of a storage file and acts on it. Detection results arrive three
 * ways: detect_type streams during reading, index results, and detection managers through
 * SetDetectData. Each fills the numeric type list, its text descriptions and the icon name under
 * syncTypes. A type handled by a mount plugin makes the node a container, or mounts a virtual
 * folder on an ancestor, and records the pair in the case info. The nested reader sends the first
 * detected type to native reading, and Detected subscribers are told after SetDetectData finishes.
 */
using System;
using System.Collections.Generic;
using Proj2 = LanneTra.Model.Model;
using LanneTra.NodesLogic;
using System.IO;
using UtilsLib.Generic;
using UtilsLib.PropertyUtils;
using LanneTra.NativeWrappers;
using System.ComponentModel;
using System.Drawing;
using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.Nodes.Storage
{
    public class DetectingFileNode : StorageFileNode, IDetectingNode
    {
        /// <summary>
        /// Reader that passes the node's first detected type to native reading as its parameter
        /// block.
        /// </summary>
        internal class DetectingFileNodeReader : StorageFileNodeReader
        {
            public DetectingFileNodeReader(StorageNode storageNode) :
                base(storageNode)
            { }

            protected override byte[] GetReadParams()
            {
                DetectingFileNode node = (DetectingFileNode)storageNode;
                lock (node.syncTypes)
                {
                    // Only a detected node whose first type is positive sends its own parameter.
                    // Otherwise base parameters are used. Example: types [7] give a four-byte
                    // buffer holding 7.
                    if (node.isDetected && node.types.Count > 0 && node.types[0] > 0)
                    {
                        using (MemoryStream ms = new MemoryStream(sizeof(int)))
                        using (BinaryWriter writer = new BinaryWriter(ms))
                        {
                            writer.Write((int)node.types[0]);
                            // The stream was created with capacity sizeof(int), so the buffer
                            // returned is exactly the four written bytes.
                            return ms.GetBuffer();
                        }
                    }
                    else
                        return base.GetReadParams();
                }
            }
        }

        private const int thumbnailWidth = 100;
        private const int thumbnailHeight = 100;

        private NodeDetectManager detectManager;
        private object syncTypes = new object();
        /// <summary>
        /// SetIndexResult and SetDetectData swap in new lists rather than editing this one.
        /// ProcessStream appends to the current list.
        /// </summary>
        private List<int> types = new List<int>();
        /// <summary>
        /// Descriptions kept alongside types. SetIndexResult and SetDetectData leave out undefined
        /// types and fall back to strUnknown.
        /// </summary>
        private List<String> strTypes = new List<string>();
        private Image thumbnail = null;
        /// <summary>
        /// -1 until SetDetectData supplies a size.
        /// </summary>
        private long size = -1;
        /// <summary>
        /// The flag's holder also serves as the lock for reading and writing its value.
        /// </summary>
        private ObjectRef<bool> isDetected = new ObjectRef<bool>(false);

        protected string detectedIconName = null;

        /// <summary>
        /// Result of the last extension check. It stays true when no check runs.
        /// </summary>
        private bool bExtensionValid = true;
        private object syncExtCheck = new object();

        private bool isRecovered = false;

        /// <summary>
        /// Set by ProcessType when a mount plugin handles a type at this node itself. Cleared when
        /// SetDetectData gets null types.
        /// </summary>
        private bool isContainer = false;

        public DetectingFileNode(INode parent, StorageWrapper storage) :
            base(parent, storage)
        {
            detectManager = new NodeDetectManager(this);
        }

        protected override IReader CreateReader()
        {
            return new DetectingFileNodeReader(this);
        }

        #region Counter

        public override bool IsContainer
        {
            get { return isContainer; }
        }

        protected override bool CanBeCleaned
        {
            get
            {
                // Cleanable only while the node has no children and has not read them.
                return nodes.Count == 0 && !nodesReaded;
            }
        }

        public override bool CanContainSortedItems
        {
            get
            {
                return isContainer;
            }
        }

        #endregion

        public override string IconName
        {
            get
            {
                // Suffixes stack in order. Example: detected icon "image" on a deleted, recovered
                // node gives "image_deleted_recovered".
                string res = "";
                if (detectedIconName != null)
                    res = detectedIconName;
                else
                    res = base.IconName;
                if (isDeleted)
                    res += "_deleted";
                if (isRecovered)
                    res += "_recovered";
                return res;
            }
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            switch (stream.Name)
            {
                // Each detect_type stream appends one type. Unlike the other paths, every type
                // overwrites the icon, and undefined types still get a description.
                case "detect_type":
                    int type = (int)stream.Value;
                    types.Add(type);
                    strTypes.Add(DetectHelper.GetDescription(type));
                    detectedIconName = DetectHelper.GetIconName(type);
                    if (type != (int)DetectHelper.DetectType.DETECT_TYPE_UNDEFINED)
                        ProcessType(type, false);
                    isDetected.Value = true;
                    break;
                case "is_recovered":
                    isRecovered = (bool)stream.Value;
                    break;
                default:
                    base.ProcessStream(stream);
                    break;
            }
        }

        protected override void SetIndexResult(IndexResultData indexResult)
        {
            // Types are rebuilt only for a new non-null index result. A repeated or null result
            // keeps them, but the base call still runs.
            if (this.indexResult != indexResult && indexResult != null)
            {
                lock (syncTypes)
                {
                    types = new List<int>();
                    strTypes = new List<string>();
                    foreach (int type in indexResult.Types)
                    {
                        types.Add(type);
                        if (type != (int)DetectHelper.DetectType.DETECT_TYPE_UNDEFINED)
                        {
                            strTypes.Add(DetectHelper.GetDescription(type));
                            // The first defined type picks the icon, and only if no icon was
                            // chosen before.
                            if (detectedIconName == null)
                                detectedIconName = DetectHelper.GetIconName(type);
                        }
                    }
                    // Example: index types [UNDEFINED] give types [UNDEFINED] and strTypes
                    // [strUnknown].
                    if (strTypes.Count == 0)
                        strTypes.Add(BaseContainerNode.strUnknown);
                }
            }
            base.SetIndexResult(indexResult);
        }

        public override Color Color
        {
            get
            {
                // A container that has no index result yet and is not deleted is shown in the
                // embedded-evidence colour.
                if (isContainer && indexResult == null && !isDeleted)
                {
                    return Proj2.MainModel.Config.EmbeddedEvidenceItemColor;
                }

                return base.Color;
            }
        }

        #region IDetectingNode Members

        public bool IsP2cStorage
        {
            get { return isContainer; }
        }

        public virtual bool IsDetected
        {
            get
            {
                lock (isDetected)
                {
                    return isDetected.Value;
                }
            }
        }

        public virtual IEnumerable<int> Types
        {
            get
            {
                // Returns the live list. The lock guards only the read of the reference.
                lock (syncTypes)
                {
                    return types;
                }
            }
        }

        public virtual IEnumerable<String> StrTypes
        {
            get
            {
                lock (syncTypes)
                {
                    return strTypes;
                }
            }
        }

        public Image Thumbnail
        {
            get
            {
                lock (syncTypes)
                {
                    return thumbnail;
                }
            }
        }

        public long Size
        {
            get
            {
                return size;
            }
        }

        [method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public event DetectedDelegate Detected;

        /// <summary>
        /// Applies a detection result. Null types mark the node undetected and clear its types and
        /// container flag. Otherwise types, descriptions, thumbnail and extension check are rebuilt
        /// and the node is marked detected. Subscribers are notified in both cases.
        /// </summary>
        public virtual void SetDetectData(IDetectManager detectManager, IEnumerable<int> types, Image thumbnail, long size)
        {
            lock (syncTypes)
            {
                // Size is stored even when types is null.
                this.size = size;
                // The old thumbnail is disposed first. With null types the new one is not stored,
                // so Thumbnail becomes null.
                if (this.thumbnail != null)
                {
                    this.thumbnail.Dispose();
                    this.thumbnail = null;
                }
                if (types != null)
                {
                    this.types = new List<int>(types);
                    strTypes = new List<string>();
                    foreach (int type in this.types)
                    {
                        if (type != (int)DetectHelper.DetectType.DETECT_TYPE_UNDEFINED)
                        {
                            strTypes.Add(DetectHelper.GetDescription(type));
                            if (detectedIconName == null)
                                detectedIconName = DetectHelper.GetIconName(type);
                            // Mount handling runs for each defined type, so one result can both
                            // mark the node a container and mount folders on ancestors.
                            ProcessType(type, true);
                        }
                    }
                    if (strTypes.Count == 0)
                        strTypes.Add(BaseContainerNode.strUnknown);

                    this.thumbnail = thumbnail;

                    lock (syncExtCheck)
                    {
                        // Only the first type is checked. The check is skipped if the
                        // correct-extensions property already exists, and subclasses can opt out
                        // through NeedExtensionCheck.
                        if (Proj2.MainModel.Config.UseExtensionChecker && this.types.Count > 0 &&
                            this.types[0] != (int)DetectHelper.DetectType.DETECT_TYPE_UNDEFINED && NeedExtensionCheck())
                        {
                            if (propertyBag.Properties.Contains(resourceManager.GetHeader("ExtensionChecker.CorrectExtensionsList")) == false)
                            {
                                // The extension is the text after the last dot, lower-cased. A
                                // name without a dot is checked with an empty extension.
                                int extVal = Name.LastIndexOf(".");
                                string sExt;
                                if (-1 == extVal)
                                    sExt = "";
                                else
                                    sExt = Name.Substring(extVal + 1).ToLower();
                                int type = this.types[0];
                                string sCorrectExt = "";
                                bExtensionValid = Proj2.MainModel.ExtensionChecker.CheckExtensionByType(
                                                                        type, sExt, out sCorrectExt);

                                if (!bExtensionValid && sCorrectExt.Length > 0)
                                {
                                    // add correct extensions for the type
                                    string sExtensionsStr = sCorrectExt.Replace("|", ", ");
                                    // Strips the leading and trailing separators. Example:
                                    // "|jpg|jpeg|" becomes ", jpg, jpeg, " (13 chars), then
                                    // Substring(2, 9) gives "JPG, JPEG".
                                    if (sExtensionsStr.Length > 4)
                                    {
                                        sExtensionsStr = sExtensionsStr.ToUpper().Substring(2, sExtensionsStr.Length - 4);
                                    }

                                    PropertySpec s = new PropertySpec(
                                     resourceManager.GetHeader("ExtensionChecker.CorrectExtensionsList"),
                                     sCorrectExt.GetType(),
                                     resourceManager.GetHeader("ExtensionChecker.Category"),
                                     null,
                                     sExtensionsStr
                                     );
                                    // The property is read-only, so the suggested extensions
                                    // cannot be edited in the property grid.
                                    s.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };
                                    propertyBag.Properties.Add(s);
                                }
                            }
                        }
                    }

                    lock (isDetected)
                    {
                        isDetected.Value = true;
                    }
                }
                else
                {
                    this.types = new List<int>();
                    strTypes = new List<string>();
                    lock (isDetected)
                    {
                        isDetected.Value = false;
                    }
                    isContainer = false;
                }
            }
            // Subscribers are started after the lock is released, each with its own BeginInvoke,
            // so this method does not wait for them.
            if (Detected != null)
            {
                foreach (DetectedDelegate item in Detected.GetInvocationList())
                {
                    item.BeginInvoke(this, null, null);
                }
            }
        }

        public virtual bool NeedExtensionCheck()
        {
            return true;
        }

        /// <summary>
        /// Uses the mount plugin registered for a type. Without a registration nothing happens.
        /// </summary>
        private void ProcessType(int type, bool insert)
        {
            StreamDetectorManager.MountPluginInfo info = connection.StreamDetectorManager.TryGet(type);
            if (info != null)
            {
                // A negative mount level or a dual mount makes this node a container. It also
                // records this node's URL with the plugin name, saving the case only when AddPair
                // returns true.
                if (info.MountLevel < 0 || info.DualMount)
                {
                    isContainer = true;
                    if (_case != null)
                        if (_case.Info.VfsDetected.AddPair(URLforVFSDetected, info.PluginName))
                            _case.Provider.UpdateCaseInfo(_case.Info);
                }
                if (info.MountLevel >= 0 || info.DualMount)
                {
                    INode parent = Parent;
                    // Climbs MountLevel ancestors from Parent and stops at the root. MountLevel 0
                    // keeps Parent. MountLevel 2 ends at Parent.Parent.Parent.
                    for (int level = info.MountLevel; parent != null && level > 0; parent = parent.Parent, level--)
                    {
                    }

                    if (_case != null)
                    {
                        if (_case.Info.VfsDetected.AddPair(((BaseContainerNode)parent).URLforVFSDetected, info.PluginName))
                        _case.Provider.UpdateCaseInfo(_case.Info);
                    }

                    // A virtual folder is added only when the reached ancestor mounts folders and
                    // allows it. The manager comes from this node's Parent.
                    IVirtualFolderMounter mounter = parent as IVirtualFolderMounter;
                    if (mounter != null && mounter.AllowVFM)
                    {
                        IDetectManagerProvider provider = Parent as IDetectManagerProvider;
                        if (provider != null)
                        {
                            NodeDetectManager manager = provider.DetectManager as NodeDetectManager;
                            if (manager != null)
                            {
                                manager.AddVirtualFolder(mounter, info.PluginName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises Detected on the calling thread, unlike the asynchronous notification in
        /// SetDetectData.
        /// </summary>
        public void OnDetected()
        {
            if (Detected != null)
            {
                Detected(this);
            }
        }

        #endregion

        public override void Dispose()
        {
            // The thumbnail is disposed after base cleanup and without taking syncTypes.
            base.Dispose();
            if (thumbnail != null)
            {
                thumbnail.Dispose();
                thumbnail = null;
            }
        }

        public bool IsExtensionValid
        {
            get
            {
                lock(syncExtCheck)
                {
                    return bExtensionValid;
                }
            }
        }

        public IDetectManager DetectManager
        {
            get
            {
                return detectManager;
            }
        }
    }
}
