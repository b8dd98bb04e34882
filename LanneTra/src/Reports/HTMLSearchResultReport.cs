/*
 * Builds an HTML report of search results from a search processor. The caller first sets the
 * processor, context sizes, export options and investigator info through write-only properties,
 * then calls GenerateReport. GenerateReport fills a ReportKeeper with a filtered copy of the
 * search settings, the searched data in readable form, and the evidence sources that the searched
 * paths touch. It then pulls every result through SearchResultCallback, where FlushSearchData
 * labels each place, cuts context text around each hit, and optionally exports the matching file,
 * message or chat. The keeper is saved in a finally block, even when gathering fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using LanneTra.Tasks.Helpers;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Model;
using LanneTra.Nodes;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Storage.FAT;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.NTFS;
using System.IO;
using LanneTra.Nodes.Storage.Registry;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Storage.Chat;
using LanneTra.NodesLogic;
using LanneTra.Utils;
using UtilsLib.Generic;

namespace LanneTra.Reports
{
    public class HTMLSearchResultReport : ReportBase
    {
        /// <summary>
        /// This control character can begin stream names. The Delete helpers strip it from a name's
        /// first character and from the character after "Root" in a path.
        /// </summary>
        private const int enquirySymbolASCIICode = 5;

        /// <summary>
        /// Number of characters of context kept before each hit; with 0, only the found text and
        /// the context after it are shown.
        /// </summary>
        protected int contextBefore = 0;

        protected int contextAfter = 0;

        protected bool exportFiles = false;

        protected ExportType exportType;

        protected bool includeInfo = false;

        /// <summary>
        /// Filled both by GenerateReport and by the per-result callback, then handed to SaveReport
        /// once at the end.
        /// </summary>
        protected SearchReportClasses.ReportKeeper reportKeeper = new SearchReportClasses.ReportKeeper();

        protected ISearchProcessor searchProcessor = null;

        private static string stylesheetName = "html_search_report.xslt";
        private static string ext = ".html";
        /// <summary>
        /// These headers are read from the main model's resource manager when the class is first
        /// used, so the model must already exist by then.
        /// </summary>
        private static string strRawHtml = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results.RawHtml");
        private static string strHeader = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results.Header");
        private static string strText = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results.Text");
        private static string strTo = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results.rec_to");
        private static string strCc = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results.rec_cc");
        private static string strBcc = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results.rec_bcc");
        private static string defaultType = "Data";
        /// <summary>
        /// Only search parameters whose runtime type appears in this list are copied into the
        /// report.
        /// </summary>
        private List<Type> usedSearchParamsTypes = new List<Type>();
        #region Specified methods

        public HTMLSearchResultReport()
            : base(ReportTypes.HTML_SearchResult)
        {
            // Besides the report type, the constructor sets the inherited extension and XSLT
            // stylesheet fields that the saved report uses.
            reportSettings.ReportType = ReportTypes.HTML_SearchResult;
            fileExt = ext;
            xsltStyleSheet = stylesheetName;
        }

        #endregion Specified methods

        #region Internal Helpers
        private string GetStorageStreamResultName(SearchResultData.SubUrlData suburl)
        {
            // The +5 skips the four letters of "Root" and one separator after them. For example,
            // in ".../Root/doc?enc=x" the name runs from just after "Root/" up to the last '?',
            // giving "doc"; without a '?' it runs to the end.
            int pos = suburl.SubUrl.LastIndexOf("Root")+5;
            int posEndOfUrl = suburl.SubUrl.LastIndexOf("?");
            int posEndOfString = suburl.SubUrl.Length;
            if (posEndOfUrl == -1)
            {
                posEndOfUrl = posEndOfString;
            }
            string name = suburl.SubUrl.Substring(pos, posEndOfUrl - pos);

            return DeleteEnquirySymbolFromName(name);
        }
        /// <summary>
        /// Stream results are named from their URL, registry results by the full result path, and
        /// everything else by the storage name.
        /// </summary>
        private string GetSearchResultName(SearchResultData resultData, SearchResultData.SubUrlData suburl)
        {
            switch (suburl.StorageType)
            {
                case "Storage/Stream":
                return GetStorageStreamResultName(suburl);
                case "Registry/Key":
                case "Registry/Value":
                case "Registry/Value/Binary":
                return resultData.Path;
            }
            return suburl.StorageName;
        }

        /// <summary>
        /// Opens the storage at the sub-URL, decodes the stream whose name matches into text, and
        /// adds one SingleHit per search position. Any exception is swallowed, so a place that
        /// cannot be read just yields fewer single hits. The objects opened along with the URL are
        /// cleared in the finally block.
        /// </summary>
        private void FillSingleHits(SearchReportClasses.Hit hit, SearchResultData.SubUrlData urlData)
        {
            List<IDisposable> objects = null;
            try
            {
                string text = String.Empty;
                using (StorageWrapper sw = URLNavigator.OpenStorageByURL(urlData.SubUrl, out objects))
                {
                    List<IStreamValue> streamList = sw.ReadStreams();
                    foreach (IStreamValue sv in streamList)
                    {
                        if (sv.Name == urlData.StreamName)
                        {
                            switch(sv.FormatId)
                            {
                                // UTF-16 and ICU streams already hold a string, so they are used
                                // directly.
                                case StreamFormatType.enNativeUTF16:
                                case StreamFormatType.enNativeIcuString:
                                    text = sv.Value as string;
                                    break;
                                case StreamFormatType.enNativeBinary:
                                    if (sv.Value is CsRandomStream)
                                    {
                                        // The encoding is chosen in this order: the URL's
                                        // "textEncoding" parameter, then its "enc" parameter, then
                                        // the search's code page.
                                        Dictionary<string,string> p = URLHelper.GetParameters(urlData.SubUrl);
                                        string encoding = string.Empty;
                                        if (p.ContainsKey("textEncoding"))
                                        {
                                            encoding = p["textEncoding"];
                                        }
                                        else if (p.ContainsKey("enc"))
                                        {
                                            encoding = p["enc"];
                                        }
                                        else
                                        {
                                            encoding = searchProcessor.SearchInfo.CodePage;
                                        }

                                        CsRandomStream crs = sv.Value as CsRandomStream;
                                        byte[] buff = new byte[crs.Length];
                                        crs.Read(buff, 0, buff.Length);
                                        Encoding enc = Encoding.GetEncoding(encoding);
                                        if (enc == null)
                                        {
                                            throw new ArgumentException("Bad encoding name : " + encoding);
                                        }
                                        text = enc.GetString(buff);
                                        char[] textChars = text.ToCharArray();
                                        // Each control character below 32 is replaced by '.' one
                                        // for one. The text length stays the same, so the hit
                                        // positions still index the right characters.
                                        for (int i = 0; i < textChars.Length; i++)
                                        {
                                            if (textChars[i] < 32)
                                            {
                                                textChars[i] = '.';
                                            }
                                        }
                                        text = new string(textChars);
                                    }
                                    break;
                                // Any other stream format returns before a single hit is added.
                                default:
                                    // all text files are present like text or raw streams.
                                    return;
                            }

                        }
                        sv.Dispose();
                    }
                }
                // If no stream matched, text stays empty, and the Substring calls below throw into
                // the swallowing catch.
                foreach (SearchResultData.SearchPosition pos in urlData.Positions)
                {
                    SearchReportClasses.SingleHit singleHit = new SearchReportClasses.SingleHit();

                    // Example: position 10 with contextBefore 4 gives a before-text from index 6
                    // of length 4. Position 2 clamps the start to 0 and gives length 2.
                    int textBeforeStart = (int)pos.Position - contextBefore;
                    if (textBeforeStart < 0)
                    {
                        textBeforeStart = 0;
                    }
                    int textBeforeLength = (int)pos.Position - textBeforeStart;
                    singleHit.TextBefore = text.Substring(textBeforeStart, textBeforeLength);

                    singleHit.FoundText = text.Substring((int)pos.Position, pos.Length);

                    // The after-text is whatever remains after the hit, capped at contextAfter.
                    // Example: text length 20, hit at 10 of length 3 leaves 7 characters; with
                    // contextAfter 5 the after-text is 5 characters from index 13. A hit ending at
                    // the text's end leaves TextAfter unset.
                    int textAfterLength = text.Length - ((int)pos.Position + pos.Length);
                    if (textAfterLength > contextAfter)
                    {
                        textAfterLength = contextAfter;
                    }
                    int textAfterStart = (int)pos.Position + pos.Length;
                    if (textAfterStart < text.Length)
                    {
                        singleHit.TextAfter = text.Substring(textAfterStart, textAfterLength);
                    }
                    hit.SingleHits.Add(singleHit);
                }
            }
            catch (Exception)
            { }
            finally
            {
                URLNavigator.ClearObjectsToDispose(objects);
            }
        }
        /// <summary>
        /// Produces one Result per search result, with one Hit per sub-URL titled "count Hit(s) -
        /// type: name". For example, sub-URLs with 3 and 1 positions give "4 Hit(s) in 2 Place(s) -
        /// path".
        /// </summary>
        private void FlushSearchData(SearchResultData data)
        {
            SearchReportClasses.Result result = new SearchReportClasses.Result();
            int hits = 0;
            int places = 0;
            foreach (SearchResultData.SubUrlData urlData in data.SubUrls)
            {
                string type = GetType(urlData);
                string name = GetSearchResultName(data, urlData);
                SearchReportClasses.Hit hit = new SearchReportClasses.Hit(string.Format("{0} Hit(s) - {1}: {2}",urlData.Positions.Count, type, name));
                FillSingleHits(hit, urlData);
                result.Hits.Add(hit);

                hits += urlData.Positions.Count;
            }
            places = data.SubUrls.Count;
            result.Text = string.Format("{0} Hit(s) in {1} Place(s) - {2}",hits,places,data.Path);
            {
                {
                    {
                        {
                            // When exporting, folders and registry keys or values get empty links.
                            // File-like items are exported by URL and linked under
                            // exported_<case>_files. Mail messages go to exported_<case>_messages,
                            // with the link taken from the full name that the export returns. Any
                            // type containing "chat/" goes through ExportChats.
                            if (exportFiles)
                            {
                                switch (data.Type)
                                {
                                    case "FAT/Folder":
                                    case "NTFS/Folder":
                                    case "EXT/Folder":
                                    case "NFS/Folder":
                                    case "Archive/Folder":
                                    case "Registry/Key":
                                    case "Registry/Value":
                                        result.LinkText = result.Link = "";
                                        break;
                                    case "FAT/File":
                                    case "NTFS/File":
                                    case "EXT/File":
                                    case "NFS/File":
                                    case "Archive/File":
                                    case "Storage/Stream":
                                    case "Registry/Value/Binary":
                                    {
                                        string name = ExportFileByUrl(data.Url, data.Path, data.Name, filePath + "exported_");
                                        result.LinkText = string.Format("exported_{0}_files\\{1}", caseName, data.Name);
                                        result.Link = string.Format("exported_{0}_files\\{1}", caseName, name);
                                    }
                                        break;
                                    case "NEMX/Message":
                                    case "NEMX/Message/Embedded":
                                    {
                                        string name = string.Format("{0}\\exported_{1}_messages\\", filePath, caseName);
                                        ObjectRef<string> fullName = new ObjectRef<string>("");
                                        string file = ExportMailStorage(CorrectUrl(data.Url), name, fullName, exportType);
                                        result.LinkText = string.Format("exported_{0}_messages\\{1}", caseName, file);
                                        result.Link = string.Format("exported_{0}_messages\\{1}", caseName, fullName.Value);
                                    }
                                        break;
                                    default:
                                        if (data.Type.Contains("chat/"))
                                        {
                                            result.LinkText = result.Link = ExportChats(data);
                                        }
                                        break;
                                }

                                // Without images, a non-empty link text is replaced by the Link
                                // with filePath put in front.
                                if (result.Link != null && result.LinkText != null && !withImages && result.LinkText.Length > 0)
                                {
                                    result.LinkText = result.Link.Insert(0, filePath);
                                }
                            }

                            // The result is added whether or not anything was exported.
                            reportKeeper.Results.Add(result);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the label shown for a sub-URL from its stream name and storage type. "text_file"
        /// defaults to "Data", except for NEMX headers and bodies. "name" and "e-mail_address" stay
        /// "Data" unless the storage type is a recipient kind or the chat history type. For
        /// example, "name" under "NEMX/Recipient/Cc" formats strCc with the header for
        /// "SearchControl.Results.name". Any other stream name maps straight to its
        /// "SearchControl.Results." resource.
        /// </summary>
        protected string GetType(SearchResultData.SubUrlData suburl)
        {
            string name;
            switch (suburl.StreamName)
            {
                case "text_file":
                name = defaultType;
                switch (suburl.StorageType)
                {
                    case "NEMX/Header":
                    name = strHeader;
                    break;
                    case "NEMX/Body/Unicode":
                    name = strText;
                    break;
                    case "NEMX/Body/HTML":
                    name = strRawHtml;
                    break;
                }
                return name;
                case "name":
                case "e-mail_address":
                    name = defaultType;
                    switch(suburl.StorageType)
                    {
                        case "NEMX/Recipient/To":
                        name = string.Format(strTo, LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results." + suburl.StreamName));
                        break;
                        case "NEMX/Recipient/Cc":
                        name = string.Format(strCc, LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results." + suburl.StreamName));
                        break;
                        case "NEMX/Recipient/Bcc":
                        name = string.Format(strBcc, LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results." + suburl.StreamName));
                        break;
                        case "chat/skype/history":
                        name = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results." + suburl.StreamName);
                        break;
                    }
                    return name;
                case "binary_file":
                    name = "";
                    if (suburl.StorageType == "NEMX/Attachment")
                    {
                        name = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results.attachment_binary");
                    }
                    else
                    {
                        name = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results." + suburl.StreamName);
                    }
                    return name;
            }
            return LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("SearchControl.Results." + suburl.StreamName);
        }
        /// <summary>
        /// Opens the chat at the result URL and builds its message node through the factory, using
        /// the plugin node returned in the URL parameters. It then writes the message text to
        /// exported_chats\NickName(TimeStamp).txt under FilePath. Errors are traced, and the
        /// returned relative path is built from whatever file name was reached.
        /// </summary>
        protected string ExportChats(SearchResultData data)
        {
            string fileName = string.Empty;
            List<IDisposable> objects = null;
            StorageWrapper sw = null;
            try
            {
                ObjectRef<URLNavigator.OpenByURLParam> urlParams = new ObjectRef<URLNavigator.OpenByURLParam>(null);
                sw = URLNavigator.OpenStorageByURL(data.Url, out objects, urlParams);
                if (sw != null)
                {
                    using (IChatMessageNode node = LanneTra.Model.Model.MainModel.StorageNodeFactory.CreateNode(sw.StorageType, (INode)urlParams.Value.PluginNode, sw) as IChatMessageNode)
                    {
                        // From here the node's using block governs cleanup; nulling sw keeps the
                        // finally block from disposing the wrapper as well.
                        sw = null;
                        string file = string.Format("{0}\\exported_chats\\", FilePath);
                        if (!Directory.Exists(file))
                        {
                            Directory.CreateDirectory(file);
                        }
                        fileName = dorlafen.Framework.File.NameChecker.FixWinName(node.TimeStamp.ToString());
                        fileName = string.Format("{0}({1}).txt", dorlafen.Framework.File.NameChecker.FixWinName(node.NickName), fileName);

                        // The resolved target must sit directly in the export folder. Otherwise an
                        // ArgumentException is thrown, which the catch below traces, and no file
                        // is written.
                        string folderFull = Path.GetFullPath(file);
                        string targetFull = Path.GetFullPath(file + fileName);
                        if (!targetFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase)
                            || !string.Equals(Path.GetDirectoryName(targetFull).TrimEnd(Path.DirectorySeparatorChar), folderFull.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                        {
                            throw new ArgumentException("Invalid chat export file name : " + fileName);
                        }

                        using (StreamWriter sr = File.CreateText(targetFull))
                        {
                            sr.Write(node.MessageText);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
            finally
            {
                // sw is still set here only when the node was never created, for example when the
                // factory threw.
                if (sw != null)
                {
                    sw.Dispose();
                    sw = null;
                }
                URLNavigator.ClearObjectsToDispose(objects);
                objects = null;
            }
            return "exported_chats\\" + fileName;
        }
        private void DeleteEnquirySymbolsFromOleResult(SearchResultData data)
        {
            data.Name = DeleteEnquirySymbolFromName(data.Name);
            data.Path = DeleteEnquirySymbolFromPath(data.Path);
        }

        /// <summary>
        /// Only one leading symbol is removed, and an empty name is returned as is.
        /// </summary>
        private string DeleteEnquirySymbolFromName(string name)
        {
            if (name.Length > 0 && name[0] == enquirySymbolASCIICode)
            {
               name = name.Remove(0,1);
            }
            return name;
        }

        private string DeleteEnquirySymbolFromPath(string path)
        {
            // As in GetStorageStreamResultName, pos + 5 points past "Root" and one separator. The
            // length check keeps a path that ends there from being indexed out of range.
            int pos = path.LastIndexOf("Root");
            if (pos != -1)
            {
                pos += 5;
                if (path.Length > pos)
                {
                    if (path[pos] == enquirySymbolASCIICode)
                    {
                        path = path.Remove(pos, 1);
                    }
                }
            }
            return path;
        }
       

        /// <summary>
        /// Runs once per result fed by GetResults. Stream results are cleaned of the symbol in
        /// their name and path before being flushed into the keeper.
        /// </summary>
        private void SearchResultCallback(object ob)
        {
            TaskData task = (TaskData)ob;
            SearchResultData data = SearchResultData.Deserialize(task.Data);
            if (data.Type == "Storage/Stream")
            {
                DeleteEnquirySymbolsFromOleResult(data);
            }
            FlushSearchData(data);
        }

        #endregion Internal Helpers

        public override void GenerateReport()
        {
            try
            {
                // prepare data
                caseName = investigatorInfo.CaseName;

                // The processor's settings are deep-copied so that clearing the parameter list
                // does not touch the processor. The list is then refilled with the processor's own
                // parameter objects of the used types, and MakeStrDates is called on each of them.
                SearchInfo clone = UtilsLib.Utills.DeepCopyUtil<SearchInfo>.DeepCopy(searchProcessor.SearchInfo);
                clone.SearchParams.Clear();
                foreach(ISearchParams i in searchProcessor.SearchInfo.SearchParams)
                {
                    if (usedSearchParamsTypes.Contains(i.GetType()) == true)
                    {
                        clone.SearchParams.Add(i);
                        i.MakeStrDates();
                    }
                }
                reportKeeper.SearchInfo = clone;
                // Text searches store their bytes as UTF-16 and are decoded that way. Hex searches
                // are shown as upper-case byte pairs each followed by a space, for example bytes
                // 0x0A, 0xFF give "0A FF ".
                if (searchProcessor.SearchInfo.SearchTypeNative != SearchTypesNativeEnum.HexSearch)
                {
                    reportKeeper.DataToSearch = Encoding.Unicode.GetString(searchProcessor.SearchInfo.SearchData);
                }
                else
                {
                    string dataToSearch = "";
                    foreach (byte i in searchProcessor.SearchInfo.SearchData)
                    {
                        dataToSearch += i.ToString("X2");
                        dataToSearch += " ";
                    }
                    reportKeeper.DataToSearch = dataToSearch;
                }
                GetImageFromResource("p2cman.jpg,gradient.jpg,document,blank");
                // Each mount point becomes a source only if some searched path touches it. Paths
                // inside the mount point are listed. A searched path that contains the whole mount
                // point adds "whole evidence" and ends the scan, keeping any paths added before
                // it. For example, for mount point "/a", "/a/b" is listed and "/" gives "whole
                // evidence".
                foreach (MountPointNode mpn in LanneTra.Model.Model.MainModel.ActiveCase.CaseNode.Nodes)
                {
                    SearchReportClasses.Source s = new SearchReportClasses.Source();
                    s.Source = mpn.Source;
                    s.Name = mpn.Name;
                    foreach (string path in searchProcessor.PathsToSearchIn)
                    {
                        if (path.StartsWith(mpn.Path))
                        {
                            s.Paths.Add(path);
                        }
                        else
                        {
                            if(mpn.Path.StartsWith(path))
                            {
                                s.Paths.Add("whole evidence");
                                break;
                            }
                        }
                    }
                    if (s.Paths.Count == 0)
                    {
                        continue;
                    }
                    // The description comes from the first child storage node. NEMX database and
                    // mailbox nodes use their plugin id when one is set, and everything else uses
                    // the storage type.
                    StorageNode sn = (StorageNode)mpn.Nodes[0];
                    if (sn is NEMX_DatabaseNode || sn is NEMX_MailboxNode)
                    {
                        if (sn.PluginId != null)
                        {
                            s.Description = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("Reports.EvidenceTypes."+ sn.PluginId);
                        }
                        else
                        {
                            s.Description = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("Reports.EvidenceTypes."+ sn.StorageType);
                        }
                    }
                    else
                    {
                        s.Description = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("Reports.EvidenceTypes."+ sn.StorageType);
                    }
                    reportKeeper.Sources.Add(s);
                }

                // The range 0 to Int32.MaxValue asks for every result, each delivered to
                // SearchResultCallback.
                searchProcessor.GetResults(0, Int32.MaxValue, SearchResultCallback);
            }
            finally
            {
                // Runs even when gathering throws, so a partial report is still stamped and saved.
                // Investigator info is included only when includeInfo is set.
                reportKeeper.DateTime = DateTime.Now.ToString();
                reportKeeper.OutPath = filePath;
                if (includeInfo)
                {
                    reportKeeper.InvestigatorInfo = investigatorInfo;
                }
                reportKeeper.Case = LanneTra.Model.Model.MainModel.ActiveCase.Path;
                reportKeeper.p2cVersion = p2cVersion;
                
                SaveReport(reportKeeper);
            }
        }

        #region HTMLSearchResultExporter Members

        /// <summary>
        /// These setters only store values, so they must be called before GenerateReport to take
        /// effect.
        /// </summary>
        public int ContextBefore
        {
            set { contextBefore = value; }
        }

        public int ContextAfter
        {
            set { contextAfter = value; }
        }

        public bool ExportFiles
        {
            set { exportFiles = value; }
        }

        public bool IncludeInfo
        {
            set { includeInfo = value; }
        }

        public ExportType ExportType
        {
            set { exportType = value; }
        }

        public CaseInfo InvestigatorInfo
        {
            set
            {
                investigatorInfo = value;
            }
        }

        public ISearchProcessor SearchProcessor
        {
            set
            {
                searchProcessor = value;
            }
        }

        public List<Type> UsedSearchParamsTypes
        {
            set
            {
                // The list is copied, so later changes to the caller's list do not affect which
                // parameters the report keeps.
                usedSearchParamsTypes = new List<Type>(value);
            }
            get
            {
                return usedSearchParamsTypes;
            }
        }

        #endregion HTMLSearchResultExporter Members
    }
}
