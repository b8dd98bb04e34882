/*
 * Turns a mail store into an HTML report. ProcessEmail first builds the table header from the
 * selected mail properties, records which grouped columns exist, writes the header, and then hands
 * over to the base ProcessEmail inside the same element. RecursiveReadNEMX walks a folder tree
 * through DeterminatedRead. For each message child it serializes a Message row holding the
 * selected fields, dates, attributes and attachments, and it recurses into every other child with
 * a deeper indent. The four *Needed flags are shared between these two steps: they are written by
 * the header pass and read for every message row. The chat, file system, browser and registry
 * overrides are empty, so only mail data reaches this report.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LanneTra.Reports
{
	using Model;
	using NativeWrappers;
	using Nodes.Storage.NEMX;
	using NodesLogic;
	using System.Diagnostics;
    using Nodes.Storage.IECache;
    using Nodes.Storage.Registry;

	/// <summary>
	/// Writes an HTML mail report: one table for each mail folder, with columns built from the
	/// message properties the user selected.
	/// </summary>
	class HTMLEmailReport : HTMLReport
    {
        #region static types -- report properties lists
        /// <summary>
        /// These lists only sort property names into groups. ProcessEmail tests names against them
        /// in the order recipients, properties, attributes, dates, so a name found in two lists
        /// would go to the first group that matches.
        /// </summary>
        private static List<string> DateProperties = InitializeDateProperties();
        private static List<string> RecipientProperties = InitializeRecipientProperties();
        private static List<string> PropertyProperties = InitializePropertyProperties();
        private static List<string> AttributeProperties = InitializeAttributeProperties();

        /// <summary>
        /// The names here are boolean flags. RecursiveReadNEMX writes them through the bool
        /// overload of AddIfNeeded, so each one appears as "yes" or "no" in the Attributes column.
        /// </summary>
        private static List<string> InitializeAttributeProperties()
        {
            List<string> list = new List<string>();
            list.AddRange(new string[] { strEncrypted, strUnmodified, strReplyReq, strFromMe, strRead, strDeleted });
            return list;
        }

        /// <summary>
        /// Selecting any number of these names adds only one "Properties" column. Their values are
        /// written into message.Properties, one Item for each selected name.
        /// </summary>
        private static List<string> InitializePropertyProperties()
        {
            List<string> list = new List<string>();
            list.AddRange(new string[] { 
                strSize,
                strClass,
                strSensetivity,
                strImportance,
                strSenderAddressType,
                strSenderName,
                strSenderEmail,
                strPriority,
                strInfo,
                strInternetId
            });
            return list;
        }

        /// <summary>
        /// To, Cc and Bcc fill message.Recipients. For each of them, the text that includes groups
        /// is used first and the plain recipient list is the fallback.
        /// </summary>
        private static List<string> InitializeRecipientProperties()
        {
            List<string> list = new List<string>();
            list.AddRange(new string[] { strTo, strCc, strBcc });
            return list;
        }

        /// <summary>
        /// A date from this list is written only when the message's value differs from
        /// DateTime.MinValue, so a selected date can still be missing from a row.
        /// </summary>
        private static List<string> InitializeDateProperties()
        {
            List<string> list = new List<string>();
            list.AddRange(new string[] {
                strEmailCreated,
                strEmailSend,
                strEmailReceived,
                strEmailModified,
                strEmailDeleted
            });
            return list;
        }
        #endregion

		/// <summary>
		/// The constructor copies these two values into the base fields xsltStyleSheet and fileExt.
		/// </summary>
		private static string stylesheetName = "email_report.xslt";
		private static string ext = ".html";

        /// <summary>
        /// All four flags start false and are reassigned during the ProcessEmail column pass. If no
        /// mail properties are selected, the flags stay false and no placeholder items are added to
        /// any row.
        /// </summary>
        bool datesNeeded = false;

        bool recipientsNeeded = false;
        bool propertiesNeeded = false;
        bool attributesNeeded = false;

        private SummaryReportClasses.ReportKeeper reportKeeper = new SummaryReportClasses.ReportKeeper();

        /// <summary>
        /// Only base-class state is set here: the report type, the stylesheet and the file
        /// extension. The column setup waits until ProcessEmail runs.
        /// </summary>
        public HTMLEmailReport()
        {
            reportSettings.ReportType = ReportTypes.HTML_Email;
            xsltStyleSheet = stylesheetName;
            fileExt = ext;
        }

		/// <summary>
		/// Chat and file system nodes produce no output in this report.
		/// </summary>
		protected override void ChatProcess(INode workNode)
		{
		}
		protected override void FSProcess(INode workNode)
		{
		}

        /// <summary>
        /// Browser history nodes are also ignored by this report.
        /// </summary>
        protected override void ReadFireFox(INode node)
        {
        }

        protected override void ReadIE(INode node)
        {
        }

        /// <summary>
        /// Registry nodes are ignored as well, whatever the indent.
        /// </summary>
        protected override void RecursiveReadRegistry(INode node, int indent)
        {

        }

		/// <summary>
		/// Process email
		/// </summary>
		protected override void ProcessEmail(INode workNode)
		{
					// Body and Attachments are always the first two columns, with widths 800 and
					// 100. The selected properties are then added after them or inserted before
					// them.
					HTMLReportClasses.Options options = new HTMLReportClasses.Options();
                    options.Columns.Add(new HTMLReportClasses.TableColumn(strBody, 800));
                    options.Columns.Add(new HTMLReportClasses.TableColumn("Attachments", 100));
                    // Despite their names, these flags turn true once their group column has been
                    // added. After that, a second name from the same group adds no new column.
                    bool recipientsNotAdded = false;
                    bool datesNotAdded = false;
                    bool propertiesNotAdded = false;
                    bool attributesNotAdded = false;

					// Recipient, property, attribute and date entries each collapse into one
					// shared column, however many of their fields are selected. For example, To,
					// Cc and Bcc give a single "Recipients" column.
					foreach (string propertyStr in reportSettings.MailPropertiesToAdd)
					{
						// Worked example: with the selection [Subject, To, From], the list starts
						// as [Body, Attachments]. Subject is inserted first to give [Subject,
						// Body, Attachments]. To then appends Recipients. From is inserted last,
						// giving [From, Subject, Body, Attachments, Recipients].
						if (propertyStr == strFrom || propertyStr == strSubject)
						{
                            // From and Subject go in front of the other columns; each one inserted
                            // later lands in front of the one before it.
                            options.Columns.Insert(0, new HTMLReportClasses.TableColumn(propertyStr));
						}

						else if (RecipientProperties.Contains(propertyStr))
						{
							// Only the first recipient name in the selection creates the column,
							// with width 150.
							if (!recipientsNotAdded)
							{
								options.Columns.Add(new HTMLReportClasses.TableColumn("Recipients", 150));
                                recipientsNotAdded = true;
							}
						}
						else if (PropertyProperties.Contains(propertyStr))
						{
							if (!propertiesNotAdded)
							{
								options.Columns.Add(new HTMLReportClasses.TableColumn("Properties"));
                                propertiesNotAdded = true;
							}
						}
						else if (AttributeProperties.Contains(propertyStr))
						{
							if (!attributesNotAdded)
							{
								options.Columns.Add(new HTMLReportClasses.TableColumn("Attributes"));
                                attributesNotAdded = true;
							}
						}
						else if (DateProperties.Contains(propertyStr))
						{
							if (!datesNotAdded)
							{
								options.Columns.Add(new HTMLReportClasses.TableColumn("Dates", 150));
                                datesNotAdded = true;
							}
						}
						else
						{
                            // A name that fits no group gets its own column with no width given.
                            // If a name appears twice in the selection, it gets two columns.
                            options.Columns.Add(new HTMLReportClasses.TableColumn(propertyStr));
						}
                        // The per-group flags are copied on every pass, so after the loop they
                        // match the final column set and the message loop relies on them.
                        propertiesNeeded = propertiesNotAdded;
                        datesNeeded = datesNotAdded;
                        attributesNeeded = attributesNotAdded;
                        recipientsNeeded = recipientsNotAdded;

					}
                    // The options element is opened before the base call, so everything
                    // base.ProcessEmail writes is nested after the serialized options and
                    // TableWidth.
                    using (ElementGuard workWork = new ElementGuard(currentWriter, options))
                    {
                        currentWriter.SerializeObject(options);
                        // TableWidth is read from options after every column has been added, so it
                        // matches the final column set.
                        currentWriter.WriteElementString("TableWidth", options.TableWidth.ToString());                    
                        
							
							// The base call comes last so that the *Needed flags already describe
							// the columns when message rows are built.
							base.ProcessEmail(workNode);
						}
		}

        /// <summary>
        /// Adds a named value only when that property was selected for the report.
        /// </summary>
        protected void AddIfNeeded(string propertyStr, string valueToAdd, List<Item> listForAdding)
		{
			// The value is added as given, even when it is empty, as long as the name is selected.
			// Unselected names add nothing.
			if (reportSettings.MailPropertiesToAdd.Contains(propertyStr))
			{
                listForAdding.Add(new Item(propertyStr, valueToAdd));
			}
		}

		/// <summary>
		/// Same selection rule as the string overload; only the value is formatted differently.
		/// </summary>
		protected void AddIfNeeded(string propertyStr, bool valueToAdd, List<Item> listForAdding)
		{
			if (reportSettings.MailPropertiesToAdd.Contains(propertyStr))
			{
				// Boolean values are written as "yes" or "no".
				listForAdding.Add(new Item(propertyStr, valueToAdd ? "yes" : "no"));
			}
		}

		/// <summary>
		/// Writes one NEMXFolder element and recurses into subfolders with indent plus one. Nodes
		/// that are not IDeterminatedNode are skipped.
		/// </summary>
		protected override void RecursiveReadNEMX(INode node, int indent)
		{
            // Checked before each folder, so an abort stops the walk at the next folder boundary.
            if (Aborted)
            {
                // This exception is rethrown by the catch further down, so an abort passes through
                // every level of recursion instead of being traced and swallowed.
                throw new AbortReadingException();
            }

            // A node that is not an IDeterminatedNode returns before AddRef is called, so it needs
            // no FreeForCleaning.
            IDeterminatedNode determinatedNode = node as IDeterminatedNode;
            if (determinatedNode == null)
            {
                return;
            }

            // currentNode is set before the progress update, so it names the folder being read
            // while its children are processed.
            currentNode = node;
            OnUpdateProgress(Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));
            try
            {
                StorageNode storageNode = node as StorageNode;
                if (storageNode != null)
                {
                    // The AddRef here is balanced by FreeForCleaning in the finally block, which
                    // runs even when reading fails.
                    storageNode.AddRef();
                }
                // Each folder gets its own NEMXFolder element. Indent and folder name come first,
                // and subfolders are written as nested elements inside it.
                using (ElementGuard newfolder = new ElementGuard(currentWriter, "NEMXFolder"))
                {                    
                    newfolder.WriteElement("Indent", indent.ToString());                    
                    newfolder.WriteElement("NemxFolderName", node.Name);
                    newfolder.RememberPosition();

                    // Only message children of this folder are counted; each recursive call keeps
                    // its own counter for its subfolders.
                    int count = 0;
                    determinatedNode.DeterminatedRead((child, _continue) =>
                    {
                        // Despite the name, this flag becomes true right after ExportMessages
                        // returns. If ExportMessages throws, it stays false and innerExport keeps
                        // its earlier value.
                        bool exportToFolderFailed = false;
                        try
                        {
                            // With Including.Checked only checked children are reported; with
                            // Including.All every child is reported.
                            if ((child.IsChecked && reportSettings.IncludeNEMX == Including.Checked) || reportSettings.IncludeNEMX == Including.All)
                            {
                                if (child.CheckState == NodeCheckState.Checked && innerExport &&
                                    reportSettings.MailExportMessagesToFolder
                                    )
                                {
                                    // folderPath starts empty and is passed by reference to
                                    // ExportMessages.
                                    string folderPath = "";
                                    // innerExport is cleared after the export so nested folders do
                                    // not export again; the finally block sets it back for the
                                    // next sibling.
                                    ExportMessages(child as StorageNode, ref folderPath, reportSettings.ExportType);
                                    exportToFolderFailed = true;

                                    innerExport = false;
                                }

                                // Any child that is not a message, such as a subfolder, is handed
                                // to the recursive call with indent plus one.
                                if (child is NEMX_MessageNode)
                                {
                                    count++;

                                    NEMX_MessageNode child4 = child as NEMX_MessageNode;
                                    // The message is read through SafeReadNode before any of its
                                    // properties are accessed below.
                                    SafeReadNode(child4);

                                    HTMLReportClasses.Message message = new HTMLReportClasses.Message();

                                    // Every message row gets the same mail icon, whatever its
                                    // class or state.
                                    message.Icons.Add("images/mail");
                                   

                                    if (reportSettings.MailPropertiesToAdd.Contains(strSubject))
                                    {
                                        message.Subject = new Item(strSubject, child4.Subject);
                                    }

                                    if (reportSettings.MailPropertiesToAdd.Contains(strFrom))
                                    {
                                        message.From = new Item(strFrom, child4.From);
                                    }

                                    // Only the Unicode body is used. When it is missing,
                                    // message.Body is left unset and the Body column stays empty
                                    // for that row.
                                    if (child4.Bodies != null && child4.Bodies.Unicode != null)
                                    {
                                        // The body stream is decoded as UTF-16, and disposing the
                                        // reader closes that stream once the text has been read.
                                        using (System.IO.StreamReader streamReader = new System.IO.StreamReader(child4.Bodies.Unicode.GetFileStream().CsStream, Encoding.Unicode))
                                        {
                                            StringBuilder sb = new StringBuilder(streamReader.ReadToEnd());
                                            // Null characters in the Unicode body are replaced
                                            // with spaces before the text goes into the report
                                            // XML.
                                            sb.Replace('\0', ' ');
                                            message.Body = new Item(strBody, sb.ToString());
                                        }
                                    }

                                    // When Recipients is null, none of To, Cc and Bcc are written,
                                    // even if they are selected. The placeholder step further down
                                    // can then fill the column.
                                    if (child4.Recipients != null)
                                    {
                                        if (reportSettings.MailPropertiesToAdd.Contains(strTo))
                                        {
                                            // Recipient text that includes groups is used first;
                                            // the plain recipient list is used only when that text
                                            // is empty.
                                            if (child4.ToWithGroups.Length > 0)
                                            {
                                                message.Recipients.Add(new Item(strTo, child4.ToWithGroups));
                                            }
                                            else
                                                if (child4.Recipients.To != null && child4.Recipients.To.Count != 0)
                                                {
                                                    // The plain list is used only when it has at least
                                                    // one entry, so an empty list adds nothing.
                                                    message.Recipients.Add(BuildRecipients(strTo, child4.Recipients.To));
                                                }
                                        }
                                        if (reportSettings.MailPropertiesToAdd.Contains(strCc))
                                        {
                                            if (child4.CcWithGroups.Length > 0)
                                            {
                                                message.Recipients.Add(new Item(strCc, child4.CcWithGroups));
                                            }
                                            else if (child4.Recipients.Cc != null && child4.Recipients.Cc.Count != 0)
                                            {
                                                message.Recipients.Add(BuildRecipients(strCc, child4.Recipients.Cc));
                                            }
                                        }
                                        if (reportSettings.MailPropertiesToAdd.Contains(strBcc))
                                        {
                                            if (child4.BccWithGroups.Length > 0)
                                            {
                                                message.Recipients.Add(new Item(strBcc, child4.BccWithGroups));
                                            }
                                            else  if (child4.Recipients.Bcc != null && child4.Recipients.Bcc.Count != 0)
                                            {
                                                message.Recipients.Add(BuildRecipients(strBcc, child4.Recipients.Bcc));
                                            }
                                        }
                                    }

                                    // Each selected date is written with DateTime.ToString, so its
                                    // format follows the current culture.
                                    if (reportSettings.MailPropertiesToAdd.Contains(strEmailCreated))
                                    {
                                        // DateTime.MinValue means the date is not set, so that
                                        // date is left out.
                                        if ((child4.CreationDate) != System.DateTime.MinValue)
                                        {
                                            message.Dates.Add(new Item(strEmailCreated, child4.CreationDate.ToString()));
                                        }
                                    }
                                    if (reportSettings.MailPropertiesToAdd.Contains(strEmailSend))
                                    {
                                        if ((child4.SentDate != System.DateTime.MinValue))
                                        {
                                            message.Dates.Add(new Item(strEmailSend, child4.SentDate.ToString()));
                                        }
                                    }
                                    if (reportSettings.MailPropertiesToAdd.Contains(strEmailReceived))
                                    {
                                        if ((child4.ReceivedDate != System.DateTime.MinValue))
                                        {
                                            message.Dates.Add(new Item(strEmailReceived, child4.ReceivedDate.ToString()));
                                        }
                                    }
                                    if (reportSettings.MailPropertiesToAdd.Contains(strEmailModified))
                                    {
                                        if ((child4.ModificationDate != System.DateTime.MinValue))
                                        {
                                            message.Dates.Add(new Item(strEmailModified, child4.ModificationDate.ToString()));
                                        }
                                    }
                                    if (reportSettings.MailPropertiesToAdd.Contains(strEmailDeleted))
                                    {
                                        if ((child4.DeletedDate != System.DateTime.MinValue))
                                        {
                                            message.Dates.Add(new Item(strEmailDeleted, child4.DeletedDate.ToString()));
                                        }
                                    }
                                    // These two entries follow the same selection rule as
                                    // AddIfNeeded, written out in full.
                                    if (reportSettings.MailPropertiesToAdd.Contains(strInfo))
                                    {
                                        message.Properties.Add(new Item(strInfo, child4.AuxInfo));
                                    }
                                    if (reportSettings.MailPropertiesToAdd.Contains(strInternetId))
                                    {
                                        message.Properties.Add(new Item(strInternetId, child4.InternetMessageId));
                                    }

                                    // Size and sensitivity are written with their default ToString
                                    // form.
                                    AddIfNeeded(strSize, child4.MessageSize.ToString(), message.Properties);
                                    AddIfNeeded(strClass, child4.MessageClass, message.Properties);
                                    AddIfNeeded(strSensetivity, child4.Sensitivity.ToString(), message.Properties);
                                    if (reportSettings.MailPropertiesToAdd.Contains(strImportance))
                                    {
                                        // Only the numbers 0, 1 and 2 are mapped. For example, an
                                        // Importance of 3 still adds an Importance item, but its
                                        // text is empty.
                                        int impor = child4.Importance;
                                        string importance = "";
                                        // Importance 0, 1 and 2 map to low, normal and high. Any
                                        // other value gives an empty string.
                                        if (impor == 0)
                                        {
                                            importance = strImportanceLow;
                                        }
                                        else if (impor == 1)
                                        {
                                            importance = strImportanceNormal;
                                        }
                                        else if (impor == 2)
                                        {
                                            importance = strImportanceHigh;
                                        }
                                        message.Properties.Add(new Item(strImportance, importance));
                                    }
                                    AddIfNeeded(strSenderName, child4.SenderName, message.Properties);
                                    AddIfNeeded(strSenderEmail, child4.SenderEmail, message.Properties);
                                    if (reportSettings.MailPropertiesToAdd.Contains(strPriority))
                                    {
                                        // The item is added whenever Priority is selected; one of
                                        // the three branches always matches, so the text is never
                                        // empty.
                                        int prior = child4.Priority;
                                        string priority = "";
                                        // Only the sign of the priority counts. For example, -3 is
                                        // low, 0 is normal and 5 is high.
                                        if (prior == 0)
                                        {
                                            priority = strPriorityNormal;
                                        }
                                        else if (prior < 0)
                                        {
                                            priority = strPriorityLow;
                                        }
                                        else if (prior > 0)
                                        {
                                            priority = strPriorityHigh;
                                        }

                                        message.Properties.Add(new Item(strPriority, priority));
                                    }
                                    // Each selected flag is written as "yes" or "no" through the
                                    // bool overload.
                                    AddIfNeeded(strEncrypted, child4.Encrypted, message.Attributes);
                                    // The value is inverted, so a message flagged Unmodified is
                                    // shown as "no".
                                    AddIfNeeded(strUnmodified, !child4.Unmodified, message.Attributes);
                                    AddIfNeeded(strReplyReq, child4.ReplyRequested, message.Attributes);
                                    AddIfNeeded(strFromMe, child4.FromMe, message.Attributes);
                                    AddIfNeeded(strRead, child4.Read, message.Attributes);
                                    AddIfNeeded(strDeleted, child4.SoftDeleted, message.Attributes);

                                    // An empty placeholder item is added so the row still fills
                                    // every group column that the header declared.
                                    if (datesNeeded && message.Dates.Count == 0)
                                    {
                                        // Worked example: if To is selected and a message has no
                                        // recipients, recipientsNeeded is true and
                                        // message.Recipients is empty, so one empty Item is added.
                                        message.Dates.Add(new Item());
                                    }
                                    if (recipientsNeeded && message.Recipients.Count == 0)
                                    {
                                        message.Recipients.Add(new Item());
                                    }
                                    if (propertiesNeeded && message.Properties.Count == 0)
                                    {
                                        message.Properties.Add(new Item());
                                    }
                                    if (attributesNeeded && message.Attributes.Count == 0)
                                    {
                                        message.Attributes.Add(new Item());
                                    }

                                    // Each embedded message is exported and listed as an
                                    // attachment row with the type "Embedded message" and its
                                    // message size.
                                    if (child4.AttachedMessages != null)
                                    {

                                        foreach (NEMX_MessageNode att in child4.AttachedMessages)
                                        {
                                            // The destination starts as the report's file path
                                            // followed by the case name and "_files\". For
                                            // example, a case named c1 gives "...c1_files\".
                                            string destBase = string.Format("{0}{1}_files\\", this.filePath, this.caseName);

                                            ExportMessages(att, ref destBase, reportSettings.ExportType);

                                            // ExportMessages is expected to replace destBase with
                                            // the exported path, which is then made relative to
                                            // the case's _files folder.
                                            message.Atts.Add(new HTMLReportClasses.Attachment(att.Name, "Embedded message", att.MessageSize.ToString(), string.Format("{0}_files\\{1}", this.caseName, destBase)));
                                        }

                                    }

                                    if (child4.Attachments != null)
                                    {
                                        foreach (NEMX_AttachmentNode attach in child4.Attachments.Nodes)
                                        {
                                            long size = 0;
                                            // GetFileTypes fills size by reference, and that size
                                            // is the one shown in the attachment row.
                                            int[] types = GetFileTypes(attach, ref size);

                                            // Only the first entry of the type descriptions is
                                            // shown.
                                            string type = GetFileTypeDescr(types)[0];
                                            // An empty first type description is shown as "unknown
                                            // format".
                                            if (type == "")
                                                type = "unknown format";

                                            // The attachment is written to disk, and the returned
                                            // path is joined to the case's _files folder to form
                                            // the link in the row.
                                            string path = ExportStorageFile(attach, this.filePath);
                                            HTMLReportClasses.Attachment emailAttachment = new HTMLReportClasses.Attachment(attach.Name, type, size.ToString(),
                                                string.Format("{0}_files\\{1}", this.caseName, path));
                                            message.Atts.Add(emailAttachment);
                                        }
                                    }

                                  
                                    // The finished row is written inside this folder's element, so
                                    // it appears before the Count element of the same folder.
                                    newfolder.SerializeObject(message);
                                }
                                else
                                {
                                    // The recursive call adds its own NEMXFolder element inside
                                    // this one and does its own reference counting.
                                    RecursiveReadNEMX(child, indent + 1);
                                }
                            } 
                        }
                        
                        finally
                        {
                            // innerExport is restored only when this child triggered an export, so
                            // its next sibling can export again.
                            if (exportToFolderFailed)
                            {
                                innerExport = true;
                            }
                        }
                    });

                    // The message count is written after all children have been read, so it is not
                    // known earlier in the element.
                    newfolder.WriteElement("Count", count.ToString());
                    
                    

                    
                } // using (newfolder)
                
                
			}
			catch (AbortReadingException)
			{
				// Only AbortReadingException leaves this method; the finally block still releases
				// the node.
				throw;
			}
			catch (Exception e1)
			{
				// Other failures are traced and not rethrown. The parent's DeterminatedRead
				// therefore goes on with its next child.
				Trace.WriteLine(e1);
			}
            finally
            {
                StorageNode storageNode = node as StorageNode;
                if (storageNode != null)
                {
                    // This runs on success, failure and abort alike, and balances the AddRef taken
                    // at the start.
                    storageNode.FreeForCleaning();
                }
            }
		}
	}
}
