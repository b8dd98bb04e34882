/*
 * Holds the shared machinery that concrete report generators build on. A factory picks the
 * subclass for a ReportTypes value, and GenerateReport is left to that subclass. The protected
 * helpers read nodes with SafeReadNode and copy evidence out of case storages to disk: files and
 * folders by URL or node, mail folders as EML or MHT through the storage's export processor, and
 * items under detected virtual file systems through ProcessVfsNodes. SaveReport and
 * SaveReportFromGuard turn the XML model into the final file with an XSLT sheet and write a
 * companion .MD5 file, and ProcessSupAndLogs adds supplementary files and the case log. Progress
 * text goes out through the UpdateProgress event, and the Aborted flag stops reading by throwing
 * AbortReadingException.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using UtilsLib.Utills;
using UtilsLib.Generic;
using LanneTra.NativeWrappers;
using dorlafen.Interfaces.CaseDB;
using UtilsLib;
using static LanneTra.NodesLogic.URLNavigator;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage;
using LanneTra.Model;
using LanneTra.Resources;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Collections;
using LanneTra.Nodes.Storage.NTFS;
using LanneTra.Nodes.Storage.FAT;
using LanneTra.Nodes.Storage.HFS;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.Nodes.Storage.Chat.ICQold;
using LanneTra.Nodes.Storage.Chat.ICQ;
using P2CTypes;
using LanneTra.PluginContexts;
using LanneTra.Nodes.Storage.EXT;
using LanneTra.Utils;
using dorlafen.Framework.File;

namespace LanneTra.Reports
{
	public abstract class ReportBase : IDisposable
	{
		/// <summary>
		/// Nodes queued through AddNodes, kept in the order the caller gives them.
		/// </summary>
		protected NodesLogic.INodeCollection sourceNodes = new NodesLogic.INodeCollection();
		/// <summary>
		/// Backing delegate for the UpdateProgress event; OnUpdateProgress invokes it only when at
		/// least one handler is attached.
		/// </summary>
		private UpdateProgressDelegate update_progress;
		/// <summary>
		/// When false, GetImageFromResource writes nothing and ProcessSupAndLogs makes the case log
		/// path absolute by prefixing filePath.
		/// </summary>
		protected bool withImages = true;
		protected ReportSettings reportSettings = new ReportSettings();
		/// <summary>
		/// Copy of the case's detected virtual file system pairs, with the URL as key and the
		/// plugin id as value, filled by the typed constructor.
		/// </summary>
		protected SerializableList vfspairs = new SerializableList();
		/// <summary>
		/// Static, so ExportMailStorage runs at most one watched export at a time across all report
		/// instances, which keeps lastEmailExportedName tied to a single export.
		/// </summary>
		private static object emailExportLock = new object();
		/// <summary>
		/// Watch the export folder for changed .eml and .mht files while a mail export runs; their
		/// Path is set for each export in ExportMailStorage.
		/// </summary>
		FileSystemWatcher emlFileSystemWatcher;
		FileSystemWatcher mhtFileSystemWatcher;
		/// <summary>
		/// Name of the last .eml or .mht file the watchers saw change, relative to the watched
		/// folder; it is reset before each watched export.
		/// </summary>
		string lastEmailExportedName = null;

		public abstract void GenerateReport();

		/// <summary>
		/// The default writer produces XML; subclasses may override this to supply another
		/// ReportWriter over the same stream and encoding.
		/// </summary>
		protected virtual ReportWriter GetWriter(Stream s, Encoding enc)
		{
			return new XmlReportWriter(s, enc);
		}

		#region synchronyzation
		/// <summary>
		/// syncNodeRead guards currentNode and the abort check in SafeReadNode, and syncError
		/// guards readException, which node error callbacks may set.
		/// </summary>
		object syncNodeRead = new object();
		object syncError = new object();
		private ManualResetEvent pauseEvent = new ManualResetEvent(true);

		#endregion

		#region events

		/// <summary>
		/// The accessors are marked Synchronized, so adding and removing handlers lock on the
		/// instance and do not race on the combined delegate.
		/// </summary>
		public event UpdateProgressDelegate UpdateProgress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				update_progress += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				update_progress -= value;
			}
		}
		
		#endregion

		/// <summary>
		/// Returns the plugin id for the four mail and chat database node types when it is set, and
		/// the storage type for every other node or when the id is null.
		/// </summary>
		public static string GetEvidenceDescription(StorageNode node)
		{
			if (node.PluginId != null)
			{
				if (node is NEMX_DatabaseNode || node is NEMX_MailboxNode || node is ICQold_MainNode || node is ICQ_2003b_DatabaseNode)
				{
					return node.PluginId;
				}
			}
			return node.StorageType;
		}

		#region some static info dictionaries

		/// <summary>
		/// When false, SaveReportFromGuard copies the temporary XML as the report instead of
		/// running it through the XSLT sheet.
		/// </summary>
		public virtual bool Translable
		{
			get { return true; }
		}
		public static string strName;
		/// <summary>
		/// These initializers run before the static constructor body, so Model.Model.MainModel and
		/// its ResourceManager must exist the first time this type is touched. strReadingNode takes
		/// the node name as {0}, and strExporting takes the formatted message count.
		/// </summary>
		public static string strReadingNode = Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.NodeRead");
		public static string strExporting = Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.Exporting");
		/// <summary>
		/// Log categories left out of case log output: the localized plugin names of every entry in
		/// pluginIds, plus Error, Warning and Native. Only the keys are looked up; the values stay
		/// null.
		/// </summary>
		static Dictionary<string, object> excludedCategories;
		static ReportBase()
		{
			strName = Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Name");

			excludedCategories = new Dictionary<string, object>();

			// Plugin ids whose virtual file system node ProcessVfsNodes mounts through
			// MountVirtualFolder instead of reading it directly.
			vfmPlugins = new string[]
			{ 
				"hello_import",
				"icq_1999-2003a_import",
				"icq03bImport",
				"icq6Import", 
				"icq7import",
				"skype_import",
				"msnImport",
				"yahoo_import",
				"trillian_import",
				"gw_import",
				"bat_plugin",
				"thunderbird_plugin",
				"dbx_import",
				"eudora_plugin",
				"windows_mail_plugin",
				"firefox_plugin"
			};
			// Plugin ids whose localized names become excluded log categories.
			pluginIds = new string[]
			{ 
				"aol_import", 
				"edb_5.5_import", 
				"edb_import", 
				"gw_import", 
				"nsf_import", 
				"pst_import", 
				"bat_plugin", 
				"thunderbird_plugin", 
				"dbx_import", 
				"eudora_plugin", 
				"eml_plugin", 
				"windows_mail_plugin", 
				"emx_plugin",
				"pst_export",
				"msg_export",
				"emx_export",
				"eml_export",
				"att_export",
				"mht_export"

			};
			// Dictionary.Add throws on a repeated key, so each list must hold distinct names and
			// the localized headers must differ as well, or the type fails to initialize.
			vfmPluginsMap = new Dictionary<string, object>();
			foreach (string name in vfmPlugins)
			{
				vfmPluginsMap.Add(name, null);
			}
			foreach (string pluginId in pluginIds)
			{
				excludedCategories.Add(Model.Model.MainModel.ResourceManager.GetHeader("PluginName." + pluginId), null);
			}
			excludedCategories.Add("Error", null);
			excludedCategories.Add("Warning", null);
			excludedCategories.Add("Native", null);

		}

		#endregion
		/// <summary>
		/// Leaves the case name, bookmark root, VFS pairs and file watchers unset; only the typed
		/// constructor prepares these.
		/// </summary>
		public ReportBase()
		{
		}
		/// <summary>
		/// Needs an active case. It takes the case name made fit for Windows paths, the bookmark
		/// root folder and the detected VFS pairs. It creates the two watchers without a path, so
		/// they raise nothing until ExportMailStorage points them at a folder.
		/// </summary>
		public ReportBase(ReportTypes reportType)
		{
			reportSettings.ReportType = reportType;
			#region initialization

			OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.Preparing"));

			#endregion
			
			caseName = NameChecker.FixWinName(Model.Model.MainModel.ActiveCase.Info.CaseName);
			bookmarksRootNode = Model.Model.MainModel.ActiveCase.RootBookmarkFolderNode;

			foreach (KeyPair kp in Model.Model.MainModel.ActiveCase.Info.VfsDetected)
			{
				vfspairs.AddPair(kp.Key, kp.Value);
			}


			this.emlFileSystemWatcher = new FileSystemWatcher();
			this.emlFileSystemWatcher.Filter = "*.eml";
			this.emlFileSystemWatcher.Changed += new FileSystemEventHandler(onFileSystemWatcher_Changed);
			this.mhtFileSystemWatcher = new FileSystemWatcher();
			this.mhtFileSystemWatcher.Filter = "*.mht";
			this.mhtFileSystemWatcher.Changed += new FileSystemEventHandler(onFileSystemWatcher_Changed);
		}

		/// <summary>
		/// Runs on a watcher thread and keeps only the latest name, so when several files change
		/// the last one wins.
		/// </summary>
		void onFileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			this.lastEmailExportedName = e.Name;
		}

		#region public properties
	
		public ReportSettings NewReportSettings
		{
			get { return reportSettings; }
			set { reportSettings = value; }
		}
		
		/// <summary>
		/// Created on first access, so callers can add paths without setting the list.
		/// ProcessSupAndLogs skips supplementary files when this property was never read.
		/// </summary>
		public List<string> SuppFiles
		{
			
			get 
			{
				if (suppFiles == null)
				{
					suppFiles = new List<string>();
					
				}
				return suppFiles;
			}
		}
		
		/// <summary>
		/// Must be a folder path ending in a separator before saving, because file and folder names
		/// are appended to it directly. SaveReport and SaveReportFromGuard replace it with the full
		/// path of the report file.
		/// </summary>
		public string FilePath
		{
			get { return filePath; }
			set { filePath = value; }
		}

		public string P2cVersion
		{
			set { p2cVersion = value; }
		}

		public CaseInfo InvestigatorInfo
		{
			get { return investigatorInfo; }
			set { investigatorInfo = value; }
		}
		
		/// <summary>
		/// The node SafeReadNode is reading at the moment, or null between reads; it is set and
		/// cleared under syncNodeRead.
		/// </summary>
		public INode CurrentNode
		{
			get { return currentNode; }
		}
		#endregion

		#region factory method
		/// <summary>
		/// Maps each supported report type to its concrete class with a parameterless constructor;
		/// any other value throws ArgumentException.
		/// </summary>
		public static ReportBase CreateReport(ReportTypes reportType)
		{
			ReportBase result = null;
			
			switch (reportType)
			{
				case ReportTypes.HTML_Summary:
					result = new SummaryReport();
					break;

				case ReportTypes.HTML_Investigator:
					result = new HTMLReport();
					break;

				case ReportTypes.SimpleText:
					result = new TextReport();
					break;

				case ReportTypes.CSV_Text:
					result = new CsvReport();
					break;

				case ReportTypes.HTML_SearchResult:
					result = new HTMLSearchResultReport();
					break;

				case ReportTypes.CSV_SearchResult:
					result = new CsvSearchResultReport();
					break;

				case ReportTypes.HTML_Email:
					result = new HTMLEmailReport();
					break;

				default:
					throw new ArgumentException("Invalid report type");
			}
			return result;
		}

		#endregion

		protected string caseName;
		protected string filePath;
		protected string p2cVersion;
		protected List<string> suppFiles;
		private bool aborted = false;
		/// <summary>
		/// Checked by SafeReadNode, ExportMessages and RecursiveExport, which throw
		/// AbortReadingException once it is set; nothing in this class clears it.
		/// </summary>
		public bool Aborted
		{
			get { return aborted; }
			set { aborted = value; }
		}
		protected CaseInfo investigatorInfo;

		/// <summary>
		/// Read by the save methods to pick the XSLT resource and the report file extension;
		/// nothing in this class assigns them.
		/// </summary>
		protected string xsltStyleSheet;
		protected string fileExt;
		protected XSLTProcessor processor;
		protected ReportWriter currentWriter;
		protected ReportWriter mainXmlWriter;
		protected ReportWriter vfsXmlWriter;

		protected static string[] vfmPlugins;
		protected static string[] pluginIds;
		protected static Dictionary<string, object> vfmPluginsMap;
		#region progress

		/// <summary>
		/// Handlers run synchronously on the calling thread; with no handler attached, the message
		/// is dropped.
		/// </summary>
		public void OnUpdateProgress(string progress)
		{
			if (update_progress != null)
			{
				update_progress(progress);
			}
		}

		#endregion

		
		protected INode currentNode;
		protected INode bookmarksRootNode;
		/// <summary>
		/// Each item must be an INode because the foreach casts it; any other type throws
		/// InvalidCastException.
		/// </summary>
		public void AddNodes(IEnumerable nodes)
		{
			foreach (INode node in nodes)
			{
				sourceNodes.Add(node);
			}
		}

		
		/// <summary>
		/// Opens the mail storage behind url, wraps it in a temporary node and exports its messages
		/// into path. Returns the node name, or an empty string when the URL opens nothing. Any
		/// failure other than AbortReadingException is traced and swallowed. When fileName is
		/// given, its Value ends up as the last .eml or .mht name the watchers saw in path, or, if
		/// none changed, the fallback name that ExportMessages writes back into path.
		/// </summary>
		protected string ExportMailStorage(string url, string path, ObjectRef<string> fileName, ExportType exportType)
		{
			string nodeName = "";
			List<IDisposable> objectsToDispose = null;
			StorageWrapper sWrapper=null;
			
			try
			{
				ObjectRef<OpenByURLParam> param = new ObjectRef<OpenByURLParam>(null);
				sWrapper = URLNavigator.OpenStorageByURL(url, out objectsToDispose, param);
				if (sWrapper != null)
				{
					using (StorageNode sNode = Model.Model.MainModel.StorageNodeFactory.CreateNode(sWrapper.StorageType, param.Value.PluginNode, sWrapper))
					{
						// The node now holds the wrapper, so clearing the local keeps the finally
						// block from disposing it as well.
						sWrapper = null;
						nodeName = sNode.Name;
						
						Directory.CreateDirectory(path);
						if (fileName != null)
						{
							// Held for the whole export because the watchers and
							// lastEmailExportedName are shared. Clearing the name first means only
							// files touched during this export count.
							lock (emailExportLock)
							{
								this.lastEmailExportedName = null;
								try
								{
									this.emlFileSystemWatcher.Path = path;
									this.emlFileSystemWatcher.EnableRaisingEvents = true;
									this.mhtFileSystemWatcher.Path = path;
									this.mhtFileSystemWatcher.EnableRaisingEvents = true;

									ExportMessages(sNode, ref path, exportType);
								}
								finally
								{
									// The watchers are switched off even when the export throws,
									// so later file changes in the folder do not overwrite the
									// name.
									this.emlFileSystemWatcher.EnableRaisingEvents = false;
									this.mhtFileSystemWatcher.EnableRaisingEvents = false;
								}
								fileName.Value = lastEmailExportedName;
								if (fileName.Value == null)
								{
									fileName.Value = path;
								}
							}

						}
						else
						{
							ExportMessages(sNode, ref path, exportType);
							if (fileName != null)
							{
								fileName.Value = path;
							}
						}
					}
				}				
			}
			catch (AbortReadingException)
			{
				// Rethrown so an abort reaches the caller instead of being logged as an ordinary
				// export error.
				throw;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}
			finally 
			{
				if (sWrapper != null)
				{
					sWrapper.Dispose();
					sWrapper = null;
				}
				// Disposes the intermediate objects that OpenStorageByURL handed back, on every
				// path out of the method.
				URLNavigator.ClearObjectsToDispose(objectsToDispose);
				objectsToDispose = null;
			}
			return nodeName;
		}

		/// <summary>
		/// Exports the messages under sNode into path, or into filePath plus exported_messages when
		/// path is empty, using the option set below. Afterwards it overwrites path with a fallback
		/// file name: the node name plus .mht or .eml, fixed for Windows.
		/// </summary>
		protected void ExportMessages(StorageNode sNode, ref string path, ExportType exportType)
		{
			if (Aborted)
				throw new AbortReadingException();

			List<StorageWrapper> storages = new List<StorageWrapper>();
			List<string> paths = new List<string>();
			string outpath = "";
			if (path == "")
				outpath = filePath + "exported_messages";
			else outpath = path;
			storages.Add(sNode.Storage);
			var node = sNode;
			StringBuilder fullPath = new StringBuilder();
			// Builds a path of names from sNode upward, stopping below the nearest
			// NEMX_DatabaseNode or at the first parent that is not a storage node. Example:
			// database > Inbox > Archive, with sNode being Archive, gives 'Archive\' and then
			// 'Inbox\Archive\'. The trailing backslash is removed below, giving 'Inbox\Archive'.
			while (node != null)
			{
				if (node is NEMX_DatabaseNode)
					break;
				fullPath.Insert(0, @"\");
				fullPath.Insert(0, node.Name);
				if (node.Parent is StorageNode)
					node = (StorageNode)node.Parent;
				else node = null;
			}
			// When sNode is itself the database, the builder stays empty and an empty string is
			// passed on as the path.
			if (fullPath.Length > 1)
				fullPath.Remove(fullPath.Length - 1, 1);
			paths.Add(fullPath.ToString());

			using (StorageContainer sc = new StorageContainer())
			{
				// Export options passed by name to the export processor, together with the
				// storages and paths lists.
				sc.AddStream("recursive", true);
				sc.AddStream("save_attachments", false);
				sc.AddStream("x_tags_prefix", "");
				sc.AddStream("save_folder_hierarchy", true);
				sc.AddStream("md5_file_name", false);
				sc.AddStream("limit_file_name", -1);

				sc.AddStream("export_all_messages", (int)0);
				sc.AddStream("export_to_separate", false);
				sc.AddStream("eml_x_tags", "");
				sc.AddStream("export_subfolder", true);
				sc.AddStream("bookmark_messages_with_errors", -1);
				using (EnumObserver observer = new EnumObserver())
				{
					// Only EML and MHT export are accepted. Any other ExportType throws
					// ArgumentException, which ExportMailStorage traces and swallows.
					switch (exportType)
					{
						case ExportType.eml_export:
						case ExportType.mht_export:
							List<String> databse_urls = new List<String>();
							// Finds the nearest NEMX_DatabaseNode at or above sNode; the list
							// holds its URL, or stays empty when there is none.
							for (INode node1 = sNode; node1 != null; node1 = node1.Parent)
							{
								if (node1 is NEMX_DatabaseNode)
								{
									databse_urls.Add(node1.URL);
									break;
								}
							}
							ExportMailNode(sNode, exportType.ToString(), storages, paths, sc, outpath, observer, databse_urls);
							break;


						default:
							throw new ArgumentException("Invalid export message type");
					}
				}
			}
			// Runs only after the export returns, and sets the name that ExportMailStorage falls
			// back to when no watched file changed.
			if (ExportType.mht_export == exportType)
			{
				path = NameChecker.FixWinName(sNode.Name + ".mht");
			}
			else
			{
				path = NameChecker.FixWinName(sNode.Name + ".eml");
			}
		}
		
		/// <summary>
		/// Forwards progress for the duration of one export call; removing the handler in finally
		/// keeps a failed export from leaving it attached to the observer.
		/// </summary>
		private void ExportMailNode(StorageNode sNode, string exportType, List<StorageWrapper> storages, List<string> paths, StorageContainer storageContainer, string outpath, EnumObserver enumObserver, List<string> databaseUrls)
		{
			try
			{
				enumObserver.Progress += enumObserver_Progress;
				sNode.Connection.ExportProcessor.ExportByPathDirect(sNode.Connection.UserContext, exportType, storages, paths, storageContainer, outpath, enumObserver, databaseUrls);
			}
			finally
			{
				enumObserver.Progress -= enumObserver_Progress;
			}
			return;
		}
		/// <summary>
		/// Reports only the current count with thousands separators; maximum and the continue flag
		/// are not used here.
		/// </summary>
		private void enumObserver_Progress(long current, long maximum, ref bool _continue)
		{
			OnUpdateProgress(String.Format(strExporting, NumberWithSeparator.Convert(current)));
		}

		/// <summary>
		/// Returns the first detected category. The overload always returns at least one element,
		/// so indexing [0] holds.
		/// </summary>
		protected P2CTypes.DetectCategoryType GetFileCategory(Nodes.Storage.StorageFileNode node)
		{
			long size = 0;
			int[] outTypes = new int[] { 0 };
			return GetFileCategory(node, ref size, ref outTypes)[0];
		}
		/// <summary>
		/// Opens the node's binary stream and reports its size through size and the detector's type
		/// codes through types. Returns the categories, adding UNKNOWN when the detector finds
		/// none. On any exception it returns UNKNOWN alone, and size and types keep whatever values
		/// they held when the failure hit.
		/// </summary>
		protected P2CTypes.DetectCategoryType[] GetFileCategory(Nodes.Storage.StorageFileNode node, ref long size, ref int[] types)
		{
			try
			{
				using (RandomStreamWrapper binaryFile = ((RandomStreamWrapper)node.Storage.OpenStream("binary_file")))
				{
					size = binaryFile.Size;
					var tempTypes = new List<int>();
					List<DetectCategoryType> tempTypesList = new List<DetectCategoryType>();
					node.Connection.StreamDetectorManager.DetectStream(binaryFile, tempTypes, tempTypesList);
					// if there is no category of file, we add unknown category
					if (tempTypesList.Count == 0)
					{
						tempTypesList.Add(DetectCategoryType.UNKNOWN);
					}
					types = tempTypes.ToArray();
					return tempTypesList.ToArray();
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);

				DetectCategoryType[] result = new DetectCategoryType[1];
				result[0] = DetectCategoryType.UNKNOWN;
				return result;
			}
		}
		/// <summary>
		/// Same detection without categories. On failure it returns an empty array, and size keeps
		/// whatever value it had when the exception hit.
		/// </summary>
		protected int[] GetFileTypes(Nodes.Storage.StorageFileNode node, ref long size)
		{
			try
			{
				using (RandomStreamWrapper binaryFile = ((RandomStreamWrapper)node.Storage.OpenStream("binary_file")))
				{
					int[] types = node.Connection.StreamDetectorManager.DetectStream(binaryFile);
					size = binaryFile.Size;
					return types;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				return new int[0];
			}
		}
		
		/// <summary>
		/// Maps each type code to its description in the same order. Any exception, including the
		/// NullReferenceException from a null array, makes it return null rather than a partial
		/// array.
		/// </summary>
		protected string[] GetFileTypeDescr(int[] types)
		{
			try
			{
				string[] descr = new string[types.Length];
				for (int i = 0; i < types.Length; i++)
				{
					descr[i] = DetectHelper.GetDescription(types[i]);
				}
				return descr;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				return null;
			}
		}
		/// <summary>
		/// name is a comma-separated list of image keys; for example, 'a.png,b.png' writes two
		/// files under filePath plus images\. Files that already exist are kept, so each image is
		/// written once per output folder.
		/// </summary>
		protected void GetImageFromResource(string name)
		{
			if (withImages)
			{
				string dir = filePath + "images\\";
				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}

				string[] images = name.Split(new char[] { ',' });
				foreach (string image in images)
				{
					if (!File.Exists(dir + image))
					{
						Image img = Model.Model.MainModel.ImageKeeper.GetImage(image);
						// .NET saves a format it has no encoder for (icons, in-memory images) as
						// PNG; Mono throws, so the same fallback is made here. The file is opened
						// by Mono's own IO, which takes the path's backslashes, as GDI+ does not.
						bool encodable = Array.Exists(ImageCodecInfo.GetImageEncoders(), codec => codec.FormatID == img.RawFormat.Guid);
						using (FileStream file = File.Create(dir + image))
							img.Save(file, encodable ? img.RawFormat : ImageFormat.Png);
					}
				}
			}
		}

		/// <summary>
		/// Copies each supplementary file into filePath plus Supplementary_files, overwriting a
		/// copy with the same name, and returns one row per copied file. Only IOException is caught
		/// per file, so that one file is skipped. Other errors, such as
		/// UnauthorizedAccessException, end the whole call.
		/// </summary>
		protected List<SuppFileRow> SuppFilesProcessing(List<string> files)
		{
			List<SuppFileRow> tempSuppFiles = new List<SuppFileRow>();
			SuppFileRow suppFile;
			OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.SuppFiles"));
			foreach (string file in files)
			{
				try
				{
					suppFile = new SuppFileRow();
					string outDir = filePath + "Supplementary_files";
					// Takes the text after the last backslash; a path without one yields the whole
					// string, because LastIndexOf returns -1 and the substring starts at 0.
					string fileName = file.Substring(file.LastIndexOf(@"\") + 1);
					Directory.CreateDirectory(outDir);
					File.Copy(file, String.Format(@"{0}\{1}", outDir, fileName), true);
					suppFile.Name = file;
					suppFile.Path = @"Supplementary_files\" + NameChecker.FixWinName(fileName);
					suppFile.Link = String.Format(@"{0}{1}{2}", filePath, caseName, fileName);

					tempSuppFiles.Add(suppFile);
				}
				catch (IOException ex)
				{
					Trace.WriteLine(ex);
				}
			}
			return tempSuppFiles;
		}

		/// <summary>
		/// Opens the storage at URL and exports it through ExportToPath into
		/// '&lt;outPath&gt;&lt;caseName&gt;_files', returning the written file or folder path. If
		/// the URL opens nothing, it returns an empty string. If a later step fails with anything
		/// but an abort, the error is traced and the _files folder path is returned.
		/// </summary>
		protected string ExportByUrl(string URL, string dataName, string outPath)
		{
			List<IDisposable> objectsToDispose = null;
			StorageWrapper sWrapper = null; ;
			string outFilePath = string.Empty;
			try
			{
				ObjectRef<OpenByURLParam> param = new ObjectRef<OpenByURLParam>(null);
				sWrapper = URLNavigator.OpenStorageByURL(URL, out objectsToDispose, param);
				if (sWrapper != null)
				{
					using (StorageNode tempNode = Model.Model.MainModel.StorageNodeFactory.CreateNode(
								sWrapper.StorageType, param.Value.PluginNode, sWrapper))
					{
						// Ownership moves to tempNode, so the finally block must not dispose the
						// wrapper.
						sWrapper = null;
						outFilePath = String.Format("{0}{1}_files", outPath, caseName);

						Directory.CreateDirectory(outFilePath);

						return ExportToPath(tempNode, outFilePath);
					}
				}
			}
			catch (AbortReadingException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}
			finally
			{
				if (sWrapper != null)
				{
					sWrapper.Dispose();
					sWrapper = null;
				}
				URLNavigator.ClearObjectsToDispose(objectsToDispose);
				objectsToDispose = null;
			}
			return outFilePath;
		}

		/// <summary>
		/// For a file node, writes its binary stream plus an .md5 file beside it. For a folder
		/// node, creates the folder and exports its children recursively. Either way it returns the
		/// created path. NTFS attribute nodes, nodes of storage type NTFS/File/Data, and nodes that
		/// are neither files nor folders give an empty result, as does any name that resolves
		/// outside path.
		/// </summary>
		protected string ExportToPath(StorageNode child, string path)
		{
			if (child is Nodes.Storage.StorageFileNode && !(child is Nodes.Storage.NTFS.NTFSAttributeNode) && child.StorageType != "NTFS/File/Data")
			{
				string childPath = NameChecker.PathCombine(path, NameChecker.FixWinName(child.Name));
				if (!IsInsideFolder(path, childPath))
				{
					return string.Empty;
				}
				using (StreamWrapper binaryStream = ((Nodes.Storage.StorageFileNode)child).Storage.OpenStream("binary_file"))
				{
					SaveStream(binaryStream, childPath);
					SaveMD5(StorageNode.GetMd5(binaryStream), childPath);
				}
				return childPath;
			}
			else if (child is Nodes.Storage.StorageFolderNode)
			{
				string newPath = NameChecker.PathCombine(path, NameChecker.FixWinName(child.Name));
				if (!IsInsideFolder(path, newPath))
				{
					return string.Empty;
				}

				Directory.CreateDirectory(newPath);

				RecursiveExport(child, newPath);

				return newPath;
			}
			return string.Empty;
		}

		/// <summary>
		/// Appending the separator stops a sibling with a shared prefix from matching. For folder
		/// C:\out the base becomes C:\out\, so C:\out\a.txt passes while C:\outside\a.txt fails.
		/// The comparison ignores case, as Windows paths do.
		/// </summary>
		private static bool IsInsideFolder(string folder, string candidate)
		{
			string baseFull = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
			return Path.GetFullPath(candidate).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Throws AbortReadingException before reading when Aborted is set. Otherwise it hands
		/// every child that DeterminatedRead yields to ExportToPath, which recurses into
		/// subfolders, so the abort check runs once per folder.
		/// </summary>
		protected void RecursiveExport(StorageNode node, string path)
		{
			if (Aborted)
				throw new AbortReadingException();

			node.DeterminatedRead(delegate(IDeterminatedNode child, ObjectRef<bool> _continue)
			{
				StorageNode current = (StorageNode)child;

				ExportToPath(current, path);
				return;
			});
		}

		/// <summary>
		/// Drops any part of the name up to the last '/', picks a unique file name under the _files
		/// folder, and writes the data and its .md5 file there. Returns only the file name. Errors
		/// are traced; if one happens before a name is chosen, the result is an empty string.
		/// </summary>
		protected string ExportStorageFile(StorageNode node, string outPath)
		{
			string retValue = "";
			try
			{
				string fileName = node.Name;
				if (fileName.Contains("/"))
				{
					fileName = fileName.Substring(fileName.LastIndexOf("/") + 1);
				}
				retValue = GetExportedFileName(node.Path, fileName, outPath);
				using (StreamWrapper binaryStream = node.Storage.OpenStream("binary_file"))
				{
					SaveStream(binaryStream, retValue);
					SaveMD5(StorageNode.GetMd5(binaryStream), retValue);
				}
			}
			catch (Exception e) { Trace.WriteLine(e); }
			return Path.GetFileName(retValue);
		}
		/// <summary>
		/// Like ExportStorageFile, except the data is opened from URL after CorrectUrl rewrites it,
		/// and the caller supplies nodePath and FileName instead of a node.
		/// </summary>
		protected string ExportFileByUrl(string URL, string nodePath, string FileName, string outPath)
		{
			List<IDisposable> objectsToDispose = new List<IDisposable>();
			string retValue = "";

			try
			{
				URL = CorrectUrl(URL);
				retValue = GetExportedFileName(nodePath, FileName, outPath);
				using (StreamWrapper binaryStream =
						URLNavigator.OpenStreamByURL(URL, "binary_file", out objectsToDispose))
				{
					SaveStream(binaryStream, retValue);
					SaveMD5(StorageNode.GetMd5(binaryStream), retValue);
				}
			}
			catch (Exception e) { Trace.WriteLine(e); }
			finally
			{
				URLNavigator.ClearObjectsToDispose(objectsToDispose);
				objectsToDispose = null;
			}
			return Path.GetFileName(retValue);
		}
		/// <summary>
		/// Puts the file directly in outPath when outPath already ends in '_files\', and otherwise
		/// in '&lt;outPath&gt;&lt;caseName&gt;_files\'. When the name is taken,
		/// CreateUniqueFileName supplies another one, and a line 'sourcePath - newName' is appended
		/// to duplicates.txt. That file's first line is a localized header, written when the file
		/// is first created.
		/// </summary>
		protected string GetExportedFileName(string sourcePath, string FileName, string outPath)
		{
			string outDir = outPath;
			if (!outDir.EndsWith(@"_files\"))
			{
				outDir = String.Format(@"{0}{1}_files\", outPath, caseName);
			}

			if (!Directory.Exists(outDir))
			{
				Directory.CreateDirectory(outDir);
			}

			string result = NameChecker.PathCombine(outDir, NameChecker.FixWinName(FileName));

			string uniqueName = NameChecker.CreateUniqueFileName(result);
			if (uniqueName != result)
			{
				// Keeps outPath up to and including its last backslash; for 'C:\rep\' this gives
				// 'C:\rep\duplicates.txt'.
				string duplicatesDir = outPath.Substring(0, outPath.LastIndexOf(@"\") + 1) + "duplicates.txt";

				if (!File.Exists(duplicatesDir))
				{
					using (StreamWriter sw = File.AppendText(duplicatesDir))
					{
						sw.WriteLine(Model.Model.MainModel.ResourceManager.GetMessage("Reports.DuplicatesText"));
					}
				}
				using (StreamWriter sw = File.AppendText(duplicatesDir))
				{
					sw.WriteLine(string.Format("{0} - {1}", sourcePath, Path.GetFileName(uniqueName)));
				}
			}

			return uniqueName;
		}
		/// <summary>
		/// Copies the wrapped stream to a new or overwritten file at path in 512000-byte chunks
		/// until Read returns 0, then disposes the source stream. When the wrapper holds no stream,
		/// no file is created.
		/// </summary>
		protected void SaveStream(StreamWrapper wrapper, string path)
		{
			int bufferSize = 512000;
			if (wrapper.Value != null)
			{
				using (Stream stream = (System.IO.Stream)wrapper.Value)
				{
					using (FileStream fstr = File.Create(path))
					{
						while (true)
						{
							byte[] buffer = new byte[bufferSize];
							int readed = stream.Read(buffer, 0, bufferSize);
							if (readed == 0)
								break;
							fstr.Write(buffer, 0, readed);
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes the hash text to a file with the same name and an .md5 extension, replacing any
		/// earlier one; for example, C:\x\a.txt gives C:\x\a.md5.
		/// </summary>
		protected void SaveMD5(string md5, string path)
		{
			using (StreamWriter stw = File.CreateText(Path.ChangeExtension(path, "md5")))
			{
				stw.Write(md5);
			}
		}
		/// <summary>
		/// Turns a query-style URL into a path-style one. The first '?' and everything up to the
		/// first '=' after it become '/', so 'a/b?x=c&amp;d' becomes 'a/b/c&amp;d'. Text from the
		/// first '&amp;' on is then dropped, giving 'a/b/c'. URLs without '?' come back unchanged.
		/// </summary>
		protected string CorrectUrl(string url)
		{
			string result = url;

			if (url.Contains("?"))
			{
				int index = url.IndexOf("?");
				string tmp = url.Substring(index);
				result = url.Replace(url.Substring(index, tmp.IndexOf("=") + 1), "/");

				// Moves an attachment reference under an Attachments segment: 'a/b/c&page=att3'
				// splits into 'a/b/c' and 'att3', giving 'a/b/c/Attachments/att3'. The -1 drops
				// the separator just before page=att.
				if (result.Contains("page=att"))
				{
					string part = result.Substring(result.IndexOf("page=att"));
					result = result.Substring(0, result.IndexOf("page=att") - 1);
					part = part.Substring(part.LastIndexOf("att"));
					result = String.Format("{0}/Attachments/{1}", result, part);
				}
				else if (result.Contains("&"))
				{
					result = result.Substring(0, result.IndexOf("&"));
				}

				// If the last '#' fragment holds a '/' and no Attachments segment, the fragment is
				// cut at that '/', so 'a/b#x/y' becomes 'a/b#x'.
				index = result.LastIndexOf(@"#");
				if (index > -1)
				{
					tmp = result.Substring(index);

					if (tmp.Contains(@"/") && !tmp.Contains(@"/Attachments"))
					{
						tmp = tmp.Remove(tmp.IndexOf(@"/"));
						result = result.Remove(result.LastIndexOf(@"#")) + tmp;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Expects report.tmp, the report XML, to exist already in filePath, because it is opened
		/// with FileMode.Open. The output goes to
		/// '&lt;filePath&gt;&lt;CaseName&gt;&lt;fileExt&gt;', either transformed by the XSLT sheet
		/// or copied as is when Translable is false, and filePath is left pointing at that file.
		/// The temp file is then deleted with errors ignored, and the file's MD5 is written next to
		/// it with a .MD5 suffix.
		/// </summary>
		protected void SaveReportFromGuard()
		{
			OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.Saving"));
			string dir = filePath;
			string tmpxml = NameChecker.PathCombine(dir, "report.tmp");

			string name = "report";
			// The case name from investigatorInfo names the file, so InvestigatorInfo must be set
			// before saving.
			name = investigatorInfo.CaseName;
			if (Translable)
			{
				filePath = string.Format(@"{0}{1}{2}", dir, name, fileExt);
				using (FileStream fs = File.Open(tmpxml, FileMode.Open))
				{
					using (Stream outStream = File.Create(filePath))
					{
						using (Stream xslStream = Model.Model.MainModel.ResourceManager.GetReportStream(xsltStyleSheet))
						{
							processor = new XSLTProcessor(xslStream);
							processor.GenReport(fs, outStream);
						}
					}
				}
			}
			else
			{
				filePath = string.Format(@"{0}{1}{2}", dir, name, fileExt);
				// File.Copy without overwrite throws if a report with that name already exists.
				File.Copy(tmpxml, filePath);
			}
			try
			{
				File.Delete(tmpxml);
			}
			catch 
			{
			}

			string md5 = XSLTProcessor.CalcFileMD5(filePath);

			using (Stream outStream = File.Create(filePath + ".MD5"))
			{
				using (StreamWriter sw = new StreamWriter(outStream))
				{
					sw.Write(md5);

				}
			}
		}

		/// <summary>
		/// Serializes reportKeeper with XmlSerializer into report.tmp, then runs that stream
		/// through the XSLT sheet into '&lt;filePath&gt;&lt;CaseName&gt;&lt;fileExt&gt;', which
		/// becomes the new filePath. The temp file is deleted even when serialization or the
		/// transform fails. The MD5 is computed only after the output stream is closed, so it
		/// covers the complete file.
		/// </summary>
		protected void SaveReport(IReportKeeper reportKeeper)
		{
			OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.Saving"));
			string dir = filePath;
			string tmpxml = null;
			
			try
			{
				tmpxml = NameChecker.PathCombine(dir, "report.tmp");
				string name = "report";
				name = investigatorInfo.CaseName;
				filePath = String.Format(@"{0}{1}{2}", dir, name, fileExt);
				using (Stream tmp = File.Create(filePath))
				{
					using (FileStream fs = File.Create(tmpxml))
					{
						XmlSerializer serializer = new XmlSerializer(reportKeeper.GetType());
						serializer.Serialize(fs, reportKeeper);
						// Rewinds the same stream so the transform reads the XML that was just
						// written.
						fs.Seek(0, SeekOrigin.Begin);

						using (Stream xslStream = Model.Model.MainModel.ResourceManager.GetReportStream(xsltStyleSheet))
						{
							processor = new XSLTProcessor(xslStream);
							processor.GenReport(fs, tmp);
						}
					}
				}
			}
			finally
			{
				try
				{
					if (tmpxml != null)
						File.Delete(tmpxml);
				}
				catch
				{
				}
			}

			string md5 = XSLTProcessor.CalcFileMD5(filePath);

			using (Stream outStream = File.Create(filePath + ".MD5"))
			{
				using (StreamWriter sw = new StreamWriter(outStream))
				{
					sw.Write(md5);

				}
			}
		}

		/// <summary>
		/// Opens the virtual file system named by pair, where Key is its URL and Value is the
		/// plugin id. Builds a node for it attached to its mount point and calls processNode for
		/// each item found inside. Plugins listed in vfmPluginsMap are mounted with
		/// MountVirtualFolder, and each returned wrapper becomes a child node; other storages are
		/// read directly. Native errors are traced and swallowed, and the finally block releases
		/// the wrappers, the native mount handle and the folder node.
		/// </summary>
		protected void ProcessVfsNodes(KeyPair pair, INodeDelegate processNode)
		{
			List<IDisposable> objectsToDispose = null;
			List<StorageWrapper> vfmWrappers = null;
			IntPtr vfmPtr = IntPtr.Zero;
			StorageNode virtualFolderNode = null;

			StorageWrapper sWrapper = null;
			try
			{
				ObjectRef<OpenByURLParam> param = new ObjectRef<OpenByURLParam>(null);
				sWrapper = URLNavigator.OpenStorageByURL(pair.Key, out objectsToDispose, param);
				if (sWrapper != null)
				{
					virtualFolderNode = Model.Model.MainModel.StorageNodeFactory.CreateNode(
								sWrapper.StorageType, null, sWrapper); sWrapper = null;
					string newNamePath = Model.Model.MainModel.StorageNodeFactory.RestoreNamePath(objectsToDispose, param.Value.UrlBegin);
					newNamePath += "/" + virtualFolderNode.Name;
					virtualFolderNode.InjectionInit(param.Value.MountPointNode.Connection, pair.Key, newNamePath, param.Value.MountPointNode);
					URLNavigator.RestoreCheckStateFromReaded(virtualFolderNode);
					if (virtualFolderNode is IVirtualFolderMounter && vfmPluginsMap.ContainsKey(pair.Value))
					{
						List<string> actElements = null;
						// Fills actElements from the evidence context for this URL; it is passed
						// to the mount call as it stands.
						virtualFolderNode.MountPointNode.EvidenceContextData.IsVirtualFolder(pair.Key, ref actElements);
						try
						{
							vfmWrappers = virtualFolderNode.Connection.StorageProcessor.MountVirtualFolder(
											virtualFolderNode.UserContext, virtualFolderNode.Storage,
											actElements, ref vfmPtr, pair.Key);
						}
						catch (NativeWrappers.BaseNativeException)
						{
						}
						// A native exception during mounting leaves vfmWrappers null, so no
						// children are produced, but the folder node is still cleaned up in
						// finally.
						if (vfmWrappers != null)
							for (int i = 0; i < vfmWrappers.Count; i++)
							{
								using (StorageNode child = Model.Model.MainModel.StorageNodeFactory.CreateNode(
											vfmWrappers[i].StorageType, virtualFolderNode, vfmWrappers[i]))
								{
									child.SetAsStreamResult("VFM");
									child.EndInit();
									virtualFolderNode.Nodes.Add(child);
									// The slot is cleared once the child node holds the wrapper,
									// so the finally loop disposes only wrappers that never got a
									// node.
									vfmWrappers[i] = null;
									// Each child is disposed right after processNode returns, so
									// processNode must not keep it for later use.
									processNode(child);
								}
							}
						}
						else
						{
							if (virtualFolderNode is StorageFileNode) ((StorageFileNode)virtualFolderNode).InsertMode = false;
							virtualFolderNode.Read();
							for (int i = 0; i < virtualFolderNode.Nodes.Count; i++)
							{
								INode node = virtualFolderNode.Nodes[i];
								// Binary NTFS attributes that are not ADS are read, and their
								// children are passed on except PseudoStreamNode entries; other
								// attribute nodes are skipped.
								if (node is NTFSAttributeNode)
								{
									var ntfsAttrNode = (NTFSAttributeNode)node;
									if (ntfsAttrNode.IsBinary && !ntfsAttrNode.IsADS)
									{
										ntfsAttrNode.UserContext = new UserContext(ntfsAttrNode.Connection, true);
										node.Read();
										for (int j = 0; j < node.Nodes.Count; j++)
										{
											INode pseudoStream = node.Nodes[j];
											if (!(pseudoStream is PseudoStreamNode))
											{
												processNode(pseudoStream);
											}
										}
									}
								}
								else if (node is StorageNode)
								{
									var s = ((StorageNode)node);
									s.UserContext = new UserContext(s.Connection, true);
									processNode(s);

								}
							}
						}
				}
			}
			catch (NativeWrappers.BaseNativeException ex)
			{
				Trace.WriteLine(new Exception(string.Format("Error on processing VFS pair:\n\tURL={0}\n\tPlugin={1}", pair.Key, pair.Value), ex));
			}
			finally
			{

				// A wrapper that is still set means node creation never happened, so only the
				// wrapper needs disposing; otherwise the node side is cleaned up.
				if (sWrapper != null)
				{
					sWrapper.Dispose();
					sWrapper = null;
				}
				else
				{
					if (vfmWrappers != null)
					{
						foreach (StorageWrapper vfmWrapper in vfmWrappers)
						{
							if (vfmWrapper != null)
							{
								vfmWrapper.Dispose();
							}
						}
						vfmWrappers.Clear();
						vfmWrappers = null;
					}
					if (virtualFolderNode != null)
					{
						// The native mount handle is released before the node that mounted it is
						// disposed.
						if (vfmPtr != IntPtr.Zero)
						{
							virtualFolderNode.Connection.StorageProcessor.OnDestroyVirtualFolderCall(vfmPtr);
						}
						virtualFolderNode.Dispose();
						virtualFolderNode = null;
					}
				}

				URLNavigator.ClearObjectsToDispose(objectsToDispose);
				objectsToDispose = null;
			}
		}

		/// <summary>
		/// Adds supplementary files and, when IncludeCaseLog is set, the case log to the report. It
		/// writes into reportKeeper when one is given and otherwise straight through guard, so one
		/// of the two must be non-null. With ExportCaseLog set, the log goes to
		/// case_log\&lt;caseName&gt;.log under FilePath and only its path enters the report.
		/// Without it, the log records are embedded through a DelegateSerializableList built on
		/// this report.
		/// </summary>
		protected void ProcessSupAndLogs(IReportKeeper reportKeeper, ElementGuard guard)
		{
			if (suppFiles != null)
			{
				List<SuppFileRow> tempSuppFiles = SuppFilesProcessing(suppFiles);

				if (reportKeeper != null)
				{
					reportKeeper.SuppFiles = new SuppFiles();
					reportKeeper.SuppFiles.Rows.AddRange(tempSuppFiles);
				}
				else
				{
					guard.SerializeObject(tempSuppFiles);
				}
			}

			if (reportSettings.IncludeCaseLog)
			{
				StreamWriter sw;
				OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Progress.LogProcess"));
				if (reportSettings.ExportCaseLog)
				{
					string dir = String.Format(@"{0}{1}\", FilePath, "case_log");
					if (!Directory.Exists(dir))
						Directory.CreateDirectory(dir);
					dir = dir + caseName + ".log";

					// initialize new StreamWriter
					using (sw = File.CreateText(dir))
					{
						Model.Model.MainModel.ActiveCase.Provider.
							GetLogs(delegate(object result)
										{
											LogRecord logRecord = (LogRecord)result;
											// Each kept record becomes '[Category] Date : text'
											// with the text decrypted, one line per record ending
											// in CRLF.
											if (!excludedCategories.ContainsKey(logRecord.Category))
											{
												string log = String.Format("[{0}] {1} : {2}\r\n",
																			logRecord.Category,
																			logRecord.Date,
																			LogCryptor.Decrypt(logRecord.Text));
												sw.Write(log);
											}
										});
					}
					// The stored path is relative to the report folder, as in 'case_log\name.log';
					// when withImages is false it is made absolute by prefixing filePath.
					string path = String.Format(@"{0}\{1}.log", "case_log", caseName);
					if (!withImages)
						path = path.Insert(0, filePath);

					if (reportKeeper != null)
					{
						reportKeeper.CaseLogPath = path;
					}
					else
					{
						guard.WriteElement("CaseLogHeader", "");
						guard.WriteElement("CaseLogPath", path);
					}
				}
				else
				{
					if (reportKeeper != null)
					{
						reportKeeper.Logs = new DelegateSerializableList(this);
					}
					else
					{
						guard.WriteElement("CaseLogHeader", "");
						DelegateSerializableList list = new DelegateSerializableList(this);
						guard.SerializeObject(list);
					}
				}
			}
		}

		/// <summary>
		/// Writes the same filtered and formatted log lines as the exported file, each as a
		/// 'string' element on writer.
		/// </summary>
		internal void LogRead(System.Xml.XmlWriter writer)
		{
			Model.Model.MainModel.ActiveCase.Provider.
				GetLogs(delegate(object result)
				{
					LogRecord logRecord = (LogRecord)result;
					if (!excludedCategories.ContainsKey(logRecord.Category))
					{
						string log = String.Format("[{0}] {1} : {2}\r\n",
													logRecord.Category,
													logRecord.Date,
													LogCryptor.Decrypt(logRecord.Text));
						writer.WriteElementString("string", log);
					}
				});
		}

		
		
		

		/// <summary>
		/// Reads a node's children once and skips nodes already read. The abort check and the
		/// currentNode update happen under syncNodeRead, so another thread reading CurrentNode sees
		/// a consistent value. Errors the node raises during Read are captured by node_Error and
		/// thrown here after the read finishes.
		/// </summary>
		protected void SafeReadNode(INode node)
		{
			if (!node.NodesReaded)
			{
				try
				{
					lock (syncNodeRead)
					{
						if (Aborted)
						{
							throw new AbortReadingException();
						}
						currentNode = node;
						if (node is BaseContainerNode)
						{
							OnUpdateProgress(Model.Model.MainModel.ResourceManager.GetMessage(string.Format(strReadingNode, node.Name)));
						}
					}
					// Subscribed only for this read and removed in finally. Removal with a new
					// delegate works because delegates with the same target and method compare
					// equal.
					node.Error += new INodeErrorDelegate(node_Error);
					node.Read();
				}
				finally
				{
					node.Error -= new INodeErrorDelegate(node_Error);
					lock (syncNodeRead)
					{
						currentNode = null;
					}
				}
				// The field keeps the last error any node reported; if one is set after this read,
				// it is thrown to the caller.
				lock (syncError)
				{
					if (readException != null)
					{
						throw readException;
					}
				}
			}
		}

		private Exception readException;
		/// <summary>
		/// May run on whichever thread the node raises Error from; the last error reported wins.
		/// </summary>
		protected void node_Error(INode node, Exception ex)
		{
			lock (syncError)
			{
				readException = ex;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Detaches the handlers and disposes both watchers, nulling them so a second call does
		/// nothing. The finalizer calls this same method, and SuppressFinalize stops the finalizer
		/// from running after an explicit Dispose.
		/// </summary>
		public void Dispose()
		{
			lock (this)
			{
				if (emlFileSystemWatcher != null)
				{
					this.emlFileSystemWatcher.Changed -= new FileSystemEventHandler(onFileSystemWatcher_Changed);
					this.emlFileSystemWatcher.Dispose();
					this.emlFileSystemWatcher = null;
				}

				if (mhtFileSystemWatcher != null)
				{
					this.mhtFileSystemWatcher.Changed -= new FileSystemEventHandler(onFileSystemWatcher_Changed);
					this.mhtFileSystemWatcher.Dispose();
					this.mhtFileSystemWatcher = null;
				}
			}
			GC.SuppressFinalize(this);
		}

		~ReportBase()
		{
			this.Dispose();
		}

		#endregion

		/// <summary>
		/// Optional date bounds for created, modified and last-accessed times; any of them can be
		/// left null.
		/// </summary>
		[Serializable]
		public class FsFilters
		{
			public DateTime? CreatedFrom;
			public DateTime? CreatedTo;
			public DateTime? ModifiedFrom;
			public DateTime? ModifiedTo;
			public DateTime? LastAccessedFrom;
			public DateTime? LastAccessedTo;
		}

		/// <summary>
		/// Serializable set of report options. The string lists hold property names to include, and
		/// the two dictionaries map integer keys to detected categories, one for files to list and
		/// one for files to export.
		/// </summary>
		[Serializable]
		public class ReportSettings
		{
			public ReportTypes ReportType;

			public bool OpenReportOnFinish;

			public Including IncludeBookmarks;
			public bool BookmarksInsertThumbnails;
			public bool AddProperties;
			public bool BookmarksAllToExternal;
			public List<String> BookmarksPropertiesToAdd = new List<string>();

			public bool IncludeInvInfo = true;
			public bool IncludeVfs = true;

			public Including IncludeNEMX;
			public bool MailIncludeGraphix;
			public bool MailExportMessagesToFolder;
			public ExportType ExportType;
			public Including IncludeChat;

			public bool ChatIncludeHelloPicture;
			public List<String> MailPropertiesToAdd = new List<string>();
			public List<String> ChatPropertiesToAdd = new List<string>();

			public Including IncludeFS;
			public bool FSShowByTypes;
			public bool FSIncludeGraphix;
			public bool FSIncludeAttr;
			public bool FSUseFilters;
			public FsFilters FsFilters;
			public List<String> CommonFSPropertiesToAdd = new List<string>();
			public List<String> NTFSInfoPropertiesToAdd = new List<string>();
			public List<String> FATInfoPropertiesToAdd = new List<string>();
			public List<String> HFSInfoPropertiesToAdd = new List<string>();
			public List<String> EXTInfoPropertiesToAdd = new List<string>();
			public SerializableDictionary<int, DetectCategoryType> FSFilesToAdd = new SerializableDictionary<int, DetectCategoryType>();
			public SerializableDictionary<int, DetectCategoryType> FSFilesToExport = new SerializableDictionary<int, DetectCategoryType>();

			public Including IncludeOle;
			public bool OleGeneral;
			public Including IncludeArchive;
			public Including IncludeIE;
			public bool IncludeIEPics;
			
			public List<String> IEPropertiesToAdd = new List<string>();
			public List<String> FirefoxPropertiesToAdd = new List<string>();
			public List<String> ChromePropertiesToAdd = new List<string>();

			public Including IncludeRegistry;
			public List<String> RegistryKeyPropertiesToAdd = new List<string>();
			public List<String> RegistryValuePropertiesToAdd = new List<string>();
			public bool IncludeCaseLog;
			public bool ExportCaseLog;
			public Including IncludeSortedFiles;
			public bool ExportSortedFiles;

			/// <summary>
			/// Builds a localized multi-line summary of the options. Each section is filled from a
			/// resource format string and followed by its property names, each with a trailing
			/// comma, then a newline and a tab. FsFilters is read only when FSUseFilters is set, so
			/// it must not be null in that case.
			/// </summary>
			public override string ToString()
			{
				StringBuilder result = new StringBuilder();
				result.Append(string.Format(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.Common"),
				this.IncludeInvInfo,
				this.IncludeVfs,
				this.IncludeCaseLog,
				this.ExportCaseLog,
				this.IncludeBookmarks,
				this.BookmarksInsertThumbnails,
				this.BookmarksAllToExternal));

				foreach (string prop in this.BookmarksPropertiesToAdd)
				{
					result.Append(prop);
					result.Append(",");
				}

				result.Append("\r\n\t");
				result.Append(string.Format(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.NEMX"),
				this.IncludeNEMX,
				this.MailIncludeGraphix,
				this.MailExportMessagesToFolder,
				this.ExportType.ToString()));
				foreach (string prop in this.MailPropertiesToAdd)
				{
					result.Append(prop);
					result.Append(",");
				}

				result.Append("\r\n\t");
				result.Append(string.Format(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.Chat"), this.IncludeChat,
				this.ChatIncludeHelloPicture));
				foreach (string prop in this.ChatPropertiesToAdd)
				{
					result.Append(prop);
					result.Append(",");
				}
				result.Append("\r\n\t");


				result.Append(String.Format(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.FS"),
				this.IncludeFS,
				this.FSShowByTypes,
				this.FSIncludeGraphix,
				this.FSIncludeAttr,
				this.FSUseFilters));
				
				if (this.FSUseFilters)
				{
					result.Append(String.Format(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.FSFilter"),
					this.FsFilters.CreatedFrom,
					this.FsFilters.CreatedTo,
					this.FsFilters.LastAccessedFrom,
					this.FsFilters.LastAccessedTo,
					this.FsFilters.ModifiedFrom,
					this.FsFilters.ModifiedTo));
				}
				result.Append("\r\n\t");
				result.Append(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.FSAddedInfo"));
				foreach (string prop in this.CommonFSPropertiesToAdd)
				{
					result.Append(prop);
					result.Append(",");
				}
				result.Append("\r\n\t");
				result.Append(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.FSAddedType"));
				// Only the category values are listed, not their integer keys.
				foreach (DetectCategoryType category in this.FSFilesToAdd.Values)
				{
					result.Append(category);
					result.Append(",");
				}
				result.Append("\r\n\t");
				result.Append(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.FSAddedTypeExport"));
				foreach (DetectCategoryType category in this.FSFilesToExport.Values)
				{
					result.Append(category);
					result.Append(",");
				}
				result.Append("\r\n\t");

				result.Append(String.Format(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.Other"),
				this.IncludeOle,
				this.OleGeneral,
				this.IncludeArchive,
				this.IncludeIE));
				foreach (string prop in this.IEPropertiesToAdd)
				{
					result.Append(prop);
					result.Append(",");
				}
				foreach (string prop in this.FirefoxPropertiesToAdd)
				{
					result.Append(prop);
					result.Append(",");
				}
				foreach (string prop in this.ChromePropertiesToAdd)
				{
					result.Append(prop);
					result.Append(",");
				}
				result.Append("\r\n\t");


				result.Append(String.Format(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.Internet"),
				this.IncludeIEPics,
				this.IncludeRegistry));
				foreach (string prop in this.RegistryKeyPropertiesToAdd)
				{
					result.Append(prop);
					result.Append(",");
				}
				result.Append("\r\n\t");
				result.Append(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.RegistryProperties"));
				foreach (string prop in this.RegistryValuePropertiesToAdd)
				{
					result.Append(prop);
					result.Append(",");
				}
				result.Append("\r\n\t");
				result.Append(LanneTra.Model.Model.MainModel.ResourceManager.GetMessage("ReportTask.Parameters.OpenReport"));
				result.Append(this.OpenReportOnFinish.ToString());
				result.Append("\r\n\t");
				return result.ToString();
			}
		}
	}
}
