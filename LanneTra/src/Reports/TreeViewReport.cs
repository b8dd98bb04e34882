/*
 * Sets up an HTML report that renders through the tree-view XSLT stylesheet. Its constructor only
 * sets the inherited stylesheet-name and file-extension fields, and all other report behaviour
 * comes from HTMLReport.
 */
using System.Xml.Xsl;
using System.Xml.XPath;
using UtilsLib.Utills;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage.NTFS;
using LanneTra.NativeWrappers;
using LanneTra.Tasks.Helpers;
using LanneTra.Model;
using System.Xml.Serialization;

namespace LanneTra.Reports
{
	class TreeViewReport : HTMLReport
	{
		private static string stylesheetName = "treeview_report.xslt";
		private static string ext = ".html";

		#region Constructor
		public TreeViewReport()
		{
			xsltStyleSheet = stylesheetName;
			fileExt = ext;
		}
		#endregion
	}
}
