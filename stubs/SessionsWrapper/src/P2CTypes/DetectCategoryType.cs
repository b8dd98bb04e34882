// Stand-in for the native engine's managed face (P2CTypes): only what the code calls.
namespace P2CTypes
{
    /// <summary>
    /// Category of a detected file type, sent by the detectors as one byte.
    /// </summary>
    public enum DetectCategoryType : byte
    {
        UNKNOWN,
        EmailCategory,
        BinaryCategory,
        DatabaseCategory,
        DiskImagesCategory,
        RegistryCategory,
        DocumentCategory,
        HtmlCategory,
        ScriptCategory,
        XmlCategory,
        SpreadsheetCategory,
        TextCategory,
        SmsCategory,
        OtherCategory,
        Agents,
        Archive,
        Chat,
        Columns,
        Image,
        Mail,
        Text,
        Video,
        Encrypted
    }
}
