/*
 * Rebuilds a tree of acquired folders and files on local disk from a binary progress feed.
 * GetStartBuffer serializes the request that starts an acquisition, and OnProgress parses each
 * incoming chunk as a sequence of one-byte markers with their payloads. A stack of FolderData,
 * seeded with the root, tracks the destination folder: begin-folder markers push and end-folder
 * markers pop. Stream markers create, fill and close one file at a time through the provider.
 * Timestamps read after end markers are applied to each finished item, and Dispose closes any file
 * left open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LanneTra.Model;
using LanneTra.Tasks.Storage;
using LanneTra.NodesLogic;
using LanneTra.Utils;
using UtilsLib.Utills;
using System.Diagnostics;
using dorlafen.Framework.File;

namespace LanneTra.Tasks.Helpers
{
    #region FolderData
    /// <summary>
    /// One instance is pushed per begin-folder marker, holding the destination folder and a buffer
    /// for accumulating file hashes.
    /// </summary>
    public class FolderData
    {
        public string Path;
        public StringBuilder FilesMD5 = new StringBuilder();

        public FolderData(string path)
        {
            Path = path;
        }
    }
    #endregion
    public class DataAcquisitionHelper : BaseTaskHelper
    {
        #region statistics
        /// <summary>
        /// Localized texts loaded once per process; as used below, strAcquiring takes a file
        /// number, size, percent and unit, and strCompleted takes folder and file counts.
        /// </summary>
        public static string strName = Model.Model.MainModel.ResourceManager.GetMessage("DataAcquiringTask.Name");
        public static string strNavigation = Model.Model.MainModel.ResourceManager.GetMessage("DataAcquiringTask.Navigation");
        public static string strAcquiring = Model.Model.MainModel.ResourceManager.GetMessage("DataAcquiringTask.Acquiring");
        public static string strPreparing = Model.Model.MainModel.ResourceManager.GetMessage("DataAcquiringTask.Preparing");
        public static string strCompleted = Model.Model.MainModel.ResourceManager.GetMessage("DataAcquiringTask.Completed");
        public static string Category = Model.Model.MainModel.ResourceManager.GetHeader("Acquiring");
        #endregion
        #region events
        public event AcquisitionDelegate BeginFolderAcquisition;
        public event AcquisitionDelegate EndStreamAcquisition;
        public event FolderAcquiredDelegate EndFolderAcquisition;
        #endregion
        #region variables
        /// <summary>
        /// The top entry is the folder that new entries go into; the constructor seeds it with the
        /// root.
        /// </summary>
        Stack<FolderData> folderPaths = new Stack<FolderData>();
        IAcquisitionProvider provider;
        FolderData rootFolder;
        string path;
        string lastURL;
        long fileSize;
        string filePath;
        /// <summary>
        /// The file currently being written. Only one is open at a time, and it stays open across
        /// OnProgress calls until an end marker, the next begin marker, or Dispose closes it.
        /// </summary>
        FileStream fileStream = null;
        long folderCounter = 0;
        long filesCounter = 0;

        /// <summary>
        /// Timestamps for the item being finished. They carry over between items and are re-read
        /// only when a reader is passed.
        /// </summary>
        DateTime? currentCreationTime = null;
        DateTime? currentLastAccessTime = null;
        DateTime? currentLastModificationTime = null;
        DateTime? currentChangeTime = null;
        #endregion

        public DataAcquisitionHelper(IAcquisitionProvider provider, string path)
        {
            this.provider = provider;
            this.path = path;
            this.rootFolder = new FolderData(path);
            folderPaths.Push(rootFolder);
        }

        public FolderData CurrentFolderData { get { return folderPaths.Peek(); } }
        public FolderData RootFolder { get { return rootFolder; } }
        public string Path { get { return path; } }

        #region private methods

        /// <summary>
        /// Reads one 64-bit FILETIME value. Zero or a negative value leaves the date null, and a
        /// read failure is only traced; the date stays null because it is cleared first.
        /// </summary>
        private void ParseDate(BinaryReader reader, ref DateTime? date)
        {
            try
            {
                date = null;
                long time = reader.ReadInt64();
                if (time > 0)
                    date = DateTime.FromFileTimeUtc(time);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }

        /// <summary>
        /// A null path is skipped. Without a reader, the previous item's dates are reused, and any
        /// date still null falls back to the current local time, so SetFileInfo always receives
        /// four values. The item is also marked read-only.
        /// </summary>
        private void ProcessDatesAndAttributes(BinaryReader reader, string path)
        {
            if (path == null)
                return;
            if (reader != null)
            {
                // Wire order is creation, last access, last modification, then change time, eight
                // bytes each.
                ParseDate(reader, ref currentCreationTime);
                ParseDate(reader, ref currentLastAccessTime);
                ParseDate(reader, ref currentLastModificationTime);
                ParseDate(reader, ref currentChangeTime);
            }
            DateTime now = DateTime.Now;
            if (currentCreationTime == null)
                currentCreationTime = now;
            if (currentLastModificationTime == null)
                currentLastModificationTime = now;
            if (currentLastAccessTime == null)
                currentLastAccessTime = now;
            if (currentChangeTime == null)
                currentChangeTime = now;

            NativeUtils.SetFileInfo(path, currentCreationTime.Value, currentLastAccessTime.Value, currentLastModificationTime.Value, currentChangeTime.Value, FileAttributes.ReadOnly);
        }

        #endregion
        #region public methods

        /// <summary>
        /// Layout: a bool recursive flag, then the evidence root, parent URL and parent path as
        /// wide strings, followed by an int32 item count and one wide string per item.
        /// </summary>
        public byte[] GetStartBuffer(string evidenceRootPath, string parentPath, string parentURL, List<string> items, bool recursive)
        {
            byte[] retval;
            using (MemoryStream memStream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(memStream))
            {
                writer.Write(recursive);
                ParseHelper.WriteWString(writer, evidenceRootPath);
                ParseHelper.WriteWString(writer, parentURL);
                ParseHelper.WriteWString(writer, parentPath);
                writer.Write(items.Count);
                foreach (string item in items)
                    ParseHelper.WriteWString(writer, item);
                retval = memStream.GetBuffer();
            }
            return retval;
        }

        public byte[] GetStartBuffer(INodeCollection nodes, StorageNode parentNode, bool recursive, out StorageNode rootNode)
        {
            // Walks up to the topmost StorageNode ancestor so the parent's URL can be made
            // relative to it.
            rootNode = parentNode;
            while (rootNode.Parent is StorageNode)
                rootNode = (StorageNode)rootNode.Parent;
            // Skips the root URL plus one separator character. For example, root "ev" and parent
            // "ev/dir/sub" give startIndex min(10, 3) = 3 and the result "dir/sub". A parent equal
            // to the root gives min(2, 3) = 2 and an empty string.
            int startIndex = Math.Min(parentNode.URL.Length, rootNode.URL.Length + 1);
            string parentURL = parentNode.URL.Substring(startIndex);

            byte[] retval;
            using (MemoryStream memStream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(memStream))
            {
                // Same field layout as the other overload. Here the relative URL fills the first
                // string slot, and the parent's parent supplies the URL and path; item names come
                // from each node's URLName.
                writer.Write(recursive);
                ParseHelper.WriteWString(writer, parentURL);
                ParseHelper.WriteWString(writer, parentNode.Parent.URL);
                ParseHelper.WriteWString(writer, parentNode.Parent.Path);
                writer.Write(nodes.Count);
                foreach (INode node in nodes)
                    ParseHelper.WriteWString(writer, node.URLName);
                retval = memStream.GetBuffer();
            }
            return retval;
        }

        /// <summary>
        /// Each chunk is parsed until no bytes remain. The folder stack and the open file persist
        /// between calls, so the blocks of one file can arrive across several chunks.
        /// </summary>
        public void OnProgress(byte[] data)
        {
            using (MemoryStream memStream = new MemoryStream(data))
            using (BinaryReader reader = new BinaryReader(memStream, Encoding.ASCII))
            {
                while (reader.PeekChar() != -1)
                {
                    AcquisitionMarker marker = (AcquisitionMarker)reader.ReadByte();
                    switch (marker)
                    {
                        case AcquisitionMarker.acBeginFolder:
                            {
                                string folderName = ParseHelper.ReadWString(reader);
                                string URL = ParseHelper.ReadWString(reader);
                                // Folder names are adjusted to be valid on Windows, and an
                                // existing directory causes a unique name to be chosen so earlier
                                // output is not merged into.
                                string newPath = NameChecker.PathCombine(folderPaths.Peek().Path, NameChecker.FixWinName(folderName));
                                if (Directory.Exists(newPath))
                                    newPath = NameChecker.CreateUniqueDirName(newPath);
                                provider.CreateDirectory(newPath);
                                folderPaths.Push(new FolderData(newPath));

                                if (BeginFolderAcquisition != null)
                                    BeginFolderAcquisition(URL, newPath);

                                Dictionary<UpdateValue, string> items = new Dictionary<UpdateValue, string>();
                                items.Add(UpdateValue.Destination, newPath);
                                items.Add(UpdateValue.Source, URL);
                                items.Add(UpdateValue.Progress, string.Format(strNavigation, folderName));
                            } break;
                        case AcquisitionMarker.acBeginStreamAcquiring:
                            {
                                string streamName = ParseHelper.ReadWString(reader);
                                lastURL = ParseHelper.ReadWString(reader);
                                fileSize = reader.ReadInt64();
                                // When a new stream starts while one is still open, the old file
                                // is closed first and stamped with the last known dates, because
                                // no end marker supplied new ones.
                                if (fileStream != null)
                                {
                                    provider.CloseFile(fileStream);
                                    fileStream = null;
                                    ProcessDatesAndAttributes(null, filePath);
                                }

                                filePath = NameChecker.PathCombine(folderPaths.Peek().Path, NameChecker.FixWinName(streamName));
                                if (File.Exists(filePath))
                                    filePath = NameChecker.CreateUniqueFileName(filePath);
                                fileStream = provider.CreateFile(lastURL, filePath);

                                Dictionary<UpdateValue, string> items = new Dictionary<UpdateValue, string>();
                                items.Add(UpdateValue.Destination, filePath);
                                items.Add(UpdateValue.Source, lastURL);
                                // For empty files or unknown sizes, the progress line is left out.
                                if (fileSize > 0)
                                    items.Add(UpdateValue.Progress, string.Format(strAcquiring, filesCounter + 1, 0, 0, ""));
                                OnUpdate(items);
                            } break;
                        case AcquisitionMarker.acAddStreamBlock:
                            {
                                int size = reader.ReadInt32();
                                if (size > 0)
                                {
                                    byte[] buffer = new byte[size];
                                    // BinaryReader.Read can return fewer bytes when the chunk runs
                                    // out, and a short block raises an exception.
                                    if (reader.Read(buffer, 0, size) != size)
                                        throw new Exception("Wrong buffer size");
                                    fileStream.Write(buffer, 0, size);

                                    if (fileSize > 0)
                                    {
                                        // Percent of the declared size written so far. The byte
                                        // count is then divided by 1000 per step; for example,
                                        // 2,500,000 becomes 2500 (index 1) and then 2.5 (index 2),
                                        // and the index is cast to DataSizeType to pick the
                                        // localized unit.
                                        int progress = (int)(100.0 * fileStream.Position / fileSize);
                                        int type = 0;
                                        float value = (float)fileStream.Position;
                                        while (value > 1000)
                                        {
                                            value /= 1000;
                                            type++;
                                        }
                                        DataSizeType unit = (DataSizeType)type;
                                        string strUnit = Model.Model.MainModel.ResourceManager.GetHeader(unit.ToString());
                                        OnUpdate(UpdateValue.Progress, string.Format(strAcquiring, filesCounter + 1, value.ToString("###.00"), progress, strUnit));
                                    }
                                }
                            } break;
                        case AcquisitionMarker.acEndStreamAcquiring:
                            // When a file was open, the end event fires first, and then the four
                            // timestamps following the marker are applied to the closed file. The
                            // file counter rises in either case.
                            if (fileStream != null)
                            {
                                provider.CloseFile(fileStream);
                                fileStream = null;

                                if (EndStreamAcquisition != null)
                                    EndStreamAcquisition(lastURL, filePath);
                                ProcessDatesAndAttributes(reader, filePath);
                            }
                            filesCounter++;
                            OnUpdate(UpdateValue.Progress, "");
                            break;
                        case AcquisitionMarker.acEndFolder:
                            // Popping returns to the parent folder; the finished folder then
                            // receives the four timestamps that follow this marker.
                            FolderData currentFolder = folderPaths.Pop();
                            if (EndFolderAcquisition != null)
                                EndFolderAcquisition(currentFolder);

                            ProcessDatesAndAttributes(reader, currentFolder.Path);
                            folderCounter++;
                            break;
                    }
                }
            }
            OnUpdate();
        }

        /// <summary>
        /// Reports the final summary using the folder and file counts gathered by OnProgress.
        /// </summary>
        public void OnCompleted(string parentURL)
        {
            Dictionary<UpdateValue, string> items = new Dictionary<UpdateValue, string>();
            items.Add(UpdateValue.Source, parentURL);
            items.Add(UpdateValue.Destination, path);
            items.Add(UpdateValue.Progress, string.Format(strCompleted, folderCounter, filesCounter));
            OnUpdate(items);
        }

        /// <summary>
        /// An unfinished file is closed and stamped with the last known dates. The folder stack is
        /// then cleared and the provider reference released.
        /// </summary>
        public override void Dispose()
        {
            if (fileStream != null)
            {
                provider.CloseFile(fileStream);
                fileStream = null;
                ProcessDatesAndAttributes(null, filePath);
            }
            folderPaths.Clear();
            provider = null;
        }
        #endregion
    }
}
