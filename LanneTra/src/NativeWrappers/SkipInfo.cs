/*
 * Builds a binary list of storage items to skip. SkipItemInfo holds seven strings per item, filled
 * either from a native pointer array or from a mail storage node. SkipInfoBuilder groups items by
 * a SHA1 hash of their mount point URL, and BuildSkipInfo then writes the groups out with counts
 * and ParseHelper strings. Only message, folder and mailbox nodes produce items; everything else
 * is ignored.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanneTra.Nodes.Storage;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.NEMX;
using System.IO;
using UtilsLib.Utills;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace LanneTra.NativeWrappers
{
    public class SkipItemInfo
    {
        public SkipItemInfo(string storageStringId, string evidenceName,
            string storageName, string storageType, string dateTimeString,
            string type, string rootStringId )
        {
            this.storageStringId = storageStringId;
            this.evidenceName = evidenceName;
            this.storageName = storageName;
            this.storageType = storageType;
            this.dateTimeString = dateTimeString;
            this.type = type;
            this.rootStringId = rootStringId;
        }

        public SkipItemInfo()
        {

        }

        /// <summary>
        /// Writes the seven strings in the order shown, starting with evidenceName.
        /// </summary>
        public void WriteToWriter( BinaryWriter writer )
        {
            ParseHelper.WriteWString( writer, evidenceName );
            ParseHelper.WriteWString( writer, storageStringId );
            ParseHelper.WriteWString( writer, storageName );
            ParseHelper.WriteWString( writer, storageType );
            ParseHelper.WriteWString( writer, dateTimeString );
            ParseHelper.WriteWString( writer, type );
            ParseHelper.WriteWString(writer, rootStringId);
        }

        /// <summary>
        /// Reads seven strings in the order shown, starting with storageStringId.
        /// </summary>
        public void ReadFromReader( BinaryReader reader )
        {
            storageStringId = ParseHelper.ReadWString( reader );
            evidenceName = ParseHelper.ReadWString( reader );
            storageName = ParseHelper.ReadWString( reader );
            storageType = ParseHelper.ReadWString( reader );
            dateTimeString = ParseHelper.ReadWString( reader );
            type = ParseHelper.ReadWString( reader );
            rootStringId = ParseHelper.ReadWString( reader );

        }

        /// <summary>
        /// failedArr is flat, with seven UTF-16 string pointers per item in the order evidence,
        /// storage name, storage type, storage id, date, type, root; failedLength counts pointers,
        /// not items. With failedLength 14 the loop starts at 0 and 7 and returns two items; a
        /// length that is not a multiple of seven makes the last pass read indexes past
        /// failedLength.
        /// </summary>
        public static List<SkipItemInfo> ReadFromArray( IntPtr[] failedArr, int failedLength )
        {
            List<SkipItemInfo> tmpList = new List<SkipItemInfo>();
            const int ElementSize = 7;
            for( int i = 0; i < failedLength; i += ElementSize )
            {
                string evidenceName = Marshal.PtrToStringUni( failedArr[i] );
                string storageName = Marshal.PtrToStringUni( failedArr[i + 1] );
                string storageType = Marshal.PtrToStringUni( failedArr[i + 2] );
                string storageStringId = Marshal.PtrToStringUni( failedArr[i + 3] );
                string dateTimeString = Marshal.PtrToStringUni( failedArr[i + 4] );
                string type = Marshal.PtrToStringUni( failedArr[i + 5] );
                string rootStringId = Marshal.PtrToStringUni( failedArr[i + 6] );
                SkipItemInfo info = new SkipItemInfo( storageStringId, evidenceName, storageName, storageType,
                    dateTimeString, type, rootStringId );
                tmpList.Add( info );
            }
            return tmpList;
        }

        #region Properties
        public string StorageStringId { get { return storageStringId; } }
        public string EvidenceName { get { return evidenceName; } }
        public string StorageName { get { return storageName; } }
        public string StorageType { get { return storageType; } }
        public string DateTimeString { get { return dateTimeString; } }
        public string Type { get { return type; } }
        public string RootStringId { get { return rootStringId; } }
        #endregion

        private string storageStringId;
        private string evidenceName;
        private string storageName;
        private string storageType;
        private string dateTimeString;
        private string type;
        private string rootStringId;
    }

    public class SkipInfoBuilder
    {
        public SkipInfoBuilder()
        {

        }

        /// <summary>
        /// Hashes the UTF-16 bytes of the mount point URL with SHA1 and returns the 20-byte digest
        /// as 40 lowercase hex characters without separators, so the same URL always yields the
        /// same key.
        /// </summary>
        public static string GetEvidenceHashId( LanneTra.Nodes.Storage.MountPointNode mountPoint )
        {
            SHA1 hasher = new SHA1CryptoServiceProvider();
            byte[] bytes = Encoding.Unicode.GetBytes( mountPoint.URL );
            string hash = BitConverter.ToString(hasher.ComputeHash(bytes)).Replace("-", "").ToLower();
            return hash;
        }

        /// <summary>
        /// Local time in the current culture's default format.
        /// </summary>
        private static string BuildUserDefaultShortDateTimeString()
        {
            return DateTime.Now.ToString();
        }

        /// <summary>
        /// Nothing is recorded when the node has no mount point, or when a message's URL lacks the
        /// separators checked below.
        /// </summary>
        public void AddToSkipInfo(StorageNode storageNode)
        {
            MountPointNode mountPoint = storageNode.MountPointNode;
            if (mountPoint != null)
            {
                SkipItemInfo newItem = null;
                string hashEvidenceId = GetEvidenceHashId(mountPoint);
                if(storageNode is NEMX_MessageNode)
                {
                    ///mail
                    if (storageNode.Parent is NEMX_FolderNode)
                    {
                        //folder
                        int index = storageNode.URL.LastIndexOf("/");
                        int index1 = storageNode.URL.LastIndexOf(":");
                        int index2 = storageNode.URL.LastIndexOf(":", index);
                        // The message id becomes the text between the last ':' before the last '/'
                        // and that '/', joined to the text from the last ':' onward. For a URL
                        // x:F1/M:7 this gives F1 and :7, so F1:7.
                        if (index != -1 && index1 != -1 && index2 != -1)
                        {
                            string folderURL = storageNode.URL.Substring(index2 + 1, index - index2 - 1);
                            string tail = storageNode.URL.Substring(index1);
                            string messageURL = folderURL + tail;
                            newItem = new SkipItemInfo(messageURL, mountPoint.Name, storageNode.Name, "Message",
                                BuildUserDefaultShortDateTimeString(), "Manual", storageNode.Parent.URLName);
                        }
                    }
                    else if (storageNode.Parent is NEMX_MailboxNode)
                    {
                        // Messages directly in a mailbox use their URLName as is.
                        newItem = new SkipItemInfo(storageNode.URLName, mountPoint.Name, storageNode.Name, "Message",
                            BuildUserDefaultShortDateTimeString(), "Manual", storageNode.Parent.URLName);
                    }
                }
                else if (storageNode is NEMX_MailboxNode || storageNode is NEMX_FolderNode)
                {
                    //folder or Mailbox
                    string tempStorageType;
                    string tempParentEntryId = "root";
                    // Folders point at their parent's URLName, and mailboxes at the fixed Database
                    // entry.
                    if( storageNode is NEMX_FolderNode )
                    {
                        tempParentEntryId = storageNode.Parent.URLName;
                        tempStorageType = "Folder";
                    }
                    else
                    {
                        tempParentEntryId = "Database";
                        tempStorageType = "Mailbox";
                    }
                    newItem = new SkipItemInfo(storageNode.URLName, mountPoint.Name, storageNode.Name, tempStorageType,
                        BuildUserDefaultShortDateTimeString(), "Manual", tempParentEntryId);
                }
                // Items are grouped per evidence hash, and a group is created on first use.
                if (newItem != null)
                {
                    List<SkipItemInfo> list;
                    if (skipInfo.TryGetValue(hashEvidenceId, out list))
                    {
                        list.Add(newItem);
                    }
                    else
                    {
                        List<SkipItemInfo> listItems = new List<SkipItemInfo>();
                        listItems.Add(newItem);
                        skipInfo.Add(hashEvidenceId, listItems);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the caller's dictionary itself, so later AddToSkipInfo calls add to it.
        /// </summary>
        public void SetSkipInfo(Dictionary<string, List<SkipItemInfo>> skipInfo)
        {
            this.skipInfo = skipInfo;
        }

        public byte[] BuildSkipInfo()
        {
            return BuildSkipInfo( skipInfo );
        }

        /// <summary>
        /// Layout: group count as Int32, then for each group the hash key, the item count as Int32
        /// and the items. Only the written bytes are copied, because GetBuffer can return a buffer
        /// larger than the data.
        /// </summary>
        public static byte[] BuildSkipInfo( Dictionary<string, List<SkipItemInfo>> skipInfo )
        {
            using( MemoryStream stream = new MemoryStream() )
            {
                using( BinaryWriter writer = new BinaryWriter( stream ) )
                {
                    writer.Write(skipInfo.Count);
                    foreach (KeyValuePair<string, List<SkipItemInfo>> pair in skipInfo)
                    {
                        ParseHelper.WriteWString(writer, pair.Key);
                        writer.Write(pair.Value.Count);
                        foreach (SkipItemInfo info in pair.Value)
                        {
                            info.WriteToWriter(writer);
                        }
                    }

                    
                    byte[] data = new byte[stream.Position];
                    Array.Copy( stream.GetBuffer(), data, stream.Position );
                    return data;
                }
            }
        }

        Dictionary<string, List<SkipItemInfo>> skipInfo = new Dictionary<string, List<SkipItemInfo>>();
    }
}
