/*
 * Builds an HTML summary of a case by walking evidence node trees and filling one ReportKeeper,
 * which is saved through the summary_report.xslt stylesheet. GenerateReport gathers bookmarks,
 * calls ProcessSupAndLogs, then runs ProcessNode on every source node and, when the settings
 * allow, on nodes in detected VFSes. ProcessNode chooses a branch by the type of the parsed
 * content: mail databases, file systems, chat clients, OLE storage, browser caches or registry
 * hives. The recursive readers write into tables that ProcessNode first stores in the fields
 * currentNEMXTable, currentFSTable and regStorage, so each reader may only run after its field is
 * set. The finally block in GenerateReport saves whatever was gathered, even when reading throws.
 */
using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.Nodes;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.FS;
using LanneTra.Nodes.Storage.FAT;
using UtilsLib.PropertyUtils;
using UtilsLib.Generic;
using dorlafen.Interfaces.CaseDB;
using static LanneTra.Reports.SummaryReportClasses;
using LanneTra.Nodes.Storage.Registry;
using LanneTra.Nodes.Storage.Chat.ICQ;
using LanneTra.Nodes.Storage.Chat.Trillian;
using Storage = LanneTra.Nodes.Storage;


namespace LanneTra.Reports
{
	/// <summary>
	/// The report type is fixed to HTML_Summary. reportKeeper is created once per instance, so
	/// every table that ProcessNode adds stays in the same keeper for the life of the object.
	/// </summary>
	public class SummaryReport:ReportBase
	{
		/// <summary>
		/// Mail table being filled. ProcessNode assigns it before calling RecursiveReadNEMX, which
		/// adds folder rows and message totals to it.
		/// </summary>
		SummaryReportClasses.MailBoxTable currentNEMXTable;
		/// <summary>
		/// Receives every table built by this class. SaveReport is given it in the finally block of
		/// GenerateReport.
		/// </summary>
		SummaryReportClasses.ReportKeeper reportKeeper = new SummaryReportClasses.ReportKeeper();
		/// <summary>
		/// Partition table being filled by RecursiveReadFS. It is replaced for each partition, so
		/// after a drive it holds the last partition read.
		/// </summary>
		SummaryReportClasses.FSPartitionTable currentFSTable;
		/// <summary>
		/// Registry table being filled. ProcessNode adds it to reportKeeper before
		/// RecursiveReadRegistry adds items to it.
		/// </summary>
		SummaryReportClasses.RegistryStorage regStorage;
		static string stylesheetName = "summary_report.xslt";
		static string ext = ".html";

		/// <summary>
		/// Passes the report type to the base class and sets the stylesheet name and file extension
		/// that the base uses when saving.
		/// </summary>
		public SummaryReport():base(ReportTypes.HTML_Summary)
		{
			this.xsltStyleSheet = SummaryReport.stylesheetName;
			this.fileExt = SummaryReport.ext;
		}

		/// <summary>
		/// Walks the tree depth first and adds each BookmarkNode before its children. Nodes of
		/// other types add nothing themselves but are still descended into. For a folder holding
		/// bookmark A and a subfolder holding B, the result is A followed by B, in child order.
		/// </summary>
		protected List<BookmarkInfo> BookmarkRead(INode node)
		{
			List<BookmarkInfo> results = new List<BookmarkInfo>();
			// A progress message is sent for every node visited, not only for bookmarks.
			OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.Bookmarks"));
			if (node is BookmarkNode)
			{
				BookmarkNode bkNode = (BookmarkNode)node;
				SummaryReportClasses.BookmarkInfo info = new SummaryReportClasses.BookmarkInfo();
				info.Name = bkNode.Name;
				info.Source = bkNode.Source;
				info.URL = bkNode.URL;
				info.CreatedDate = bkNode.Bookmark.BookmarkCreated.ToString();
				info.LastModifiedDate = bkNode.Bookmark.BookmarkModified.ToString();
				info.Description = bkNode.Description;
				info.AttachedData = bkNode.Data;
				results.Add(info);
			}
			// The node must be read before Nodes is counted, or its children would not be loaded
			// yet.
			SafeReadNode(node);
			if (node.Nodes.Count > 0)
				foreach (INode child in node.Nodes)
				{
					results.AddRange(BookmarkRead(child));
				}
			return results;
		}

		
		/// <summary>
		/// Reading runs inside try so that the finally block saves the report even when a reader
		/// throws, for example AbortReadingException after the user aborts. The exception still
		/// propagates after the save.
		/// </summary>
		public override void GenerateReport()
		{
			try
			{
				// Investigator details go into the report only when the settings ask for them.
				if (reportSettings.IncludeInvInfo )
					reportKeeper.InvestigatorInfo = investigatorInfo;
				// The root is read first so that its child count is real. When it has no children,
				// Bookmarks stays unset and the report has no bookmark table.
				SafeReadNode(bookmarksRootNode);
				if (bookmarksRootNode.Nodes.Count !=0)
				{
					OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.Bookmarks"));
					reportKeeper.Bookmarks = new BookmarksSingleTable();
					reportKeeper.Bookmarks.BookmarksList = BookmarkRead(bookmarksRootNode);
				}

				ProcessSupAndLogs(reportKeeper, null);

				// Adds a trailing backslash so filePath always ends as a directory path before it
				// is copied into reportKeeper.OutPath.
				if (!filePath.EndsWith("\\"))
					filePath += "\\";
				foreach (INode node in sourceNodes)
				{
					ProcessNode(node);
				}
				// Check nodes in VFSes
                if (reportSettings.IncludeVfs)
                {
                    // Each detected VFS entry is handed to ProcessVfsNodes, which calls back for
                    // each node. Those nodes then go through the same ProcessNode path as the
                    // source nodes.
                    foreach (KeyPair pair in Model.Model.MainModel.ActiveCase.Info.VfsDetected)
                    {
                        ProcessVfsNodes(pair, delegate(INode node)
                        {
                            ProcessNode(node);
                        });
                    }
                }
			}
			finally
			{
				// These header fields are filled last, so they are present even when the node walk
				// failed partway.
				reportKeeper.Case = Model.Model.MainModel.ActiveCase.Path;
				reportKeeper.p2cVersion = p2cVersion;
				// The product name is the text before "v." in the version string, so "Tool v.3"
				// gives "Tool ". The version string must contain "v.", because IndexOf then
				// returns -1 and Substring throws.
				reportKeeper.ProductName = p2cVersion.Substring(0, p2cVersion.IndexOf("v."));
				reportKeeper.OutPath = filePath;
				reportKeeper.DateTime = DateTime.Now.ToString();
				OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.Saving"));
				SaveReport(reportKeeper);
			}
		}

		/// <summary>
		/// Finds the evidence name, source path and localized evidence type for a node, plus chld,
		/// the root of its parsed content. It then adds one table to the matching list in
		/// reportKeeper. Nodes that still have no children after reading are skipped without a
		/// table.
		/// </summary>
		protected void ProcessNode(INode node)
		{
			SafeReadNode(node);
			if (node.Nodes.Count == 0)
				return;

			INode chld = null;
			string strSource = "";
			string evidenceType = "";
			string NodeName = "";
			// For a mount point, the content is its first child, which must be a StorageNode. Its
			// evidence type is described by GetEvidenceDescription.
			if (node is MountPointNode)
			{
				chld = node.Nodes[0];
				NodeName = node.Name;
				strSource = (node as MountPointNode).Source;
				StorageNode sn = (StorageNode)chld;
				evidenceType = GetEvidenceDescription(sn);
			}
			else
			{
				// When the node sits under a storage file, the name and path come from the node
				// above that file. The type comes from the node's first child.
				if (node.Parent is StorageFileNode)
				{
					NodeName = node.Parent.Parent.Name;
					strSource = (node.Parent.Parent as StorageNode).NamePath;
					evidenceType = (node.Nodes[0] as StorageNode).StorageType;
				}
				else
				{
					NodeName = node.Parent.Name;
					strSource = (node as StorageNode).NamePath;
					evidenceType =(node as StorageNode).StorageType;
				}
				// In the non-mount case, the node itself is the content root.
				chld = node;

				// For NEMX nodes, the plugin id of the first child replaces the storage type. Old
				// ICQ main nodes use their own plugin id when it is set.
				if (node is Storage.NEMX.NEMX_DatabaseNode || node is Storage.NEMX.NEMX_MailboxNode)
					evidenceType = (node.Nodes[0] as StorageNode).PluginId;
				else if (node is Storage.Chat.ICQold.ICQold_MainNode && (node as StorageNode).PluginId != null)
					evidenceType = (node as StorageNode).PluginId;
			}
			
			// The raw type becomes the key "Reports.EvidenceTypes.<type>" and is replaced by the
			// localized header text.
			evidenceType = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("Reports.EvidenceTypes." + evidenceType);

			SafeReadNode(chld);

			// Exact type comparison, so subclasses of the two NEMX node types do not take this
			// branch.
			if (chld.GetType() == typeof(Storage.NEMX.NEMX_DatabaseNode) ||
				chld.GetType() == typeof(Storage.NEMX.NEMX_MailboxNode))
			{
				// The field is set before the recursion because RecursiveReadNEMX writes into
				// currentNEMXTable, not into a parameter.
				this.currentNEMXTable = new MailBoxTable(NodeName);
				currentNEMXTable.Source = strSource;
				currentNEMXTable.Description = evidenceType;
				RecursiveReadNEMX(chld, null, 0);
				reportKeeper.Mailboxes.Add(currentNEMXTable);
			}
			//if node is root of the FS/VFS
			else if (NodeTypeAttribute.ContainsNodeType(chld, "FS") ||
			chld.GetType() == typeof(FS_DriveNode))
			{
				SummaryReportClasses.FSEvidence ev = new FSEvidence();
				ev.Source = strSource;
				ev.Type = evidenceType;
				//chck if root is partition or head
				if (chld.GetType() == typeof(FS_DriveNode))
				{
					//if partition
					string propertyName = LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("Properties.FS_Drive.lba_size");
					// The drive size is the value of the property whose name matches the localized
					// lba_size header. If several match, the last one wins.
					foreach (PropertySpec ps in chld.PropertyBag.Properties)
					{
						if (ps.Name == propertyName)
						{
							ev.Size = chld.PropertyBag.GetValueDirect(ps).ToString();
						}
					}
				}
				SafeReadNode(chld);
				//if head
				if (chld.GetType() != typeof(FS_DriveNode))
				{
					// Head case: one partition table, named after the root's first child, with its
					// size taken from the root folder total through the ref argument.
					currentFSTable = new FSPartitionTable(chld.Nodes[0].Name);
					currentFSTable.Type = NodeName;
					RecursiveReadFS(chld, null, 0, ref currentFSTable.Size);
					ev.Partitions.Add(currentFSTable);
				}
				else
				{
					// Every child of the drive is cast to FS_PartitionNode by the foreach, so a
					// child of another type throws InvalidCastException.
					foreach (FS_PartitionNode pt in chld.Nodes)
					{
						currentFSTable = new FSPartitionTable(pt.Parent.Name);
						SafeReadNode(pt);
						if (pt.Nodes.Count != 0)
						{
							chld = pt.Nodes[0];
							currentFSTable.Type = NodeName;
							RecursiveReadFS(chld, null, 0, ref currentFSTable.Size);
							// The folder-based size from RecursiveReadFS is overwritten by the
							// geometry size. This is 0 when the partition root is neither FAT nor
							// NTFS.
							currentFSTable.Size = CalulateSize(chld);
							ev.Partitions.Add(currentFSTable);
						}
					}
					// When at least one partition had content, chld was last that partition's
					// root, so two Parent steps lead back to the drive. The check below then fails
					// for the drive case.
					chld = chld.Parent.Parent;
				}
				
				// Only a FAT or NTFS head gets its size from sector or cluster geometry here.
				// Other roots keep any earlier size.
				if (chld.GetType() == typeof(FATRootNode) ||
				chld.GetType() == typeof(Storage.NTFS.NTFSRootNode))
				{
					ev.Size = CalulateSize(chld).ToString();
				}
				// Fallback when no size was found: the Size of the last partition table read,
				// converted to text.
				if (ev.Size == null)
					ev.Size = currentFSTable.Size.ToString();
				reportKeeper.FSStorages.Add(ev);
			}
			else if (NodeTypeAttribute.ContainsNodeType(chld, "CHAT"))
			{
				HelloTable helloProtocol = null;
				YahooTable yahooProtocol = null;
				ICQHistory oldICQProtocol = null;
				ICQ2003bTable oldIcq2003bPhoneBook = null;
				MirandaTable mirandaProtocol = null;
				SkypeBase skypeTable = null;
				#region HELLO
				if (chld is Storage.Chat.Hello.Hello_DatabaseNode)
				{
					// Hello: the first child is the profile, and each profile child is a contact.
					// The code expects the profile's contacts to be Hello_ContactNode instances.
					LanneTra.Nodes.Storage.Chat.Hello.Hello_ProfileNode hlo = (LanneTra.Nodes.Storage.Chat.Hello.Hello_ProfileNode)chld.Nodes[0];
					helloProtocol = new HelloTable(strSource);
					helloProtocol.Description = evidenceType;
					helloProtocol.ID = node.Name;
					SafeReadNode(hlo);
					foreach (LanneTra.Nodes.Storage.Chat.Hello.Hello_ContactNode cont in hlo.Nodes)
					{
						HelloRow row = new HelloRow();
						foreach (PropertySpec ps in cont.PropertyBag.Properties)
						{
							// Properties are matched by their literal display names. Any property
							// with another name is ignored.
							if (ps.Name == "ID")
							{
								row.ID = Convert.ToInt32(cont.PropertyBag.GetValueDirect(ps));
							}
							else if(ps.Name == "Hello Nick")
							{
								row.Nick = cont.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if(ps.Name == "Email")
							{
								row.Email = cont.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if(ps.Name == "State")
							{
								row.State = cont.PropertyBag.GetValueDirect(ps).ToString();
							}
						}
						SafeReadNode(cont);
						// A contact's first three children are read by position as messages,
						// journal and pictures. A contact with fewer than three children makes the
						// index throw.
						SafeReadNode(cont.Nodes[0]);
						row.Messages = cont.Nodes[0].Nodes.Count;
						SafeReadNode(cont.Nodes[1]);
						row.Journal = cont.Nodes[1].Nodes.Count;
						SafeReadNode(cont.Nodes[2]);
						row.Pictures = cont.Nodes[2].Nodes.Count;
						helloProtocol.Rows.Add(row);
						// The table total is the sum of row message counts, so contacts with 3 and
						// 5 messages give 8.
						helloProtocol.Messages += row.Messages;
					}
					reportKeeper.Hello.Add(helloProtocol);
				}
				#endregion
				#region YAHOO
				if (chld is Storage.Chat.Yahoo.Yahoo_DatabaseNode)
				{
					// Yahoo: each child of the profile is a group. It gets a header row at indent
					// 0, followed by its contacts at indent 1.
					Storage.Chat.Yahoo.Yahoo_ProfileNode profile = (Storage.Chat.Yahoo.Yahoo_ProfileNode)chld.Nodes[0];
					yahooProtocol = new YahooTable(strSource);
					yahooProtocol.Description = evidenceType;
					yahooProtocol.Nick = profile.Name;
					SafeReadNode(profile);
					foreach (INode nd in profile.Nodes)
					{
						YahooRow row = new YahooRow(nd.Name);
						yahooProtocol.Rows.Add(row);
						SafeReadNode(nd);
						foreach (Storage.Chat.Yahoo.Yahoo_ContactNode cont in nd.Nodes)
						{
							// Contacts in the group whose name equals the localized
							// yahoo_MessageCounter header count as Contacts. Contacts in any other
							// group count as Conferences.
							if (nd.Name == Model.Model.MainModel.ResourceManager.GetHeader("yahoo_MessageCounter"))
							{
								yahooProtocol.Contacts += 1;
							}
							else
							{
								yahooProtocol.Conferences += 1;
							}
							SafeReadNode(cont);
							row = new YahooRow(cont.Name);
							row.Indent = 1;
                            // A contact's message count is the sum of message nodes across all of
                            // its day nodes.
                            foreach (Storage.Chat.Yahoo.Yahoo_DayBaseNode day in cont.Nodes)
							{
								SafeReadNode(day);
								row.Messages += day.Nodes.Count;
							}
							yahooProtocol.Rows.Add(row);
							yahooProtocol.Messages += row.Messages;
						}
					}
					reportKeeper.Yahoo.Add(yahooProtocol);
				}
				#endregion
				#region MIRANDA

				// Miranda: the owner's details come from the first child profile. Each child of
				// that profile is a contact, also typed ICQ_ProfileNode.
				if (chld is Storage.Chat.ICQ.Miranda_DatabaseNode)
				{
					mirandaProtocol = new MirandaTable(strSource);
					mirandaProtocol.Description = evidenceType;
					Storage.Chat.ICQ.ICQ_ProfileNode profile = (Storage.Chat.ICQ.ICQ_ProfileNode)chld.Nodes[0];
					SafeReadNode(profile);
					mirandaProtocol.Nick = profile.Name;
					foreach (PropertySpec ps in profile.PropertyBag.Properties)
					{
						if (ps.Name == "UIN")
						{
							mirandaProtocol.UIN = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
						else if (ps.Name == "First Name")
						{
							mirandaProtocol.FirstName = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
						else if (ps.Name == "Last Name")
						{
							mirandaProtocol.LastName = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
						else if (ps.Name == "Age")
						{
							// Convert.ToInt32 accepts numeric strings as well as boxed numbers.
							mirandaProtocol.Age = Convert.ToInt32(profile.PropertyBag.GetValueDirect(ps));
						}
						else if (ps.Name == "E-mail")
						{
							mirandaProtocol.Email = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
						else if (ps.Name == "Gender")
						{
							mirandaProtocol.Gender = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
					}
					foreach (LanneTra.Nodes.Storage.Chat.ICQ.ICQ_ProfileNode nd in profile.Nodes)
					{
						MirandaRow row = new MirandaRow();
						row.Nick = nd.Name;
						SafeReadNode(nd);
						// A contact's message count is its number of child nodes after reading.
						row.Messages = nd.Nodes.Count;
						mirandaProtocol.Messages += row.Messages;
						foreach (PropertySpec ps in nd.PropertyBag.Properties)
						{
							if (ps.Name == "UIN")
							{
								row.UIN = nd.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "First Name")
							{
								row.FirstName = nd.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "Last Name")
							{
								row.LastName = nd.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "Age")
							{
								row.Age = Convert.ToInt32(nd.PropertyBag.GetValueDirect(ps));
							}
							else if (ps.Name == "Email")
							{
								row.Email = nd.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "Gender")
							{
								row.Gender = nd.PropertyBag.GetValueDirect(ps).ToString();
							}
						}
						mirandaProtocol.Rows.Add(row);
					}
					reportKeeper.Miranda.Add(mirandaProtocol);
				}
				#endregion
				#region Old ICQ
				// Old ICQ: builds rows at three levels: user at indent 0, group at indent 1,
				// contact at indent 2. A main node iterates its own children, while a database
				// node iterates an INodeCollection built from chld.
				if (chld is Storage.Chat.ICQold.ICQold_DatabaseNode || chld is Storage.Chat.ICQold.ICQold_MainNode)
				{
					oldICQProtocol = new ICQHistory(strSource);
					oldICQProtocol.Description = evidenceType;
					INodeCollection col=null;
					 if (chld is Storage.Chat.ICQold.ICQold_MainNode)
                         col = chld.Nodes;
					 else
					 {
						 col = new INodeCollection(chld);
					 }
					foreach (INode us in col)
					{
						ICQRow row = new ICQRow();
						row.UIN = us.Name;
						oldICQProtocol.Rows.Add(row);
						SafeReadNode(us);
						foreach (Storage.Chat.ICQold.ICQold_GroupNode gr in us.Nodes)
						{
							row = new ICQRow();
							row.UIN = gr.Name;
							row.Indent = 1;
							oldICQProtocol.Rows.Add(row);
							SafeReadNode(gr);
							foreach (Storage.Chat.ICQold.ICQold_ContactNode ct in gr.Nodes)
							{
								row = new ICQRow();
								// Unlike the other protocols, this branch takes the message count
								// from the contact's MessageCount, not from a child count.
								row.Messages = ct.MessageCount;
                                row.Nick = ct.Name;
								// These tests use the spellings "First name" and "Last name". They
								// are separate ifs, so each property is tested against all three
								// names.
								foreach (PropertySpec ps in ct.PropertyBag.Properties)
								{
									if (ps.Name == "First name")
									{
										row.FirstName = ct.PropertyBag.GetValueDirect(ps).ToString();
									}
									if (ps.Name == "Last name")
									{
										row.LastName = ct.PropertyBag.GetValueDirect(ps).ToString();
									}
									if (ps.Name == "UIN")
									{
										row.UIN = ct.PropertyBag.GetValueDirect(ps).ToString();
									}
								}
								row.Indent = 2;
								oldICQProtocol.Rows.Add(row);
								oldICQProtocol.Messages += row.Messages;
							}
						}
					}
					reportKeeper.ICQold.Add(oldICQProtocol);
				}
				#endregion
				#region OLD ICQ 2003b (PhoneBook)
				// ICQ 2003b: same profile and contact layout as Miranda, stored in the ICQ2003
				// list.
				if (chld is Storage.Chat.ICQ.ICQ_2003b_DatabaseNode)
				{
					oldIcq2003bPhoneBook = new ICQ2003bTable(strSource);
					oldIcq2003bPhoneBook.Description = evidenceType;
					LanneTra.Nodes.Storage.Chat.ICQ.ICQ_ProfileNode profile = (LanneTra.Nodes.Storage.Chat.ICQ.ICQ_ProfileNode)chld.Nodes[0];
					SafeReadNode(profile);
					oldIcq2003bPhoneBook.Nick = profile.Name;
					foreach (PropertySpec ps in profile.PropertyBag.Properties)
					{
						if (ps.Name == "First Name")
						{
							oldIcq2003bPhoneBook.FirstName = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
						else if (ps.Name == "Last Name")
						{
							oldIcq2003bPhoneBook.LastName = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
						else if (ps.Name == "Age")
						{
                            // A direct cast unboxes, so it throws unless the stored value is a
                            // boxed int. Convert.ToInt32 in other branches is more lenient.
                            oldIcq2003bPhoneBook.Age = (int)profile.PropertyBag.GetValueDirect(ps);
						}						
						if (ps.Name == "UIN")
						{
                            oldIcq2003bPhoneBook.UIN = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
					}
					foreach (LanneTra.Nodes.Storage.Chat.ICQ.ICQ_ProfileNode nd in profile.Nodes)
					{
						ICQ2003bRow row = new ICQ2003bRow();
						row.Nick = nd.Name;
						SafeReadNode(nd);
						row.Messages = nd.Nodes.Count;
						foreach (PropertySpec ps in nd.PropertyBag.Properties)
						{
							if (ps.Name == "First Name")
							{
								row.FirstName = nd.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "Last Name")
							{
								row.LastName = nd.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "Age")
							{
								row.Age = (int)nd.PropertyBag.GetValueDirect(ps);
							}
							else if (ps.Name == "Gender")
							{
                                row.Gender = nd.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "UIN")
							{
                                row.UIN = nd.PropertyBag.GetValueDirect(ps).ToString();
							}
						}
						oldIcq2003bPhoneBook.Rows.Add(row);
						oldIcq2003bPhoneBook.Messages += row.Messages;
					}
					reportKeeper.ICQ2003.Add(oldIcq2003bPhoneBook);
				}
				#endregion
				#region SKYPE
				// Skype: the profile's own properties go into the header. Its children are then
				// split by type into contacts, call history and file transfers, and children of
				// any other type are ignored.
				if (chld is Storage.Chat.Skype.Skype_DatabaseNode)
				{
					skypeTable = new SkypeBase();
                    skypeTable.Source = strSource;
					skypeTable.Description = evidenceType;
					Storage.Chat.Skype.Skype_ProfileNode profile = (Storage.Chat.Skype.Skype_ProfileNode)chld.Nodes[0];
					SafeReadNode(profile);
					foreach (PropertySpec ps in profile.PropertyBag.Properties)
					{
						if (ps.Name == "User ID")
						{
							skypeTable.UserID = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
						else if (ps.Name == "Nick")
						{
							skypeTable.Nick = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
						else if (ps.Name == "E-mail 1")
						{
							skypeTable.Email = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
						else if (ps.Name == "City")
						{
							skypeTable.City = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
						else if (ps.Name == "Gender")
						{
							skypeTable.Gender = profile.PropertyBag.GetValueDirect(ps).ToString();
						}
					}
					foreach (INode nd in profile.Nodes)
					{
						if (nd is Storage.Chat.Skype.Skype_ContactBaseNode)
						{
							Storage.Chat.Skype.Skype_ContactBaseNode cnts = (Storage.Chat.Skype.Skype_ContactBaseNode)nd;
							SafeReadNode(cnts);
							foreach (Storage.Chat.Skype.Skype_ContactNode cnt in cnts.Nodes)
							{
								SkypeContactsRow row = new SkypeContactsRow(cnt.Name);
								SafeReadNode(cnt);
								// Each contact's message count is its number of child nodes. These
								// counts add up into skypeTable.Messages.
								row.Messages = cnt.Nodes.Count;
								skypeTable.ContactsRows.Add(row);
								skypeTable.Messages += row.Messages;
								skypeTable.Contacts +=1;
							}
						}
						else if (nd is Storage.Chat.Skype.Skype_HistoryBaseNode)
						{
							Storage.Chat.Skype.Skype_HistoryBaseNode cnts = (Storage.Chat.Skype.Skype_HistoryBaseNode)nd;
							SafeReadNode(cnts);
							foreach (Storage.Chat.Skype.Skype_HistoryRecordNode cnt in cnts.Nodes)
							{
								// Every history record counts as one call, whatever its properties
								// hold.
								skypeTable.Calls += 1;
								SkypeCallHistoryRow row = new SkypeCallHistoryRow();
								foreach (PropertySpec ps in cnt.PropertyBag.Properties)
								{
									if (ps.Name == "Nick")
									{
										row.Nick = cnt.PropertyBag.GetValueDirect(ps).ToString();
									}
									else if (ps.Name == "Time")
									{
										row.Time = cnt.PropertyBag.GetValueDirect(ps).ToString();
									}
									else if (ps.Name == "Phone")
									{
										row.Phone = cnt.PropertyBag.GetValueDirect(ps).ToString();
									}
									else if (ps.Name == "Length")
									{
										row.Length = cnt.PropertyBag.GetValueDirect(ps).ToString();
									}
									else if (ps.Name == "Incoming")
									{
										row.Incoming = cnt.PropertyBag.GetValueDirect(ps).ToString();
									}
								}
								skypeTable.CallHistory.Add(row);
							}
						}
						else if (nd is Storage.Chat.Skype.Skype_TransferBaseNode)
						{
							Storage.Chat.Skype.Skype_TransferBaseNode cnts = (Storage.Chat.Skype.Skype_TransferBaseNode)nd;
							SafeReadNode(cnts);
							foreach (Storage.Chat.Skype.Skype_TransferNode cnt in cnts.Nodes)
							{
								SkypeFileTransferHistoryRow row = new SkypeFileTransferHistoryRow();
								row.RemoteId = cnt.Name;
								foreach (PropertySpec ps in cnt.PropertyBag.Properties)
								{
									if (ps.Name == "Full Path")
									{
										row.FullPath = cnt.PropertyBag.GetValueDirect(ps).ToString();
									}
									else if (ps.Name == "Incoming")
									{
										row.Incoming = cnt.PropertyBag.GetValueDirect(ps).ToString();
									}
									else if (ps.Name == "Name")
									{
										row.FileName = cnt.PropertyBag.GetValueDirect(ps).ToString();
									}
									else if (ps.Name == "Time")
									{
										row.Time = cnt.PropertyBag.GetValueDirect(ps).ToString();
									}
									else if (ps.Name == "Sent Size")
									{
										row.Size = cnt.PropertyBag.GetValueDirect(ps).ToString();
									}
								}
								// Every transfer node counts once, whether it was incoming or
								// outgoing.
								skypeTable.TransferredFiles += 1;
								skypeTable.FileTransferHistory.Add(row);
							}
						}
					}
					reportKeeper.Skype.Add(skypeTable);
				}
				#endregion 
				#region TRILLIAN
				// Trillian: exact type match. One TrillianTable per profile is collected under a
				// single TrillianBase.
				if (chld.GetType() == typeof(Trillian_DatabaseNode))
				{
					SummaryReportClasses.TrillianBase trillianTable = new TrillianBase();
					trillianTable.Source = strSource;
					trillianTable.Description = evidenceType;
					foreach (Storage.Chat.Trillian.Trillian_ProfileNode profile in chld.Nodes)
					{
						SummaryReportClasses.TrillianTable currTrillianTable = new SummaryReportClasses.TrillianTable();
						foreach (PropertySpec ps in profile.PropertyBag.Properties)
						{
							if (ps.Name == "Nick")
							{
								currTrillianTable.Nick = profile.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "UIN")
							{
								currTrillianTable.UIN = profile.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "First Name")
							{
								currTrillianTable.FirstName = profile.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "Last Name")
							{
								currTrillianTable.LastName = profile.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "E-mail")
							{
								currTrillianTable.Email = profile.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "Age")
							{
								currTrillianTable.Age = profile.PropertyBag.GetValueDirect(ps).ToString();
							}
							else if (ps.Name == "Gender")
							{
								currTrillianTable.Gender = profile.PropertyBag.GetValueDirect(ps).ToString();
							}
						}
						SafeReadNode(profile);
						foreach (Storage.Chat.Trillian.Trillian_ContactNode contact in profile.Nodes)
						{
							TrillianRow row = new TrillianRow();
							SafeReadNode(contact);
							row.Nick = contact.Name;
							foreach (PropertySpec ps in contact.PropertyBag.Properties)
							{
								if (ps.Name == "UIN")
								{
									row.UIN = contact.PropertyBag.GetValueDirect(ps).ToString();
								}
								else if (ps.Name == "Messages")
								{
									row.Messages = contact.PropertyBag.GetValueDirect(ps).ToString();
								}
							}
							// The Messages value is kept as text and parsed to add to the total.
							// Each contact needs a "Messages" property holding a decimal integer,
							// or Int32.Parse fails.
							currTrillianTable.Messages += Int32.Parse(row.Messages) ;
							currTrillianTable.Contacts += 1;
							currTrillianTable.Rows.Add(row);
						}
						trillianTable.Tables.Add(currTrillianTable);
					}
					reportKeeper.Trillian.Add(trillianTable);
				}
				#endregion
				#region MSN
				// MSN: each child is a contact. Its count comes from the "Message Count" property,
				// and the table total is summed in messageCounter.
				if (chld is Storage.Chat.MSN.MSN_BaseNode)
				{
					MsnTable msnTable = new MsnTable(strSource);
					msnTable.Description = evidenceType;
					int messageCounter = 0;
					foreach (Storage.Chat.MSN.MSN_ContactNode msnNode in chld.Nodes)
					{
						MsnRow row = new MsnRow();
						foreach (PropertySpec ps in msnNode.PropertyBag.Properties)
						{
							if (ps.Name == "Message Count")
							{
								row.Messages = Convert.ToInt32(msnNode.PropertyBag.GetValueDirect(ps));
								messageCounter += row.Messages;
							}
						}
						row.Nick = msnNode.Name;
						msnTable.Rows.Add(row);
					}
					msnTable.Messages = messageCounter;
					reportKeeper.Msn.Add(msnTable);
				}
				#endregion
			}
			else
			{
				#region OLE STORAGE
				// OLE: only the first child of the root is walked. Its children become indent-0
				// items, their children indent-1 items, and properties inside property sets
				// indent-2 name/value items. Entries with empty names are skipped.
				if (chld.GetType() == typeof(Storage.NFS.OLEStorageRootNode))
				{
					SummaryReportClasses.OLEStorage currStorage = new SummaryReportClasses.OLEStorage();
					currStorage.Name = NodeName;
					currStorage.Description = evidenceType;
					currStorage.Source = strSource;
					SafeReadNode(chld.Nodes[0]);
					foreach (INode nd in chld.Nodes[0].Nodes)
					{
						SafeReadNode(nd);
						if (nd.Name != "")
							currStorage.Items.Add(new IndentItem(0, nd.Name, ""));
						foreach (INode ndc in nd.Nodes)
						{
							if (ndc.Name != "")
								currStorage.Items.Add(new IndentItem(1, ndc.Name, ""));
							SafeReadNode(ndc);
							if (ndc.GetType() == typeof(Storage.OLEStorage.OLEPropertySetNode))
							{
								foreach (Storage.OLEStorage.OLEPropertyNode pn in ndc.Nodes)
								{
									if (pn.PropertyName != "")
										currStorage.Items.Add(new IndentItem(2, pn.PropertyName, pn.StrValue));
								}
							}		
						}						
					}
					reportKeeper.OleStorages.Add(currStorage);
					// Returns at once because the node has been fully handled. The later type
					// checks would not match anyway.
					return;
				}
				#endregion
				#region IE CACHE
				// IE and Firefox: one item holding the root's name and its number of children.
				if (chld is Storage.IECache.IECacheRootNode || chld is Storage.Firefox.FirefoxCacheRootNode || chld is Storage.Firefox.FirefoxPlacesRootNode)
				{
					SummaryReportClasses.IEStorage currStorage = new SummaryReportClasses.IEStorage();
					currStorage.Name = NodeName;
					currStorage.Description = evidenceType;
					currStorage.Source = strSource;
					SafeReadNode(chld);
					currStorage.Items.Add(new Item(chld.Name, chld.Nodes.Count.ToString()));
					reportKeeper.IEStorages.Add(currStorage);
					return;
				}
				#endregion
				#region CHROME
				// Chrome: one item per child of the root, giving that child's name and its number
				// of children.
				if (chld is Storage.Chrome.ChromeRootNode)
				{
					SummaryReportClasses.IEStorage currStorage = new SummaryReportClasses.IEStorage();
					currStorage.Name = NodeName;
					currStorage.Description = evidenceType;
					currStorage.Source = strSource;
					SafeReadNode(chld);
					foreach (INode nd in chld.Nodes)
					{
						SafeReadNode(nd);
						currStorage.Items.Add(new Item(nd.Name, nd.Nodes.Count.ToString()));	
					}
					reportKeeper.IEStorages.Add(currStorage);
					return;
				}
				#endregion
				#region REGISTRY
				// Registry: the storage is added to reportKeeper before it is filled. Items added
				// later by RecursiveReadRegistry through regStorage appear in the report.
				if (chld is RegistryRootNode)
				{
					regStorage = new SummaryReportClasses.RegistryStorage();
					regStorage.Name = NodeName;
					regStorage.Description = evidenceType;
					regStorage.Source = strSource;
					reportKeeper.RegistryStorages.Add(regStorage);
					RecursiveReadRegistry(chld, 0);
				}
				#endregion
			}
		}
		
		/// <summary>
		/// Adds one item per key, in pre-order, with the key's depth as indent. V counts the key's
		/// direct values. A key with two values and one subkey gets V "2", followed by the subkey's
		/// item at indent+1. Nodes that are not IDeterminatedNode add no item.
		/// </summary>
		protected void RecursiveReadRegistry(INode node,int indent)
		{
			IDeterminatedNode intdNode = node as IDeterminatedNode;
			if (intdNode == null)
				return;
			IndentItem itm = new IndentItem();
			itm.Indent = indent;
			itm.T = node.Name;
			itm.V = "0";
			regStorage.Items.Add(itm);
			// strReadingNode is formatted with the node name, and the result is then looked up as
			// a message key.
			OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(String.Format(strReadingNode, node.Name)));
			intdNode.DeterminatedRead(delegate(IDeterminatedNode child, ObjectRef<bool> _continue)
			{
				if (child is RegistryKeyNode)
				{
					RecursiveReadRegistry(child, indent + 1);
				}
				else if (child is RegistryValueNode)
				{
					// The counter lives in V as text, so it is parsed, incremented and stored
					// back. Values found before a subkey still count, because itm is shared across
					// the callback.
					int currVal = Convert.ToInt32(itm.V);
					itm.V = Convert.ToString(++currVal);
				}
			});
		}

		/// <summary>
		/// Adds one FolderRow per folder node to currentNEMXTable and recurses into child folders
		/// with indent+1. Message children add to the current row's counts and sizes and to the
		/// table totals.
		/// </summary>
		protected void RecursiveReadNEMX(INode node, FolderRow parentRow, int indent)
		{
			// Checked on every call, so an abort stops the walk at the next folder. GenerateReport
			// still saves what was gathered.
			if (Aborted) throw new AbortReadingException();
			IDeterminatedNode intdNode = node as IDeterminatedNode;
			if (intdNode == null)
				return;
			FolderRow currentRow = new FolderRow(node.Name);
			currentRow.Indent = indent;
			currentNEMXTable.Folders.Add(currentRow);
			currentNEMXTable.FoldersCount +=1;
			string strVal;
			if (node.GetType() == typeof(Storage.NEMX.NEMX_MailboxNode))
			{
				Storage.NEMX.NEMX_MailboxNode mailbox = (Storage.NEMX.NEMX_MailboxNode)node;
				foreach (PropertySpec ps in mailbox.PropertyBag.Properties)
				{
					// The mailbox size is read from text such as "2048 b", giving 2048. The text
					// must contain " b". Message sizes are then added on top, so a mailbox row's
					// Size is this value plus its messages.
					if (ps.Name == "Mailbox size")
					{
						strVal = mailbox.PropertyBag.GetValueDirect(ps).ToString();
						currentRow.Size = Int32.Parse(strVal.Substring(0, strVal.IndexOf(" b")));					
					}
				}
				currentRow.IsMailbox = 1;
			}
			OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(String.Format(strReadingNode, node.Name)));
			intdNode.DeterminatedRead(delegate(IDeterminatedNode child, ObjectRef<bool> _continue)
			{
				if (child is Storage.NEMX.NEMX_MessageNode)
				{
					Storage.NEMX.NEMX_MessageNode message = (Storage.NEMX.NEMX_MessageNode)child;
					currentRow.InFolder += 1;
					// An AttachmentsCount that is known is used directly. Otherwise the message is
					// read, and its attached messages plus attachment nodes are counted.
					if (message.HasAttachments == true)
					{
						if (message.AttachmentsCount != null)
						{
							currentRow.Attachments += message.AttachmentsCount.Value;
						}
						else
						{
							SafeReadNode(message);
							currentRow.Attachments += message.AttachedMessages.Count;
							if (message.Attachments != null)
							{
								currentRow.Attachments += message.Attachments.Nodes.Count;
							}
						}
					}
					if (message.Read == false)
					{
						currentRow.Unread += 1;
					}
					currentRow.Size += message.MessageSize;
					currentNEMXTable.MessagesCount += 1;
					currentNEMXTable.Size += message.MessageSize;
				}
				else
				{
					RecursiveReadNEMX(child, currentRow, indent + 1);
				}
			});
			// Child folders were processed inside DeterminatedRead, so Total already holds their
			// totals. A folder with 3 messages and a subfolder with 2 ends with Total 5, which is
			// then added to its parent.
			currentRow.Total += currentRow.InFolder;
			if (parentRow != null)
			{
				parentRow.Total += currentRow.Total;
			}
		}

		/// <summary>
		/// True only for a property named "Deleted" whose text is exactly "Yes" or "True". Any
		/// other name or value gives false.
		/// </summary>
		private bool IsDeletedProp(PropertySpec ps, INode node)
		{
			if (ps.Name == "Deleted")
			{
				if (node.PropertyBag.GetValueDirect(ps).ToString() == "Yes" ||
					node.PropertyBag.GetValueDirect(ps).ToString() == "True")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds one FSRow per directory to currentFSTable, counting files and summing their sizes.
		/// Each row's totals are added into its parent's. totalSize is written only at indent 0, so
		/// the caller gets the root directory's size including everything beneath it.
		/// </summary>
		protected void RecursiveReadFS(INode node, FSRow parentRow, int indent, ref long totalSize)
		{
			if (Aborted) throw new AbortReadingException();
			IDeterminatedNode intdNode = node as IDeterminatedNode;
			if (intdNode == null)
				return;
			FSRow currentRow = new FSRow(node.Name);
			currentRow.Indent = indent;
			currentFSTable.Rows.Add(currentRow);
			// Every directory row counts as a folder, including the root and directories marked
			// deleted.
			currentFSTable.FoldersCount += 1;
			foreach (PropertySpec ps in node.PropertyBag.Properties)
			{
				// Only the row's IsDeleted flag is set here. A directory marked deleted is still
				// descended into and its files are still counted.
				if (IsDeletedProp(ps, node))
					currentRow.IsDeleted = 1;
			}
			OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(String.Format(strReadingNode, node.Name)));
			intdNode.DeterminatedRead(delegate(IDeterminatedNode child, ObjectRef<bool> _continue)
			{
				if (child is Storage.DetectingFileNode)
				{
					// NTFS attribute nodes and alternate data streams are skipped, so only real
					// files are counted.
					if(!(child is Storage.NTFS.NTFSAttributeNode ||
						(child is Storage.NTFS.NTFSFileNode && ((Storage.NTFS.NTFSFileNode)child).IsADS == true)))
					{
						bool isDeleted=false;
						foreach (PropertySpec ps in (child as INode).PropertyBag.Properties)
						{
							if (IsDeletedProp(ps, child))
							{
								isDeleted = true;
							}
						}
						// Deleted files add nothing to the counts or sizes.
						if (isDeleted == false)
						{
							currentRow.InFolder += 1;
							foreach (PropertySpec ps in (child as INode).PropertyBag.Properties)
							{
								// Different file system nodes name their size properties
								// differently. Each listed name adds to Size or to AllocSize.
								if (ps.Name == "File size" || ps.Name == "File size (bytes)" ||
									ps.Name == "Size (bytes)")
								{
									currentRow.Size += Convert.ToInt64((child as INode).PropertyBag.GetValueDirect(ps));
								}
								else if (ps.Name == "Allocated Length" || ps.Name == "Allocated size (bytes)")
								{
									currentRow.AllocSize += Convert.ToInt64((child as INode).PropertyBag.GetValueDirect(ps));
								}
							}
							currentFSTable.FilesCount+=1;
						}
					}
				}
				else if (NodeTypeAttribute.ContainsNodeType(child, "FS"))
				{
					// Nested directories get a scratch size because only the top-level call
					// reports totalSize. Their totals reach this row through parentRow instead.
					long tempSize = 0;
					RecursiveReadFS(child, currentRow, indent + 1,ref tempSize);
				}
			});
			currentRow.FilesTotal += currentRow.InFolder;
			if (parentRow != null)
			{
				parentRow.FilesTotal += currentRow.FilesTotal;
				parentRow.Size += currentRow.Size;
				parentRow.AllocSize += currentRow.AllocSize;
			}
			if (indent == 0)
			{
				totalSize = currentRow.Size;
			}
		}
		
		/// <summary>
		/// Computes a volume size from geometry properties. FAT uses Total Sectors × Bytes per
		/// Sector, so 1,000,000 × 512 gives 512,000,000. NTFS uses Bytes per Cluster × Total
		/// Clusters Number. Any other type gives 0. The product is right only when the base
		/// property comes before the multiplier in Properties; otherwise the later assignment
		/// overwrites it.
		/// </summary>
		private long CalulateSize(INode node)
		{
			long result = 0;
			if (node.GetType() == typeof(FATRootNode))
			{
				foreach (PropertySpec ps in node.PropertyBag.Properties)
				{
					if (ps.Name == "Total Sectors")
					{
						result = Convert.ToInt64(node.PropertyBag.GetValueDirect(ps));
					}
					else if (ps.Name == "Bytes per Sector")
					{
						result *= Convert.ToInt32(node.PropertyBag.GetValueDirect(ps));
					}
				}
			}
			else if (node.GetType() == typeof(Storage.NTFS.NTFSRootNode))
			{
				foreach (PropertySpec ps in node.PropertyBag.Properties)
				{
					if (ps.Name == "Bytes per Cluster")
					{
						result = Convert.ToInt64(node.PropertyBag.GetValueDirect(ps));
					}
					else if (ps.Name == "Total Clusters Number")
					{
						result *= Convert.ToInt32(node.PropertyBag.GetValueDirect(ps));
					}
				}
			}
			return result;
		}
	}
}
