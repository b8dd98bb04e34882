/*
 * Reuses the HTML report pipeline to produce CSV. It switches the stylesheet and extension, turns
 * off images and translation, and supplies its own writer.
 */
using System.IO;
using System.Text;

namespace LanneTra.Reports
{
	internal class CsvReport : HTMLReport
	{
		static string stylesheetName = "csv_report.xslt";
		static string ext = ".csv";

		public CsvReport()
		{
			reportSettings.ReportType = ReportTypes.CSV_Text;
			this.xsltStyleSheet = stylesheetName;
			fileExt = ext;
			this.withImages = false;
		}

		public override bool Translable
		{
			get
			{
				return false;
			}
		}

		protected override ReportWriter GetWriter(Stream s, Encoding enc)
		{
			return new CsvReportWriter(s, enc, this);
		}
	}
}
