using System;
using System.Collections.Generic;
using LanneTra.PluginContexts;
using System.Threading;
using LanneTra.NativeWrappers;
using LanneTra.Resources;
using LanneTra.CounterLogic;
using dorlafen.Interfaces;
using dorlafen.Interfaces.Gui;
using dorlafen.Interfaces.CaseDB;
using UtilsLib.Generic;
using System.Diagnostics;
using System.Reflection;
using LanneTra.Tasks;
using System.Runtime.CompilerServices;
using LanneTra.Nodes.Hashes;
using System.Timers;
using LanneTra.NodesLogic;
using LanneTra.Utils;

namespace LanneTra.Model
{
    /// <summary>
    /// Объект, который инкапсулирует всю логику работы
    /// </summary>
    public class Model
    {
        #region Синглетон 

        /// <summary>
        /// Built eagerly when the type is initialised. All other state stays empty until Init and
        /// InitTaskPool are called.
        /// </summary>
        private static Model singletonModel = new Model();

        private Model()
        {
            assembly = Assembly.GetAssembly(this.GetType());
            // One delegate instance is kept so that every LinkAttachedHashes notification hands
            // out the same callback.
            linkAttachedHashesCallback = new ThreadStart(LinkAttachedHashesCallback);
        }

        /// <summary>
        /// Получить объект для доступа к методам и свойствам модели данных
        /// </summary>
        public static Model MainModel
        {
            get
            {
                return singletonModel;
            }
        }
        #endregion

        #region События
        /// <summary>
        /// Возникает всегда когда в GUI случилось исключение
        /// </summary>
        public event ProcessExceptionDelegate ProcessException;

        public event ProcessExceptionDelegate CloseCaseDueToException;

        /// <summary>
        /// Вызывается при необходимости добавить картинку в ImageList
        /// </summary>
        public event AddNativeImageDelegate AddNativeImage;

        /// <summary>
        /// Вызывается при перестроении Case - нужно синхронизировать пункты контекстного меню ImageList и кейсов
        /// </summary>
        public event ThreadStart SyncronizeImageLists;
        #endregion

        #region Поля

        /// <summary>
        /// Объект, который позволяет читать ресурсы из ресурсного файла. Также выполняет интернационализацию
        /// </summary>
        private ResourceManager resourceManager = new ResourceManager();
        
        /// <summary>
        /// Объект для синхронизации обращений к объекту Case
        /// </summary>
        private object sync = new object();

        /// <summary>
        /// Отвечает за логгирования пользовательских операций
        /// </summary>
        private LogWrapper guiLog = new LogWrapper();

        /// <summary>
        /// Отвечает за логгирования операций, об ошибках в которых пользователь получает сообщения об ошибке, 
        /// но эти ошибки не обработаны, т.е. являются необработанными исключениями
        /// </summary>
        private LogWrapper devLog = new LogWrapper();

        /// <summary>
        /// Фабрика, которая позволяет созавать объекты для хранилищ, описанных в моделе
        /// </summary>
        private StorageNodeFactory storageNodeFactory = new StorageNodeFactory();

        /// <summary>
        /// Вызывается при необходимости диалога выбора ЕПФ файлов.
        /// </summary>
        public event NEMXContext.GetEDBParamsDelegate GetEDBParams;

        /// <summary>
        /// Вызывается при необходимости диалога выбора NSF файлов.
        /// </summary>
        public event NEMXContext.GetNSFParamsDelegate GetNSFParams;

        /// <summary>
        /// Вызывается при необходимости диалога выбора IBM GroupWise файлов.
        /// </summary>
        public event NEMXContext.GetGroupWiseParamsDelegate GetGroupWiseParams;

		/// <summary>
        /// Вызывается при необходимости диалога выбора PST файлов.
        /// </summary>
        public event NEMXContext.GetPSTParamsDelegate GetPSTParams;
        
        /// <summary>
        /// Вызывается при определении поврежденнной базы данных
        /// </summary>
        public event NEMXContext.ShowCorruptedWarningDelegate ShowCorruptedWarning;

        /// <summary>
        /// Вызывается при определении поврежденной базы данных
        /// </summary>
        public event NEMXContext.BaseCorruptedDelegate BaseCorrupted;

        /// <summary>
        /// Вызывается при необходимости диалога выбора образа диска.
        /// </summary>
        public event ImageContext.GetImageParamsDelegate GetImageParams;

        public event ImageContext.WrongArchivePasswordDelegate WrongArchivePassword;

        public event ImageContext.GetNTFSParamsDelegateEx GetNTFSParams;

        public event RegistrySkipContext.ApproveFailedItemsDelegate ApproveFailedItems;

        public event NTFSLogFileChangedDelegate NTFSLogFileChanged;

        public event MountVirtualFolderDelegate MountVirtualFolder;

        /// <summary>
        /// Вызывается каждую секунду
        /// </summary>
        public event UpdateCountersDelegate UpdateCounters;

        public event HashesDatabaseChangedDelegate HashesDatabaseChanged;
        public event LinkAttachedHashesDelegate LinkAttachedHashes;

        public event CaseDelegate ActiveCaseChanged;
        public event CaseDelegate ActiveCaseClosing;
        public event CaseDelegate CaseDataChanged;

        public event DatabaseRootNodesDelegate FoundNotValidHashes;
        public event DatabaseRootNodesDelegate FoundChangedHashes;

        public event ReconnectionErrorDelegate ReconnectionError;

        public event UseLocalConnectionDelegate UseLocalConnection;

        public event WetstoneDatabaseDelegate WetstoneDatabaseChanged;

        public event ReplaceDefaultDatabaseDelegate ReplaceDefaultDatabase;

        public event Md5WasChangeDelegate Md5WasChange;

        public event ConnectionDelegate PipeConnectionDisconnected;

        public event GetEvidenceNameDelegate GetEvidenceNameEvent;

        public event ManyResultSearchReachedDelegate ManyResultSearchReached;

        public event INodeDelegate EvidenceDeleted;

        public event UpdateEvidenceSourceDelegate UpdateEvidenceSource;

        public event MountPointCheckChangedDelegate MountPointCheckChanged;
        #endregion


        #region Поля

        private Assembly assembly;

        /// <summary>
        /// Объект, который инкапсулирует менеджмент соединения с неуправляемыми методами
        /// </summary>
        private ConnectionManager connectionManager;

        /// <summary>
        /// Объект, отвечающий за управление ресурсами изображений
        /// </summary>
		private IImageKeeper imageKeeper;

        /// <summary>
        /// Объект к услугам которого прибегают другие объекты для проверки сочетаемости полей
        /// </summary>
        private IConfig config;

        private ITimeConvertor timeConvertor;

        /// <summary>
        /// The value passed in is kept when nobody subscribes. A subscriber must assign it, because
        /// the handler takes it as an out parameter.
        /// </summary>
        public void OnShowCorruptedWarning(ref bool showCorruptedWarning)
        {
            if (ShowCorruptedWarning != null)
                ShowCorruptedWarning(out showCorruptedWarning);
        }

        public void OnBaseCorrupted(NEMXContext nemxContext, string name)
        {
            if (BaseCorrupted != null)
                BaseCorrupted(nemxContext, name);
        }

        /// <summary>
        /// Выполняет обработку внутреннего исключения
        /// </summary>
        /// <param name="ex">Исключение</param>
        public void OnProcessException(Exception ex)
        {
            
            if (ProcessException != null)
                ProcessException(ex);
        }

        public void OnCloseCaseDueToException(Exception ex)
        {
            if (CloseCaseDueToException != null)
                CloseCaseDueToException(ex);
        }

        /// <summary>
        /// Вызывает диалог извлечения настроек базы EDB
        /// </summary>
        /// <param name="nemxContext">Контекст диалога</param>
        /// <param name="dbpath">Путь текущей базы данных</param>
        public void OnGetEDBParams(NEMXContext nemxContext, int version, string dbpath, 
            out NEMXContext.EDBParams param)
        {
            // Null is returned when nobody subscribes, so callers must treat null as no settings.
            // Note that the handler takes dbpath before version, the reverse of this method's
            // order.
            param = null;
            if (GetEDBParams != null)
                GetEDBParams(nemxContext, dbpath, version, out param);
        }


        /// <summary>
        /// Вызывает диалог извлечения настроек базы NSF
        /// </summary>
        /// <param name="nemxContext">Контекст диалога</param>
        public void OnGetNSFParams(NEMXContext nemxContext, bool isNewNsf, bool encrypted,
            out NEMXContext.NSFParams param)
        {
            param = null;
            if (GetNSFParams != null)
                GetNSFParams(nemxContext, isNewNsf, encrypted, out param);
        }


        public void OnGetGroupWiseParams(NEMXContext nemxContext,
            out NEMXContext.GroupWiseParams param)
        {
            param = null;
            if (GetGroupWiseParams != null)
                GetGroupWiseParams(nemxContext, out param);
        }

		/// <summary>
        /// Вызывает диалог извлечения настроек базы PST
        /// </summary>
        /// <param name="nemxContext">Контекст диалога</param>
        public void OnGetPSTParams(NEMXContext nemxContext,
			                           out NEMXContext.PSTParams param)
		{
			param = null;
			if (GetPSTParams != null)
				GetPSTParams(nemxContext, out param);
		}
		
		/// <summary>
        /// Вызывает диалог извлечения настроек образа диска
        /// </summary>
        /// <param name="imageContext">Контекст диалога</param>
        public void OnGetImageParams(ImageContext imageContext, 
            out ImageContext.ImageParams param)
        {
            param = null;
            if (GetImageParams != null)
                GetImageParams(imageContext, out param);
        }


        /// <summary>
        /// Вызывает диалог с предупреждением о том, что был введен неправильный пароль для образа R01, образа диск, виртуального дискового образа или образа диска сервера Exchange
        /// </summary>
        /// <param name="imageContext">Контекст образа</param>
        public void OnWrongArhivePassword(ImageContext imageContext)
        {
            if (WrongArchivePassword != null)
                WrongArchivePassword(imageContext);
        }


        /// <summary>
        /// Вызывает окно извлечения параметров каталога
        /// </summary>
        /// <param name="imageContext">Контекст окна</param>
        public void OnGetNTFSParams(ImageContext imageContext,
            ObjectRef<ImageContext.NTFSParams> param, bool forFolder)
        {
            if (GetNTFSParams != null)
                GetNTFSParams(imageContext, param, forFolder);
        }

        public void OnNTFSLogFileChanged(ImageContext imageContext, INode node, ObjectRef<DeletedFileReSearching> selection)
        {
            if (NTFSLogFileChanged != null)
                NTFSLogFileChanged(imageContext,node, selection);
        }

    
        public void OnApproveFailedItems(RegistrySkipContext registrySkipContext, List<SkipItemInfo> failedItems,
            List<SkipItemInfo> approvedFailedItems)
        {
            if (ApproveFailedItems != null)
                ApproveFailedItems(registrySkipContext, failedItems, approvedFailedItems);
        }

        public void OnMountVirtualFolder(IVirtualFolderMounter storageNode, List<string> pluginNames)
        {
            if (MountVirtualFolder != null)
                MountVirtualFolder(storageNode, pluginNames);
        }

        /// <summary>
        /// Вызывается при добавлении иконки источника в image list.
        /// </summary>
        /// <param name="imageData">Иконка источника</param>
        public void OnAddNativeImage(byte[] imageData, byte[] imageDataLarge, ref string key, ref bool added)
        {
            if (AddNativeImage != null)
                AddNativeImage(imageData, imageDataLarge, ref key, ref added);
        }


        /// <summary>
        /// Вызывается каждую секунду
        /// </summary>
        /// <param name="counterContainer"></param>
        public void OnUpdateCounters(ICounterContainer counterContainer)
        {
            if (UpdateCounters != null)
                UpdateCounters(counterContainer);
        }

        /// <summary>
        /// Exceptions from the handlers are reported rather than thrown back into the connection
        /// code. A thread abort is swallowed here, although the runtime raises it again when the
        /// catch block ends.
        /// </summary>
        public void OnPipeConnectionDisconnected(Connection connection)
        {
            try
            {
                if (PipeConnectionDisconnected != null)
                    PipeConnectionDisconnected(connection);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                OnProcessException(ex);
            }
        }

        
        public void OnGetEvidenceName(string name, ObjectRef<string> outName)
        {
            if (GetEvidenceNameEvent != null)
                GetEvidenceNameEvent(name, outName);
        }

        public void OnManyResultSearchReached(ITask task)
        {
            if (ManyResultSearchReached != null)
                ManyResultSearchReached(task);
        }

        public void OnEvidenceDeleted(INode mpNode)
        {
            if (EvidenceDeleted != null)
                EvidenceDeleted(mpNode);
        }

        public void OnUpdateEvidenceSource(Nodes.Storage.MountPointNode node)
        {
            if (UpdateEvidenceSource != null)
                UpdateEvidenceSource(node);
        }

        public void OnMountPointCheckChanged()
        {
            if (MountPointCheckChanged != null)
                MountPointCheckChanged();
        }
        #endregion


        #region Свойства

        public StorageNodeFactory StorageNodeFactory
        {
            get { return storageNodeFactory; }
        }

        /// <summary>
        /// // Объект, который инкапсулирует менеджмент соединения с неуправляемыми методами
        /// </summary>
        public ConnectionManager ConnectionManager
        {
            get { return connectionManager; }
        }

        /// <summary>
        /// Объект, который позволяет логгировать операции
        /// </summary>
        public LogWrapper GuiLog
        {
            get { return guiLog; }
        }

        /// <summary>
        /// Объект, который позволяет логгировать операции об ошибках
        /// </summary>
        public LogWrapper DevLog
        {
            get { return devLog; }
        }

        /// <summary>
        /// Объект, который позволяет читать ресурсы из ресурсного файла. Также выполняет интернационализацию
        /// </summary>
        public ResourceManager ResourceManager
        {
            get { return resourceManager; }
        }

		/// <summary>
        /// Объект, отвечающий за управление ресурсами изображений
        /// </summary>
		public IImageKeeper ImageKeeper
		{
			get
			{
				return imageKeeper;
			}
		}

        /// <summary>
        /// Объект к услугам которого прибегают другие объекты для проверки сочетаемости полей
        /// </summary>
        public IConfig Config
        {
            get { return config; }
        }

        public ITimeConvertor TimeConvertor
        {
            get { return timeConvertor; }
        }

        /// <summary>
        /// Объект, который инкапсулазирует логику работы с файлами расширений
        /// </summary>
        public ExtensionChecker ExtensionChecker
        {
            get { return extensionChecker; }
        }
        #endregion


        #region private Методы
        /// <summary>
        /// Выполняется как обработчик соответствующего события объекта ConnectionManager
        /// Выполняет обработку внутреннего исключения
        /// </summary>
        /// <param name="message">Исключение</param>
        private void connectionManager_Error(string message)
        {
            OnProcessException(new P2CNativeException(resourceManager.GetMessage(message)));
        }

        /// <summary>
        /// Выполняется как обработчик соответствующего события объекта ConnectionManager
        /// Логгирует сообщения
        /// </summary>
        private void connectionManager_Log(string message, string category)
        {
            Trace.WriteLine(resourceManager.GetMessage(message),
                resourceManager.GetHeader(category));
        }

        private void connectionManager_ReconnectionError(Exception ex)
        {
            if (ReconnectionError != null)
                ReconnectionError(ex);
        }

        private void connectionManager_UseLocalConnection(ObjectRef<bool> val)
        {
            if (UseLocalConnection != null)
                UseLocalConnection(val);
        }

        #endregion


        #region Методы

        internal void OnFoundNotValidHashes(List<DatabaseRootNode> nodes)
        {
            if (FoundNotValidHashes != null)
                FoundNotValidHashes(nodes);
        }

        internal void OnFoundChangedHashes(List<DatabaseRootNode> nodes)
        {
            if (FoundChangedHashes != null)
                FoundChangedHashes(nodes);
        }
        /// <summary>
        /// Выражает заинтересованные объектов в том, что сменился активный объект Case
        /// </summary>
        public void OnActiveCaseChanged(Case _case)
        {
            if (ActiveCaseChanged != null)
                ActiveCaseChanged(_case);
        }

        public void OnActiveCaseClosing(Case _case)
        {
            if (ActiveCaseClosing != null)
                ActiveCaseClosing(_case);
        }

        /// <summary>
        /// Выражает заинтересованные объектов в том, что путь до текущего объекта Case изменился
        /// </summary>
        /// <param name="_case">Выбранный объект Case</param>
        public void OnCaseDataChanged(Case _case)
        {
            if (CaseDataChanged != null)
                CaseDataChanged(_case);
        }



        public void OnMd5Changed()
        {
            if (Md5WasChange != null)
                Md5WasChange();
        }

        public void OnHashesDatabaseChanged()
        {
            OnHashesDatabaseChanged(true);
        }
        /// <summary>
        /// Выражает заинтересованные объектов в том, что сменились настройки базы хешей
        /// </summary>
        public void OnHashesDatabaseChanged(bool updateGrid)
        {
            if (HashesDatabaseChanged != null)
                HashesDatabaseChanged(updateGrid);

        }

        public void OnWetstoneDatabaseChanged(bool isHashesExist)
        {
            if (WetstoneDatabaseChanged != null)
                WetstoneDatabaseChanged(isHashesExist);

        }

        /// <summary>
        /// With no subscriber, or when the handler leaves the value as it is, the answer is true,
        /// meaning the default database is replaced.
        /// </summary>
        public bool OnIsReplaceDatabase(DatabaseType type)
        {
            if (ReplaceDefaultDatabase != null)
            {
                // Handlers report their answer by changing this shared holder. With several
                // subscribers the last one to write it wins.
                ObjectRef<bool> val = new ObjectRef<bool>(true);

                ReplaceDefaultDatabase(type, val);

                return val.Value;
            }

            return true;
        }

        /// <summary>
        /// Выражает заинтересованные объектов в том, что был добавлен или удален какой-нибуть источник
        /// </summary>
        public void OnSyncronizeImageLists()
        {
            if (SyncronizeImageLists != null)
                SyncronizeImageLists();
        }
        /// <summary>
        /// Инициализирует API к компиляте нативной части
        /// </summary>
        public void Init(IConfig config, IImageKeeper imageKeeper,  string pluginsPath, 
            string appInstanceMutexName, IDataProviderManager dataProviderManager,
            DongleFailDelegate dongleFailCallback, DongleForceCloseDelegate dongleForceCloseCallback, 
            DongleForceCloseDelegate dongleFoundCallback)
        {
            this.imageKeeper = imageKeeper;

            this.config = config;

            timeConvertor = new ConfigTimeConverter(config);

            this.dataProviderManager = dataProviderManager;

            try
            {
                extensionChecker = new ExtensionChecker();

                // The handlers are attached after construction, so anything the constructor
                // reports never reaches them. Messages from Init below are reported.
                connectionManager = new ConnectionManager(appInstanceMutexName, this.config.UseSeparateProcess, 
                    dongleFailCallback, dongleForceCloseCallback, dongleFoundCallback);

                connectionManager.Log += new ConnectionManager.LogDelegate(connectionManager_Log);
                connectionManager.Error += new ConnectionManager.ErrorDelegate(connectionManager_Error);
                connectionManager.ReconnectionError +=
                    new ReconnectionErrorDelegate(connectionManager_ReconnectionError);

                connectionManager.UseLocalConnection +=
                    new UseLocalConnectionDelegate(connectionManager_UseLocalConnection);

                // запускает нативный код программы
                connectionManager.Init(pluginsPath, config.LocalPriorityPoolSize, config.LocalWorkPoolSize);
                storageNodeFactory.Init();
            }
            catch (Exception ex)
            {
                OnProcessException(ex);
            }

        }

        /// <summary>
        /// Teardown order: tasks stop first, then the case is detached under the lock and closed
        /// outside it, and the connection goes last. The case still needs the native engine while
        /// it disposes. This requires InitTaskPool and a successful Init, because taskPool and
        /// connectionManager are dereferenced without checks.
        /// </summary>
        public void Uninit()
        {
            taskPool.Dispose();
            Case tmpActiveCase = null;
            lock (sync)
            {
                tmpActiveCase = activeCase;
                activeCase = null;
            }
            if(tmpActiveCase != null)
            {
                OnActiveCaseClosing(tmpActiveCase);
                tmpActiveCase.Dispose();
                tmpActiveCase = null;
            }
            // Removing the handlers works with new delegate instances because delegates with the
            // same target and method compare equal.
            connectionManager.Log -= new ConnectionManager.LogDelegate(connectionManager_Log);
            connectionManager.Error-= new ConnectionManager.ErrorDelegate(connectionManager_Error);
            connectionManager.ReconnectionError -=
                new ReconnectionErrorDelegate(connectionManager_ReconnectionError);
            connectionManager.UseLocalConnection -=
                new UseLocalConnectionDelegate(connectionManager_UseLocalConnection);

            connectionManager.Dispose();
            guiLog.Dispose();
            devLog.Dispose();
        }


        public void InitTaskPool(int runningTasksMaxCount)
        {
            taskPool = new TaskPool(runningTasksMaxCount);
        }


        /// <summary>
        /// Добавляет в image list источника иконку и возвращает объект из
        /// </summary>
        /// <param name="storage">Объект, описывающий источник</param>
		/// <returns>Ключ добавленного элемента</returns>
		public string DoAddNativeImage(StorageWrapper storage)
		{
			string key = null;

			if (AddNativeImage != null)
			{
				bool added = false;
				byte[] icon = null;

				// Each stream is read in its own try block, so a missing "icon" does not stop the
				// attempt to read "icon_big". Both failures are only traced.
				try
				{
					using (StreamWrapper iconStream = storage.OpenStream("icon"))
					{
						icon = iconStream.ReadBufferToEnd();
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex, resourceManager.GetHeader("CommonLog.Category.Error"));
				}

				byte[] iconBig = null;

				try
				{
					using (StreamWrapper iconBigStream = storage.OpenStream("icon_big"))
					{
						iconBig = iconBigStream.ReadBufferToEnd();
					}
				}
				catch(Exception ex)
				{
					Trace.WriteLine(ex, resourceManager.GetHeader("CommonLog.Category.Error"));
				}

				if (icon != null)
				{
					AddNativeImage(icon, iconBig, ref key, ref added);
				}
			}

			return key;
		}

        /// <summary>
        /// The delegate runs while sync is held and may receive null. It must not block on work
        /// that itself needs sync, such as the ActiveCase setter.
        /// </summary>
        public void ActiveCaseInterlockedAccess(CaseDelegate del)
        {
            lock (sync)
            {
                del(activeCase);
            }
        }
        #endregion

        private delegate void IndexSessionFinishedDelegate(int lastMD5Id, List<StorageNode> toUpdate);

        /// <summary>
        /// Runs on a thread-pool thread started by IndexSessionFinished. Every exception is caught
        /// and reported through OnProcessException, because nothing is waiting on this asynchronous
        /// call.
        /// </summary>
        private void Inv_IndexSessionFinished(int lastMD5Id, List<StorageNode> toUpdate)
        {
            try
            {
                // This is read before the lock is taken, so the running-task check can already be
                // out of date by the time the case is examined.
                bool empty = taskPool.CheckRunningIndexTasks();

                lock (sync)
                {
                    // If no case is open the results are dropped, and neither the saved id nor the
                    // storage list changes.
                    if (activeCase == null)
                        return;

                    // The smallest id seen since the last linking run is kept. For example,
                    // sessions ending with 120 and then 80 leave 80, so the next linking covers
                    // everything after 80. A value of -1 means no id is saved yet, so the next id
                    // is taken as it is.
                    if (savedIndexMD5Id < 0 || savedIndexMD5Id > lastMD5Id)
                        savedIndexMD5Id = lastMD5Id;

                    // Storages gather across sessions until LinkAttachedHashesCallback hands them
                    // to a linking task and clears the list.
                    storagesForUpdate.AddRange(toUpdate);

                    if (!empty)
                    {
                        activeCase.HashesRootNode.Read();
                        // Linking is offered to the interface only when the case has at least one
                        // hash database. The interface receives a callback that it decides whether
                        // to run.
                        if (activeCase.HashesRootNode.Nodes.Count > 0 && LinkAttachedHashes != null)
                            LinkAttachedHashes(linkAttachedHashesCallback);
                    }
                }
            }
            catch (Exception ex)
            {
                OnProcessException(ex);
            }
        }

        /// <summary>
        /// Returns at once. The work runs on the thread pool, and EndInvoke is never called.
        /// </summary>
        internal void IndexSessionFinished(int lastMD5Id, List<StorageNode> toUpdate)
        {
            IndexSessionFinishedDelegate del = new IndexSessionFinishedDelegate(Inv_IndexSessionFinished);
            del.BeginInvoke(lastMD5Id, toUpdate, null, null);
        }


        /// <summary>
        /// Runs under sync so that savedIndexMD5Id and storagesForUpdate cannot change while they
        /// are passed on. The finally block resets both even if taskPool.Add throws, so a failed
        /// hand-off is not retried with the same data.
        /// </summary>
        private void LinkAttachedHashesCallback()
        {
            lock (sync)
            {
                if (activeCase == null)
                    return;

                List<DatabaseRootNode> convNodes = new List<DatabaseRootNode>();
                // The hash nodes are copied into a separate list under their own lock, so the
                // linking task does not iterate the live collection.
                lock (activeCase.HashesRootNode.Nodes)
                {
                    foreach (DatabaseRootNode hashesNode in activeCase.HashesRootNode.Nodes)
                    {
                        convNodes.Add(hashesNode);
                    }
                }

                try
                {
                    // The same storagesForUpdate instance is passed and then cleared in the
                    // finally block, so the task sees an empty list unless it copied the list when
                    // it was constructed.
                    taskPool.Add(new ITask[] { new IndexLinkingTask(savedIndexMD5Id, convNodes,
                        IndexLinkingTask.LinkingMode.Add, storagesForUpdate) });
                }
                finally
                {
                    savedIndexMD5Id = -1;
                    storagesForUpdate.Clear();
                }
            }
        }

        /// <summary>
        /// The result is cached: the provider is asked only when a check was requested through
        /// NeedCheckCaseHasIndexedFiles or on the first call. A LastIndexMD5Id of 0 means nothing
        /// is indexed. With no open case the result is false and the cache is left as it is.
        /// </summary>
        public bool CaseHasIndexedFiles()
        {
            bool result = false;

            ActiveCaseInterlockedAccess(delegate(Case _case)
            {
                if (_case == null)
                {
                    result = false;
                    return;
                }

                // The ObjectRef serves as the lock object for both the flag and
                // caseHasIndexedFiles, so it must never be replaced.
                lock (needCheckCaseHasIndexedFiles)
                {
                    if (needCheckCaseHasIndexedFiles.Value)
                    {
                        caseHasIndexedFiles = _case.Provider.LastIndexMD5Id() != 0;
                        needCheckCaseHasIndexedFiles.Value = false;
                    }

                    result = caseHasIndexedFiles;
                }
            });

            return result;
        }

        public void NeedCheckCaseHasIndexedFiles()
        {
            lock (needCheckCaseHasIndexedFiles)
            {
                needCheckCaseHasIndexedFiles.Value = true;
            }
        }

        /// <summary>
        /// Объект, который инкапсулазирует логику работы с файлами расширений
        /// </summary>
        private ExtensionChecker extensionChecker;
        
        /// <summary>
        /// Текущий выбраный объект Case
        /// </summary>
        private Case activeCase;


        private string caseProduct;

        /// <summary>
        /// Объект, позволяющий планировать и одновременно выполнять некоторые задания
        /// </summary>
        private TaskPool taskPool;

        private int savedIndexMD5Id = -1;

        private List<StorageNode> storagesForUpdate = new List<StorageNode>();

        private ThreadStart linkAttachedHashesCallback;

    /// <summary>
    /// Returns the active case without taking sync, unlike ActiveCase.
    /// </summary>
    public IUserInfoProvider UserInfoProvider
    {
        get { return activeCase; }
    }

    public IDataProviderManager DataProviderManager
    {
        get { return dataProviderManager; }
    }

    private IDataProviderManager dataProviderManager;

    public TaskPool TaskPool
    {
        get { return taskPool; }
    }

 
        /// <summary>
        /// Важное. Эта функция может вызваться из нескольких потоков.
        /// </summary>
        public string CaseProduct
        {
            get { return caseProduct; }
        }

        private FreeSpaceMonitor freeSpaceMonitor = new FreeSpaceMonitor();
        public FreeSpaceMonitor FreeSpaceMonitor
        {
            get { return freeSpaceMonitor; }
        }

        bool caseHasIndexedFiles = false;
        /// <summary>
        /// A new Model starts with the flag set, so the first CaseHasIndexedFiles call asks the
        /// provider.
        /// </summary>
        private ObjectRef<bool> needCheckCaseHasIndexedFiles = new ObjectRef<bool>(true);



        public Case ActiveCase
        {
            get
            {
                Case _activeCase;

                lock (sync)
                {
                    _activeCase = activeCase;
                }

                return _activeCase;
            }
            set
            {
                Case oldcase = null;

                CaseDelegate del;

                lock (sync)
                {
                    // Setting the same case again is a no-op, so the current case is not closed,
                    // disposed and then reattached.
                    if (activeCase == value)
                        return;

                    // The old case is marked closing and detached while the lock is held, so
                    // readers of ActiveCase and the background callbacks see null from this point
                    // on.
                    if (activeCase != null)
                    {
                        activeCase.SetIsClosing();
                        oldcase = activeCase;
                        activeCase = null;
                        caseProduct = null;
                    }
                }

                // Closing notifications, task cancellation and Dispose run outside the lock, so
                // handlers that call ActiveCase or ActiveCaseInterlockedAccess do not deadlock.
                // The order matters: subscribers hear about the closing first, then the pool stops
                // tasks for the case, and only then is it disposed.
                if (oldcase != null)
                {
                    OnActiveCaseClosing(oldcase);
               
                    taskPool.ActiveCaseClosing(oldcase);

                    oldcase.Dispose();
                
                    // Logging the name reads Info from a case that has just been disposed, so any
                    // failure is swallowed and cannot stop the new case from being attached.
                    try
                    {
                        Trace.WriteLine(String.Format("Case \"{0}\" closed", oldcase.Info.CaseName));
                    }

                    catch (Exception)
                    {
                    }
                }

                // Between the two locked sections activeCase is null, so a concurrent reader can
                // see no case while a switch is in progress.
                lock (sync)
                {
                    activeCase = value;

                    if (activeCase != null)
                    {
                        caseProduct = activeCase.Info.Product;
                    }

                    // Each subscriber is called asynchronously through BeginInvoke and gets the
                    // new case, or null when the case is only being closed. The setter does not
                    // wait for the handlers, and their exceptions are never observed here.
                    if (ActiveCaseChanged != null)
                    {
                        lock (this)
                        {
                            foreach (Delegate d in ActiveCaseChanged.GetInvocationList())
                            {
                                del = (CaseDelegate)d;
                                del.BeginInvoke(activeCase, null, null);
                            }
                        }
                    }
                }
            }
        }

    }//class Model

}//namespace LanneTra
