/*
 * Builds a mailbox report for an NEMX storage node on a background thread. The thread takes the
 * source name and plugin description from the nearest mount point above the node. It then walks
 * the folder tree, counting messages, unread messages, sizes and attachments per folder into
 * MailBoxTable rows. Finally it serializes the collected ReportKeeper to XML, turns it into the
 * report file with an XSLT processor and writes the file's MD5 beside it. Pause and resume toggle
 * a ManualResetEvent that the walk waits on, and stop aborts the node being read and then the
 * thread.
 */
namespace LanneTra.Tasks.Storage
{
	using System;
	using System.Xml;
	using System.IO;
	using System.Text;
	using System.Threading;
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System.Collections.Generic;

	using LanneTra.Model;
	using LanneTra.Nodes;
	using LanneTra.Reports;
	using LanneTra.NodesLogic;
	using LanneTra.Nodes.Storage;
	using LanneTra.Nodes.Storage.FAT;
	using LanneTra.Nodes.Storage.NTFS;
	using LanneTra.Sessions;
	using LanneTra.NativeWrappers;
	using LanneTra.Nodes.Storage.NEMX;

	/// <summary>
	/// Формирование отчета для nemx базы
	/// </summary>
	public class ReportTask : BaseTask
	{
		/// <summary>Информация о папке</summary>		
		[Serializable()]
		public class FolderRow
		{
			public string FolderName;
			/// <summary>
			/// InFolder counts messages directly in this folder; Total adds the totals of all
			/// subfolders and is computed at the end of RecursiveRead.
			/// </summary>
			public int Total;
			public int InFolder;
			public int Unread;
			public long Size;
			public int Attachments;
			/// <summary>
			/// Nesting depth of the folder: 0 for the node a walk starts from, plus one for each
			/// folder level below it.
			/// </summary>
			public int Indent;

			public FolderRow()
			{
			}

			public FolderRow(string folderName)
			{
				FolderName = folderName;
			}
		}

		/// <summary>Информация о ящике</summary>		
		[Serializable()]
		public class MailBoxTable
		{
			public string MailBoxName;
			public int FoldersCount;
			public int MessagesCount;
			public long Size;
			public List<FolderRow> Folders = new List<FolderRow>();

			public MailBoxTable()
			{
			}

			public MailBoxTable(string mailBoxName)
			{
				MailBoxName = mailBoxName;
			}
		}

		/// <summary>
		/// Набор для сохранения
		/// </summary>
		[Serializable()]
		public class ReportKeeper
		{
			public string Source;
			public string Description;
			public List<MailBoxTable> Mailboxes = new List<MailBoxTable>();

			public ReportKeeper()
			{
			}
		}

		/// <summary>
		/// Created signaled, so the walk's WaitOne calls pass until Pause resets the event.
		/// </summary>
		ManualResetEvent pauseEvent = new ManualResetEvent(true); // сигнальное состояние
		object sycError = new object();
		object sycCurrentNodeRead = new object();
		
		static string strName;
		static string strCurrentFolder;

		ReportKeeper reportKeeper = new ReportKeeper();
		StorageNode storageNode;
		Thread reportingThread;
		Exception readException = null;
		
		INode currentNode;
		string filepath;

		MailBoxTable currentTable = null;

		static XSLTProcessor processor;


		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="storageNode"></param>
		/// <param name="filepath"></param>
		public ReportTask(StorageNode storageNode, string filepath)
		{
			this.storageNode = storageNode;
			this.taskState = TaskState.tsReady;
			this.taskInfo.Name = strName;
			this.taskInfo.Source = storageNode.URL;
			this.taskInfo.Destination = filepath;
			this.filepath = filepath;
			// This subscription makes the task stop when the storage node is disposed; Dispose
			// removes the same handler.
			this.storageNode.Disposed += new dorlafen.Interfaces.ICallDisposableDelegate(storageNode_Disposed);
		}

		static ReportTask()
		{
			strName = Model.MainModel.ResourceManager.GetMessage("ReportTask.Name");
			strCurrentFolder = Model.MainModel.ResourceManager.GetMessage("ComputingTask.CurrentFolder");

			// Loaded once per type, so every report uses the same XSLT processor and resource
			// texts.
			processor = new XSLTProcessor(Model.MainModel.ResourceManager.GetReportStream("nemx_report.xslt"));
		}

		public override bool IsAgentTask
		{
			get { return false; }
		}

		public override string SessionId
		{
			get { return ""; }
		}

		/// <summary>
		/// Запуск формирования отчета
		/// </summary>
		public override void Start()
		{
			StartReporting();
		}

		/// <summary>
		/// Остановка формирования отчета
		/// </summary>
		public override void Stop()
		{
			StopReporting();
		}

		/// <summary>
		/// Приостановка 
		/// </summary>
		public override void Pause()
		{
			pauseEvent.Reset();

			lock (syncTask)
			{
				this.taskState = TaskState.tsPaused;
			}

			OnUpdate();
		}

		/// <summary>
		/// Возобновление
		/// </summary>
		public override void Resume()
		{

			base.Resume();
			pauseEvent.Set();

			lock (syncTask)
			{
				this.taskState = TaskState.tsRunning;
			}

			OnUpdate();
		}

		/// <summary>
		/// Имя иконки
		/// </summary>
		public override string IconName
		{
			get { return "reports"; }
		}

		/// <summary>
		/// Освобождение ресурсов
		/// </summary>
		public override void Dispose()
		{
			storageNode.Disposed -= new dorlafen.Interfaces.ICallDisposableDelegate(storageNode_Disposed);
			Stop();
		}

		#region Reporting

		/// <summary>
		/// Начало формирования отчета, запуск потока
		/// </summary>
		private void StartReporting()
		{
			// Any earlier reporting thread is stopped first, so at most one walk runs over the
			// shared report fields.
			StopReporting();

			// Инициализация состояния
			lock (syncTask)
			{
				this.taskState = TaskState.tsReady;
			}

			// Запуск потока
			reportingThread = new Thread(new ThreadStart(ReportingThreadRun));
			reportingThread.Start();
		}

		/// <summary>
		/// Остановка формирования отчета
		/// </summary>
		private void StopReporting()
		{
			// Signals the pause event first so a paused walk is not left blocked. The node being
			// read is then asked to abort, under the same lock that SafeReadNode uses. Finally the
			// thread is aborted, and Join waits until its catch and finally blocks have run.
			pauseEvent.Set();

			// exiting from storage thread
			if (reportingThread != null && reportingThread.IsAlive)
			{
				lock (sycCurrentNodeRead)
				{
					if (currentNode != null)
					{
						currentNode.AbortReading();
					}
				}

				reportingThread.Abort();
				reportingThread.Join();
			}
		}

		/// <summary>
		/// Поток формирования отчета
		/// </summary>
		private void ReportingThreadRun()
		{
			bool done = true;
			lock (sycError)
			{ 
				readException = null;
			}

			try
			{
				try
				{
					lock (syncTask)
					{
						taskState = TaskState.tsRunning;
					}

					// Clears results from an earlier run, since the keeper and the current table
					// are reused across starts.
					reportKeeper.Mailboxes.Clear();
					currentTable = null;
					reportKeeper.Source = "";
					reportKeeper.Description = "";

					// Определение имени и описания источника данных
					INode p = storageNode.Parent;
					// Walks up the parents and stops at the first MountPointNode. The localized
					// EvidenceType.<plugin>.description header is preferred, and the plugin's own
					// description is used when that header is empty. If the plugin list is null,
					// the description stays empty.
					while (p != null)
					{
						MountPointNode mpn = p as MountPointNode;
						if (mpn != null)
						{
							reportKeeper.Source = mpn.Source;

							List<PluginInfo> plugins = mpn.Connection.AgentInfoProcessor.GetPluginsInfo();
							if (plugins == null) 
								break;

							foreach (PluginInfo plugin in plugins)
								if (storageNode.PluginId == plugin.Name)
								{
									string description = Model.MainModel.ResourceManager.GetHeader(
										"EvidenceType." + plugin.Name + ".description");

									if (description.Length > 0)
									{
										reportKeeper.Description = description;
									}
									else
									{
										reportKeeper.Description = plugin.Description;
									}
									break;
								}

							break;
						}

						p = p.Parent;
					}

					// Для базы нужно освободить каждую папку учетной записи и сообщения тоже
					if (storageNode is NEMX_DatabaseNode)
					{
						SafeReadNode(storageNode); // читаем Рабочую область

						// Читаем папки сообщений ко всех доменах
						foreach (StorageNode mailboxNode in storageNode.Nodes)
						{
							RecursiveRead(mailboxNode, null, 0);
						}
					}
					else
					{
						// Читаем папки сообщений ко всех доменах и то что выше
						RecursiveRead(storageNode, null, 0);
					}

					// Генерация и сохранение файла
					SaveReport();
				}
				catch (ThreadAbortException)
				{
					// An abort is reported as stopped rather than as an error. .NET raises
					// ThreadAbortException again after this block, but the finally block still
					// runs.
					done = false;

					lock (syncTask)
					{
						taskState = TaskState.tsStopped;
						taskInfo.Progress = "";
					}
				}
				catch (Exception exception)
				{
					done = false;
					
					lock (syncTask)
					{
						taskState = TaskState.tsError;
						taskInfo.Progress = exception.Message;
						Trace.WriteLine(new Exception("Error while executing task", exception),
							Model.MainModel.ResourceManager.GetHeader("TaskListControl.Title"));
					}
				}
			}
			finally
			{
				try
				{
					if (done)
					{
						lock (syncTask)
						{
							taskState = TaskState.tsFinished;
							taskInfo.Progress = "Done";
						}
					}

					// The update and state-change notices are sent on every exit path, including
					// abort and error.
					OnUpdate();
				}
				finally
				{
					OnStateChanged();
				}
			}
		}

		/// <summary>
		/// Рекурсивное чтение
		/// читаем все содержимое папки и заполняем текущую таблицу данными
		/// </summary>
		/// <param name="node">папка</param>
		/// <param name="indent">отступ</param>
		protected void RecursiveRead(INode node, FolderRow parentRow, int indent)
		{
			pauseEvent.WaitOne();

			bool appendNewMailBox = false;
			// A new table starts when none exists yet or the node's exact type is
			// NEMX_MailboxNode; a subclass does not count. Only the call that created a table
			// appends it to the keeper, after its whole subtree is done. Other folders add their
			// rows to the table in progress.
			if (currentTable == null ||
				node.GetType() == typeof (NEMX_MailboxNode))
			{
				currentTable = new MailBoxTable(node.Name);
				appendNewMailBox = true;
			}

			FolderRow row = new FolderRow(node.Name);
			row.Indent = indent;
			currentTable.Folders.Add(row);
			++currentTable.FoldersCount;

			SafeReadNode(node);

			OnUpdate();

			for (int i = 0; i < node.Nodes.Count; ++i)
			{
				INode child = node.Nodes[i];
				pauseEvent.WaitOne();

				lock (syncTask)
				{
					// Percentage of children processed in this folder; for example, child index 3
					// of 12 gives 25.
					taskInfo.Progress = String.Format(strCurrentFolder,
						child.Name, (int)(i * 100.0 / node.Nodes.Count));
				}

				OnUpdate();

				NEMX_MessageNode messageNode = child as NEMX_MessageNode;
				if (messageNode != null)
				{
					++row.InFolder;

					if (messageNode.HasAttachments)
					{
						// Uses the stored attachment count when there is one. Otherwise the
						// message is read, and its attached messages plus its attachment node's
						// children are counted.
						int? attachmentsCount = messageNode.AttachmentsCount;
						if (attachmentsCount.HasValue)
							row.Attachments += messageNode.AttachmentsCount.Value;
						else
						{
							SafeReadNode(messageNode);
							row.Attachments += messageNode.AttachedMessages.Count;
							if (messageNode.Attachments != null)
							{
								row.Attachments += messageNode.Attachments.Nodes.Count;
							}
						}
					}

					if (messageNode.Read == false)
					{
						++row.Unread;
					}

					row.Size += messageNode.MessageSize;

					++currentTable.MessagesCount;
					currentTable.Size += messageNode.MessageSize;
				}
				else
				{
					// Any child that is not a message is treated as a subfolder and walked one
					// level deeper, with this row as its parent.
					RecursiveRead(child, row, indent + 1);
				}
			}

			// Total becomes this folder's own messages plus the subfolder totals already added by
			// child calls. For example, 4 messages here and one subfolder holding 2, with a nested
			// folder of 1 inside it, give 3 for the subfolder and 7 here.
			row.Total += row.InFolder;

			if (parentRow != null)
			{
				parentRow.Total += row.Total;
			}

			if (appendNewMailBox)
			{
				reportKeeper.Mailboxes.Add(currentTable);
			}

			// The node is cleared once its counts are tallied.
			node.Clear();
		}

		/// <summary>
		/// Безопасное чтение узла
		/// </summary>
		/// <param name="node"></param>
		private void SafeReadNode(INode node)
		{
			// Nodes already read are skipped. The node is recorded as current so StopReporting can
			// abort its read, and the error handler is attached only while Read runs.
			if (node.NodesReaded == false)
			{
				try
				{
					lock (sycCurrentNodeRead)
					{
						currentNode = node;
					}

					node.Error += new INodeErrorDelegate(node_Error);
					node.Read();
				}
				finally
				{
					node.Error -= new INodeErrorDelegate(node_Error);

					lock (sycCurrentNodeRead)
					{
						currentNode = null;
					}
				}

				// если при чтении произошла ошибка, то выводим ее наверх
				lock (sycError)
				{
					// An error reported through the node's Error event during Read is thrown again
					// here, which ends the walk through the task's error path.
					if (readException != null)
					{
						throw readException;
					}
				}
			}
		}

		/// <summary>
		/// Сохранение всей информации в формате XML
		/// </summary>
		private void SaveReport()
		{
			using (Stream writer = File.Create(filepath))
			{
				using (MemoryStream stream = new MemoryStream())
				{
					using (new XmlTextWriter(stream, Encoding.Unicode))
					{
						XmlSerializer xmlSerializer = new XmlSerializer(typeof(ReportKeeper));
						xmlSerializer.Serialize(stream, reportKeeper);
						// The serializer writes straight into the memory stream. The stream is
						// rewound so the XSLT processor reads the XML from the start. File.Create
						// overwrites any existing report.
						stream.Seek(0, SeekOrigin.Begin);
						processor.GenReport(stream, writer);
					}
				}
			}

			// The hash is computed from the finished report file and written to a sidecar file
			// with the same name plus .MD5.
			string hash = XSLTProcessor.CalcFileMD5(filepath);

			using (Stream hashFile = File.Create(filepath + ".MD5"))
			{
				using (StreamWriter hashWriter = new StreamWriter(hashFile))
				{
					hashWriter.Write(hash);
				}
			}
		}

		#endregion

		#region Хэндлеры

		/// <summary>
		/// Необходимо закрыть ноду
		/// </summary>
		/// <param name="node"></param>
		private void storageNode_Disposed(dorlafen.Interfaces.ICallDisposable node)
		{
			Stop();
		}

		/// <summary>
		/// Ошибка чтения узла
		/// </summary>
		/// <param name="node"></param>
		private void node_Error(INode node, Exception ex)
		{
			lock (sycError)
			{
				// If a read raises several errors, only the last one is kept.
				readException = ex;
			}
		}

		#endregion
	}
}
