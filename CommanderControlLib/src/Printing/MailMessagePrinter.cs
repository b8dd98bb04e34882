/*
 * Prints a collection of mail message nodes one page at a time, with OnNextPage called once per
 * page. Each message is read and turned into a list of page print iterators: common header fields,
 * attachment list, RFC header, then bodies. The printer walks that list and then moves to the next
 * message through the enumerator. The enumerator, the current part and its index are shared state
 * advanced by NextPrintPart. Reset rewinds to the first message, and Dispose frees the parts and
 * both fonts. When settings are not Custom, To, Cc, Bcc and the attachment list print, but the
 * detailed header and RFC header do not.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tarpan.Printing;
using dorlafen.Interfaces.Email;
using LanneTra.Nodes.Storage.NEMX;
using System.Collections;
using LanneTra.NodesLogic;
using System.Drawing;
using System.IO;
using System.Globalization;

namespace CommanderControlLib.Printing
{
	class MailMessagePrinter : IDisposable
	{
		private INodeCollection messageNodes;
		private IEnumerator messageEnum;
		/// <summary>
		/// Holds the parts of the current message only. They are disposed and rebuilt each time a
		/// new message is loaded.
		/// </summary>
		private List<IPagePrintIterator> messagePrintParts = new List<IPagePrintIterator>();
		private IPagePrintIterator currPrintPart;
		/// <summary>
		/// Reset sets this to 0 with an empty list. The next NextPrintPart call then increments it
		/// to 1, which is at least Count 0, so the first message gets loaded.
		/// </summary>
		private int currPrintPartIndex;
		private PrintSettings settings;
		/// <summary>
		/// Margin bounds of the latest page. HTML body parts take this rectangle when they are
		/// built.
		/// </summary>
		private Rectangle pagePrintRect;
		/// <summary>
		/// Shared by all text parts and disposed in Dispose, so parts must not print after
		/// disposal.
		/// </summary>
		private Font textFont = new Font(Common.Config.DefaultFont.Name, 12, FontStyle.Regular);
		private Font bodyHeaderFont = new Font(Common.Config.DefaultFont.Name, 12, FontStyle.Bold);

		public MailMessagePrinter(INodeCollection nodes, PrintSettings settings)
		{
			this.messageNodes = nodes;
			this.settings = settings;
			Reset();
		}

		/// <summary>
		/// Returns true when every part of every message has printed, and false when another page
		/// is needed. A part whose PrintPage returns true has finished and reports where it ended
		/// in pageOffset. The next part then starts at that offset on the same page. When PrintPage
		/// returns false, the page is full and the same part continues on the next call.
		/// </summary>
		public bool OnNextPage(System.Drawing.Printing.PrintPageEventArgs ev)
		{
			// Captured before any parts are built in this call, so a message's HTML body gets the
			// margins of the page where that message starts.
			pagePrintRect = ev.MarginBounds;

			int pageOffset = 0;
			bool newPageFlag = false;
			// On the first call currPrintPart is null and pageOffset is 0, so the first message's
			// first part is loaded and initialised at the top of the page.
			while (currPrintPart == null || currPrintPart.PrintPage(ev, out pageOffset))
			{
				this.currPrintPart = NextPrintPart(pageOffset, out newPageFlag);
				if (currPrintPart == null)
				{
					return true;
				}
				// The part is initialised at offset 0 and the loop stops. It then prints from the
				// top on the next OnNextPage call, instead of after the previous message on this
				// page.
				if (newPageFlag)
				{
					// force new page
					currPrintPart.Init(0);
					break;
				}
				currPrintPart.Init(pageOffset);
			}

			return false;
		}

		public void Reset()
		{
			// A fresh enumerator starts again from the first message. The cleared part list makes
			// the next NextPrintPart load it.
			this.messageEnum = this.messageNodes.GetEnumerator();
			currPrintPartIndex = 0;
			ClearPrintParts();
		}

		#region IDisposable Members
		public void Dispose()
		{
			ClearPrintParts();
			this.textFont.Dispose();
			this.bodyHeaderFont.Dispose();
		}
		#endregion

		private void ClearPrintParts()
		{
			// Each part is disposed before the list is emptied, so resources are released for
			// parts that never finished printing.
			foreach (IPagePrintIterator ppi in messagePrintParts)
			{
				ppi.Dispose();
			}
			messagePrintParts.Clear();
		}

		/// <summary>
		/// Advances to the next part of the current message. Once that message's parts run out, it
		/// loads the next message and returns its first part, or returns null when no messages
		/// remain.
		/// </summary>
		private IPagePrintIterator NextPrintPart(int pageOffset, out bool newPage)
		{
			newPage = false;
			this.currPrintPartIndex++;
			if (currPrintPartIndex >= messagePrintParts.Count)
			{
				if (messageEnum.MoveNext())
				{
					// A new page is requested only when OnNewPage is set and the previous part did
					// not end at the top (offset 0). For example, an offset of 350 forces a page
					// break, while an offset of 0 does not need one.
					if (this.settings.OnNewPage && pageOffset != 0)
					{
						newPage = true;
					}
					this.currPrintPartIndex = 0;
					INode node = messageEnum.Current as INode;
					// Loads the message's data before BuildPrintParts reads its fields. Every
					// enumerated item is assumed to be an INode.
					node.Read();
					BuildPrintParts(node as NEMX_MessageNode);
				}
				else
				{
					return null;
				}
			}

			return messagePrintParts[currPrintPartIndex];
		}

		private void BuildPrintParts(NEMX_MessageNode message)
		{
			ClearPrintParts();

			// Without custom settings, body selection always starts from Any, overwriting the
			// stored value.
			if (!settings.Custom)
			{
				settings.bodiesToInclude = BodiesToInclude.Any;
			}

			// Any is narrowed to a single body, preferring text over HTML over RTF, so only one
			// body prints. This writes to the shared settings, so the requested choice is restored
			// once this message's parts are built.
			BodiesToInclude requestedBodies = settings.bodiesToInclude;
			// When Bodies is null or holds none of the three kinds, the value stays Any, and each
			// body method below adds nothing.
			if (settings.bodiesToInclude == BodiesToInclude.Any && message.Bodies != null)
			{
				if (message.Bodies.Plain != null || message.Bodies.Unicode != null)
				{
					settings.bodiesToInclude = BodiesToInclude.Text;
				}
				else if (message.Bodies.Html != null)
				{
					settings.bodiesToInclude = BodiesToInclude.Html;
				}
				else if (message.Bodies.Rtf != null)
				{
					settings.bodiesToInclude = BodiesToInclude.Rtf;
				}
			}

			// Parts are added in print order: header fields, attachment list, RFC header, then the
			// selected body.
			AddCommonFields(message);
			AddAttachList(message);
			AddRfcHeader(message);
			AddPlainTextBody(message);
			AddRtfBody(message);
			AddHtmlBody(message);
			settings.bodiesToInclude = requestedBodies;
		}

		/// <summary>
		/// Subject and From always print. To, Cc and Bcc print when selected or when settings are
		/// not Custom. Cc and Bcc list every address followed by "; ".
		/// </summary>
		private void AddCommonFields(NEMX_MessageNode node)
		{
			StringBuilder headerBuilder = new StringBuilder();
			headerBuilder.Append(PrintHeaders.strSubject);
			headerBuilder.Append(": ");
			headerBuilder.Append(node.Subject);
			headerBuilder.Append("\n");
			headerBuilder.Append(PrintHeaders.strFrom);
			headerBuilder.Append(": ");
			headerBuilder.AppendLine(node.From);
			if (settings.To || !settings.Custom)
			{
				headerBuilder.Append(PrintHeaders.strTo);
				headerBuilder.Append(": ");
				headerBuilder.AppendLine(node.To);
			}

			if (node.Recipients != null)
			{
				if (settings.Cc || !settings.Custom)
				{
					if (node.Recipients != null && node.Recipients.Cc != null)
					{
						headerBuilder.Append(PrintHeaders.strCc + ": ");
						foreach (NEMX_RecipientNode rec in node.Recipients.Cc)
						{
							headerBuilder.Append(rec.EmailAddress);
							headerBuilder.Append("; ");
						}
						headerBuilder.AppendLine();
					}
				}
				if (settings.Bcc || !settings.Custom)
				{
					if (node.Recipients != null && node.Recipients.Bcc != null)
					{
						headerBuilder.Append(PrintHeaders.strBcc + ": ");
						foreach (NEMX_RecipientNode rec in node.Recipients.Bcc)
						{
							headerBuilder.Append(rec.EmailAddress);
							headerBuilder.Append("; ");
						}
						headerBuilder.AppendLine();
					}
				}
			}

			// Detailed fields print only with custom settings. A date prints only when it is later
			// than DateTime.MinValue, which skips unset dates.
			if (settings.DetailedHeader && settings.Custom)
			{
				if (node.CreationDate > DateTime.MinValue)
				{
					headerBuilder.Append(PrintHeaders.strEmailCreated + ": ");
					headerBuilder.Append(node.CreationDate);
					headerBuilder.AppendLine();
				}
				if (node.SentDate > DateTime.MinValue)
				{
					headerBuilder.Append(PrintHeaders.strEmailSend + ": ");
					headerBuilder.Append(node.SentDate);
					headerBuilder.AppendLine();
				}
				if (node.ReceivedDate > DateTime.MinValue)
				{
					headerBuilder.Append(PrintHeaders.strEmailReceived + ": ");
					headerBuilder.Append(node.ReceivedDate);
					headerBuilder.AppendLine();
				}
				if (node.ModificationDate > DateTime.MinValue)
				{
					headerBuilder.Append(PrintHeaders.strEmailModified + ": ");
					headerBuilder.Append(node.ModificationDate);
					headerBuilder.AppendLine();
				}
				if (node.DeletedDate > DateTime.MinValue)
				{
					headerBuilder.Append(PrintHeaders.strEmailDeleted + ": ");
					headerBuilder.Append(node.DeletedDate);
					headerBuilder.AppendLine();
				}

				string strVal = "";
				// Priority maps -1 to low, 0 to normal and 1 to high. Any other value prints an
				// empty string.
				if (node.Priority == -1)
				{
					strVal = PrintHeaders.strImportanceLow;
				}
				else if (node.Priority == 0)
				{
					strVal = PrintHeaders.strImportanceNormal;
				}
				else if (node.Priority == 1)
				{
					strVal = PrintHeaders.strImportanceHigh;
				}
				headerBuilder.Append(PrintHeaders.strPriority + ": ");
				headerBuilder.AppendLine(strVal);

				// Importance uses a different scale: 0 is low, 1 is normal and 2 is high.
				if (node.Importance == 0)
				{
					strVal = PrintHeaders.strImportanceLow;
				}
				else if (node.Importance == 1)
				{
					strVal = PrintHeaders.strImportanceNormal;
				}
				else if (node.Importance == 2)
				{
					strVal = PrintHeaders.strImportanceHigh;
				}
				headerBuilder.Append(PrintHeaders.strImportance + ": ");
				headerBuilder.AppendLine(strVal);

				headerBuilder.Append(PrintHeaders.strClass + ": ");
				headerBuilder.AppendLine(node.MessageClass);
				headerBuilder.Append(PrintHeaders.strInternetId + ": ");
				headerBuilder.AppendLine(node.InternetMessageId);
				headerBuilder.Append(PrintHeaders.strSize + ": ");
				headerBuilder.Append(node.MessageSize);
				headerBuilder.AppendLine();
				headerBuilder.Append(PrintHeaders.strSenderName + ": ");
				headerBuilder.AppendLine(node.SenderName);
				headerBuilder.Append(PrintHeaders.strSenderEmail + ": ");
				headerBuilder.AppendLine(node.SenderEmail);
				headerBuilder.Append(PrintHeaders.strSensetivity + ": ");
				headerBuilder.Append(node.Sensitivity);
				headerBuilder.AppendLine();
				headerBuilder.Append(PrintHeaders.strEncrypted + ": ");
				headerBuilder.Append(node.Encrypted);
				headerBuilder.AppendLine();
				headerBuilder.Append(PrintHeaders.strRead + ": ");
				headerBuilder.Append(node.Read);
				headerBuilder.AppendLine();
			}
			// The extra blank line separates the header block from the parts that follow.
			headerBuilder.AppendLine();
			messagePrintParts.Add(new TextPagePrintIterator(headerBuilder.ToString(), this.textFont));
		}
		
		/// <summary>
		/// Adds a fixed "Attachments:" caption followed by one attachment name per line. It runs
		/// when the list is selected or settings are not Custom, and only if the message has
		/// attachments.
		/// </summary>
		private void AddAttachList(NEMX_MessageNode node)
		{
			if (settings.AttachmentList || !settings.Custom)
			{
				if (node.Attachments != null)
				{
					StringBuilder attachListBuider = new StringBuilder();
					attachListBuider.AppendLine("Attachments:");
					foreach (NEMX_AttachmentNode attach in node.Attachments.Nodes)
					{
						attachListBuider.AppendLine(attach.Name);
					}
					messagePrintParts.Add(new TextPagePrintIterator(attachListBuider.ToString(), this.textFont));
				}
			}
		}

		private void AddRfcHeader(NEMX_MessageNode node)
		{
			// Only with custom settings that ask for the RFC header. The whole header stream is
			// read with StreamReader's default encoding detection.
			if (settings.RfcHeader && settings.Custom && node.Header != null)
			{
				string bodyStr = string.Empty;
				using (SessionsWrapper.IStream iStream = node.Header.GetFileStream())
				{
					using (StreamReader reader = new StreamReader(iStream.CsStream))
					{
						bodyStr = reader.ReadToEnd();
					}
				}

				// Each section is two parts: a bold caption, then the content in the regular font.
				messagePrintParts.Add(new TextPagePrintIterator("\nRFC header:\n", this.bodyHeaderFont));
				messagePrintParts.Add(new TextPagePrintIterator(bodyStr, this.textFont));
			}
		}

		private void AddPlainTextBody(NEMX_MessageNode node)
		{
			if (node.Bodies == null)
			{
				return;
			}

			// The Unicode body is preferred over the plain one. Plain is read as ASCII, and
			// Unicode is read as UTF-16 via Encoding.Unicode.
			bool hasTextBody = node.Bodies.Plain != null || node.Bodies.Unicode != null;
			if (hasTextBody)
			{
				if (settings.bodiesToInclude == BodiesToInclude.Text
					|| settings.bodiesToInclude == BodiesToInclude.Any)
				{
					string bodyStr = string.Empty;
					Encoding encoding = Encoding.ASCII;

					IBody body = node.Bodies.Plain;
					if (node.Bodies.Unicode != null)
					{
						body = node.Bodies.Unicode;
						encoding = Encoding.Unicode;
					}
					using (SessionsWrapper.IStream iStream = body.GetFileStream())
					{
						using (StreamReader reader = new StreamReader(iStream.CsStream, encoding))
						{
							bodyStr = reader.ReadToEnd();
						}
					}

					messagePrintParts.Add(new TextPagePrintIterator("\nPlain text body:\n", this.bodyHeaderFont));
					messagePrintParts.Add(new TextPagePrintIterator(bodyStr, this.textFont));
				}
			}
		}

		private void AddRtfBody(NEMX_MessageNode node)
		{
			if (node.Bodies == null)
			{
				return;
			}

			// The RTF text is decoded with the current culture's ANSI code page and laid out by
			// RtfPagePrintIterator.
			if (node.Bodies.Rtf != null)
			{
				if (settings.bodiesToInclude == BodiesToInclude.Rtf
					|| settings.bodiesToInclude == BodiesToInclude.Any)
				{
					string bodyStr = string.Empty;

					using (SessionsWrapper.IStream iStream = node.Bodies.Rtf.GetFileStream())
					{
						using (StreamReader reader = new StreamReader(
							iStream.CsStream, Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage)))
						{
							bodyStr = reader.ReadToEnd();
						}
					}

					messagePrintParts.Add(new TextPagePrintIterator("\nRTF body:\n", this.bodyHeaderFont));
					messagePrintParts.Add(new RtfPagePrintIterator(bodyStr));
				}
			}
		}

		private void AddHtmlBody(NEMX_MessageNode node)
		{
			if (node.Bodies == null)
			{
				return;
			}

			// The HTML body is read as UTF-16. Its iterator gets pagePrintRect, which holds the
			// margins of the page on which this message's parts were built.
			if (node.Bodies.Html != null)
			{
				if (settings.bodiesToInclude == BodiesToInclude.Html
					|| settings.bodiesToInclude == BodiesToInclude.Any)
				{
					string bodyStr = "";
					using (SessionsWrapper.IStream iStream = node.Bodies.Html.GetFileStream())
					{
						using (StreamReader reader = new StreamReader(iStream.CsStream, Encoding.Unicode))
						{
							bodyStr = reader.ReadToEnd();
						}
					}

					messagePrintParts.Add(new TextPagePrintIterator("\nHTML body:\n", this.bodyHeaderFont));
					messagePrintParts.Add(new HtmlPagePrintIterator(bodyStr, this.pagePrintRect));
				}
			}
		}
	}
}
