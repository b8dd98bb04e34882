/*
 * A background task that copies index result streams out of the active case's storage into files
 * under a destination folder. The constructor sorts the selected nodes into direct index result
 * entries and the remaining nodes, and builds the task's source label from the selection. WorkFunc
 * copies the direct entries first, then walks group and root nodes, mirroring nested groups as
 * subfolders. Each item is opened as storage by its URL, copied through the base class's
 * AcquireStreamFromStorage, stamped with timestamps read from that storage and marked read-only.
 * The base class's stream callback updates the progress text, and a final file count replaces it
 * when the work ends.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Types;
using System.Diagnostics;
using LanneTra.NodesLogic;
using LanneTra.Utils;
using dorlafen.Interfaces.CaseDB;
using UtilsLib.Utills;
using dorlafen.Framework.File;
using LanneTra.Model;

namespace LanneTra.Tasks.Storage
{
    /// <summary>
    /// Container for background index acquiring command.
    /// </summary>
    public class IndexResultsAcquiringTask : BaseStreamAcquiringTask
    {
        /// <summary>
        /// Index results taken from IndexResultNode selections in the constructor; WorkFunc
        /// processes these before any node in nodesToAcquire.
        /// </summary>
        private List<IndexResultData> indexResultDatas = new List<IndexResultData>();
        private string destFolder;
        /// <summary>
        /// After the constructor this holds only the selected nodes that are not IndexResultNode.
        /// </summary>
        private INodeCollection nodesToAcquire;
        /// <summary>
        /// Filled by OpenStorageByURL for each item and cleared after that item's storage is
        /// disposed.
        /// </summary>
        private List<IDisposable> objectsToDispose;
        /// <summary>
        /// Name shown in the progress text, set just before each stream copy starts.
        /// </summary>
        private string currentFileName = "";
        /// <summary>
        /// Counts only items whose copy and file stamping completed; reported at the end of
        /// WorkFunc.
        /// </summary>
        private long filesAcquired;
        /// <summary>
        /// Format string filled with the scaled size, the percent (or "??") and the unit name in
        /// OnStreamAcquiringProgress.
        /// </summary>
        private static string strAcquiring = Model.Model.MainModel.ResourceManager.GetMessage("StreamAcquiringTask.Acquiring");

        /// <summary>
        /// Initializes new instance of the <see cref="IndexResultsAcquiringTask"/> class.
        /// </summary>
        /// <param name="folder">Folder for acquiring.</param>
        /// <param name="indexNodes">Nodes to acquire.</param>
        public IndexResultsAcquiringTask(string folder, LanneTra.NodesLogic.INodeCollection indexNodes)
        {
            destFolder = folder;
            nodesToAcquire = indexNodes;
            taskInfo.Name = Model.Model.MainModel.ResourceManager.GetHeader("IndexResultsAcquiringTask.Name");

            // Picks the node that labels the source: the first node's parent when several are
            // selected, the node itself for a single selection, otherwise null, which leaves both
            // label parts empty.
            INode parentNode = null;
            string sSourceNodeTypeName = string.Empty;
            string sSourceName = string.Empty;

            //detect the node or nodes collection type
            if (indexNodes.Count > 1 && indexNodes[0].Parent != null)
            {
                //multiple nodes have been selected - get the parent node to detect the type of the nodes collection

                parentNode = indexNodes[0].Parent;
            }
            else if (indexNodes.Count == 1)
            {
                //single node has been selected
                parentNode = indexNodes[0];
            }

            //get the name of the parent node
            sSourceName = parentNode != null ? parentNode.Name : string.Empty;

            // Checked in order; a parent of any other type leaves the type name empty while
            // keeping its Name.
            if (parentNode is IndexResultNode)
            {
                sSourceNodeTypeName = Model.Model.MainModel.ResourceManager.GetHeader("IndexResultsAcquiringTask.IndexResultNodeName");
                sSourceName = ((IndexResultNode)parentNode).Name;
            }
            else if ((parentNode is TypesGroupNode) || (parentNode is ReportResultsNode))
            {
                sSourceNodeTypeName = Model.Model.MainModel.ResourceManager.GetHeader("IndexResultsAcquiringTask.TypesGroupNodeName");
            }
            else if (parentNode is TypesRootNode)
            {
                sSourceNodeTypeName = Model.Model.MainModel.ResourceManager.GetHeader("IndexResultsAcquiringTask.TypesRootNodeName");
            }

            // Produces text such as "type name : node name", using the headers picked above.
            this.taskInfo.Source = string.Format("{0} : {1}", sSourceNodeTypeName, sSourceName);
            this.taskInfo.Destination = folder;

            // Splits the selection so IndexResultNode entries are copied directly by their
            // IndexResult and everything else is walked as nodes.
            INodeCollection iNs = new INodeCollection();
            foreach (INode n in nodesToAcquire)
            {
                IndexResultNode sorterNode = n as IndexResultNode;
                if (sorterNode != null)
                {
                    indexResultDatas.Add(sorterNode.IndexResult);
                }
                else
                {
                    iNs.Add(n);
                }
            }
            nodesToAcquire = iNs;
        }

        /// <summary>
        /// Gets a flag indicated whether acquiring task is agent task or local task.
        /// </summary>
        public override bool IsAgentTask
        { get { return false; } }

        /// <summary>
        /// Gets session id of agent task.
        /// </summary>
        public override string SessionId
        { get { return ""; } }

        /// <summary>
        /// Acquires stream of sorted item
        /// </summary>
        /// <param name="indexData">index data</param>
        /// <param name="destFolder">destination folder</param>
        /// <returns>True if was successfully</returns>
        private bool AcquireIndexResultNode(IndexResultData indexData, string destFolder)
        {
            try
            {
                // The provider is queried with indexData before its URL and Name are read below.
                Model.Model.MainModel.ActiveCase.Provider.GetIndexResultData(indexData);
                using (StorageWrapper rdStorage = URLNavigator.OpenStorageByURL(indexData.URL, out objectsToDispose))
                {
                    // The name is fixed for Windows, joined to the folder and made unique;
                    // destPath is passed by ref, so the copy call may change it and later steps
                    // use the returned path.
                    string destPath = NameChecker.CreateUniqueFileName(NameChecker.PathCombine(destFolder, NameChecker.FixWinName(indexData.Name)));
                    currentFileName = indexData.Name;

                    // A false result here is the only way this method returns false, and every
                    // caller then stops acquiring.
                    if (!AcquireStreamFromStorage(rdStorage, "binary_file", ref destPath, 0))
                    {
                        return false;
                    }

                    // Each time defaults to the current moment and is passed by ref to ReadDate
                    // with the matching storage property name.
                    DateTime? create = DateTime.Now;
                    DateTime? access = DateTime.Now;
                    DateTime? modify = DateTime.Now;
                    DateTime? change = DateTime.Now;
                    ReadDate(rdStorage, "creation_time", ref create);
                    ReadDate(rdStorage, "last_access_time", ref access);
                    ReadDate(rdStorage, "last_modification_time", ref modify);
                    ReadDate(rdStorage, "last_change_time", ref change);

                    // The MD5 is written only for paths that IsP2xPath rejects, and before the
                    // read-only attribute is set below.
                    if (!NativeUtils.IsP2xPath(destPath))
                    {
                        WriteFileMD5(destPath);
                    }
                    NativeUtils.SetFileInfo(destPath, create.Value, access.Value, modify.Value, change.Value, FileAttributes.ReadOnly);
                    filesAcquired++;
                }

                URLNavigator.ClearObjectsToDispose(objectsToDispose);
                objectsToDispose = null;
            }
            catch (Exception e)
            {
                // The failure is traced and the method still returns true, so one failing item is
                // skipped and acquiring goes on.
                Trace.WriteLine(new Exception("Cannot acquire sorted item with URL = " + indexData.URL, e));
            }
            return true;
        }

        #region Index result acquiring
        /// <summary>
        /// Acquires index folder
        /// </summary>
        /// <param name="typesGroupNode">index node</param>
        /// <param name="folderPath">destination folder</param>
        /// <returns>True if was successfully</returns>
        private bool AcquireTypesGroupNode(TypesGroupNode typesGroupNode, string folderPath)
        {
            // The group folder name is made unique under folderPath; nested groups are copied into
            // it first, then this group's own items.
            string destFolder = NameChecker.CreateUniqueFileName(NameChecker.PathCombine(folderPath, typesGroupNode.NameOnly));
            foreach (INode childNode in typesGroupNode.Nodes)
            {
                TypesGroupNode tfn = childNode as TypesGroupNode;
                if (tfn != null)
                {
                    if (!AcquireTypesGroupNode(tfn, destFolder))
                    {
                        return false;
                    }
                }
            }
            // Created here as well so a group without subgroups still gets its folder before its
            // items are written.
            Directory.CreateDirectory(destFolder);
            // The items of this group are selected from the provider by the group Id, not taken
            // from its child nodes.
            List<IndexResultData> indexDatas = Model.Model.MainModel.ActiveCase.Provider.SelectByGroup(typesGroupNode.Id);
            foreach (IndexResultData indexData in indexDatas)
            {
                if (!AcquireIndexResultNode(indexData, destFolder))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Acquires sorted data node
        /// </summary>
        /// <param name="typesRootNode">sorted data node</param>
        /// <returns>True if was successfully</returns>
        private bool AcquireTypesRootNode(TypesRootNode typesRootNode)
        {
            // Each top-level group is copied into the task's destination folder; children of other
            // types are ignored.
            foreach (INode childNode in typesRootNode.Nodes)
            {
                TypesGroupNode typesGroupNode = childNode as TypesGroupNode;
                if (typesGroupNode != null)
                {
                    if (!AcquireTypesGroupNode(typesGroupNode, destFolder))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Starts task of stream acquiring.
        /// </summary>
        protected override void WorkFunc()
        {
            // A false result ends this loop, but the node loop below still runs.
            foreach (IndexResultData irData in indexResultDatas)
            {
                if (!AcquireIndexResultNode(irData, destFolder))
                {
                    break;
                }
            }
            // Each node is tested against the three types in turn; a node of another type is
            // ignored, and any false result ends the loop.
            foreach (INode iNode in nodesToAcquire)
            {
                IndexResultNode srNode = iNode as IndexResultNode;
                if (srNode != null)
                {
                    if (AcquireIndexResultNode(srNode.IndexResult, destFolder))
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

                TypesGroupNode tfNode = iNode as TypesGroupNode;
                if (tfNode != null)
                {
                    if (AcquireTypesGroupNode(tfNode, destFolder))
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

                TypesRootNode srdNode = iNode as TypesRootNode;
                if (srdNode != null)
                {
                    if (AcquireTypesRootNode(srdNode))
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Overwrites the last per-stream progress text with the total count.
            taskInfo.Progress = string.Format("Acquired {0} files", filesAcquired);
        }

        /// <summary>
        /// Changes task progress info when one of internal operations in progress.
        /// </summary>
        /// <param name="filePos">Position of pointer to writing file.</param>
        /// <param name="fileLength">Total length of file to read.</param>
        protected override void OnStreamAcquiringProgress(long filePos, long fileLength)
        {
            // The position is divided by 1000 while above 1000, moving one DataSizeType value past
            // Byte per step; for example 2,500,000 bytes becomes 2.5 two steps past Byte.
            int type = (int)DataSizeType.Byte;
            float filePosSize = (float)filePos;
            while (filePosSize > 1000)
            {
                filePosSize /= 1000;
                type++;
            }

            DataSizeType dsType = (DataSizeType)type;
            string dsTypeStr = Model.Model.MainModel.ResourceManager.GetHeader(dsType.ToString());

            // A length of -1 means the stream length is unknown, so no percent can be computed.
            if (fileLength != -1) //if stream length is known
            {
                // Computed from the raw numbers, not the scaled size; for example 500 of 2000
                // gives 25.
                int percent = (int)((100.0 * filePos) / fileLength);
                // "###.00" prints 2.5 as "2.50" and drops the leading zero for values below one,
                // so 0.5 shows as ".50".
                taskInfo.Progress = string.Format("{0} ({1})", currentFileName, string.Format(strAcquiring, filePosSize.ToString("###.00"), percent, dsTypeStr));
            }
            else
            {
                //sometimes filLength is not known - then just acuired size calculated and showed in taskInfo - filLength = -1 (unknown)
                taskInfo.Progress = string.Format("{0} - {1}", currentFileName, string.Format(strAcquiring, filePosSize.ToString("###.00"), "??", dsTypeStr));
            }
        }

        /// <summary>
        ///  Frees resources.
        /// </summary>
        public override void Dispose()
        {
            // Base cleanup runs first, then both work lists are emptied.
            base.Dispose();
            indexResultDatas.Clear();
            nodesToAcquire.Clear();
        }
    }
}
