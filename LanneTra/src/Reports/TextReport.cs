/*
 * Reuses the HTML report pipeline for plain text: the constructor swaps in a text stylesheet and a
 * .txt extension and switches images off.
 */
using LanneTra.Model;

namespace LanneTra.Reports
{
    /// <summary>
    /// plain text report
    /// </summary>
    internal class TextReport : HTMLReport
    {
        private static string stylesheetName = "text_report.xslt";
        private static string ext = ".txt";

        public TextReport()
            : base()
        {
            this.reportSettings.ReportType = ReportTypes.SimpleText;
            xsltStyleSheet = stylesheetName;
            fileExt = ext;

            this.withImages = false;
        }
    }
}
