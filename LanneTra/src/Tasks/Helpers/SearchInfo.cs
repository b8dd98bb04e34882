/*
 * Holds the parameters of one search and serializes them into a binary buffer. The constructor
 * takes defaults from MainModel.Config and from resource headers. Setting SearchType or SearchMode
 * also refreshes the localized labels used in reports. Parameter objects specific to a plugin live
 * in the SearchParams list, and the lazy getters find the matching entry, or add one, under a
 * lock. CreateBuffer writes the locations, the common options and then each parameter object in
 * list order, and ToString builds a readable summary of the same data.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UtilsLib.Utills;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using LanneTra.Model;
using LanneTra.Nodes.Smart_Analyser;
using static LanneTra.Model.Model;

namespace LanneTra.Tasks.Helpers
{
	[Serializable()]
	public class SearchInfo
	{		
		/// <summary>
		/// The raw pattern bytes. A null value is written as zero length and is shown as empty in
		/// ToString.
		/// </summary>
		public byte[] SearchData = null;
		public bool WholeWord = false;
		public bool MatchCase = false;
		public string CodePage = string.Empty;
		public string Locale = string.Empty;
		public bool DirectFlush = false;
		/// <summary>
		/// These three limits stay zero only until the constructor copies the configured values
		/// into them.
		/// </summary>
		public int maxPlaceCount = 0;
		public int maxHitCount = 0;
		public int sendInterval = 0;
		public ActiveSearchArea SearchArea = new ActiveSearchArea();
		public string FileMask = "*.*";
		public bool SearchRecursive = true;
		/// <summary>
		/// Only this native type decides the buffer layout and the hex-or-text branch of ToString.
		/// The SearchType setter never changes it, so it has to be set separately.
		/// </summary>
		private SearchTypesNativeEnum searchTypeNative;
		[XmlIgnore]
		private SearchTypesEnum searchType;
		[XmlIgnore]
		private SearchModesEnum searchMode;
		/// <summary>
		/// Localized labels for reports. The SearchType and SearchMode setters keep them current,
		/// and enum values with no case leave the previous label in place.
		/// </summary>
		public string searchTypeForReport = null;
		public string searchModeForReport = null;
		/// <summary>
		/// Every item must implement ISearchParams, because CreateBuffer, ToString and the lazy
		/// getters cast each element to it. The attributes list the three concrete types that XML
		/// serialization accepts.
		/// </summary>
		[XmlArray]
		[XmlArrayItem(typeof(NEMXSearchParams))]
		[XmlArrayItem(typeof(ChatSearchParams))]
		[XmlArrayItem(typeof(SearchAreaParams))]
		public ArrayList SearchParams = new ArrayList();

		#region Private fileds
		/// <summary>
		/// Caches for the lazy getters. They start null, including after deserialization, and the
		/// first get finds the matching list entry.
		/// </summary>
		private NEMXSearchParams nemxSearchParams = null;
		private ChatSearchParams chatSearchParams = null;
		private SearchAreaParams searchAreaParams = null;
		/// <summary>
		/// The lock is shared by all three lazy getters, so their scans and additions to
		/// SearchParams do not interleave.
		/// </summary>
		object sync = new object();
		#endregion

		#region Constructor
		public SearchInfo()
		{
			SearchRecursive = true;
			WholeWord = false;
			MatchCase = false;
			// These go through the property setters, which also set the report labels.
			SearchType = SearchTypesEnum.TextSearch;
			SearchMode = SearchModesEnum.BooleanSearch;
			searchTypeNative = SearchTypesNativeEnum.BooleanSearch;
			CodePage = string.Empty;
			Locale = string.Empty;
			maxPlaceCount = MainModel.Config.SearchPlacesMaxCounter;
			maxHitCount = MainModel.Config.SearchHitsMaxCounter;
			sendInterval = MainModel.Config.SendInterval;
			FileMask = "*.*";
			searchTypeForReport = MainModel.ResourceManager.GetHeader("SearchResultReport.SearchType.TextSearch");
			searchModeForReport = MainModel.ResourceManager.GetHeader("SearchResultReport.SearchMode.BooleanSearch");
		}
		#endregion		

		#region Properties
		public SearchTypesEnum SearchType
		{
			get { return searchType; }
			set 
			{
				searchType = value;
				// Switching on the stored value keeps the report label in step with each
				// assignment.
				switch (searchType)
				{
					case SearchTypesEnum.TextSearch:
						searchTypeForReport = MainModel.ResourceManager.GetHeader("SearchResultReport.SearchType.TextSearch");
						break;
					case SearchTypesEnum.HexSearch:
						searchTypeForReport = MainModel.ResourceManager.GetHeader("SearchResultReport.SearchType.HexSearch");
						break;
				}
			}
		}

		public SearchModesEnum SearchMode
		{
			get { return searchMode; }
			set 
			{
				searchMode = value;
				switch (searchMode)
				{
					case SearchModesEnum.BooleanSearch:
						searchModeForReport = MainModel.ResourceManager.GetHeader("SearchResultReport.SearchMode.BooleanSearch");
						break;
					case SearchModesEnum.RegexSearch:
						searchModeForReport = MainModel.ResourceManager.GetHeader("SearchResultReport.SearchMode.RegexSearch");
						break;
					case SearchModesEnum.SimpleSearch:
						searchModeForReport = MainModel.ResourceManager.GetHeader("SearchResultReport.SearchMode.SimpleSearch");
						break;
				}
			}
		}

		public SearchTypesNativeEnum SearchTypeNative
		{
			get { return searchTypeNative; }
			set { searchTypeNative = value; }
		}

		/// <summary>
		/// Get plugin's search area params.
		/// </summary>
		[XmlIgnore]
		public SearchAreaParams SearchAreaParams
		{
			// Reading this can grow SearchParams: when no SearchAreaParams entry exists, a default
			// one is appended, and CreateBuffer then writes it. NEMXParams and ChatParams follow
			// the same find-or-add pattern.
			get
			{
				lock (sync)
				{
					if (searchAreaParams == null)
					{
						foreach (ISearchParams item in SearchParams)
						{
							searchAreaParams = item as SearchAreaParams;
							if (searchAreaParams != null) break;
						}
						
						if (searchAreaParams == null)
						{
							searchAreaParams = new SearchAreaParams();
							SearchParams.Add(searchAreaParams);
						}
					}

					return searchAreaParams;
				}
			}
		}

		/// <summary>
		/// Get NEMX search parameters
		/// </summary>
		[XmlIgnore]
		public NEMXSearchParams NEMXParams
		{
			get 
			{
				lock (sync)
				{
					if (nemxSearchParams == null)
					{
						foreach (ISearchParams item in SearchParams)
						{
							nemxSearchParams = item as NEMXSearchParams;
							if (nemxSearchParams != null) break;
						}
						
						if (nemxSearchParams == null)
						{
							nemxSearchParams = new NEMXSearchParams();
							SearchParams.Add(nemxSearchParams);
						}
					}

					return nemxSearchParams; 
				}
			}
		}

		/// <summary>
		/// Get Skype search parameters
		/// </summary>
		[XmlIgnore]
		public ChatSearchParams ChatParams
		{
			get 
			{
				lock (sync)
				{
					if (chatSearchParams == null)
					{
						foreach (ISearchParams item in SearchParams)
						{
							chatSearchParams = item as ChatSearchParams;
							if (chatSearchParams != null) break;
						}
						
						if (chatSearchParams == null)
						{
							chatSearchParams = new ChatSearchParams();
							SearchParams.Add(chatSearchParams);
						}
					}

					return chatSearchParams; 
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Create plugin buffer to /return to/ client.
		/// </summary>
		/// <param name="nodes"></param>
        /// <returns></returns>
		public byte[] CreateBuffer(List<StorageNode> nodes)
		{
            // Collects each node's URL and Path in the same order, so the two lists line up for
            // the overload below.
            List<string> URLs = new List<string>();
            List<string> paths = new List<string>();
            foreach (INode node in nodes)
            {
                URLs.Add(node.URL);
                paths.Add(node.Path);
            }
            return CreateBuffer(URLs, paths);
        }

        public byte[] CreateBuffer(List<string> URLs, List<string> paths)
        {
            // Entry i of each list describes the same node, so the counts have to match.
            if (URLs.Count != paths.Count)
                throw new ArgumentException("URLs and paths counts must be equal");

            byte[] Buffer;
            using (MemoryStream MemStream = new MemoryStream())
            {
                // With Unicode encoding, strings written by this writer are UTF-16. Integer fields
                // go out little-endian in the order below, which a reader has to follow exactly.
                using (BinaryWriter Writer = new BinaryWriter(MemStream, Encoding.Unicode))
                {
                    Writer.Write(URLs.Count);
                    for(int i = 0; i < URLs.Count; i++)
                    {
                        string URL = URLs[i];
                        string path = paths[i];
                        // Writes everything before the last '/', so "a/b/c" gives "a/b"; a string
                        // with no '/' is written whole. Paths are trimmed the same way.
                        int idx = URL.LastIndexOf('/');
                        if (idx != -1)
                            ParseHelper.WriteWString(Writer, URL.Substring(0, idx));
                        else
                            ParseHelper.WriteWString(Writer, URL);

                        idx = path.LastIndexOf('/');
                        if (idx != -1)
                            ParseHelper.WriteWString(Writer, path.Substring(0, idx));
                        else
                            ParseHelper.WriteWString(Writer, path);
                    }

                    Writer.Write((bool)SearchRecursive);

                    // The search data is length-prefixed, and null is written as length 0 with no
                    // bytes after it.
                    if (SearchData != null)
                    {
                        Writer.Write(SearchData.Length);
                        Writer.Write(SearchData);
                    }
                    else
                        Writer.Write((int)0);

                    Writer.Write((int)searchTypeNative);
                    // Hex searches leave out the five text options, so their buffer is shorter at
                    // this point.
                    if (searchTypeNative != SearchTypesNativeEnum.HexSearch)
                    {
                        Writer.Write((bool)WholeWord);
                        Writer.Write((bool)MatchCase);
                        string tmpS = CodePage;
                        // Only the part before the first space is sent; for example, "1251 text"
                        // becomes "1251". Locale is trimmed the same way.
                        int idx = tmpS.IndexOf(' ');
                        if (idx != -1)
                            tmpS = tmpS.Substring(0, idx);
                        ParseHelper.WriteString(Writer, tmpS);
                        tmpS = Locale;
                        idx = tmpS.IndexOf(' ');
                        if (idx != -1)
                            tmpS = tmpS.Substring(0, idx);
                        ParseHelper.WriteString(Writer, tmpS);
                    }
                    Writer.Write((bool)DirectFlush);
                    Writer.Write((int)maxPlaceCount);
                    Writer.Write((int)maxHitCount);
                    Writer.Write((int)sendInterval);
                    // An empty mask or "*.*" is sent as length 0. Any other mask is sent as UTF-16
                    // bytes with a byte-count prefix; for example, "*.txt" gives length 10.
                    if (FileMask != "" && FileMask != "*.*")
                    {
                        byte[] tmp = Encoding.Unicode.GetBytes(FileMask);
                        Writer.Write((int)tmp.Length);
                        Writer.Write((byte[])tmp);
                    }
                    else Writer.Write((int)0);

                    // The count comes first, then each item's Id and its own payload, in list
                    // order.
                    Writer.Write((int)SearchParams.Count);
                    foreach (ISearchParams item in SearchParams)
                    {						
                        Writer.Write(item.Id);
                        item.WriteToBuffer(this, Writer);
                    }

                    // The trailer is the total buffer length including this long: data ending at
                    // position 100 gets 108 written here. Copying Position bytes drops the unused
                    // tail of GetBuffer's array.
                    Writer.Write((long)(MemStream.Position + sizeof(long)));
                    Buffer = new byte[MemStream.Position];
                    Array.Copy(MemStream.GetBuffer(), Buffer, Buffer.Length);
                }
            }
            return Buffer;
        }

        public override string ToString()
		{
			// The output holds the common line, then either the pattern bytes in hex or the
			// decoded text with its options, then the file mask and each parameter block that is
			// not empty.
			StringBuilder result = new StringBuilder();
            result.Append(string.Format(MainModel.ResourceManager.GetMessage("SearchTask.Parameters.Common"),
                SearchRecursive, searchTypeNative == SearchTypesNativeEnum.HexSearch));

			if (searchTypeNative == SearchTypesNativeEnum.HexSearch)
			{
				// A null SearchData is treated as empty, as in CreateBuffer.
				foreach (byte b in SearchData ?? new byte[0])
				{
					// Each byte becomes two uppercase hex digits and a space; for example, 10 and
					// 255 give "0A FF ".
					result.Append(b.ToString("X2"));
					result.Append(" ");
				}
			}
			else
			{
				// Text search data is decoded as UTF-16, the same encoding the buffer's strings
				// use.
				result.Append(Encoding.Unicode.GetString(SearchData ?? new byte[0]));
                result.Append(string.Format(MainModel.ResourceManager.GetMessage("SearchTask.Parameters.Text"),
                    WholeWord, MatchCase, CodePage, Locale));
			}
			if (FileMask != "")
			{
				result.Append("\r\n\t");
                result.Append(MainModel.ResourceManager.GetMessage("SearchTask.Parameters.FileMask"));
                result.Append(FileMask);
			}

			foreach (ISearchParams searchParams in SearchParams)
			{
				string str = searchParams.ToString(this);
				if (str.Length > 0)
				{
					result.Append("\r\n\t");
					// Each parameter block starts on a new indented line, and the block's own tabs
					// get four more spaces so nested lines sit deeper.
					result.Append(str.Replace("\t", "\t    "));
				}
			}

			return result.ToString();
		}
		#endregion		
	}
}
