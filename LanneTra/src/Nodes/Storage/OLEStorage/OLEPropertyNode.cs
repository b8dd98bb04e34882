using System;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.OLEStorage
{
    /// <summary>
    /// One property of a property set of an OLE structured storage file: its name, id, variant
    /// type and value as text.
    /// </summary>
    [NodeType("OLE")]
    public class OLEPropertyNode : StorageNode
    {
        public class OLEPropertyNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new OLEPropertyNode(parent, storage);
            }
        }

        /// <summary>
        /// Names of the Summary Information properties by property id (PIDSI), from id 2.
        /// </summary>
        private static readonly string[] siNames = new string[] { "Title", "Subject", "Author", "Keywords", "Comments",
            "Template", "LastAuthor", "RevNumber", "EditTime", "LastPrinted", "CreateDateTime", "LastSaveDateTime",
            "PageCount", "WordCount", "CharCount", "Thumbnail", "AppName", "DocSecurity" };

        /// <summary>
        /// Names of the Document Summary Information properties by property id (PIDDSI), from id 2.
        /// </summary>
        private static readonly string[] dsiNames = new string[] { "Category", "PresentationFormat", "ByteCount",
            "LineCount", "ParagraphCount", "SlideCount", "NoteCount", "HiddenCount", "MMClipCount", "Scale",
            "HeadingPairs", "DocumentParts", "Manager", "Company", "LinksDirty" };

        private string propertyName = "";
        private string varType = "";
        private string strValue = "";

        public OLEPropertyNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
            CheckStrValue(varType, ref strValue);
        }

        public override string IconName
        {
            get { return "property"; }
        }

        public override bool IsContainer
        {
            get { return false; }
        }

        public override bool CanBeIndexed
        {
            get { return false; }
        }

        public string PropertyName
        {
            get { return propertyName; }
        }

        public string VarType
        {
            get { return varType; }
        }

        public string StrValue
        {
            get { return strValue; }
        }

        protected override void ProcessStream(IStreamValue stream)
        {
            switch (stream.Name)
            {
                case Names.PropertyName:
                    propertyName = (string)stream.Value;
                    break;
                case Names.PropertyVarType:
                    varType = (string)stream.Value;
                    break;
                case Names.PropertyStrValue:
                    strValue = (string)stream.Value;
                    break;
                default:
                    base.ProcessStream(stream);
                    break;
            }
        }

        /// <summary>
        /// The resource key of a Summary Information property, or null for an unknown id.
        /// </summary>
        public static string GetSIPropertyResourceName(int propId)
        {
            return propId >= 2 && propId - 2 < siNames.Length ? "Properties.OLE.SI." + siNames[propId - 2] : null;
        }

        /// <summary>
        /// The resource key of a Document Summary Information property, or null for an unknown id.
        /// </summary>
        public static string GetDSIPropertyResourceName(int propId)
        {
            return propId >= 2 && propId - 2 < dsiNames.Length ? "Properties.OLE.DSI." + dsiNames[propId - 2] : null;
        }

        public static void CheckStrValue(string varType, ref string strValue)
        {
            CheckStrValue(varType, ref strValue, false);
        }

        /// <summary>
        /// Turns the text of a value into display text: a FILETIME number becomes a date, or a
        /// length of time when isDuration is set, and a boolean becomes Yes or No. Other values are
        /// kept.
        /// </summary>
        public static void CheckStrValue(string varType, ref string strValue, bool isDuration)
        {
            long number;
            if (varType == "VT_FILETIME" && long.TryParse(strValue, out number))
            {
                strValue = isDuration
                    ? TimeSpan.FromTicks(number).ToString()
                    : Model.Model.MainModel.TimeConvertor.Convert(DateTime.FromFileTimeUtc(number)).ToString();
            }
            else if (varType == "VT_BOOL" && strValue != "")
            {
                strValue = resourceManager.GetHeader(strValue == "0" ? "No" : "Yes");
            }
        }
    }
}
