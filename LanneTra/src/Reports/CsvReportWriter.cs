/*
 * Turns report content into tab-separated plain text on a stream. Callers send labelled values and
 * section banners through WriteStartElement and WriteElementString, and whole data objects through
 * SerializeObject, which picks a Write method by the object's exact runtime type from a table
 * built in the constructor. All output goes through one StreamWriter that is flushed after each
 * public write, so the base stream's position matches what has been written. RememberPosition and
 * WriteAtLastPosition rely on that position to patch text, such as a count, into output already
 * written. Case info and storage headers come from text templates loaded from resources, and a
 * failing element or object is traced and skipped so the rest of the report is still written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using static LanneTra.Reports.HTMLReportClasses;
using LanneTra;
using LanneTra.Utils;
using dorlafen.Interfaces.CaseDB;
using System.Diagnostics;
using LanneTra.Model;

namespace LanneTra.Reports
{
	public class CsvReportWriter : ReportWriter, IDisposable
	{
		public delegate void SerializeObjectDelegate(object obj);
	
		/// <summary>
		/// Columns are split by a tab, while some values are still quoted and escaped CSV-style by
		/// WriteStringWithReplase.
		/// </summary>
		const string separator = "\t";
		readonly TextWriter writer;
		private HTMLReport report;
		/// <summary>
		/// Stack of byte offsets in the base stream, pushed by RememberPosition and popped in
		/// last-in, first-out order by WriteAtLastPosition.
		/// </summary>
		readonly List<long> positionstack = new List<long>();
		/// <summary>
		/// Localized column labels are resolved once, when the type is first used, and are compared
		/// with CommonFSPropertiesToAdd to decide whether the allocated-size and size columns are
		/// written.
		/// </summary>
		static readonly string strFsPropAllocatedSize = 
			Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.AllocatedLength");
		static readonly string strFsPropSize =
			Model.Model.MainModel.ResourceManager.GetHeader("ReportsWizard.FilesPropertiesPage.CommonProperties.Size");

		/// <summary>
		/// The report must be an HTMLReport, or the cast throws; its NewReportSettings later choose
		/// which mail, chat, browser and file-system columns appear.
		/// </summary>
		public CsvReportWriter(Stream s, Encoding enc, ReportBase _report)
		{
			writer = new StreamWriter(s, enc);
			report = (HTMLReport)_report;

			// Keys are exact types, so an object of a derived type finds no entry and
			// SerializeObject writes nothing for it.
			serializeMap.Add(typeof(CaseInfo), (obj) =>
				{
					WriteCaseInfo((CaseInfo)obj);
				});
			serializeMap.Add(typeof(RegistryStorage), (obj) =>
				{
					WriteRegistryStorage((RegistryStorage)obj);
				});
			serializeMap.Add(typeof(OleStorage), (obj) =>
				{
					WriteOleStorage((OleStorage)obj);
				});
			serializeMap.Add(typeof(IEStorage), (obj) =>
				{
					WriteIEStorage((IEStorage)obj);
				});
			serializeMap.Add(typeof(List<HTMLReportClasses.Bookmark>), (obj) =>
				{
					WriteBookmarks((List<HTMLReportClasses.Bookmark>)obj);
				});
			serializeMap.Add(typeof(List<Message>), (obj) =>
				{
					WriteNemxMessage((List<Message>)obj);
				});
			serializeMap.Add(typeof(List<ChatHistoryItem>), (obj) =>
				{
					WriteChatMList((List<ChatHistoryItem>)obj);
				});
			serializeMap.Add(typeof(List<ImageItem>), (obj) =>
				{
					WriteHelloImages((List<ImageItem>)obj);
				});
			serializeMap.Add(typeof(List<MultiRow>), (obj) =>
				{
					WriteMultirowList((List<MultiRow>)obj);
				});
			serializeMap.Add(typeof(List<SuppFileRow>), (obj) =>
				{
					ProcessSuppFiles((List<SuppFileRow>)obj);
				});
			serializeMap.Add(typeof(List<HTMLReportClasses.File>), (obj) =>
				{
					WriteFileList((List<HTMLReportClasses.File>)obj);
				});
			serializeMap.Add(typeof(List<HTMLReportClasses.Type>), (obj) => 
				{ 
					WriteTypes((List<HTMLReportClasses.Type>)obj); 
				});
			serializeMap.Add(typeof(DelegateSerializableList), (obj) =>
				{
					WriteLogs((DelegateSerializableList)obj);
				});
		}

		/// <summary>
		/// A field initializer runs before the constructor body, so the map already exists when the
		/// constructor fills it, even though it is declared below.
		/// </summary>
		private Dictionary<System.Type, SerializeObjectDelegate> serializeMap = 
			new Dictionary<System.Type, SerializeObjectDelegate>();
		
		#region ReportWriter Impl

		/// <summary>
		/// Writes the name with an empty value, so under the default case a start element prints as
		/// "name: " on a line of its own.
		/// </summary>
		public void WriteStartElement(string name)
		{
			WriteElementString(name, string.Empty);
		}

		/// <summary>
		/// Does nothing, because the text layout has no closing markers.
		/// </summary>
		public void WriteEndElement()
		{
		}

		public void WriteElementString(string name, string val)
		{
			// The flush in finally also runs after the early return for skipped names and after a
			// traced exception, which keeps BaseStream.Position in step with the text for
			// RememberPosition.
			try
			{
				StringBuilder buffer = new StringBuilder();
				switch (name)
				{
					#region NEVER OUTPUT
					// These names produce no text at all, not even a line break.
					case "FsFolder":
					case "ChatFolder":
					case "NEMXFolder":
					case "ReportKeeper":
					case "Indent":
					case "Icon":
					case "Chrome":
						return;
					#endregion
					case "p2cVersion":
						buffer.AppendLine(val);
						break;
					case "ProductName":
						buffer.Append(val);
						buffer.Append(" Report \r\n======================================================================================================================================\r\n");
						break;
					case "FSStorage":
					case "ChatStorage":
					case "NEMXStorage":
						buffer.Append("======================================================================================================================================\r\n");
						break;
					// The twelve spaces after a folder name match the 12 bytes that
					// WriteAtLastPosition steps back over. When a position is remembered right
					// after this padding, a later Count overwrites it.
					case "FsFolderName":
					case "ChatFolderName":
					case "NemxFolderName":
						buffer.Append("\r\n");
						buffer.Append(val);
						buffer.Append("            ");
						break;
					case "Count":
						// Writes nothing at the current end. It patches " (n)" plus a line end
						// into the spot remembered last, so an empty position stack throws here,
						// and the exception is only traced.
						WriteAtLastPosition(string.Format(" ({0})\r\n", val));
						break;
					case "Description":
						buffer.Append(name);
						buffer.Append(": ");
						buffer.Append(val);
						buffer.Append("\r\n======================================================================================================================================\r\n");
						break;
					#region Case Log
					case "CaseLogHeader":
						buffer.AppendLine("======================================================================================================================================");
						buffer.AppendLine("CASE LOG");
						buffer.AppendLine("======================================================================================================================================");
						break;
					case "CaseLogPath":
						buffer.Append("Case Log exported to: ");
						buffer.AppendLine(val);
						break;
					#endregion
					// Any other name becomes a "name: value" line, for example "CaseNumber: 12".
					default:
						buffer.Append(name);
						buffer.Append(": ");
						buffer.AppendLine(val);
						break;
				}
				writer.Write(buffer.ToString());
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);
			}
			finally
			{
				writer.Flush();
			}
		}

		/// <summary>
		/// Does nothing, so raw markup meant for other report writers never reaches the text
		/// output.
		/// </summary>
		public void WriteRaw(char[] buff, int start, int count)
		{
		}


		public void SerializeObject(object obj)
		{
			try
			{
				SerializeObjectDelegate deleg = null;
				// A type with no entry in the map is ignored without any output. A failure inside
				// a handler is traced, and that object's output stops wherever it had got to.
				if (serializeMap.TryGetValue(obj.GetType(), out deleg))
				{
					deleg(obj);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);
			}
			finally
			{
				writer.Flush();
			}
		}
		/// <summary>
		/// Applies CSV quoting: inner quotes are doubled and the whole value is wrapped in quotes,
		/// so He said "hi" becomes "He said ""hi""".
		/// </summary>
		private void WriteStringWithReplase(string val)
		{
			val = val.Replace("\"", "\"\"");
			val = string.Format("\"{0}\"", val);
			writer.Write(val);
		}
		#region Serialization Methods
		
		/// <summary>
		/// Writes each bookmark's folder path, then its non-empty bookmark properties, its linked
		/// file and its data properties as "Title:\t value" lines, each bookmark closed by a dashed
		/// rule.
		/// </summary>
		private void WriteBookmarks(List<HTMLReportClasses.Bookmark> list)
		{
			writer.WriteLine("======================================================================================================================================");
			writer.WriteLine("BOOKMARKS");
			writer.WriteLine("======================================================================================================================================");
			foreach (HTMLReportClasses.Bookmark item in list)
			{
				writer.WriteLine(item.FolderHierarchi);

				foreach (Item column in item.BkmrkProperties)
				{

					// Only values equal to the empty string are skipped here, whereas the data
					// properties below skip only null values.
					if (column.V != string.Empty)
					{
						writer.Write(string.Format("{0}:{1} {2}\r\n",column.T,separator,column.V ));
					}
				}


				if (item.LinkText != null)
				{
					// The format string already ends in a line break and WriteLine adds another,
					// which leaves a blank line after the File entry.
					writer.WriteLine(string.Format("File:{0} {1}\r\n", separator, item.LinkText));
				}
				
				foreach (Item column in item.DataProperties)
				{
					if (column.V != null)
					{
						writer.Write(string.Format("{0}:{1} {2}\r\n", column.T, separator, column.V));
					}
				}
				writer.WriteLine("------------------------------------------------------------------------------");
			}
		}
		/// <summary>
		/// For each file type, writes the type name, a tab-indented header of eight fixed columns
		/// and one row per file followed by a rule.
		/// </summary>
		private void WriteTypes(List<HTMLReportClasses.Type> list)
		{
			writer.WriteLine("======================================================================================================================================");
			writer.WriteLine("Types of sorted files");
			writer.WriteLine("======================================================================================================================================");
			foreach (HTMLReportClasses.Type type in list)
			{
				writer.WriteLine(type.Name);
				StringBuilder build = new StringBuilder();
				build.Append("\t");
				build.Append("Name");
				build.Append("\t");
				build.Append("Type");
				build.Append("\t");
				build.Append("Size");
				build.Append("\t");
				build.Append("MD5");
				build.Append("\t");
				build.Append("SHA1");
				build.Append("\t");
				build.Append("Creation Time");
				build.Append("\t");
				build.Append("Last Access Time");
				build.Append("\t");
				build.Append("Last Modification Time");
				writer.WriteLine(build.ToString());
				// Every one of these File members is read through .V, so a file missing any of
				// them throws, and the rest of the list goes unwritten.
				foreach (HTMLReportClasses.File item in type.Items)
				{
					build = new StringBuilder();
					build.Append("\t");
					build.Append(item.Name);
					build.Append("\t");
					build.Append(item.Type.V);
					build.Append("\t");
					build.Append(item.Size.V);
					build.Append("\t");
					build.Append(item.MD5.V);
					build.Append("\t");
					build.Append(item.SHA1.V);
					build.Append("\t");
					build.Append(item.CreationTime.V);
					build.Append("\t");
					build.Append(item.LastAccessTime.V);
					build.Append("\t");
					build.Append(item.LastModificationTime.V);
					writer.WriteLine( build.ToString());
					writer.WriteLine("\t------------------------------------------------------------------------------");
				}
			}
		}

		private void WriteCaseInfo(CaseInfo info)
		{
			try
			{
				string[] splitter = { "\r\n" };
				// The template is filled with nine case fields as {0} to {8}. A template with an
				// index above 8 throws a FormatException, which is traced.
				string templateString = string.Format(GetTemplateString("csv_caseinfo"),
					info.CaseName, info.CaseDescription, info.InvestigatorName,
					info.Phone, info.Address, info.AgencyCompany, info.Fax, info.Email, info.Comments);
				// Splitting on CRLF with empty entries removed drops the template's blank lines,
				// and WriteLine then ends each line with the platform newline.
				string[] lines = templateString.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
				foreach (string line in lines)
				{
					writer.WriteLine(line);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);
			}
			finally
			{
				writer.Flush();
			}
		}

		private void ProcessSuppFiles(List<SuppFileRow> list)
		{
			writer.WriteLine("======================================================================================================================================");
			writer.WriteLine("SUPPLEMENTARY FILES");
			writer.WriteLine("======================================================================================================================================");
			foreach (SuppFileRow item in list)
			{
				writer.Write(item.Path);
				writer.Write("\r\n");
			}
		}


		private void WriteLogs(DelegateSerializableList list)
		{
			// Records are pulled from the active case's provider through a callback rather than
			// from the argument. Each log text is decrypted before it is written.
			Model.Model.MainModel.ActiveCase.Provider.GetLogs(
				(result) =>
				{
					LogRecord log = (LogRecord)result;
					string noencrlog = string.Format("[{0}] {1} : {2}\r\n", log.Category, log.Date,
								LanneTra.Utils.LogCryptor.Decrypt(log.Text));
					// The whole formatted line, including its own CRLF, is quoted, so each quoted
					// field ends with a line break inside the quotes and is followed by one more
					// CRLF.
					WriteStringWithReplase(noencrlog);
					writer.Write("\r\n");
				});
		}

		private void WriteFileList(List<HTMLReportClasses.File> list)
		{
			// An empty list writes nothing, not even the rule.
			if (list.Count == 0)
				return;
			writer.WriteLine("------------------------------------------------------------------------------");
			// The first entry decides the layout of the whole list: attributes are written as
			// labelled blocks, and anything else is written as a table.
			if (list[0].Type.V == "ATTRIBUTE") /* Attribute */
			{
				foreach (HTMLReportClasses.File file in list)
				{
					writer.WriteLine(string.Format("Name:{0}{1}", separator, file.Name));
					writer.WriteLine(string.Format("{0}:{1}{2}", file.Type.T, separator, file.Type.V));
					WriteMultirowList(file.Prop);
					writer.Write("\r\n");
				}
				writer.WriteLine("------------------------------------------------------------------------------");
			}
			else
			{
				writer.Write("Name\t");
				writer.Write("Type\t"); /* Type (Ext, etc) */
				// Hash columns appear in the header only when the first file has them, while each
				// row writes hashes based on its own file.
				if (list[0].MD5 != null)
				{
					writer.Write("MD5\t");
				}
				if (list[0].SHA1 != null)
				{
					writer.Write("SHA1\t");
				}
				// For files inside an archive, the common file-system columns and the size columns
				// are all left out.
				bool isZipPkt = list[0].InArchive;
				if (!isZipPkt)
				{
					foreach (string item in report.NewReportSettings.CommonFSPropertiesToAdd)
					{
						writer.Write(item + "\t");
					}
				}
				// Outside archives, the first property row, the common file-system properties
				// written above, is skipped in the header. For archived files, every property row
				// is listed.
				int start = isZipPkt ? 0 : 1;
				for (int i = start; i < list[0].Prop.Count; i++) /*other properties */
				{
					foreach (Item cell in list[0].Prop[i].Cells)
					{
						if (cell != null && cell.T != string.Empty)
							writer.Write(cell.T + "\t");
					}
				}
				writer.Write("\r\n");
				foreach (HTMLReportClasses.File file in list)
				{
					WriteStringWithReplase(file.Name);
					writer.Write("\t");
					writer.Write(file.Type.V + "\t");
					if (file.MD5 != null)
					{
						writer.Write(file.MD5.V + "\t");
					}
					if (file.SHA1 != null)
					{
						writer.Write(file.SHA1.V + "\t");
					}
					// A missing allocated size or size still writes a tab when its column is
					// selected, so the later columns stay under their headers.
					if (!isZipPkt && report.NewReportSettings.CommonFSPropertiesToAdd.Contains(strFsPropAllocatedSize))
					{
						if (file.AllocatedSize != null)
						{
							writer.Write(file.AllocatedSize.V + "\t");
						}
						else
						{
							writer.Write("\t");
						}
					}
					// Size may be null for folders and for "delete more 1024 files"
					if (!isZipPkt && report.NewReportSettings.CommonFSPropertiesToAdd.Contains(strFsPropSize))
					{
						if (file.Size != null)
						{
							writer.Write(file.Size.V + "\t");
						}
						else
						{
							writer.Write("\t");
						}
					}
					// Unlike the header, this loop starts at the first property row and skips
					// cells whose title is null.
					foreach (MultiRow property in file.Prop)
					{
						foreach (Item cell in property.Cells)
						{
							if (cell != null && cell.T != null && cell.T != string.Empty)
							{
								writer.Write(cell.V);
								writer.Write("\t");
							}
						}
					}
					writer.Write("\r\n");
				}
				writer.WriteLine("------------------------------------------------------------------------------");
			}
		}
		
		/// <summary>
		/// Writes chat messages as a table with a rule before it and an unterminated rule after it.
		/// </summary>
		private void WriteChatMList(List<ChatHistoryItem> msglist)
		{
			if (msglist.Count == 0)
				return;
			writer.WriteLine("------------------------------------------------------------------------------");
			// When the first message has no property rows, the header comes from the chat columns
			// chosen in the settings, otherwise from the titles of the first message's cells.
			if (msglist[0].Prop == null)
			{
				foreach (string item in report.NewReportSettings.ChatPropertiesToAdd)
				{
					writer.Write(item + "\t");
				}
			}
			else
			{
				foreach (MultiRow property in msglist[0].Prop)
				{
					foreach (Item cell in property.Cells)
					{
						writer.Write(cell.T + "\t");
					}
				}
			}
			writer.Write("\r\n");
			foreach (ChatHistoryItem item in msglist)
			{
				if (item.Prop != null)
				{
					foreach (MultiRow property in item.Prop)
					{
						foreach (Item cell in property.Cells)
						{
							writer.Write(cell.V + "\t");
						}
					}
					writer.Write("\r\n");
				}
				else
				{
					if (item.Sender != null)
					{
						writer.Write(item.Sender.V + "\t");
					}
					else if (report.NewReportSettings.ChatPropertiesToAdd.Contains(HTMLReport.strChatFrom))
					{
						writer.Write("\t");
					}
					if (item.To != null)
					{
						writer.Write(item.To.V + "\t");
					}
					else if (report.NewReportSettings.ChatPropertiesToAdd.Contains(HTMLReport.strChatTo))
					{
						writer.Write("\t");
					}
					if (item.Time != null)
					{
						writer.Write(item.Time.V + "\t");
					}
					else if (report.NewReportSettings.ChatPropertiesToAdd.Contains(HTMLReport.strChatTime))
					{
						writer.Write("\t");
					}
					if (item.Received != null)
					{
						writer.Write(item.Received.V + "\t");
					}
					else if (report.NewReportSettings.ChatPropertiesToAdd.Contains(HTMLReport.strChatReceived))
					{
						writer.Write("\t");
					}
					if (item.Text != null)
					{
						WriteStringWithReplase(item.Text.V);
						writer.Write("\t");
					}
					else if (report.NewReportSettings.ChatPropertiesToAdd.Contains(HTMLReport.strChatText))
					{
						writer.Write("\t");
					}
					writer.Write("\r\n");
				}
			}
			writer.Write("------------------------------------------------------------------------------");
		}

		/// <summary>
		/// Writes images as a table whose header is the cell titles of the first image, and then
		/// every cell value of each image, empty ones included.
		/// </summary>
		private void WriteHelloImages(List<ImageItem> list)
		{
			if (list.Count == 0)
			{
				return;
			}
			foreach (MultiRow row in list[0].Properties)
			{
				foreach (Item cell in row.Cells)
				{
					writer.Write(cell.T + "\t");
				}
			}
			writer.Write("\r\n");
			foreach (ImageItem item in list)
			{
				foreach (MultiRow row in item.Properties)
				{
					foreach (Item cell in row.Cells)
					{
						writer.Write(cell.V + "\t");
					}
				}
				writer.Write("\r\n");
			}
		}
		/// <summary>
		/// Writes mail messages as one row each under a header of the selected mail columns.
		/// </summary>
		private void WriteNemxMessage(List<Message> msglist)
		{
			if (msglist.Count == 0)
				return;
			// A leading line break separates the table from the text that came before it.
			writer.Write("\r\n");
			foreach (string item in report.NewReportSettings.MailPropertiesToAdd)
			{
				writer.Write(item + "\t");
			}
			writer.Write("\r\n");
			foreach (Message item in msglist)
			{

				if (item.Subject != null)
				{
					WriteStringWithReplase(item.Subject.V);
					writer.Write("\t");
				}
				else if (report.NewReportSettings.MailPropertiesToAdd.Contains(HTMLReport.strSubject))
				{
					writer.Write("\t");
				}
				if (item.From != null)
				{
					writer.Write(item.From.V + "\t");
				}
				else if (report.NewReportSettings.MailPropertiesToAdd.Contains(HTMLReport.strFrom))
				{
					writer.Write("\t");
				}
				
				if (item.To != null)
				{
					WriteStringWithReplase(item.To.V);
					writer.Write("\t");
				}
				else if (report.NewReportSettings.MailPropertiesToAdd.Contains(HTMLReport.strTo))
				{
					writer.Write("\t");
				}
				// Unlike Subject, From and To, the tab after CC and BCC depends only on whether
				// that label is selected. A CC value with the Cc label unselected is therefore
				// joined to the next field.
				if (item.CC != null)
				{
					WriteStringWithReplase(item.CC.V);
				}
				if (report.NewReportSettings.MailPropertiesToAdd.Contains(HTMLReport.strCc))
				{
					writer.Write("\t");
				}
				if (item.BCC != null)
				{
					WriteStringWithReplase(item.BCC.V);
				}
				
				if (report.NewReportSettings.MailPropertiesToAdd.Contains(HTMLReport.strBcc))
				{
					writer.Write("\t");
				}
				// Null cells are skipped entirely, while empty values still get their tab.
				foreach (MultiRow message in item.Prop)
				{
					foreach (Item prop in message.Cells)
					{
						if (prop != null)
						{
							if (prop.V != string.Empty)
							{
								writer.Write(prop.V);
							}
							writer.Write("\t");
						}
					}
				}
				// AuxInfo and InternetID add a column only when present, with no empty column when
				// absent.
				if (item.AuxInfo != null)
				{
					writer.Write(item.AuxInfo.V + "\t");
				}
				if (item.InternetID != null)
				{
					writer.Write(item.InternetID.V + "\t");
				}
				int index = 0;
				// Attachments are numbered from 1, each in its own quoted field, and Type and Size
				// are appended only when they are not empty.
				foreach (Attachment attach in item.Atts)
				{
					index++;
					WriteStringWithReplase(string.Format("Attacment {0}: {1};", index, attach.Name));
					if (attach.Type != string.Empty)
					{
						writer.Write(string.Format("Type: {0};", attach.Type));
					}
					if (attach.Size != string.Empty)
					{
						writer.Write(string.Format("{0}: {1};", HTMLReport.strSize, attach.Size));
					}
					writer.Write("\t");
				}
				writer.Write("\r\n");
				
			}
			writer.WriteLine("------------------------------------------------------------------------------");
		}
		private void WriteRegistryStorage(RegistryStorage storage)
		{
			// Writes the storage header from the template, then each folder followed by a rule.
			WriteStorageHeader(storage);

			foreach (RegistryFolder folder in storage.Folders)
			{
				WriteRegistryFolder(folder);
				writer.WriteLine("------------------------------------------------------------------------------");
			}
		}

		private void WriteRegistryFolder(RegistryFolder folder)
		{
			// Writes a "Name(count)" line and the folder's properties, then "---". A folder with
			// no items stops there.
			writer.WriteLine(string.Format("{0}({1})", folder.Name, folder.Count));
			WriteMultirowList(folder.Properties);
			writer.WriteLine("---");
			if (folder.Items.Count < 1)
			{
				return;
			}
			//write data header
			RegistryRecord rec = folder.Items[0];
			//it should be folder name, but it fails in tests
			writer.Write(rec.Name.T + "\t");
			// Header columns follow which optional fields the first record has. Every record is
			// then written by its own fields, and Name must never be null.
			if (rec.Data != null)
			{
				writer.Write(rec.Data.T + "\t");
			}
			if (rec.Type != null)
			{
				writer.Write(rec.Type.T + "\t");
			}
			if (rec.MD5 != null)
			{
				writer.Write(rec.MD5.T + "\t");
			}
			if (rec.SHA1 != null)
			{
				writer.Write(rec.SHA1.T + "\t");
			}
			writer.Write("\r\n");
			//write data
			foreach (RegistryRecord item in folder.Items)
			{
				writer.Write(item.Name.V + "\t");
				if (item.Data != null)
				{
					writer.Write(item.Data.V + "\t");
				}
				if (item.Type != null)
				{
					writer.Write(item.Type.V + "\t");
				}
				if (item.MD5 != null)
				{
					writer.Write(item.MD5.V + "\t");
				}
				if (item.SHA1 != null)
				{
					writer.Write(item.SHA1.V + "\t");
				}
				writer.Write("\r\n");
			}
		}

		private void WriteOleStorage(OleStorage storage)
		{
			// Each folder property becomes a "Title :\t " line followed by its value in quotes.
			WriteStorageHeader(storage);

			foreach (OleFolder folder in storage.Folders)
			{
				writer.WriteLine(string.Format("{0}({1})", folder.Name, folder.Count));
				foreach (Item p in folder.Properties)
				{
					writer.Write(string.Format("{0} :{1} ", p.T, separator));
					WriteStringWithReplase(p.V);
					writer.Write("\r\n");
				}
				writer.WriteLine("------------------------------------------------------------------------------");
			}
		}

		private void WriteIEStorage(IEStorage storage)
		{
			WriteStorageHeader(storage);
			List<string> ielist;
			// The browser is picked by a case-insensitive search of the description, in this
			// order: "firefox", then "chrome", then Internet Explorer for anything else. The
			// chosen list gives both the header and the column order.
			if (storage.Description.ToLower().Contains("firefox"))
			{
				foreach (string item in report.NewReportSettings.FirefoxPropertiesToAdd)
				{
					writer.Write(item + "\t");
				}
				ielist = report.NewReportSettings.FirefoxPropertiesToAdd;

			}
			else if (storage.Description.ToLower().Contains("chrome"))
			{
				foreach (string item in report.NewReportSettings.ChromePropertiesToAdd)
				{
					writer.Write(item + "\t");
				}
				ielist = report.NewReportSettings.ChromePropertiesToAdd;
			}
			else
			{
				foreach (string item in report.NewReportSettings.IEPropertiesToAdd)
				{
					writer.Write(item + "\t");
				}
				ielist = report.NewReportSettings.IEPropertiesToAdd;
			}
			writer.Write("\r\n");
			foreach (IERecord rec in storage.Records)
			{
				// For each selected column label, the first cell in the record with that title is
				// written. For example, with columns [URL, Title] and only URL present, the row is
				// "url\t\t".
				foreach (string b in ielist)
				{
					bool isEmpty = true;
					foreach (MultiRow file in rec.Properties)
					{
						bool isFind = false;
						foreach (Item column in file.Cells)
						{
							if (column.T == b)
							{
								// Header values are flattened to one line and quoted, and the
								// result is stored back into the cell, so the record itself is
								// changed.
								if (column.T == "Header")
								{
									column.V = column.V.Replace("\r\n", " ");
									column.V = column.V.Replace("\"", "\"\"");
									column.V = string.Format("\"{0}\"", column.V);

								}
								writer.Write(column.V);
								writer.Write("\t");
								isFind = true;
								isEmpty = false;
								break;
							}
						}
						if (isFind)
						{
							break;
						}
					}
					if (isEmpty)
					{
						writer.Write("\t");
					}
				}
				writer.Write("\r\n");
			}
		}

		/// <summary>
		/// Writes each property row as "Title:\t Value\t" pairs on one line. A null list writes
		/// nothing.
		/// </summary>
		private void WriteMultirowList(List<MultiRow> list)
		{
			if (list == null)
			{
				return;
			}
			foreach (MultiRow row in list)
			{
				// keystrokes.xml properties.
				if (row != null)
				{
					// Rows whose first three titles are all null, or all empty, are skipped, but a
					// mix of null and empty is not. Every row that gets this far must have at
					// least three cells.
					if ( row.Cells[0].T == null && row.Cells[1].T == null && row.Cells[2].T == null)
					{
						continue;
					}
					if (row.Cells[0].T == "" && row.Cells[1].T == "" && row.Cells[2].T == "") 
					{
						continue;
					}
				}
				else
				{
					continue;
				}
				foreach (Item cell in row.Cells)
				{
					if (cell != null && cell.T != null && cell.T != string.Empty)
					{
						string tildaIfNoT = string.Format("{0}:{1} {2}{1}", cell.T, separator, cell.V);
						writer.Write(tildaIfNoT);
					}
					else
					{
						// An untitled or null cell writes two tabs, the same column width as a
						// titled pair.
						writer.Write("\t\t");
					}
				}
				writer.Write("\r\n");
			}
		}
		private void WriteStorageHeader(Table storage)
		{
			WriteStorageHeader(storage.Name, storage.Description, storage.Source);
		}

		private void WriteStorageHeader(string name, string description, string source)
		{
			// The storage name, description and source fill {0}, {1} and {2} of the storage header
			// template.
			string templ = GetTemplateString("csv_storageheader");
			writer.Write(string.Format(templ, name, description, source));
		}

		#endregion

		#endregion
		#region ReportWriter Stack Processing

		public void RememberPosition()
		{
			// BaseStream.Position counts only flushed bytes. It is accurate here because the
			// public write methods flush in finally.
			long ln = ((StreamWriter)writer).BaseStream.Position;
			positionstack.Add(ln);
		}

		public void WriteAtLastPosition(string data)
		{
			StreamWriter w = (StreamWriter)writer;
			// Pops the most recently remembered offset. An empty stack throws
			// ArgumentOutOfRangeException.
			long pos = positionstack[positionstack.Count - 1];
			positionstack.RemoveAt(positionstack.Count - 1);
			// Steps 12 bytes back from the remembered offset. Data longer than those 12 bytes
			// overwrites whatever was written after the offset.
			w.BaseStream.Seek(pos - 12, SeekOrigin.Begin);
			writer.Write(data);
			// The flush has to come before seeking back to the end, or the buffered text would
			// land at the end instead of the patched spot.
			writer.Flush();
			// Returning to the end lets later writes append after the patch instead of overwriting
			// the output.
			w.BaseStream.Seek(0, SeekOrigin.End);
		}
		#endregion

		public void Dispose()
		{
			// Closing the StreamWriter flushes it and also closes the stream passed to the
			// constructor.
			writer.Close();
		}


		public static string GetTemplateString(string templateName)
		{
			// Loads a named report template from resources as ASCII text, and both streams are
			// disposed after it is read.
			using (Stream templateStream = Model.Model.MainModel.ResourceManager.GetReportTemplateStream(templateName))
			{
				using (TextReader reader = new StreamReader(templateStream, Encoding.ASCII))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
