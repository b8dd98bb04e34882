/*
 * Models a bookmark whose descriptive fields live in a nested DataOb, stored as one XML string in
 * the row's Data column. The reader constructor rebuilds DataOb from that XML through Serializer,
 * and GetXMLDataString turns it back into XML for storage. Every public property except Id and
 * FolderId forwards to DataOb, so only those two sit outside the XML.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace dorlafen.Interfaces.CaseDB
{
    public class Bookmark
    {
        /// <summary>
        /// XmlSerializer writes enum members by name, so renaming a member stops stored bookmarks
        /// that hold it from deserializing; values run from btNone = 0 up to EvidenceID = 16.
        /// </summary>
        public enum BookmarkDataType
        {
            btNone,
            btFsFolder,
            btBinary,
            btMailStorage,
            btMailMessage,
            btSearch,
            None,
            File,
            Link,
            MultipleMail,
            SingleMail,
            SimpleText,
            Image,
            AppBookmark,
            // the kinds the export reads: ticked nodes, and items named by e-mail or evidence ids
            Checkbox,
            EmailID,
            EvidenceID
        }
        
        [Serializable]
        public class DataOb
        {
            public string Name;
            public string URL;
            public string Description;
            public string AttachedData;
            public DateTime Created;
            public DateTime Modified;
            public string Source;
            public BookmarkDataType DataType;
            /// <summary>
            /// Starts as an empty list, so a new bookmark has no properties rather than null.
            /// </summary>
            public List<KeyPair> DataProperties = new List<KeyPair>();
        }
        
        public int Id;
        public int FolderId;

        /// <summary>
        /// Set by both constructors and dereferenced by every forwarding property, so it must stay
        /// non-null.
        /// </summary>
        private DataOb dataOb;

        /// <summary>
        /// Static so a DataOb can be serialized without a Bookmark; Serializer's settings leave out
        /// the XML declaration and xmlns attributes.
        /// </summary>
        public static string Serialize(DataOb ob)
        {
            return Serializer<DataOb>.Serialize(ob);
        }

        public string GetXMLDataString()
        {
            return Serialize(dataOb);
        }

        public string Name
        {
            get
            {
                return dataOb.Name;
            }
            set
            {
                dataOb.Name = value;
            }
        }
        public string URL
        {
            get
            {
                return dataOb.URL;
            }
            set
            {
                dataOb.URL = value;
            }
        }
        public string Description
        {
            get
            {
                return dataOb.Description;
            }
            set
            {
                dataOb.Description = value;
            }
        }
        public string Source
        {
            get
            {
                return dataOb.Source;
            }
            set
            {
                dataOb.Source = value;
            }
        }
        public string AttachedData
        {
            get
            {
                return dataOb.AttachedData;
            }
            set
            {
                dataOb.AttachedData = value;
            }
        }
        public DateTime BookmarkCreated
        {
            get
            {
                return dataOb.Created;
            }
            set
            {
                dataOb.Created = value;
            }
        }
        public DateTime BookmarkModified
        {
            get
            {
                return dataOb.Modified;
            }
            set
            {
                dataOb.Modified = value;
            }
        }
        public BookmarkDataType DataType
        {
            get
            {
                return dataOb.DataType;
            }
            set
            {
                dataOb.DataType = value;
            }
        }

        public List<KeyPair> DataProperties
        {
            get
            {
                return dataOb.DataProperties;
            }
            set
            {
                dataOb.DataProperties = value;
            }
        }

        public Bookmark()
        {
            dataOb = new DataOb();
        }

        /// <summary>
        /// Id and FolderId come from their own columns and everything else is deserialized from the
        /// Data XML; DBNull or malformed Data throws.
        /// </summary>
        public Bookmark(DbDataReader reader)
        {
            Id = (int)reader["Id"];
            FolderId = (int)reader["FolderId"];
            String strdata = (String)reader["Data"];
            dataOb = Serializer<DataOb>.Deserialize(strdata);

        }

        /// <summary>
        /// The value labelled Data is AttachedData, not the XML from GetXMLDataString.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Bookmark Id={0} FolderId={1} Name=\"{2}\" URL=\"{3}\" Description=\"{4}\" Data=\"{5}\" BookmarkCreated=\"{6}\" BookmarkModified=\"{7}\" Type=\"{8}\"",
                Id, FolderId, Name, URL, Description, AttachedData, BookmarkCreated, BookmarkModified, DataType);
        }

        
    }
}
