/*
 * Serializable containers that shape data for an HTML report: messages, attachments, files,
 * folders, chat, registry and storage records, plus column options. Seven of the types expose
 * their MultiRow property rows through IListMultiRow. MultiRow.OnSerializingAndCheckIsEmpty can
 * normalise those rows. Some types pre-create their lists, while others leave them null until a
 * caller assigns them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using LanneTra.Tasks;

namespace LanneTra.Reports
{
	public class HTMLReportClasses
	{
        #region interfaces
        /// <summary>
        /// Lets code reach the property rows of any implementing object in the same way. Each
        /// implementer returns one of its own lists, which is null where that list has no
        /// initializer.
        /// </summary>
        public interface IListMultiRow
        {
            List<MultiRow> SerializingRows { get; }
        }
        #endregion
        [Serializable]
		public class MultiRow
		{
			/// <summary>
			/// Cells may be null or may hold null entries; OnSerializingAndCheckIsEmpty fills the
			/// entries but leaves a null array alone.
			/// </summary>
			public Item[] Cells;

			public MultiRow()
			{
			}

			public MultiRow(int cap)
			{
				Cells = new Item[cap];
			}

			public MultiRow(Item[] items)
			{
				Cells = items;
			}

			/// <summary>
			/// Replaces each null cell with a new Item and reports whether no existing cell has a
			/// non-null T. The continue skips the cells it has just created, so they never count as
			/// content. Example: [null, Item with T "a"] becomes [Item, Item "a"] and returns
			/// false; [null] returns true; a null Cells array returns true and stays null.
			/// </summary>
			public bool OnSerializingAndCheckIsEmpty()
			{
				bool isEmptyRow = true;

				if (Cells != null)
				{
					for (int i = 0; i < Cells.Length; i++)
					{
						if (Cells[i] == null)
						{
							Cells[i] = new Item();
							continue;
						}
						if (Cells[i].T != null)
						{
							//there are some non empty cells
							isEmptyRow = false;
						}
					}
				}
				return isEmptyRow;
			}

		}

		[Serializable]
		public class Bookmark
		{
			/// <summary>
			/// Link and LinkText read and write the first element of Links, which the initializer
			/// seeds with one Item; if Links is emptied, these accessors throw.
			/// </summary>
			public string Link
			{
				get { return Links[0].V; }
				set { Links[0].V = value; }
			}
			public string LinkText
			{
				get { return Links[0].T; }
				set { Links[0].T = value; }
			}
			public string Image;
			public List<Item> Links = new List<Item>(new Item[] { new Item(), });
			public List<Item> BkmrkProperties = new List<Item>();
			public List<Item> DataProperties = new List<Item>();
			public int Indent;
			public string FolderHierarchi;
		}

		[Serializable]
        public class NEMXFolder : Folder
        {
            public List<Message> Items = new List<Message>();
        }

        /// <summary>
        /// XmlType renames the serialized type to "Att", just as Message becomes "Msg".
        /// </summary>
        [Serializable]
        [XmlType("Att")]
        public class Attachment
        {
            public string Name;
            public string Type = null;
            public string Method = null;
            public string Size = null;
            public string ExportedFile = null;
            public Attachment()
            {
            }
            public Attachment(string name, string type, string size, string exportedFile)
            {
                Name = name;
                Type = type;
                Size = size;
                ExportedFile = exportedFile;
            }
            /// <summary>
            /// This overload leaves ExportedFile null.
            /// </summary>
            public Attachment(string name, string type, string size)
            {
                Name = name;
                Type = type;
                Size = size;
            }
        }

        [Serializable]
        [XmlType("Msg")]
        public class Message : IListMultiRow
        {
            public Item Subject;
            public Item From;
            public Item To;
            public Item CC;
            public Item BCC;
            public Item Body;
            public Item AuxInfo;
            public Item InternetID;
            public List<string> Icons = new List<string>();
            public List<Item> Recipients = new List<Item>();
            public List<Item> Dates = new List<Item>();
            public List<Item> Properties = new List<Item>();
            public List<Item> Attributes = new List<Item>();
            public List<MultiRow> Prop = new List<MultiRow>();
            public List<Attachment> Atts = new List<Attachment>();
            public List<ImageItem> Thumbs = new List<ImageItem>();
            #region IListMultiRow Members

            /// <summary>
            /// A message keeps its property rows in Prop, so Prop is the list that SerializingRows
            /// exposes.
            /// </summary>
            public List<MultiRow> SerializingRows
            {
                get { return Prop; }
            }

            #endregion
        }

		[Serializable]
		public class File:IListMultiRow
		{
			public string Name;
			public Item Type;
			public Item Size;
			public Item AllocatedSize;
			public Item MD5;
			public Item SHA1;
			public string Icon;
			public string ExportedFile;

			public Item CreationTime;
			public Item LastAccessTime;
			public Item LastModificationTime;
			public Item Path;
			public Item URL;
			public bool InArchive;

			public string Image;
			public List<MultiRow> Prop = new List<MultiRow>();
			#region IListMultiRow Members

			public List<MultiRow> SerializingRows
			{
				get { return Prop; }
			}

			#endregion
		}

		[Serializable]
		public class FsFolder : Folder, IListMultiRow
		{
			public List<MultiRow> Prop = new List<MultiRow>();
			public List<File> Items = new List<File>();
			#region IListMultiRow Members

			public List<MultiRow> SerializingRows
			{
				get { return Prop; }
			}

			#endregion
		}

		[Serializable]
		public class Type
		{
			public string Name;
			public string Icon;
			public int Indent;
			public List<File> Items = new List<File>();
		}

		[Serializable]
		public class ChatHistoryItem : IListMultiRow
		{
			public Item Sender;
			public Item To;
			public Item Time;
			public Item Received;
			public Item Text;
			/// <summary>
			/// Prop has no initializer, so SerializingRows returns null until a caller assigns it;
			/// the same holds for the lists of ChatFolder and RegistryFolder.
			/// </summary>
			public List<MultiRow> Prop;
			#region IListMultiRow Members

			public List<MultiRow> SerializingRows
			{
				get { return Prop; }
			}

			#endregion
		}

		[Serializable]
		public class ChatFolder : Folder, IListMultiRow
		{
			public List<MultiRow> Properties;
			public List<ChatHistoryItem> Items;
			public List<ImageItem> HelloThumbs;
			#region IListMultiRow Members

            public List<MultiRow> SerializingRows
			{
				get { return Properties; }
			}

			#endregion
		}

		[Serializable]
		public class OleFolder : Folder
		{
            public List<Item> Properties = new List<Item>();
		}

		[Serializable]
		public class OleStorage : Table
		{
            public List<OleFolder> Folders = new List<OleFolder>();
		}

		[Serializable]
		public class IERecord : IListMultiRow
		{
			/// <summary>
			/// The parameterless constructor leaves Icon null; the other constructor sets only
			/// Icon.
			/// </summary>
			public IERecord()
			{ }

			public IERecord(string ic)
			{
				Icon = ic;
			}
			public string Icon;
			public string Image;
			public List<MultiRow> Properties = new List<MultiRow>();
			#region IListMultiRow Members

            public List<MultiRow> SerializingRows
			{
				get { return Properties; }
			}

			#endregion
		}

		[Serializable]
		public class IEStorage : Table
		{
			public IEStorage()
			{ }

			/// <summary>
			/// Source, Name and Description are inherited from Table.
			/// </summary>
			public IEStorage(string source, string name, string descr)
			{
				Source = source;
				Name = name;
				Description = descr;
			}

            public List<IERecord> Records = new List<IERecord>();
		}

		[Serializable]
		public class RegistryRecord
		{
			public string Icon;
			public Item Name;
			public Item Type;
			public Item Data;
			public Item MD5;
			public Item SHA1;
		}

		[Serializable]
		public class RegistryFolder : Folder, IListMultiRow
		{
			public List<MultiRow> Properties;
			public List<RegistryRecord> Items;
			#region IListMultiRow Members

            public List<MultiRow> SerializingRows
			{
				get { return Properties; }
			}

			#endregion
		}

		[Serializable]
		public class RegistryStorage : Table
		{
			public RegistryStorage()
			{ }

			public RegistryStorage(string source, string name, string descr)
			{
				Source = source;
				Name = name;
				Description = descr;
			}
            public List<RegistryFolder> Folders = new List<RegistryFolder>();
		}

		/// <summary>
		/// A named column with a width; the one-argument constructor uses a width of 100.
		/// </summary>
		[Serializable]
		[XmlType("TableColumn")]
		public class TableColumn
		{
            public int Width;
            public string Name;

            public TableColumn(string name)
                : this(name, 100)
            {
            }

            public TableColumn(string name, int width)
			{
                Name = name;
                Width = width;
			}

            //needed for serializing	
            public TableColumn()
            { }
		}

		[Serializable]
		[XmlType("EmailReportOptions")]
        public class Options
        {
            /// <summary>
            /// Always recomputed as the sum of the column widths: columns of 100 and 250 give 350,
            /// and no columns give 0. The setter discards its value; it gives the property the
            /// setter that XmlSerializer needs to write public properties.
            /// </summary>
            public int TableWidth
            {
                get
                {
                    int width = 0;
                    foreach (TableColumn tc in Columns)
                    {
                        width += tc.Width;
                    }

                    return width;
                }
                set
                {
                }
            }

            public List<TableColumn> Columns = new List<TableColumn>();
        }
	}
}
