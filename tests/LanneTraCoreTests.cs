/*
 * Tests core rules with fakes and uninitialized objects in place of a running case. Fake<T> is a
 * RealProxy that answers interface calls from its Values dictionary, looked up at each call, so a
 * test can change a value after handing the fake over. The tests cover URL building and splitting,
 * node-type attributes read from node classes, file filters and attributes, and time-zone
 * conversion through a hand-built zone. They also cover the time converter driven by a fake config
 * and the resource manager's fallbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using LanneTra.Model;
using LanneTra.Nodes.Storage.FAT;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;
using LanneTra.Parsers;
using LanneTra.Utils;
using UtilsLib.PropertyUtils;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// A test-local implementation of an interface: a property reads what was set under its name,
    /// any other call gives its type's default.
    /// </summary>
    internal class Fake<T> : RealProxy
    {
        /// <summary>
        /// Answers are keyed by property name and read on each call, so a later change takes effect
        /// at once.
        /// </summary>
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public Fake() : base(typeof(T))
        {
        }

        public T Object
        {
            // The transparent proxy casts to T, and every call made on it is routed to Invoke.
            get { return (T)GetTransparentProxy(); }
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            Type type = ((MethodInfo)call.MethodBase).ReturnType;
            object value;
            // Stripping get_ lets a property getter find its property's name. An unset value type
            // such as int or bool gets its default from Activator, while reference types and void
            // get null. Setters arrive under set_ names and are not stored, so Values is the only
            // way to give a property a value.
            if (!Values.TryGetValue(call.MethodName.Replace("get_", ""), out value) && type.IsValueType && type != typeof(void))
            {
                value = Activator.CreateInstance(type);
            }
            // The reply carries the value and no out arguments.
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// The rules of LanneTra's core that jobs rest on: URLs, node types and filters, time and
    /// attribute conversions, resources.
    /// </summary>
    public class LanneTraCoreTests
    {
        [Fact]
        public void URLHelperBuildsAttachmentAndItemURLs()
        {
            // In an attachment URL, item becomes a path step and att goes under Attachments,
            // giving .../Inbox/12/Attachments/a.txt. GetURLNames returns the path with the item
            // appended and hands the attachment name out.
            string attach = "emx://Case/Ev/mail.pst/Inbox?item=12&page=attach&att=a.txt";
            Assert.Equal(new[] { "emx://Case/Ev/mail.pst/Inbox/12/Attachments/a.txt" }, URLHelper.GetFullURLs(attach));
            List<string> names;
            Assert.Equal("emx://Case/Ev/mail.pst/Inbox/12", URLHelper.GetURLNames(attach, out names));
            Assert.Equal(new[] { "a.txt" }, names);

            // Each numbered item parameter adds one name to the folder path. Their order is not
            // fixed, so both sides are sorted.
            string items = "emx://Case/Ev/dir?item1=a.txt&item2=b.txt&page=list";
            Assert.Equal(new[] { "emx://Case/Ev/dir/a.txt", "emx://Case/Ev/dir/b.txt" }, URLHelper.GetFullURLs(items).OrderBy(u => u));
            Assert.Equal("emx://Case/Ev/dir", URLHelper.GetURLNames(items, out names));
            Assert.Equal(new[] { "a.txt", "b.txt" }, names.OrderBy(n => n));

            // With no item parameter only the query is dropped, and a URL without a query comes
            // back unchanged.
            Assert.Equal(new[] { "emx://Case/Ev/dir" }, URLHelper.GetFullURLs("emx://Case/Ev/dir?page=list"));
            Assert.Equal(new[] { "emx://Case/Ev/dir" }, URLHelper.GetFullURLs("emx://Case/Ev/dir"));
        }

        [Fact]
        public void URLHelperReadsParametersAndLevels()
        {
            // The query gives one entry per name=value pair, and a URL with no ? gives an empty
            // dictionary.
            Dictionary<string, string> parameters = URLHelper.GetParameters("emx://Case/Ev?page=attach&item=12");
            Assert.Equal(2, parameters.Count);
            Assert.Equal("attach", parameters["page"]);
            Assert.Equal("12", parameters["item"]);
            Assert.Empty(URLHelper.GetParameters("emx://Case/Ev"));

            Assert.Equal("emx://Case/Ev/", URLHelper.GetURLLevel("emx://Case/Ev/dir/a.txt", 1));
            Assert.Equal("emx://Case/Ev/dir/", URLHelper.GetURLLevel("emx://Case/Ev/dir/a.txt", 2));
        }

        [Fact]
        public void URLNavigatorCutsTheRootAndFindsNoStorageWithoutACase()
        {
            // The first three steps after the scheme, Case, Ev and Part, are cut, and the rest is
            // kept with its leading slash. A URL with only two steps is returned whole.
            Assert.Equal("/dir/a.txt", URLNavigator.CurRootURLBegin("emx://Case/Ev/Part/dir/a.txt"));
            Assert.Equal("emx://Case/Ev", URLNavigator.CurRootURLBegin("emx://Case/Ev"));
            // Nothing is found here, whether the URL stops at the case or goes below the evidence.
            Assert.Null(URLNavigator.GetRootStorageNode("emx://Case"));
            Assert.Null(URLNavigator.GetRootStorageNode("emx://Case/Ev/dir"));
        }

        private static INode NodeOf(Type type)
        {
            // Creates the node without running any constructor. The checks below only read
            // attributes from its class, so no state is needed.
            return (INode)FormatterServices.GetUninitializedObject(type);
        }

        [Fact]
        public void NodeTypeAttributesNameTheKindsOfARealNode()
        {
            INode fatFolder = NodeOf(typeof(FATFolderNode));
            INode fatFile = NodeOf(typeof(FATFileNode));
            INode mailFolder = NodeOf(typeof(NEMX_FolderNode));

            // A FAT folder carries the FAT, FS and FSFolder types. ContainsNodeTypes with a list
            // holds for the FAT file and not for the mail folder.
            Assert.Equal(new[] { "FAT", "FS", "FSFolder" }, NodeTypeAttribute.GetNodeTypes(fatFolder).OrderBy(t => t));
            Assert.True(NodeTypeAttribute.ContainsNodeType(fatFolder, "FSFolder"));
            Assert.False(NodeTypeAttribute.ContainsNodeType(fatFile, "FSFolder"));
            Assert.True(NodeTypeAttribute.ContainsNodeTypes(fatFile, new[] { "Index", "NEMX", "FS" }));
            Assert.False(NodeTypeAttribute.ContainsNodeTypes(mailFolder, new[] { "Index", "FS" }));

            // Data attached to a node type is looked up by key: the mail folder's GridOptions is
            // the NEMX_Config type, and a FAT folder has none.
            Assert.Equal(typeof(NEMX_Config), NodeTypeAttribute.FindNodeTypeData(mailFolder, "GridOptions"));
            Assert.Null(NodeTypeAttribute.FindNodeTypeData(fatFolder, "GridOptions"));
        }

        [Fact]
        public void FileFilterTakesTheExtensionOfAStarMaskOnly()
        {
            // The extension is what follows *. in the mask, and ToString shows the description
            // with the mask in brackets. *.* and a double extension such as *.tar.gz throw
            // ArgumentException.
            Assert.Equal("pst", new FileFilter("Outlook", "*.pst").Extension);
            Assert.Equal("Outlook (*.pst)", new FileFilter("Outlook", "*.pst").ToString());
            Assert.Throws<ArgumentException>(() => new FileFilter("All", "*.*"));
            Assert.Throws<ArgumentException>(() => new FileFilter("Tar", "*.tar.gz"));
        }

        [Fact]
        public void FileAttributesAreParsedAndFatShowsOnlyItsOwn()
        {
            // 0x21 is ReadOnly (0x1) plus Archive (0x20), listed in that order. 0x80 yields no
            // entries.
            Assert.Equal(new List<FileAttributes> { FileAttributes.ReadOnly, FileAttributes.Archive }, FileAttributesParser.ParseFileAttributes(0x21));
            Assert.Empty(FileAttributesParser.ParseFileAttributes(0x80));

            PropertyBag fat = new PropertyBag();
            // In FAT mode five boolean properties are added under the given category. 0x22 sets
            // the second, Hidden, and the fifth.
            FileAttributesParser.AddToPropertyBag(0x22, fat, "Attributes", true);
            Assert.Equal(5, fat.Properties.Count);
            Assert.Equal(new object[] { false, true, false, false, true }, fat.Properties.Select(p => p.DefaultValue));
            Assert.Equal(Model.MainModel.ResourceManager.GetHeader("Nodes.Properties.FileAttributes.Hidden"), fat.Properties[1].Name);
            Assert.All(fat.Properties, p => Assert.Equal("Attributes", p.Category));

            PropertyBag ntfs = new PropertyBag();
            // Without the FAT switch eleven flags are listed, and 0x4000 turns on the last of
            // them.
            FileAttributesParser.AddToPropertyBag(0x4000, ntfs, "Attributes", false);
            Assert.Equal(11, ntfs.Properties.Count);
            Assert.Equal(true, ntfs.Properties.Last().DefaultValue);
        }

        /// <summary>
        /// Central European time: UTC+1, daylight UTC+2 from the last Sunday of March to the last
        /// Sunday of October.
        /// </summary>
        private static TimeZones.ZoneInfo CentralEurope()
        {
            // Biases are minutes that are added to local time to reach UTC, so -60 means UTC+1,
            // and daylight adds another -60. wDay 5 with wDayOfWeek left at 0 picks the last
            // Sunday of the month, following the Windows TIME_ZONE_INFORMATION rules.
            TimeZones.ZoneInfo zone = new TimeZones.ZoneInfo();
            zone.ZoneOffset = 60;
            zone.Tzi.bias = -60;
            zone.Tzi.daylightBias = -60;
            zone.Tzi.daylightDate = new TimeZones.SYSTEMTIME { wMonth = 3, wDay = 5, wHour = 2 };
            zone.Tzi.standardDate = new TimeZones.SYSTEMTIME { wMonth = 10, wDay = 5, wHour = 3 };
            return zone;
        }

        [Fact]
        public void TimeZonesConvertWithAndWithoutDaylightSaving()
        {
            TimeZones.ZoneInfo zone = CentralEurope();
            // 1 July falls in daylight time: 12:00 UTC minus -60 and minus -60 minutes gives
            // 14:00. 15 January is standard time, giving 13:00. The reverse conversions take the
            // same offsets back off.
            Assert.Equal(new DateTime(2020, 7, 1, 14, 0, 0), TimeZones.ConvertTimeToSpecificZone(new DateTime(2020, 7, 1, 12, 0, 0), zone));
            Assert.Equal(new DateTime(2020, 1, 15, 13, 0, 0), TimeZones.ConvertTimeToSpecificZone(new DateTime(2020, 1, 15, 12, 0, 0), zone));
            Assert.Equal(new DateTime(2020, 7, 1, 12, 0, 0), TimeZones.ConvertTimeFromSpecificZone(new DateTime(2020, 7, 1, 14, 0, 0), zone));
            Assert.Equal(new DateTime(2020, 1, 15, 12, 0, 0), TimeZones.ConvertTimeFromSpecificZone(new DateTime(2020, 1, 15, 13, 0, 0), zone));

            zone.Tzi.daylightDate.wMonth = 0;
            // A zero daylight month turns daylight saving off, so July gets only the base hour:
            // 13:00.
            Assert.Equal(new DateTime(2020, 7, 1, 13, 0, 0), TimeZones.ConvertTimeToSpecificZone(new DateTime(2020, 7, 1, 12, 0, 0), zone));

            // Sydney: UTC+10, daylight UTC+11 from October to April, across the year end.
            zone.Tzi.bias = -600;
            // Daylight starts in October and ends in April, spanning the year end. So 15 January
            // gets 12 + 10 + 1 = 23:00, and 1 July only 12 + 10 = 22:00.
            zone.Tzi.daylightDate = new TimeZones.SYSTEMTIME { wMonth = 10, wDay = 1, wHour = 2 };
            zone.Tzi.standardDate = new TimeZones.SYSTEMTIME { wMonth = 4, wDay = 1, wHour = 3 };
            Assert.Equal(new DateTime(2020, 1, 15, 23, 0, 0), TimeZones.ConvertTimeToSpecificZone(new DateTime(2020, 1, 15, 12, 0, 0), zone));
            Assert.Equal(new DateTime(2020, 7, 1, 22, 0, 0), TimeZones.ConvertTimeToSpecificZone(new DateTime(2020, 7, 1, 12, 0, 0), zone));
            Assert.Equal(new DateTime(2020, 1, 15, 12, 0, 0), TimeZones.ConvertTimeFromSpecificZone(new DateTime(2020, 1, 15, 23, 0, 0), zone));
            // An unknown zone name gives null.
            Assert.Null(TimeZones.GetZoneInfoByName("No such zone"));
        }

        [Fact]
        public void ConfigTimeConverterFollowsTheChosenConversion()
        {
            Fake<IConfig> config = new Fake<IConfig>();
            // The converter is built before any value is set. It reads TimeConvertion through the
            // fake on each call, so the later settings take effect.
            ConfigTimeConverter converter = new ConfigTimeConverter(config.Object);
            DateTime stored = new DateTime(2020, 7, 1, 12, 0, 0);

            // GTM returns the stored time unchanged.
            config.Values["TimeConvertion"] = TimeConvertionType.GTM;
            Assert.Equal(stored, converter.Convert(stored));

            config.Values["TimeConvertion"] = TimeConvertionType.Local;
            // Local treats the stored time as UTC and converts it to the machine's zone.
            Assert.Equal(DateTime.SpecifyKind(stored, DateTimeKind.Utc).ToLocalTime(), converter.Convert(stored));

            config.Values["TimeConvertion"] = TimeConvertionType.UserDefined;
            // UserDefined leaves the time unchanged while no preferred zone is set. With the
            // central European zone set, 1 July 12:00 becomes 14:00.
            Assert.Equal(stored, converter.Convert(stored));
            config.Values["PrefferedTimeZone"] = CentralEurope();
            Assert.Equal(stored.AddHours(2), converter.Convert(stored));
        }

        [Fact]
        public void ResourceManagerFallsBackToTheKeyAndServesItsLists()
        {
            LanneTra.Resources.ResourceManager resources = new LanneTra.Resources.ResourceManager();
            // A missing key comes back as the key itself. The Ext lookups put EMX_ in front, so a
            // missing key comes back with that prefix.
            Assert.Equal("No.Such.Header", resources.GetHeader("No.Such.Header"));
            Assert.Equal("No.Such.Message", resources.GetMessage("No.Such.Message"));
            Assert.Equal("EMX_Register.NoIACIS", resources.GetMessageExt("Register.NoIACIS"));
            Assert.Equal("EMX_Title", resources.GetHeaderExt("Title"));

            // Only English is offered, and the encoding list has UTF-8 and no entries starting
            // with #.
            Assert.Equal(new[] { "en(English)" }, resources.GetLocales());
            Assert.Contains("UTF-8", resources.GetEncodings());
            Assert.DoesNotContain(resources.GetEncodings(), e => e.StartsWith("#"));
            // The default encodings end with ASCII, UTF-16 and UTF-32. When a current encoding
            // name is set, one extra entry comes before them.
            Assert.Equal(new[] { "ASCII", "UTF-16", "UTF-32" }, resources.GetDefaultEncodings().Skip(resources.CurrentEncName == null ? 0 : 1));
            // A report stylesheet that does not exist gives a null stream.
            Assert.Null(resources.GetReportStream("none.xslt"));
        }
    }
}
