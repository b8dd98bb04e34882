using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using LanneTra.Nodes;
using LanneTra.NativeWrappers;
using System.Threading;
using LanneTra.Nodes.Storage;
using System.Reflection;
using System.Runtime.CompilerServices;
using UtilsLib.Generic;
using LanneTra.Model;
using LanneTra.Nodes.Storage.Registry;

namespace LanneTra.NodesLogic
{
    /// <summary>
    /// Each instance runs one background navigation at a time; instance state is shared between the
    /// caller's thread, the navigation thread and the helper threads that restart or stop it.
    /// </summary>
    public class URLNavigator
    {
        #region fields

        /// <summary>
        /// Guards navigationURL, abortNavigation and foundRootNode; the walk takes it at every step
        /// to poll the abort flag, so it is held only briefly.
        /// </summary>
        private object syncNavigation = new object();
        private string navigationURL = "";
        /// <summary>
        /// Backing delegates for the ReportProgress and NavigationComplete events; handlers are
        /// invoked on the navigation thread.
        /// </summary>
        private ReportProgressDelegate reportProgress;
        private NavigationCompleteDelegate navigationComplete;
        /// <summary>
        /// When not null, the URL is treated as a path relative to this node: no root lookup and no
        /// query parsing take place.
        /// </summary>
        private INode startNode;
        private Thread navigationThread;
        /// <summary>
        /// Raised by a new OpenURL call, StopNavigation and Close; every loop in the walk checks it
        /// and returns null once it is set.
        /// </summary>
        private bool abortNavigation = false;
        private bool foundRootNode = false;
        private Thread stopNavigationThread;
        private ThreadStart navigationStoppedCallback;
        private Dictionary<string, string> parameters;
        private Thread changeURLThread;
        /// <summary>
        /// Deepest node matched so far; "*" segments resolve to it, and a "*VFM" segment asks it to
        /// mount a virtual folder.
        /// </summary>
        private INode lastFoundNode;
        /// <summary>
        /// Node whose children are being read right now, locked through its wrapper so that
        /// StopNavigation can call AbortReading on it from another thread.
        /// </summary>
        private ObjectRef<INode> currentReadingNode = new ObjectRef<INode>(null);
        /// <summary>
        /// Read only by FindNode; FoundLastReadedNode and FindChildNode always compare names
        /// exactly.
        /// </summary>
        private bool caseSensitive = true;
        private bool enableURLConversion = true;

        //url convertors
        private static DynamicSingletonsFactory<IURLConvertor> convertorsFactory;
        /// <summary>
        /// Keyed by exact node type. A type listed by two convertors makes Add throw inside the
        /// static constructor, which fails type initialization.
        /// </summary>
        private static Dictionary<Type, IURLConvertor> convertorsMap = new Dictionary<Type, IURLConvertor>();
        /// <summary>
        /// Passed unchanged to every Convert call made after a navigation.
        /// </summary>
        private IURLConvertorParameter urlConvertorParameter;

        public object Tag;

        #endregion

        #region methods

        public URLNavigator()
        {
        }

        /// <summary>
        /// Discovers every IURLConvertor implementation in the assembly of the main model's type
        /// and registers each one under all the node types it lists.
        /// </summary>
        static URLNavigator()
        {
            convertorsFactory = new DynamicSingletonsFactory<IURLConvertor>(Model.Model.MainModel.GetType().Assembly);
            foreach (IURLConvertor convertor in convertorsFactory.GetAllImplementations())
                foreach (Type t in convertor.NodeTypes)
                    convertorsMap.Add(t, convertor);
        }

        public void OpenURL(string URL)
        {
            _OpenURL(URL, null);
        }

        public void OpenURLPart(string URL, INode startNode)
        {
            _OpenURL(URL, startNode);
        }

        /// <summary>
        /// Both public entry points end here. If no navigation thread is alive, a new run starts
        /// directly; otherwise the restart is handed to a helper thread, so the caller never blocks
        /// on the old run.
        /// </summary>
        private void _OpenURL(string URL, INode startNode)
        {
            if (URL == null)
                throw new ArgumentException("URL can not be null");

            // The flag is raised before the running-thread check, so a walk already in progress
            // quits at its next poll, and the later run reads the URL stored here.
            lock (syncNavigation)                       //Защита от одновременного перетирания переменной  navigationURL
            {                                          // несколькими потоками
                abortNavigation = true;
                navigationURL = URL;
                this.startNode = startNode;
            }

            if (this.navigationThread != null && this.navigationThread.IsAlive)
            {
                // Only one restart helper may exist: an older one is aborted and joined before a
                // new one is created for the latest URL.
                if (this.changeURLThread != null && changeURLThread.IsAlive)
                {
                    changeURLThread.Abort();
                    changeURLThread.Join();
                }

                changeURLThread = new Thread(ChangeURLThreadRun);
                this.changeURLThread.Start();
            }
            else
            {
                // No run is alive, so the abort flag raised above is cleared before the new thread
                // starts.
                lock (syncNavigation)
                    abortNavigation = false;

                this.startNode = startNode;
                this.navigationThread = new Thread(NavigateThreadRun);
                this.navigationThread.Start();
            }
        }

        /// <summary>
        /// StopNavigation joins the old run before the flag is cleared, so the old walk cannot see
        /// a cleared flag and keep going. The new thread then reads the most recent navigationURL.
        /// The old run still raises NavigationComplete, usually with null, since the abort makes
        /// its walk return null.
        /// </summary>
        private void ChangeURLThreadRun()
        {
            try
            {
                StopNavigation();

                lock (syncNavigation)
                    abortNavigation = false;

                navigationThread = new Thread(NavigateThreadRun);
                this.navigationThread.Start();
            }
            catch (ThreadAbortException)
            { }
            catch (GeneralNetworkNativeException)
            { }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
        }

        private void NavigateThreadRun()
        {
            INode node = null;
            try
            {
                string url = "";
                // Cleared so that a "*" segment or a "*VFM" mount cannot reach a node left over
                // from an earlier run.
                lastFoundNode = null;
                lock (syncNavigation)
                    url = navigationURL;

                // A new dictionary for each run; NavigateP2C and CheckURLConversion fill it from
                // the query string.
                parameters = new Dictionary<string, string>();
                if (startNode != null)
                {
                    node = NavigateURLPart(url, startNode);
                }
                else if (url.StartsWith("emx://"))
                    node = NavigateP2C(url);

                // The convertor may replace both the node and navigationURL, and may add query
                // parameters.
                if (node != null && enableURLConversion)
                    CheckURLConversion(ref node);
            }
            catch (GeneralNetworkNativeException)
            { }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
            finally
            {
                // Runs on success, abort and error alike, so listeners always get exactly one
                // NavigationComplete per run, with null when nothing was resolved.
                this.OnNavigationComplete(node);
            }
        }

        /// <summary>
        /// Compares the first segment, in order, with the URL names of the case node, the types
        /// root and the hashes root of the active case. Returns null when no case is active or when
        /// none of them matches.
        /// </summary>
        private static INode GetRootNode(string begin)
        {
            INode node = null;
            Case activeCase = Model.Model.MainModel.ActiveCase;
            if (activeCase != null)
                if (begin == activeCase.CaseNode.URLName)
                    node = activeCase.CaseNode;
                else if (begin == activeCase.TypesRootNode.URLName)
                    node = activeCase.TypesRootNode;
                else if (begin == activeCase.HashesRootNode.URLName)
                    node = activeCase.HashesRootNode;

            return node;
        }

        private INode NavigateP2C(string URL)
        {
            this.OnReportProgress(0, Model.Model.MainModel.ResourceManager.GetHeader("DocumentContainer.NavigatingToURL"));

            // Only the last '?' separates the query; an earlier '?' stays part of the path.
            int qsPos = URL.LastIndexOf('?');
            String pathStr = URL;
            if (qsPos != -1)
            {
                ParseParameters(URL.Substring(qsPos + 1));
                pathStr = URL.Substring(0, qsPos);
            }

            String[] path = pathStr.Substring("emx://".Length).Split('/');
            if (path.Length < 0) return null;

            INode node = GetRootNode(path[0]);

            // Published under the lock so that the FoundRootNode property can report, from another
            // thread, whether the first segment was recognized.
            lock (syncNavigation)
                foundRootNode = node != null;

            if (node == null) return null;

            // Set before the walk so that a "*" in the second segment resolves to the root.
            this.lastFoundNode = node;

            node = PathLoop(node, path, 1);

            // The final node's children are loaded, unless it is a StorageFileNode or is already
            // read, so callers receive a node that is ready to expand.
            if (!(node is StorageFileNode) && node != null && !node.NodesReaded)
                node.Read();

            return node;
        }

        /// <summary>
        /// Runs synchronously on the caller's thread and parses the query into Parameters. An empty
        /// path returns startNode unchanged. abortNavigation is not reset here, so after a stop or
        /// Close the walk returns null at the first non-empty segment.
        /// </summary>
        public INode NavigateURLEnding(string URL, INode startNode)
        {
            parameters = new Dictionary<string, string>();
            int qsPos = URL.LastIndexOf('?');
            string pathStr = URL;
            if (qsPos != -1)
            {
                ParseParameters(URL.Substring(qsPos + 1));
                pathStr = URL.Substring(0, qsPos);
            }

            if (pathStr == "")
                return startNode;

            String[] path = pathStr.Split('/');
            if (path.Length < 0) return startNode;

            INode node = PathLoop(startNode, path, 0);

            if (node != null && enableURLConversion)
                CheckURLConversion(ref node);

            return node;
        }

        /// <summary>
        /// The path is split as it is, with no query handling, so any "?..." stays part of the last
        /// segment name.
        /// </summary>
        private INode NavigateURLPart(string URL, INode startNode)
        {
            String[] path = URL.Split('/');
            if (path.Length < 0) return null;

            INode node = PathLoop(startNode, path, 0);
            return node;
        }

        /// <summary>
        /// Moves one segment at a time from startIndex, reading each node's children only when
        /// needed. It returns null on abort, on a dead storage connection, or on a segment that
        /// cannot be resolved. Empty segments, such as those from "//" or a trailing '/', are
        /// skipped.
        /// </summary>
        private INode PathLoop(INode startNode, string[] path, int startIndex)
        {
            INode node = startNode;
            if (node == null)
                return null;

            for (int i = startIndex; i < path.Length; i++)
            {
                if (path[i] == "") continue;

                lock (syncNavigation)
                    if (abortNavigation) return null;

                // The percentage is computed from the segment index. For example, with 4 segments
                // and i = 2 it reports 2 * 100 / 4 = 50; the last segment reports 75, never 100.
                int progress = (int)(i * 100.0 / path.Length);
                this.OnReportProgress(progress, null);

                String name = path[i];
                INode nextNode = null;

                if (!node.NodesReaded)
                {
                    try
                    {
                        lock (currentReadingNode)
                            currentReadingNode.Value = node;

                        // Only intermediate segments try NavigateTillFound, which lets a node
                        // produce the named child without a full read. The last segment always
                        // goes through a normal read and search.
                        if (i < path.Length - 1)
                        {
                            INavigateTillFoundNode navigator = node as INavigateTillFoundNode;
                            if (navigator != null)
                                nextNode = navigator.NavigateTillFound(name);
                        }

                        // NavigateTillFound can take long, so the abort flag is checked again
                        // before anything else is started.
                        lock (syncNavigation)
                            if (abortNavigation) return null;

                        // A storage node whose connection has dropped ends the walk with null
                        // instead of reading.
                        StorageNode st = node as StorageNode;
                        if (st != null && !st.Connection.IsAlive)
                            return null;

                        if (nextNode == null)
                            node.Read();
                    }
                    finally
                    {
                        // Cleared in finally so that StopNavigation never calls AbortReading on a
                        // node that is no longer being read.
                        lock (currentReadingNode)
                            this.currentReadingNode.Value = null;
                    }
                }

                // A node from NavigateTillFound is taken as it is: it is not searched by name, not
                // marked Navigated, and lastFoundNode is not updated.
                if (nextNode != null) // Параметр, который взят из URL (например extraction folder)
                {
                    node = nextNode;
                    continue;
                }

                //ожидаем, пока объект node прочитает все свои дочерние объекты
                INode tmp = node;
                // Waits for any ongoing read to finish, then reads again if the children are
                // incomplete or the wanted name is missing. It repeats while the node still
                // reports its children as not fully read.
                do
                {
                    lock (syncNavigation)
                        if (abortNavigation) return null;

                    tmp.WaitEndReading();
                    StorageNode st_node = node as StorageNode;
                    if (st_node != null && !st_node.Connection.IsAlive)
                        return null;

                    // A folder read before is read again only for a name it does not hold yet.
                    if (!tmp.NodesReaded || FindNode(tmp, name) == null)
                        tmp.Read();
                } while (!tmp.NodesReaded);

                // The search follows caseSensitive and returns null on abort, which then falls
                // through to the special-segment handling below.
                node = FindNode(node, name);

                if (node == null)
                {
                    // Asks lastFoundNode, if it can mount virtual folders, to mount one and then
                    // looks up "*VFM" among its children. A native error during the mount leaves
                    // the node null, which ends the walk.
                    if (name == "*VFM") //VFM forder is created by user
                    {
                        IVirtualFolderMounter mounter = lastFoundNode as IVirtualFolderMounter;
                        if (mounter != null)
                        {
                            try
                            {
                                mounter.MountVirtualFolder();
                                node = FindNode(mounter, name);
                            }
                            catch (BaseNativeException)
                            { }
                        }
                    }
                    else if (name.StartsWith("*")) // ссылка на дочерний объект в нашем сервисном URL
                        node = lastFoundNode;

                    //Выражение для обработки ссылки на ранее помеченный объект
                    else if (name.Contains("SA_RootNode")) //SA_RootNode что-то типа SA_RootNode0x2955f848
                    {
                        //если сылка указывает на узел стуктуры SA, при переходе по которой создались дочернии значимые узлы
                        //нужно создать все потомки открытого смарт-объекта - для того чтобы перейти по ссылке
                        if (tmp.Nodes.Count == 1)
                            tmp.Nodes[0].Read();

                        node = FindNode(tmp, name);
                    }

                    // A segment that stays unresolved ends the walk with null; LastFoundNode still
                    // exposes the deepest match.
                    if (node == null)
                        return null;
                }

                // Every node matched by name is flagged Navigated and becomes the fallback for
                // later "*" segments.
                node.Navigated = true;
                lastFoundNode = node;
            }

            return node;
        }

        /// <summary>
        /// Holds the lock on the children collection for the whole scan and returns the first child
        /// with a matching name. The case-insensitive mode lowercases both sides. Returns null on
        /// abort or when nothing matches.
        /// </summary>
        private INode FindNode(INode currentNode, string name)
        {
            lock (currentNode.Nodes)
                foreach (INode node in currentNode.Nodes)
                {
                    lock (syncNavigation)
                        if (abortNavigation) return null;

                    bool equals = false;
                    if (caseSensitive)
                        equals = node.URLName == name;
                    else
                        equals = node.URLName.ToLower() == name.ToLower();

                    if (equals)
                    {
                        return node;
                    }
                }

            return null;
        }

        public bool StopNavigationAsynch()
        {
            return StopNavigationAsynch(null);
        }

        /// <summary>
        /// Returns false when no navigation thread is alive. Otherwise the stop runs on a helper
        /// thread, and the callback is invoked in its finally block, even if stopping threw.
        /// Starting a new stop aborts and joins the previous helper and replaces the stored
        /// callback.
        /// </summary>
        public bool StopNavigationAsynch(ThreadStart navigationStoppedCallback)
        {
            if (this.navigationThread != null && this.navigationThread.IsAlive)
            {
                if (this.stopNavigationThread != null && stopNavigationThread.IsAlive)
                {
                    stopNavigationThread.Abort();
                    stopNavigationThread.Join();
                }

                this.navigationStoppedCallback = navigationStoppedCallback;
                this.stopNavigationThread = new Thread(this.StopNavigationThreadRun);
                this.stopNavigationThread.Start();
                return true;
            }
            return false;
        }

        private void StopNavigationThreadRun()
        {
            try
            {
                StopNavigation();
            }
            catch (ThreadAbortException)
            { }
            catch (GeneralNetworkNativeException)
            { }
            catch (Exception ex)
            {
                Model.Model.MainModel.OnProcessException(ex);
            }
            finally
            {
                if (this.navigationStoppedCallback != null)
                    this.navigationStoppedCallback();
            }
        }

        /// <summary>
        /// Blocks until the navigation thread exits: the flag makes loops quit, and AbortReading
        /// unblocks a node that is mid-read. Because it joins that thread, calling it from the
        /// navigation thread itself, for example from a NavigationComplete handler, would wait on
        /// itself.
        /// </summary>
        public void StopNavigation()
        {
            lock (syncNavigation)
                abortNavigation = true;

            lock (currentReadingNode)
                if (currentReadingNode.Value != null)
                    currentReadingNode.Value.AbortReading();

            if (this.navigationThread != null && navigationThread.IsAlive)
                this.navigationThread.Join();
        }

        /// <summary>
        /// Example: "a=1&amp;b&amp;&amp;c=x=y" gives a = "1", b = "" and c = "x=y". Empty pieces
        /// are skipped, a repeated key keeps its last value, and nothing is URL-decoded. The
        /// Parameters dictionary must already exist.
        /// </summary>
        private void ParseParameters(string paramStr)
        {
            foreach (string param in paramStr.Split('&'))
                if (param != "")
                {
                    int idx = param.IndexOf('=');
                    if (idx != -1)
                        parameters[param.Substring(0, idx)] = param.Substring(idx + 1);
                    else
                        parameters[param] = "";
                }
        }

        public static string CurRootURLBegin(string url)
        {
            string firstPrefix = "emx://";
            string curURL = url;

            if (curURL.StartsWith(firstPrefix))
            {
                curURL = curURL.Substring(firstPrefix.Length);
            }
            
            string[] path = curURL.Split('/');
            if (path.Length < 4)
                return url;
            return "/" + string.Join("/", path, 3, path.Length - 3);
        }

        /// <summary>
        /// Needs at least case and mount point segments; returns the plugin node that the URL
        /// selects, or null.
        /// </summary>
        public static StorageNode GetRootStorageNode(string url)
        {
            string firstPrefix = "emx://";
            string curURL = url;

            if (curURL.StartsWith(firstPrefix))
            {
                curURL = curURL.Substring(firstPrefix.Length);
            }

            String[] path = curURL.Split('/');
            if (path.Length < 2) 
                return null;
            OpenByURLParam param = new OpenByURLParam();
            int segmentsCount = 0;
            if (!GetRootStorageNode(path, param, ref segmentsCount))
                return null;
            return param.PluginNode;
        }

        /// <summary>
        /// path[0] must equal the URL name of the active case node, path[1] selects the mount
        /// point, and path[2] selects the plugin; with only two segments, the first plugin is
        /// taken. segmentsCount receives how many leading segments belong to the storage: 3 for a
        /// plain plugin.
        /// </summary>
        public static bool GetRootStorageNode(string[] path, OpenByURLParam param, ref int segmentsCount)
        {
            CaseNode rootCaseNode = null;
            //path[0] == Case
            if (Model.Model.MainModel.ActiveCase != null && path[0] == Model.Model.MainModel.ActiveCase.CaseNode.URLName)
            {
                rootCaseNode = Model.Model.MainModel.ActiveCase.CaseNode;
            }
            if (rootCaseNode == null)
                return false;

            // The case node's children collection is locked while mount points are matched.
            lock (rootCaseNode.Nodes)
                foreach (INode mountPoint in rootCaseNode.Nodes)
                {
                    MountPointNode currMountPointNode = mountPoint as MountPointNode;
                    if (currMountPointNode.URLName == path[1])
                    {
                        param.MountPointNode = currMountPointNode;
                        break;
                    }
                }

            if (param.MountPointNode == null) 
                return false;

            lock (param.MountPointNode.Nodes)
                foreach (INode plugin in param.MountPointNode.Nodes)
                {
                    StorageNode curPluginNode = plugin as StorageNode;
                    // A plain plugin URL consumes exactly the case, mount and plugin segments.
                    if (path.Length == 2 || curPluginNode.URLName == path[2])
                    {
                        // The whole segment must equal "Data_Triage", at any position, to switch
                        // to the decorated-node lookup.
                        int saIndex = Array.IndexOf(path, "Data_Triage");

                        if (saIndex != -1) //url для смарт объекта
                            param.PluginNode = OpenSaNodeByUrl(curPluginNode, path, out segmentsCount);
                        else
                        {
                            param.PluginNode = curPluginNode;
                            segmentsCount = 3;
                        }
                        // Returns true for the first matching plugin even when OpenSaNodeByUrl
                        // found nothing; callers check PluginNode for null.
                        return true;
                    }
                }

            return false;
        }

        /// <summary>
        /// Exact, unlocked scan of already-present children; null for a null parent, a null name or
        /// no match.
        /// </summary>
        private static INode FindChildNode(INode parentNode, string urlName)
        {
            if (parentNode != null && urlName != null)
                foreach (INode node in parentNode.Nodes)
                    if (node.URLName == urlName)
                        return node;

            return null;
        }
        /// <summary>
        /// Starts after the first segment equal to startNode's name and descends child by child
        /// until a decorated node is reached. Example: [Case, Mount, Plugin, A, Dec, X] with Dec
        /// decorated gives A, then Dec; "X" does not start with '*', so segmentsCount = 5 and Dec's
        /// StorageNode is returned. If it were "*S" followed by Y, *S and then Y are consumed,
        /// segmentsCount = 7, and Y is returned. A missing child or the path ending first returns
        /// null.
        /// </summary>
        private static StorageNode OpenSaNodeByUrl(INode startNode, string[] path, out int segmentsCount)
        {
            segmentsCount = 0;
            INode currentNode = startNode;
            int childIndex = Array.IndexOf(path, startNode.URLName);
            if (-1 == childIndex)
                return null;
            childIndex++;    //индекс следующего элемента в массиве составных частей ссылки

            bool foundDecoratedNode = false;
            while (currentNode != null && path.Length > childIndex)
            {
                currentNode = FindChildNode(currentNode, path[childIndex]);
                childIndex++;

                if (foundDecoratedNode)
                {
                    //после того, как нашли декорированный объект
                    segmentsCount = childIndex;
                    return currentNode as StorageNode;
                }

                if (currentNode is IDecoratedNode)
                {
                    foundDecoratedNode = true;

                    if (childIndex < path.Length && path[childIndex].Length > 0 && path[childIndex][0] == '*')
                    {
                        currentNode = FindChildNode(currentNode, path[childIndex]);
                        childIndex++;
                    }
                    else
                    {
                        IDecoratedNode node = currentNode as IDecoratedNode;
                        segmentsCount = childIndex;
                        return node.StorageNode;
                    }
                }
            }

            return null;
        }

        private static bool OpenByURLCommonPart(string URL, OpenByURLParam param)
        {
            if (!URL.StartsWith("emx://"))
                throw new Exception("URL not valid for navigation");

            int qsPos = URL.LastIndexOf('?');
            string pathWithoutParams = URL;
            if (qsPos != -1)
                pathWithoutParams = URL.Substring(0, qsPos);

            string pathString = pathWithoutParams.Substring("emx://".Length);
            String[] path = pathString.Split('/');
            if (path.Length < 3)
                return false;

            //ищем узел, у которого открываем файл
            int segmentsCount = 0;
            if (!GetRootStorageNode(path, param, ref segmentsCount))
                return false;

            if (param.PluginNode == null) 
                return false;

            //отделяем от url часть относящуюся ко всему storage, остальною часть будет относится к конкретному файлу в storage
            //находим позицию, после последнего смвола слэш 
            int storageUrlEndPos = 0;
            // Example: "Case/Mount/Plugin/dir/f.txt" with segmentsCount 3 sums 5 + 6 + 7 = 18.
            // UrlSegment becomes "dir/f.txt", and UrlBegin becomes "Case/Mount/Plugin".
            for (int i = 0; i < segmentsCount; i++)
                storageUrlEndPos += path[i].Length + 1;

            // The sum counts a slash after the last storage segment. A URL that ends right there,
            // such as "Case/Mount/Plugin" with length 17 against 18, therefore has no file part.
            if (storageUrlEndPos > pathString.Length)
                param.UrlSegment = "";
            else
                param.UrlSegment = pathString.Substring(storageUrlEndPos);

            param.UrlBegin = "";
            // Takes one character off to drop that trailing slash from the storage prefix.
            if (storageUrlEndPos > 1)
                param.UrlBegin = pathString.Substring(0, storageUrlEndPos - 1);

            return true;
        }

        /// <summary>
        /// Opens without a stopper and without returning the parsed parameters.
        /// </summary>
        public static StorageWrapper OpenStorageByURL(string URL, out List<IDisposable> objectsToDispose)
        {
            return OpenStorageByURL(URL, out objectsToDispose, null, null);
        }

        /// <summary>
        /// Opens with a stopper but without returning the parsed parameters.
        /// </summary>
        public static StorageWrapper OpenStorageByURL(string URL, out List<IDisposable> objectsToDispose, StopperWrapper stopper)
        {
            return OpenStorageByURL(URL, out objectsToDispose, null, stopper);
        }

        public static StorageWrapper OpenStorageByURL(string URL, out List<IDisposable> objectsToDispose, ObjectRef<OpenByURLParam> paramKeeper, StopperWrapper stopper)
        {
            // objectsToDispose is assigned first so that the out value exists even when parsing
            // fails. The storage processor then hands out the list that callers must pass to
            // ClearObjectsToDispose.
            try
            {
                objectsToDispose = new List<IDisposable>();
                OpenByURLParam param = new OpenByURLParam();
                if (!OpenByURLCommonPart(URL, param))
                    return null;

                // Published before the open, so the caller can see which mount point and plugin
                // were chosen even if the open throws.
                if (paramKeeper != null)
                    paramKeeper.Value = param;

                return param.MountPointNode.Connection.StorageProcessor.OpenStorageByURL(
                    param.PluginNode.UserContext,
                    param.PluginNode.Storage,
                    param.UrlSegment,
                    out objectsToDispose,
                    param.UrlBegin,
                    stopper);
            }
            catch (InterruptedException)
            {
                throw;
            }
            catch
            {
                Trace.WriteLine(String.Format("OpenStorageByURL failed for {0}", URL), Model.Model.MainModel.ResourceManager.GetMessage("Warning"));
                throw;
            }
        }

        /// <summary>
        /// Behaves like the four-argument overload with a null stopper.
        /// </summary>
        public static StorageWrapper OpenStorageByURL(string URL, out List<IDisposable> objectsToDispose, ObjectRef<OpenByURLParam> paramKeeper)
        {
            try
            {
                objectsToDispose = new List<IDisposable>();
                OpenByURLParam param = new OpenByURLParam();
                if (!OpenByURLCommonPart(URL, param))
                    return null;

                if (paramKeeper != null)
                    paramKeeper.Value = param;

                return param.MountPointNode.Connection.StorageProcessor.OpenStorageByURL(
                    param.PluginNode.UserContext,
                    param.PluginNode.Storage,
                    param.UrlSegment,
                    out objectsToDispose,
                    param.UrlBegin,
                    null);
            }
            catch (InterruptedException)
            {
                throw;
            }
            catch
            {
                Trace.WriteLine(String.Format("OpenStorageByURL failed for {0}", URL), Model.Model.MainModel.ResourceManager.GetMessage("Warning"));
                throw;
            }
        }
        /// <summary>
        /// Splits the URL the same way as for storages and asks the storage processor for the named
        /// stream. There is no stopper and no parameter keeper.
        /// </summary>
        public static StreamWrapper OpenStreamByURL(string URL, string streamName, out List<IDisposable> objectsToDispose)
        {
            try
            {
                objectsToDispose = new List<IDisposable>();
                OpenByURLParam param = new OpenByURLParam();
                if (!OpenByURLCommonPart(URL, param))
                    return null;

                return param.MountPointNode.Connection.StorageProcessor.OpenStreamByURL(
                    param.PluginNode.UserContext,
                    param.PluginNode.Storage,
                    param.UrlSegment,
                    streamName,
                    out objectsToDispose,
                    param.UrlBegin,
                    null);
            }
            catch (InterruptedException)
            {
                throw;
            }
            catch
            {
                Trace.WriteLine(String.Format("OpenStreamByURL failed for {0}", URL), Model.Model.MainModel.ResourceManager.GetMessage("Warning"));
                throw;
            }
        }

        /// <summary>
        /// Disposes items from last to first, so objects created later go before the ones they were
        /// opened from. One failing Dispose is logged and the rest still run. The list is emptied
        /// afterwards, and a null list is ignored.
        /// </summary>
        public static void ClearObjectsToDispose(List<IDisposable> objectsToDispose)
        {
            if (objectsToDispose != null)
            {
                for (int i = objectsToDispose.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        if (objectsToDispose[i] != null)
                            objectsToDispose[i].Dispose();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(new Exception(String.Format("Error while disposing url navigation item {0}", i), ex),
                            Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Error"));
                    }
                }

                objectsToDispose.Clear();
            }
        }

        public static INode FoundLastReadedNode(string URL, ObjectRef<string> lastMatch)
        {
            int qsPos = URL.LastIndexOf('?');
            String pathStr = URL;
            if (qsPos != -1)
            {
                pathStr = URL.Substring(0, qsPos);
            }

            String[] path = pathStr.Substring("emx://".Length).Split('/');
            if (path.Length < 0) return null;

            INode node = GetRootNode(path[0]);

            if (node != null)
            {
                for (int i = 1; i < path.Length; i++)
                {
                    String name = path[i];
                    bool found = false;

                    lock (node.Nodes)
                    {
                        found = false;
                        foreach (INode n in node.Nodes)
                        {
                            if (n.URLName == name)
                            {
                                node = n;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            if (lastMatch != null) lastMatch.Value = name;
                            break;
                        }
                    }
                }
            }
            return node;
        }

        #region checks propagation

        /// <summary>
        /// Во время навигации по url создаются тольк те объекты, которые были затронуты
        /// пользователем в процессе. При этом состояния чекбоксов записаны в map по checksMap
        /// В дереве данные объекты образуют своего рода лес из деревьев, диковинных форм.
        /// Если необходимо скопировать объекты, на которых стоят разные состояния чекбоксов,
        /// то стандартная схема работы с чек-боксами не очень хорошо работает: если мы скопируем сначала
        /// один объект, а потом второй, то скопируется файл родителя, видимо, дважды.
        /// Проблемы возникают особенно, если копировать выше, исходного интересующего нас объекта.
        /// этот метод "размазывает" признаки отмеченных чекбоксов на прочитанные объекты структур.
        /// </summary>
        public static void RestoreIntermediateChecks(CheckableNode baseNode,CheckableNode targetNode)
        {
            // If the base node's children are read, the states are copied child by child, matched
            // by URL name. Otherwise the base node's ChecksMap is handed to the target as a whole.
            if (baseNode.NodesReaded)
            {
                // The target's children are read so that they exist to receive states.
                targetNode.Read();
                Dictionary<string, CheckableNode> curNodes = new Dictionary<string, CheckableNode>();

                // Only checkable children that use checks are indexed; two of them with the same
                // URL name would make Add throw. Registry roots are read right away so that their
                // subtrees can be matched.
                for (int i = 0; i< targetNode.Nodes.Count; i++)
                {
                    var node = targetNode.Nodes[i] as CheckableNode;
                    if ((node != null) && (node.IsUsingChecks))
                    {
                        curNodes.Add(node.URLName, node);
                        if (node is RegistryRootNode)
                            node.Read();

                    }
                    
                }
                // A Checked base child checks the whole matching target subtree, and an
                // Intermediate one recurses. Unchecked children, and children with no counterpart,
                // are left alone.
                lock (baseNode.Nodes)
                {
                    foreach (INode baseChildNode in baseNode.Nodes)
                    {
                        var baseChildCheckableNode = baseChildNode as CheckableNode;
                        CheckableNode targetChildNode = null;

                        if ((baseChildCheckableNode != null) && (baseChildCheckableNode.IsUsingChecks) &&
                            (curNodes.TryGetValue(baseChildNode.URLName, out targetChildNode)))
                        {
                            if (baseChildNode.CheckState == NodeCheckState.Checked)
                            {
                                targetChildNode.UpdateChecks(true);
                            } else if (baseChildNode.CheckState == NodeCheckState.Intermediate)
                            {
                                RestoreIntermediateChecks(baseChildCheckableNode, targetChildNode); 
                            }
                        }
                    }
                }
                curNodes.Clear();
            }
            else
            {
                targetNode.SetChecksMap(baseNode.ChecksMap);
            }
        }


        /// <summary>
        /// После того, как дерево по URL прочитано, можно показать его пользователю. Но перед этим
        /// нужно определить, надо ли отметить прочитаные узлы, как checked
        /// </summary>
        /// <param name="node"></param>
        public static void RestoreCheckStateFromReaded(BaseContainerNode node)
        {
            // The root of node.URL must already exist in the tree, or an ArgumentException is
            // thrown.
            ObjectRef<string> lastMatch = new ObjectRef<string>(null);
            INode readedNode = FoundLastReadedNode(node.URL, lastMatch);
            if (readedNode == null)
                throw new ArgumentException(string.Format("At least root node should be found - bad node URL : {0}", node.URL));
            //сначала проверяем, состояние последнего из существующих в прочитанном дереве объектов  - отмечен
            //если да - то удобнее просто отметить вновьсозданный узел.
            if (readedNode.CheckState == NodeCheckState.Checked)
            {
                // When the deepest existing node is fully checked, the new node inherits that
                // state and nothing else needs checking.
                node.UpdateChecks(true);
                return;
            }

            CheckableNode checkableNode = readedNode as CheckableNode;
            // A node that cannot hold a checks map ends the propagation with no change.
            if (checkableNode == null) return;
            //если полная ссылка не указывает на прочитанный узел
            if (readedNode.URL != node.URL)
            {
                //но существующий объект отмечен, то нужно отметить и создаваемый объект.
                bool isChecked = false;
                // The walk stopped short, so the first missing segment name is looked up in the
                // existing node's ChecksMap; a true entry checks the new node.
                if (
                    (lastMatch.Value != null) &&
                    (checkableNode.ChecksMap.TryGetValue(lastMatch.Value, out isChecked))
                    )
                {
                    if (isChecked)
                    {
                        node.UpdateChecks(true);
                        return;
                    }
                }
            }
            else
            //если полный URL указывает на прочитанный узел - то нужно проверить , не является ли состояние этого
            //узла  "intermediate" - если оно таково, то нужно по прочитанному распространить состояние чек-бокса на 
            //узел
            if (readedNode.CheckState == NodeCheckState.Intermediate)
            {
                // The URLs are equal and the state is Intermediate, so the states of the read
                // subtree are spread onto the new node.
                CheckableNode targetCheckableNode = node as CheckableNode;
                if (targetCheckableNode != null)
                    RestoreIntermediateChecks(checkableNode, targetCheckableNode);
            }
        }
        #endregion checks propagation

        #endregion methods

        /// <summary>
        /// Aborts a pending restart helper and raises the abort flag, but does not join the
        /// navigation thread; a running walk returns null at its next check.
        /// </summary>
        public void Close()
        {
            if (this.changeURLThread != null && this.changeURLThread.IsAlive)
            {
                changeURLThread.Abort();
                changeURLThread.Join();
            }

            lock (syncNavigation)
                abortNavigation = true;
        }

        /// <summary>
        /// The per-segment reports pass a null message; only the initial report from NavigateP2C
        /// carries text.
        /// </summary>
        private void OnReportProgress(int percent, string message)
        {
            if (this.reportProgress != null)
                this.reportProgress(this, percent, message);
        }

        public event ReportProgressDelegate ReportProgress
        {
            // Synchronized accessors lock on the instance, so subscribing from several threads
            // does not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.reportProgress += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.reportProgress -= value;
            }
        }

        public delegate void ReportProgressDelegate(URLNavigator navigator, int percent, String message);

        /// <summary>
        /// Called only from the navigation thread's finally block, so handlers run on that thread.
        /// </summary>
        private void OnNavigationComplete(INode node)
        {
            if (this.navigationComplete != null)
                this.navigationComplete(this, node);
        }

        public event NavigationCompleteDelegate NavigationComplete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.navigationComplete += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.navigationComplete -= value;
            }
        }
        public delegate void NavigationCompleteDelegate(URLNavigator navigator, INode node);

        public bool CaseSensitive
        {
            get { return caseSensitive; }
            set { this.caseSensitive = value; }
        }

        public INode LastFoundNode { get { return this.lastFoundNode; } }

        public bool NavigationAborted { get
        {
            lock (syncNavigation)
                return abortNavigation;
        } }

        public string NavigationURL { get
        {
            lock (syncNavigation)
                return navigationURL;
        } }

        public bool FoundRootNode { get
        {
            lock (syncNavigation)
                return foundRootNode;
        } }

        /// <summary>
        /// Replaced by each run and read without the lock, so it is only stable after
        /// NavigationComplete.
        /// </summary>
        public Dictionary<string,string> Parameters { get { return parameters; } }

        /// <summary>
        /// Reports false as soon as the abort flag is set, even while the old thread is still
        /// winding down.
        /// </summary>
        public bool NavigationIsRunning { get
        {
            lock (syncNavigation)
                if (abortNavigation)
                    return false;
                else
                    return navigationThread != null && navigationThread.IsAlive;
        } }

        public IURLConvertorParameter URLConvertorParameter
        {
            get { return urlConvertorParameter; }
            set { urlConvertorParameter = value; }
        }

        #region convertors

        public bool EnableURLConversion
        {
            get { return enableURLConversion; }
            set { enableURLConversion = value; }
        }

        /// <summary>
        /// Looks up the node's exact runtime type, so a subclass of a registered type is not
        /// converted. The convertor may rewrite navigationURL and the node, and the query of the
        /// rewritten URL is then merged into Parameters, overwriting existing keys.
        /// </summary>
        private void CheckURLConversion(ref INode node)
        {
            IURLConvertor convertor = null;
            if (convertorsMap.TryGetValue(node.GetType(), out convertor))
            {
                convertor.Convert(ref navigationURL, ref node, urlConvertorParameter);

                int qsPos = navigationURL.LastIndexOf('?');
                if (qsPos != -1)
                    ParseParameters(navigationURL.Substring(qsPos + 1));
            }
        }
        #endregion

        //параметры для открытия узла по URL
        public class OpenByURLParam
        {
            //открываем объект в рамках маунт-пойнта (аналог Case)
            public MountPointNode MountPointNode;
            //плагин, из которого загружаем данные по URL
            public StorageNode PluginNode;
            //путь к открываемому объекту
            public string UrlSegment;
            //URL, определяющий выбранный файл
            public string UrlBegin;
        }

    }
}
