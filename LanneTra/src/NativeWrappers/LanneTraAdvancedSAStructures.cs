using LanneTra.NativeWrappers;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// Each category takes the value of its group's end marker in DataType, so adding a DataType
    /// member earlier in the list changes these values too.
    /// </summary>
    public enum DetectorCategory : int
    {
        EmailsCategory = DataType.EmailsEnd,
        ChatsCategory = DataType.ChatsEnd,
        BrowsersCategory = DataType.BrowsersEnd,
        MyDocumentsCategory = DataType.MyDocuments,
        RecentlyFilesCategory = DataType.RecentlyFiles
    }

    public enum ExistStatus : int
    {
        Unknown,
        Exist,
        NotExist,
        NotAvailable
    }

    /// <summary>
    /// Positional and grouped: the email types run up to EmailsEnd, chat types up to ChatsEnd, and
    /// browser types up to BrowsersEnd. Add a new type before its group's end marker.
    /// </summary>
    public enum DataType : int
    {
        None = 0,

        Eudora,
        Exchange,
        GroupWise,
        LotusNotes,
        WinMail,
        Outlook,
        OutlookExpress,
        PocoMail,
        TheBat,
        Thunderbird,
        Aol,
        EmailsEnd,

        Icq1999,
        Icq2003,
        Icq_6,
        Icq_7,
        Miranda,
        Msn,
        Skype,
        Trillian,
        Yahoo,
        ChatsEnd,

        Firefox,
        InternetExplorer,
        Chrome,
        BrowsersEnd,

    
        MyDocuments,
        RecentlyFiles
    };
}
