namespace LanneTra.Reports
{
    /// <summary>
    /// The search result report run through the CSV stylesheet, with the .csv extension and
    /// without images.
    /// </summary>
    internal class CsvSearchResultReport : HTMLSearchResultReport
    {
        static string stylesheetName = "csv_search_report.xslt";
        static string ext = ".csv";

        public CsvSearchResultReport()
        {
            reportSettings.ReportType = ReportTypes.CSV_SearchResult;
            xsltStyleSheet = stylesheetName;
            fileExt = ext;
            withImages = false;
        }
    }
}
