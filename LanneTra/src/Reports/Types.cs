using System;

namespace LanneTra.Reports
{
    /// <summary>
    /// Positional: eml_export is 0 and mht_export is 1.
    /// </summary>
    public enum ExportType : int
    {
        eml_export,
        mht_export
    }
    
    /// <summary>
    /// Serializable, so renaming or reordering members can break previously saved settings.
    /// </summary>
    [Serializable]
    public enum Including
    {
        All,
        Checked,
        No
    }

    [Serializable]
    public enum ReportTypes
    {
        HTML_Investigator,
        HTML_TreeView,
        SimpleText,
        CSV_Text,
        HTML_Summary,
        HTML_SearchResult,
        CSV_SearchResult,
        HTML_Email,
        /// <summary>
        /// The reports wizard's report of sorted files alone; no report class writes it yet, so
        /// CreateReport refuses it and the wizard does not offer it.
        /// </summary>
        IE
    }

    /// <summary>
    /// Output sink for reports. WriteAtLastPosition writes at the point saved by the last
    /// RememberPosition call, so call RememberPosition first.
    /// </summary>
    public interface ReportWriter : IDisposable
    {
        void WriteStartElement(string name);

        void WriteEndElement();

        void WriteElementString(string name, String val);

        void SerializeObject(Object obj);

        void WriteRaw(char[] buff, int start, int count);

        void RememberPosition();

        void WriteAtLastPosition(string data);
    }

    public delegate void UpdateProgressDelegate(string progress);
}
