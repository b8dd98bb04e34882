/*
 * Holds the plain data types a report is built from and serialized. These are rows of
 * supplementary files, title/value items with an optional indent or image, folder entries, and
 * abstract bases holding report header fields and table metadata. DelegateSerializableList lets a
 * report's log be written to XML by handing the writer to the owning ReportBase, rather than
 * storing the entries itself.
 */
using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage;
using LanneTra.NativeWrappers;
using System.IO;
using UtilsLib.Generic;
using LanneTra.Sessions;
using LanneTra.Reports;
using LanneTra.Model;
using static LanneTra.Reports.HTMLReportClasses;
using System.Xml.Serialization;
using LanneTra.Tasks;
using System.Xml;
using UtilsLib.Utills;
using LanneTra.Nodes.Hashes;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.Reports
{
	[Serializable]
	public class SuppFileRow
	{
		public string Name;
		public string Path;
		public string Link;
	}
	[Serializable]
	public class SuppFiles
	{
		public List<SuppFileRow> Rows = new List<SuppFileRow>();
	}
	[Serializable]
	public class Item
	{
		public string T;
		public string V;
		/// <summary>
		/// Marked NonSerialized so runtime serialization leaves it out; it starts as true.
		/// </summary>
		[NonSerialized]
		public bool ShowValue = true;

		public Item()
		{ }
		public Item(string title)
		{
			T = title;
		}

		public Item(string title, string value)
		{
			T = title;
			V = value;
		}
	}

	[Serializable]
	public class IndentItem : Item
	{
		public int Indent;
		public IndentItem()
		{ }
		public IndentItem(int ind, string tit, string val)
		{
			Indent = ind;
			T = tit;
			V = val;
		}
	}
	[Serializable]
	public class ImageItem
	{
		public string Image;
		public string Text;
		public List<MultiRow> Properties;

		public ImageItem()
		{ }
		public ImageItem(string image, string text)
		{
			this.Image = image;
			this.Text = text;
		}
	}
	public class Folder
	{
		public string Name;
		public int Indent;
		public string Icon;
		public int Count;
	}
	public abstract class IReportKeeper
	{
		public string Case;
		public string CaseLogPath;
		public string OutPath;
		public string DateTime;
		public string p2cVersion;
		public string ProductName;
		public CaseInfo InvestigatorInfo;
		public SuppFiles SuppFiles;
		public DelegateSerializableList Logs;
	}
	public abstract class Table
	{
		public string Source;
		public string Description;
		public string Name;
		public string AdditionalInfo;
	}
	[Serializable]
	public class DelegateSerializableList : IXmlSerializable
	{
		[XmlIgnore]
		private ReportBase report;

		/// <summary>
		/// The parameterless constructor leaves report unset; the other constructor binds the
		/// ReportBase whose LogRead writes the content.
		/// </summary>
		public DelegateSerializableList()
		{
		}
		public DelegateSerializableList(ReportBase _rep)
		{
			this.report = _rep;
		}
		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Reading is a no-op, so logs are only written to XML and never restored from it.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
		}

		public void WriteXml(XmlWriter writer)
		{
			// The element's content is whatever LogRead writes to this writer.
			report.LogRead(writer);
		}

		#endregion
	}
}
