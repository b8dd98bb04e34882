/*
 * Holds the program's settings in memory. The constructor sets every default and then calls Load,
 * so values found in the settings file override them, and anything absent from the file keeps its
 * default. Save and Load agree on what is kept through two shared lists. StoredProperties picks,
 * by reflection, every writable public property whose type converter goes to and from a string,
 * and SerializedSettings names the option objects kept as base64 binary. Recent cases, code pages
 * and locales are written as their own elements. Windows learn of colour and font changes only
 * when a caller raises OnColorOptionsChanged or OnFontSizeOptionsChanged after changing the
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using LanneTra.Model;
using CommanderControlLib.Views;
using static LanneTra.Utils.TimeZones;

namespace CommanderControlLib
{
    /// <summary>
    /// The program's settings, starting from their defaults and then from those saved by the last Save. Colour and font changes reach the
    /// windows through the events raised by OnColorOptionsChanged and OnFontSizeOptionsChanged.
    /// </summary>
    public class ConfigImpl : IConfig
    {
        /// <summary>
        /// Starts at Small; FontFactor divides this enum's numeric value by 100.
        /// </summary>
        private FontSizeType fontSize = FontSizeType.Small;
        private LogOptionsImpl logOptions = new LogOptionsImpl(null);
        private NEMXSettings nemxSettings = new NEMXSettings();
        private Dictionary<string, GridView.GridSortingRules> recentGridSettings = new Dictionary<string, GridView.GridSortingRules>();
        private List<string> selectedCodePages = new List<string>();
        private List<string> selectedLocales = new List<string>();
        /// <summary>
        /// Null until SearchParameters is first read.
        /// </summary>
        private LanneTra.Tasks.Helpers.SearchInfo searchParameters;
        /// <summary>
        /// Newest first; AddRecentCase keeps it to at most RecentCasesCount entries.
        /// </summary>
        private List<string> recentCases = new List<string>();

        /// <summary>
        /// Raised only through OnColorOptionsChanged; setting a colour property raises nothing by
        /// itself.
        /// </summary>
        public event ColorOptionsChangedDelegate ColorOptionsChanged;
        public event FontSizeOptionsChangedDelegate FontSizeOptionsChanged;

        public ConfigImpl()
        {
            DefaultItemColor = SystemColors.WindowText;
            DefaultBackgroundColor = SystemColors.Window;
            DefaultFont = new Font("Microsoft Sans Serif", 8.25f);
            IndexedItemColor = Color.DarkBlue;
            HashedItemColor = Color.DarkGreen;
            DeletedItemColor = Color.Red;
            EmbeddedEvidenceItemColor = Color.DarkMagenta;
            MissingItemColor = Color.Gray;
            CompressedItemColor = Color.Blue;
            AddedAfterIndexingItemColor = Color.DarkOrange;
            InvalidExtensionItemColor = Color.Brown;
            TextViewerTextColor = SystemColors.WindowText;
            HexViewerTextColor = SystemColors.WindowText;
            EMailDataViewerTextColor = SystemColors.WindowText;
            RtfDataViewerTextColor = SystemColors.WindowText;
            NotAvailableItemColor = Color.Gray;
            NotExistItemColor = Color.DarkGray;
            LocalPriorityPoolSize = 1;
            LocalWorkPoolSize = 2;
            DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
            TimeConvertion = TimeConvertionType.Local;
            SearchHitsMaxCounter = 1000;
            SearchPlacesMaxCounter = 1000;
            SearchMaxHitResults = 100000;
            SendInterval = 1000;
            DefaultNistDatabase = new HashDatabaseInfo("", "");
            DefaultWetstoneDatabase = new HashDatabaseInfo("", "");
            TempFolder = System.IO.Path.GetTempPath();
            EnableTaskQueue = true;
            EnableTypesTreeUpdate = true;
            // AcquiringFolder is set first because the lines after it copy it as the default for
            // the evidence, e-mail export and cases folders.
            AcquiringFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            LastEvidenceFolder = AcquiringFolder;
            EMAIL_ExportFolderLocation = AcquiringFolder;
            IndexReportItemsOnPage = 100;
            CasesFolder = AcquiringFolder;
            ShowWelcomePage = true;
            RunningTasksMaxCount = 2;
            // Default code pages and locale; a saved list read by Load replaces these entirely.
            selectedCodePages.Add("ASCII");
            selectedCodePages.Add("UTF-8");
            selectedCodePages.Add("UTF-16");
            SearchFieldMaxLength = 4096;
            selectedLocales.Add("en(English)");
            DefaultIndexingOptions = new LanneTra.Tasks.Storage.IndexTask.IndexingOptions();
            // Load runs last, after every default, so a saved value wins and a setting missing
            // from the file keeps the default above. A file that XElement cannot parse throws out
            // of this constructor.
            Load();
        }

        #region Colours and fonts
        public Color DefaultItemColor { get; set; }
        public Font DefaultFont { get; set; }
        public Color DefaultBackgroundColor { get; set; }
        public Color IndexedItemColor { get; set; }
        public Color HashedItemColor { get; set; }
        public Color DeletedItemColor { get; set; }
        public Color EmbeddedEvidenceItemColor { get; set; }
        public Color MissingItemColor { get; set; }
        public Color CompressedItemColor { get; set; }
        public Color AddedAfterIndexingItemColor { get; set; }
        public Color InvalidExtensionItemColor { get; set; }
        public Color TextViewerTextColor { get; set; }
        public Color HexViewerTextColor { get; set; }
        public Color EMailDataViewerTextColor { get; set; }
        public Color RtfDataViewerTextColor { get; set; }
        public Color NotAvailableItemColor { get; set; }
        public Color NotExistItemColor { get; set; }

        public FontSizeType FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }

        /// <summary>
        /// FontSize as a factor: 125 gives 1.25.
        /// </summary>
        public float FontFactor
        {
            get { return (int)fontSize / 100.0f; }
        }

        /// <summary>
        /// The null check skips the call when no window has subscribed, since invoking a null
        /// delegate throws.
        /// </summary>
        public void OnColorOptionsChanged()
        {
            if (ColorOptionsChanged != null)
                ColorOptionsChanged();
        }

        public void OnFontSizeOptionsChanged()
        {
            if (FontSizeOptionsChanged != null)
                FontSizeOptionsChanged();
        }
        #endregion

        #region Model
        public int LocalPriorityPoolSize { get; set; }
        public int LocalWorkPoolSize { get; set; }
        public string DateTimeFormat { get; set; }
        public TimeConvertionType TimeConvertion { get; set; }
        public ZoneInfo PrefferedTimeZone { get; set; }
        public int SearchHitsMaxCounter { get; set; }
        public int SearchPlacesMaxCounter { get; set; }
        public ulong SearchMaxHitResults { get; set; }
        public int SendInterval { get; set; }

        public ILogOptions LogOptions
        {
            get { return logOptions; }
        }

        public string[] DefaultHashesDatabasesWithRecommened
        {
            // A new empty array on each read.
            get { return new string[0]; }
        }

        public HashDatabaseInfo DefaultNistDatabase { get; set; }
        public HashDatabaseInfo DefaultWetstoneDatabase { get; set; }

        public int ThumbnailsMaxCountToAdd
        {
            get { return 1000; }
        }

        public int ThumbnailsPageSize
        {
            get { return 100; }
        }

        public int ThumbnailsSendLimit
        {
            get { return 50; }
        }

        public string TempFolder { get; set; }
        public bool UseSeparateProcess { get; set; }
        public bool EnableTaskQueue { get; set; }
        public bool EnableTypesTreeUpdate { get; set; }
        public bool UseExtensionChecker { get; set; }
        #endregion

        #region Windows
        public string AcquiringFolder { get; set; }
        public string LastEvidenceFolder { get; set; }
        public string EMAIL_ExportFolderLocation { get; set; }

        public string[] RecentCases
        {
            // Returns a copy, so callers cannot reorder or trim the list; changes go through
            // AddRecentCase.
            get { return recentCases.ToArray(); }
        }

        public int BookmarkDataMaxSize
        {
            get { return 1024; }
        }

        public int IndexReportItemsOnPage { get; set; }

        public int SelectionDelay
        {
            get { return 300; }
        }

        public int ThumbnailsRefreshInterval
        {
            get { return 500; }
        }

        public NEMXSettings NEMXSettings
        {
            get { return nemxSettings; }
            set { nemxSettings = value; }
        }

        /// <summary>
        /// A new set of the default NTFS settings, which the caller may change.
        /// </summary>
        public LanneTra.PluginContexts.ImageContext.NTFSParams NTFSParams
        {
            get { return new LanneTra.PluginContexts.ImageContext.NTFSParams(); }
        }

        public bool HashWizardSkipPage { get; set; }

        public object PrintingSettings { get; set; }

        public int NISTProgressIntervalMs
        {
            get { return 1000; }
        }

        public int MaxHashesDatabaseToAttachCount
        {
            get { return 10; }
        }

        public Dictionary<string, GridView.GridSortingRules> RecentGridSettings
        {
            get { return recentGridSettings; }
        }

        /// <summary>
        /// Keeps the layout under its node type, replacing the one kept before.
        /// </summary>
        public void addTypeGridSettings(GridView.GridSortingRules rules)
        {
            recentGridSettings[rules.NodeType] = rules;
        }

        public int RunningTasksMaxCount { get; set; }
        public bool ResumeSavedTasksOnStart { get; set; }

        public int LogGuiLimitSize
        {
            get { return 100000; }
        }

        public int LogRefreshInterval
        {
            get { return 500; }
        }

        /// <summary>
        /// The live list, not a copy: changes made through it are kept and saved, but they raise no
        /// encoding-list notification, unlike AddCodePageToSelected.
        /// </summary>
        public List<string> SelectedCodePages
        {
            get { return selectedCodePages; }
        }

        public bool AddCodePageToSelected(string codePage)
        {
            return AddCodePageToSelected(codePage, true);
        }

        /// <summary>
        /// Returns false and changes nothing when the code page is already listed, so this method
        /// never adds a duplicate. When the entry is new and notify is true, ExplorerManager is
        /// told that the encoding list changed.
        /// </summary>
        public bool AddCodePageToSelected(string codePage, bool notify)
        {
            if (selectedCodePages.Contains(codePage))
                return false;
            selectedCodePages.Add(codePage);
            if (notify)
                Common.ExplorerManager.OnEncodingListChanged();
            return true;
        }

        public List<string> SelectedLocales
        {
            get { return selectedLocales; }
        }

        /// <summary>
        /// Adds the locale only when it is absent, returning false for a duplicate.
        /// </summary>
        public bool AddLocaleToSelected(string locale, bool notify)
        {
            if (selectedLocales.Contains(locale))
                return false;
            selectedLocales.Add(locale);
            return true;
        }

        public int SearchFieldMaxLength { get; set; }
        #endregion

        #region Search
        /// <summary>
        /// Made on first use rather than in the constructor, because a new SearchInfo reads the
        /// model's config and resources, which do not exist yet while this config is built.
        /// </summary>
        public LanneTra.Tasks.Helpers.SearchInfo SearchParameters
        {
            get
            {
                if (searchParameters == null)
                    searchParameters = new LanneTra.Tasks.Helpers.SearchInfo();
                return searchParameters;
            }
            set { searchParameters = value; }
        }

        #endregion

        #region Wizards
        public LanneTra.Reports.ReportBase.ReportSettings ReportSettings { get; set; }
        public LanneTra.Tasks.Storage.IndexTask.IndexingOptions DefaultIndexingOptions { get; set; }
        #endregion

        #region Main window
        /// <summary>
        /// Cap on the recent-cases list kept by AddRecentCase.
        /// </summary>
        private const int RecentCasesCount = 10;

        public string CasesFolder { get; set; }

        public long MinCaseSize
        {
            // 100 × 1024 × 1024 = 104,857,600 bytes; the L suffix makes the multiplication long.
            get { return 100L * 1024 * 1024; }
        }

        public bool UseTextToolbar { get; set; }
        public bool ShowWelcomePage { get; set; }
        public bool EmailDataVisible { get; set; }
        public bool TextViewerVisible { get; set; }
        public bool HexViewerVisible { get; set; }
        public bool FileViewerVisible { get; set; }
        public Point MainFormLocation { get; set; }
        public Size MainFormSize { get; set; }

        /// <summary>
        /// Moves or adds path to the front and trims the oldest. With ten cases listed, a new path
        /// is inserted at index 0, giving eleven, and the one now at index 10 is dropped. An
        /// already listed path is removed first, so it moves to the front without a duplicate and
        /// nothing is dropped.
        /// </summary>
        public void AddRecentCase(string path)
        {
            recentCases.Remove(path);
            recentCases.Insert(0, path);
            if (recentCases.Count > RecentCasesCount)
            {
                recentCases.RemoveAt(RecentCasesCount);
            }
        }
        #endregion
   
        #region Storage
        /// <summary>
        /// The file the settings are kept in between runs.
        /// </summary>
        private static string ConfigPath
        {
            // Under the user's local application data folder, so each user keeps their own
            // settings.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "P2CGui", "settings.xml"); }
        }

        /// <summary>
        /// Writes each setting that reads and writes as text, the wizards' option sets in binary (base64), the recent
        /// cases and the chosen code pages and locales, to ConfigPath.
        /// </summary>
        public void Save()
        {
            XElement root = new XElement("settings");
            // A property whose value is null writes no element, so on the next Load it keeps its
            // constructor default.
            foreach (PropertyInfo property in StoredProperties())
            {
                object value = property.GetValue(this, null);
                if (value != null)
                    root.Add(new XElement("setting", new XAttribute("name", property.Name),
                        TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value)));
            }
            // Each name here must be a public property of this class. Its value is written as
            // BinaryFormatter output in base64, so its type must be serializable or Serialize
            // throws.
            foreach (string name in SerializedSettings)
            {
                PropertyInfo property = GetType().GetProperty(name);
                object value = property.GetValue(this, null);
                if (value != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        new BinaryFormatter().Serialize(stream, value);
                        root.Add(new XElement("object", new XAttribute("name", name), Convert.ToBase64String(stream.ToArray())));
                    }
                }
            }
            // One element per recent case, newest first, so Load restores the same order.
            foreach (string path in recentCases)
                root.Add(new XElement("recentCase", path));
            root.Add(new XElement("codePages", selectedCodePages.Select(c => new XElement("codePage", c))));
            root.Add(new XElement("locales", selectedLocales.Select(l => new XElement("locale", l))));
            // Creates the folder on the first save; XElement.Save throws when the target directory
            // does not exist.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            root.Save(ConfigPath);
        }

        private void Load()
        {
            // With no file yet, every default from the constructor stays.
            if (!File.Exists(ConfigPath))
                return;
            XElement root = XElement.Load(ConfigPath);
            foreach (PropertyInfo property in StoredProperties())
            {
                // Matched by property name: a property with no saved element keeps its default,
                // and saved elements that match no property are ignored.
                XElement setting = root.Elements("setting").FirstOrDefault(e => (string)e.Attribute("name") == property.Name);
                if (setting != null)
                    property.SetValue(this, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(setting.Value), null);
            }
            foreach (string name in SerializedSettings)
            {
                XElement setting = root.Elements("object").FirstOrDefault(e => (string)e.Attribute("name") == name);
                if (setting != null)
                {
                    // Decodes the base64 text back into the object and sets it through the
                    // property of the same name.
                    using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(setting.Value)))
                        GetType().GetProperty(name).SetValue(this, new BinaryFormatter().Deserialize(stream), null);
                }
            }
            // Appended to the list, which is still empty here because only Load fills it during
            // construction; the count is not capped on load.
            recentCases.AddRange(root.Elements("recentCase").Select(e => e.Value));
            // A saved list replaces the defaults, even when the user left it empty.
            LoadList(root.Element("codePages"), "codePage", selectedCodePages);
            LoadList(root.Element("locales"), "locale", selectedLocales);
        }

        /// <summary>
        /// A missing element leaves destination as it is; a present one replaces its contents in
        /// file order.
        /// </summary>
        private static void LoadList(XElement list, string itemName, List<string> destination)
        {
            if (list == null)
                return;
            destination.Clear();
            destination.AddRange(list.Elements(itemName).Select(e => e.Value));
        }

        /// <summary>
        /// The settings kept whole, being more than one value; binary keeps their lists as they were.
        /// </summary>
        private static readonly string[] SerializedSettings = { "ReportSettings", "DefaultIndexingOptions", "NEMXSettings" };

        private IEnumerable<PropertyInfo> StoredProperties()
        {
            // Selects writable, non-indexed public properties whose converter goes both ways with
            // string, such as int, bool, string, Color, Font, Point, Size and the enum types. Save
            // and Load both call this method, so they pick the same properties.
            return GetType().GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0
                && TypeDescriptor.GetConverter(p.PropertyType).CanConvertFrom(typeof(string))
                && TypeDescriptor.GetConverter(p.PropertyType).CanConvertTo(typeof(string)));
        }
        #endregion
    }
}
