/*
 * Holds one indexed file result built from a data-reader row, with times passed through an
 * ITimeConvertor and a space-separated Types column parsed into integers. URL, Path, Thumbnail,
 * InCount, TotalCount and TypesToAdd are not filled by the reader constructor and are left for
 * callers to set.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

namespace dorlafen.Interfaces.CaseDB
{
    public class IndexResultData
    {
        public int Id;
        public string Name;
        public string URLName;
        public string StorageType;
        public string URL;
        public string Path;
        public int FolderId;
        public string MD5;
        public string SHA1;
        public long Size;
        public long InCount;
        public long TotalCount;
        public DateTime? CreationTime;
        public DateTime? LastAccessTime;
        public DateTime? LastModificationTime;
        public byte[] Thumbnail;
        public int FileAttributes;
        public int ExternalLink;
        public bool ValidExtension;
        public byte[] TypesToAdd;

        /// <summary>
        /// Readonly only fixes the list reference; its contents are filled by the constructor and
        /// can still change.
        /// </summary>
        public readonly List<int> Types = new List<int>();

        public IndexResultData()
        {
        }

        /// <summary>
        /// Non-nullable columns are cast directly, so DBNull in any of them throws
        /// InvalidCastException.
        /// </summary>
        public IndexResultData(DbDataReader reader, ITimeConvertor timeConvertor)
        {
            Id = (int)reader["Id"];
            FolderId = (int)reader["Folder_Id"];
            MD5 = (string)reader["Md5"];
            SHA1 = (string)reader["SHA1"];
            Name = (string)reader["Name"];
            URLName = (string)reader["URLName"];
            StorageType = (string)reader["StorageType"];
            Size = (long)reader["Size"];
            // Only a DateTime value is converted; DBNull leaves the time null, and timeConvertor
            // must be non-null when a time is present.
            if (reader["CreationTime"] is DateTime)
            {
                CreationTime = timeConvertor.Convert((DateTime)reader["CreationTime"]);
            }
            if (reader["LastAccessTime"] is DateTime)
            {
                LastAccessTime = timeConvertor.Convert((DateTime)reader["LastAccessTime"]);
            }
            if (reader["LastModificationTime"] is DateTime)
            {
                LastModificationTime = timeConvertor.Convert((DateTime)reader["LastModificationTime"]);
            }
            String str = (string)reader["Types"];
            // Empty tokens from doubled or trailing spaces are skipped, so "3  7 " gives [3, 7]; a
            // non-numeric token throws FormatException.
            foreach (String typeStr in str.Split(' '))
            {
                if (typeStr.Length > 0) Types.Add(Int32.Parse(typeStr));
            }
            ExternalLink = (int)reader["ExternalLink"];
            FileAttributes = (int)reader["FileAttributes"];
            // Only the string "0" means false; any other string, or a non-string value such as
            // DBNull, counts as valid.
            if (reader["ValidExtension"] is string)
            {
                ValidExtension = ((string)reader["ValidExtension"]) != "0";
            }
            else
            {
                ValidExtension = true;
            }
        }

        public override string ToString()
        {
            return String.Format("IndexResultData Id={0}, Name={1}, StorageType={2}, URL={3}, Path={4}, FolderId={5}, MD5={6}, SHA1={7}, Size={8}, CreationTime={9}, LastAccessTime={10}, LastModificationTime={11}, ExternalLink={12}, ValidExtension={13}",
                Id, Name, StorageType, URL, Path, FolderId, MD5, SHA1, Size, CreationTime, LastAccessTime, LastModificationTime, ExternalLink, ValidExtension);
        }
    }
}
