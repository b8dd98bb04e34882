/*
 * Serializable classes for a summary report. ReportKeeper holds one list per kind of evidence,
 * such as mailboxes, file systems, chat histories and OLE, IE and registry storages. Each table
 * type gathers per-source totals and a list of rows. Most top-level tables derive from Table, and
 * several set its Source from a string constructor. Several row types carry an Indent level
 * alongside their data.
 */
using System;
using System.Collections.Generic;
using LanneTra.Tasks;

namespace LanneTra.Reports
{
    public class SummaryReportClasses
    {
        [Serializable]
        public class BookmarksSingleTable
        {
            /// <summary>
            /// Has no initializer, so BookmarksList is null until assigned.
            /// </summary>
            public List<BookmarkInfo> BookmarksList;
        }

        [Serializable]
        public class BookmarkInfo : Table
        {
            /// <summary>
            /// Dates here are strings, stored in whatever form the caller formatted them.
            /// </summary>
            public string URL;
            public string CreatedDate;
            public string LastModifiedDate;
            public string AttachedData;
        }

        /// <summary>
        /// One row per folder of a mailbox; the counts and Size start at zero and are filled in by
        /// the caller.
        /// </summary>
        [Serializable]
        public class FolderRow
        {
            public string FolderName;
            public int Total;
            public int InFolder;
            public int Unread;
            /// <summary>
            /// Int64 lets sizes go beyond the int range of about 2.1 billion.
            /// </summary>
            public Int64 Size;
            public int Attachments;
            public int Indent;
            /// <summary>
            /// An int, not a bool, defaulting to 0.
            /// </summary>
            public int IsMailbox = 0;
            public FolderRow()
            {}
            public FolderRow(string folderName)
            {
                FolderName = folderName;
            }
        }

        [Serializable]
        public class MailBoxTable : Table
        {
            public string MailBoxName;
            public int FoldersCount;
            public int MessagesCount;
            public Int64 Size;
            public List<FolderRow> Folders = new List<FolderRow>();
            public MailBoxTable()
            {}
            /// <summary>
            /// Sets only MailBoxName; the counts stay 0 and Folders stays empty.
            /// </summary>
            public MailBoxTable(string mailBoxName)
            {
                MailBoxName = mailBoxName;
            }
        }

        /// <summary>
        /// A contact row with a message count and an Indent level; the string constructor sets only
        /// Nick.
        /// </summary>
        [Serializable]
        public class YahooRow
        {
            public string Nick;
            public int Messages;
            public int Indent;
            public YahooRow()
            { }
            public YahooRow(string nick)
            {
                Nick = nick;
            }
        }

        /// <summary>
        /// The string constructor sets the inherited Source, not Nick; the other table types with a
        /// source constructor follow the same pattern.
        /// </summary>
        [Serializable]
        public class YahooTable : Table
        {
            public string Nick;
            public int Contacts;
            public int Conferences;
            public int Messages;
            public List<YahooRow> Rows = new List<YahooRow>();
            public YahooTable()
            { }
            public YahooTable(string source)
            {
                Source = source;
            }
        }

        /// <summary>
        /// A contact with a message count; unlike YahooRow, it has no Indent.
        /// </summary>
        [Serializable]
        public class SkypeContactsRow
        {
            public string Nick;
            public int Messages;
            public SkypeContactsRow()
            { }
            public SkypeContactsRow(string nick)
            {
                Nick = nick;
            }
        }

        /// <summary>
        /// Every field, including Time and Length, is a string, so the caller formats these values
        /// before storing them.
        /// </summary>
        [Serializable]
        public class SkypeCallHistoryRow
        {
            public string Nick;
            public string Time;
            public string Incoming;
            public string Phone;
            public string Length;
            public SkypeCallHistoryRow()
            { }
            /// <summary>
            /// Arguments are assigned in order: nick, time, incoming, phone, then length.
            /// </summary>
            public SkypeCallHistoryRow(string nick, string time, string incoming, string phone, string lenght)
            {
                Nick = nick;
                Time = time;
                Incoming = incoming;
                Phone = phone;
                Length = lenght;
            }
        }

        /// <summary>
        /// All fields are strings, including Size, so numbers arrive already formatted.
        /// </summary>
        [Serializable]
        public class SkypeFileTransferHistoryRow
        {
            public string FileName;
            public string RemoteId;
            public string Time;
            public string Size;
            public string Incoming;
            public string FullPath;
            public SkypeFileTransferHistoryRow()
            { }
            /// <summary>
            /// Parameters map one to one, in declared order, onto FileName, RemoteId, Time, Size,
            /// Incoming and FullPath.
            /// </summary>
            public SkypeFileTransferHistoryRow(string name,
                                               string remoteid,
                                               string time,
                                               string size,
                                               string incoming,
                                               string fullpath)
            {
                FileName = name;
                RemoteId = remoteid;
                Time = time;
                Size = size;
                Incoming = incoming;
                FullPath = fullpath;
            }
        }
        /// <summary>
        /// One table holding totals beside three row lists for contacts, calls and file transfers,
        /// all pre-created empty.
        /// </summary>
        [Serializable]
        public class SkypeBase : Table
        {
            public string UserID;
            public string Nick;
            public string Email;
            public string Gender;
            public string City;
            public int Contacts;
            public int Messages;
            public int Calls;
            public int TransferredFiles;
            public List<SkypeContactsRow> ContactsRows = new List<SkypeContactsRow>();
            public List<SkypeCallHistoryRow> CallHistory = new List<SkypeCallHistoryRow>();
            public List<SkypeFileTransferHistoryRow> FileTransferHistory = new List<SkypeFileTransferHistoryRow>();
            public SkypeBase()
            { }
            /// <summary>
            /// Sets only UserID and Nick; unlike the other table constructors, this one leaves
            /// Source unset.
            /// </summary>
            public SkypeBase(string userid, string usernick)
            {
                this.UserID = userid;
                this.Nick = usernick;
            }
        }

        /// <summary>
        /// Has no Indent, unlike ICQRow, and only a default constructor.
        /// </summary>
        [Serializable]
        public class ICQ2003bRow
        {
            public string UIN;
            public string Nick;
            public int Messages;
            public string FirstName;
            public string LastName;
            public int Age;
            public string Gender;
            public ICQ2003bRow()
            { }
        }

        /// <summary>
        /// Totals and identity fields for one source, plus a row list pre-created empty.
        /// </summary>
        [Serializable]
        public class ICQ2003bTable : Table
        {
            public string UIN;
            public string Nick;
            public string FirstName;
            public string LastName;
            public int Age;
            public int Messages;
            public List<ICQ2003bRow> Rows = new List<ICQ2003bRow>();
            public ICQ2003bTable()
            { }
            public ICQ2003bTable(string source)
            {
                Source = source;
            }
        }

        /// <summary>
        /// The same contact fields as ICQ2003bRow without age and gender, plus an Indent level.
        /// </summary>
        [Serializable]
        public class ICQRow
        {
            public string UIN;
            public string Nick;
            public int Messages;
            public string FirstName;
            public string LastName;
            public int Indent;
            public ICQRow()
            { }
        }

        /// <summary>
        /// Holds only a message total and rows, with no identity fields, unlike ICQ2003bTable.
        /// </summary>
        [Serializable]
        public class ICQHistory : Table
        {
            public int Messages;
            public List<ICQRow> Rows = new List<ICQRow>();
            public ICQHistory()
            { }
            public ICQHistory(string source)
            {
                Source = source;
            }
        }

        /// <summary>
        /// The string constructor sets only UIN.
        /// </summary>
        [Serializable]
        public class MirandaRow
        {
            public string UIN;
            public string Nick;
            public string FirstName;
            public string LastName;
            public string Email;

            public int Messages;
            public int Age;
            public string Gender;
            public MirandaRow()
            { }
            public MirandaRow(string uin)
            {
                UIN = uin;
            }
        }

        /// <summary>
        /// Identity fields for one source followed by contact rows; Gender is a string while Age is
        /// an int.
        /// </summary>
        [Serializable]
        public class MirandaTable : Table
        {
            public string UIN;
            public string Nick;
            public string FirstName;
            public string LastName;
            public int Age;
            public string Gender;
            public string Email;
            public int Messages;
            public List<MirandaRow> Rows = new List<MirandaRow>();
            public MirandaTable()
            { }
            public MirandaTable(string source)
            {
                Source = source;
            }
        }

        /// <summary>
        /// ID is an int here, while HelloTable.ID is a string.
        /// </summary>
        [Serializable]
        public class HelloRow
        {
            public int ID;
            public string Nick;
            public int Messages;
            public int Pictures;
            public int Journal;
            public string Email;
            public string State;
            public HelloRow()
            { }
            public HelloRow(int id)
            {
                ID = id;
            }
        }

        [Serializable]
        public class HelloTable : Table
        {
            /// <summary>
            /// ID is a string here; the integer ID lives on each HelloRow.
            /// </summary>
            public string ID;
            public int Messages;
            public List<HelloRow> Rows = new List<HelloRow>();
            public HelloTable()
            { }
            public HelloTable(string source)
            {
                Source = source;
            }
        }

        /// <summary>
        /// Messages is a string, unlike the int message counts in the other row types.
        /// </summary>
        [Serializable]
        public class TrillianRow
        {
            public string Nick;
            public string UIN;
            public string Messages;
            public TrillianRow()
            { }
        }

        /// <summary>
        /// Not derived from Table; it sits inside TrillianBase, which is the Table-derived
        /// container. Age is a string here.
        /// </summary>
        [Serializable]
        public class TrillianTable
        {
            public string Nick;
            public string UIN;
            public string FirstName;
            public string LastName;
            public string Email;
            public string Gender;
            public string Age;
            public int Contacts;
            public int Messages;
            public List<TrillianRow> Rows = new List<TrillianRow>();
            public TrillianTable()
            { }
        }

        /// <summary>
        /// Groups a list of TrillianTable entries under one Table-derived object.
        /// </summary>
        [Serializable]
        public class TrillianBase : Table
        {
            public List<TrillianTable> Tables = new List<TrillianTable>();
            public TrillianBase()
            { }
        }

        /// <summary>
        /// MsnRow is declared after this class, which C# allows.
        /// </summary>
        [Serializable]
        public class MsnTable : Table
        {
            public int Messages;
            public List<MsnRow> Rows = new List<MsnRow>();
            public MsnTable(string source)
            {
                Source = source;
            }
            public MsnTable()
            {
            }
        }

        /// <summary>
        /// Just a nick and a message count, with only a default constructor.
        /// </summary>
        [Serializable]
        public class MsnRow
        {
            public string Nick;
            public int Messages;
            public MsnRow()
            { }
        }

        /// <summary>
        /// Size is a string here, unlike the Int64 sizes of the mail and file-system tables.
        /// </summary>
        [Serializable]
        public class OLEStorage : Table
        {
            public string Size;
            public List<IndentItem> Items = new List<IndentItem>();
            public OLEStorage()
            { }
        }

        /// <summary>
        /// One row per file-system folder; the counts and sizes start at zero, with Size and
        /// AllocSize as Int64.
        /// </summary>
        [Serializable]
        public class FSRow
        {
            public string FolderName;
            public int IsDeleted = 0;//0 - condition for proper Drawing for REPORT Folder header
            public int FilesTotal = 0;
            public int InFolder = 0;
            public Int64 Size = 0;
            public Int64 AllocSize = 0;
            public int Indent;
            public FSRow()
            {  }
            /// <summary>
            /// Sets only FolderName; IsDeleted stays 0.
            /// </summary>
            public FSRow(string folderName)
            {
                FolderName = folderName;
            }
        }
        /// <summary>
        /// Not a Table; it carries its own Name and Type and lists the folder rows of one
        /// partition.
        /// </summary>
        [Serializable]
        public class FSPartitionTable
        {
            public string Name;
            public string Type;
            public int FoldersCount;
            public int FilesCount;
            public Int64 Size;
            public List<FSRow> Rows = new List<FSRow>();
            public FSPartitionTable()
            {}
            public FSPartitionTable(string name)
            {
                Name = name;
            }
        }
        /// <summary>
        /// Keeps Source as its own field because it does not derive from Table; it lists the
        /// partitions of one evidence source.
        /// </summary>
        [Serializable]
        public class FSEvidence
        {
            public string Source;
            public string Type;
            public string Size;
            public List<FSPartitionTable> Partitions = new List<FSPartitionTable>();
        }
        /// <summary>
        /// Distinct from HTMLReportClasses.IEStorage: the two are nested in different outer
        /// classes, and this one holds a flat Item list.
        /// </summary>
        [Serializable]
        public class IEStorage : Table
        {
            public List<Item> Items = new List<Item>();
            public IEStorage()
            { }
        }

        /// <summary>
        /// Likewise separate from HTMLReportClasses.RegistryStorage; here the entries are
        /// IndentItem values.
        /// </summary>
        [Serializable]
        public class RegistryStorage : Table
        {
            public List<IndentItem> Items = new List<IndentItem>();
            public RegistryStorage()
            { }
        }


        /// <summary>
        /// Every list starts empty, so callers can add to it without a null check; only Bookmarks
        /// starts null.
        /// </summary>
        [Serializable]
        public class ReportKeeper : IReportKeeper
        {
            public BookmarksSingleTable Bookmarks = null;
            public List<MailBoxTable> Mailboxes = new List<MailBoxTable>();
            public List<FSEvidence> FSStorages = new List<FSEvidence>();
            public List<YahooTable> Yahoo = new List<YahooTable>();
            public List<HelloTable> Hello = new List<HelloTable>();
            public List<MirandaTable> Miranda = new List<MirandaTable>();
            /// <summary>
            /// ICQold holds ICQHistory tables and ICQ2003 holds ICQ2003bTable tables; these field
            /// names differ from the type names.
            /// </summary>
            public List<ICQHistory> ICQold = new List<ICQHistory>();
            public List<ICQ2003bTable> ICQ2003 = new List<ICQ2003bTable>();
            public List<SkypeBase> Skype = new List<SkypeBase>();
            public List<TrillianBase> Trillian = new List<TrillianBase>();
            public List<MsnTable> Msn = new List<MsnTable>();
            public List<OLEStorage> OleStorages = new List<OLEStorage>();
            public List<IEStorage> IEStorages = new List<IEStorage>();
            public List<RegistryStorage> RegistryStorages = new List<RegistryStorage>();
        }
    }
}
