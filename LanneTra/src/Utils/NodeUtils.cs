using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using LanneTra.Model;
using LanneTra.Nodes.Storage;
using UtilsLib.Generic;

namespace LanneTra.Utils
{
    public static class NodeUtils
    {
        /// <summary>
        /// The url argument is ignored; the result is the model's local connection.
        /// </summary>
        public static Connection GetConnectionByURL(string url)
        {
            Connection connection = Model.Model.MainModel.ConnectionManager.LocalConnection;

            return connection;
        }
        #region Open Node By URL
        /// <summary>
        /// Открытие ноды в соответвии с заданным URL (путем)
        /// </summary>        
        public static INode OpenNodeByURL(string url, List<IDisposable> objectsToDispose)
        {
            return OpenNodeByURL(url, objectsToDispose, false);
        }
        public static INode OpenNodeByURL(string url, List<IDisposable> objectsToDispose, bool withMountPointNode)
        {
            INode node = null;
            bool guiNode = false;

            // A null url throws NullReferenceException here, before the scheme check.
            if (!url.StartsWith("emx://"))
            {
                throw new Exception("URL not valid.");
            }

            // Everything from the last '?' on is dropped, so query text never counts as a path
            // segment.
            int qIndex = url.LastIndexOf('?');
            string sw = url;
            if (qIndex != -1) { sw = url.Substring(0, qIndex); }

            string path = sw.Substring("emx://".Length);
            string[] pathNames = path.Split('/');
            if (pathNames.Length < 3)
            {
                guiNode = true;
            }

            if (guiNode)
            {
                node = OpenGUINodeByURL(pathNames);
            }
            else
            {
                // The full url, query included, is passed on, and namePath is null so the storage
                // overload rebuilds it.
                node = OpenNodeByURL(url, null, objectsToDispose, withMountPointNode);
            }

            return node;
        }
        /// <summary>
        /// Открытие ноды в соответвии с заданным URL (путем)
        /// </summary>        
        public static StorageNode OpenNodeByURL(string url, string namePath, List<IDisposable> objectsToDispose)
        {
            return OpenNodeByURL(url, namePath, objectsToDispose, false);
        }
        public static StorageNode OpenNodeByURL(string url, string namePath, List<IDisposable> objectsToDispose, bool withMountPointNode)
        {
            List<IDisposable> openedObjects = null;
            StorageWrapper newStorage = null;
            StorageNode newStorageNode = null;

            try
            {
                ObjectRef<NodesLogic.URLNavigator.OpenByURLParam> param = new ObjectRef<NodesLogic.URLNavigator.OpenByURLParam>(null);
                // OpenStorageByURL fills param and openedObjects; param.Value.UrlBegin is needed
                // below to rebuild the name path.
                newStorage = NodesLogic.URLNavigator.OpenStorageByURL(url, out openedObjects, param);
                newStorageNode = Model.Model.MainModel.StorageNodeFactory.CreateNode(newStorage.StorageType, null, newStorage);

                Connection conn = null;

                conn = Model.Model.MainModel.ConnectionManager.LocalConnection;

                if (namePath == null)
                {
                    // This has to run before the finally block disposes openedObjects, because the
                    // name path is rebuilt from them.
                    namePath = Model.Model.MainModel.StorageNodeFactory.RestoreNamePath(openedObjects, param.Value.UrlBegin);
                }

                if (withMountPointNode)
                {
                    // If the resolved node is not a MountPointNode, or none is found, null is
                    // passed to InjectionInit.
                    MountPointNode mountPoint = GetMountPointNodeByUrl(url) as MountPointNode;

                    newStorageNode.InjectionInit(conn, url, namePath, mountPoint);
                }
                else
                {
                    newStorageNode.InjectionInit(conn, url, namePath);
                }

                // The node is added only on success; from here the caller's list is responsible
                // for disposing it.
                objectsToDispose.Add(newStorageNode);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so callers only see a null return.
                Model.Model.MainModel.OnProcessException(ex);
                if (newStorage != null)
                {
                    // Only the storage is released here. The node built on it is not disposed and is not returned.
                    newStorage.Dispose();
                }
                newStorageNode = null;
            }
            finally
            {
                // Runs on both success and failure, so the intermediate objects opened while
                // resolving the URL never outlive this call.
                if (openedObjects != null)
                {
                    foreach (IDisposable disposable in openedObjects)
                    {
                        disposable.Dispose();
                    }
                    openedObjects = null;
                }
            }


            return newStorageNode;
        }
        /// <summary>
        /// Получение ноды по ее заданному URL (путем)
        /// на основе редактирования заданного пути и открытия ноды, найденной по новому пути
        /// </summary>
        public static INode GetMountPointNodeByUrl(string url)
        {
            if (!url.StartsWith("emx://"))
            {
                throw new Exception("URL not valid.");
            }

            int qIndex = url.LastIndexOf('?');
            string sw = url;
            if (qIndex != -1) { sw = url.Substring(0, qIndex); }

            string path = sw.Substring("emx://".Length);

            // "emx://session/masterrecords/folder/masterpage/body"
            // -->
            // "emx://session/masterrecords"
            List<string> pathNames = new List<string>(path.Split('/'));
            // A path that already has fewer than three segments is left unchanged, so a
            // one-segment URL resolves to the case node itself.
            while (pathNames.Count >= 3)
            {
                pathNames.RemoveAt(pathNames.Count - 1);
            }

            return OpenGUINodeByURL(pathNames.ToArray());
        }
        /// <summary>
        /// Получение GUI ноды по ее заданному URL (путем)
        /// </summary>
        public static INode OpenGUINodeByURL(string[] path)
        {
            // Gives null when no case is active or path is null.
            if (Model.Model.MainModel.ActiveCase != null && path != null)
            {
                Case activeCase = Model.Model.MainModel.ActiveCase;

                if (path.Length == 1)
                {
                    if (activeCase.CaseNode.URLName == path[0])
                    {
                        return activeCase.CaseNode;
                    }
                }
                else if (path.Length == 2)
                {
                    if (activeCase.CaseNode.URLName == path[0])
                    {
                        // Locking the Nodes collection keeps other code that locks the same object
                        // from changing it while it is enumerated.
                        lock (activeCase.CaseNode.Nodes)
                        {
                            foreach (INode node in activeCase.CaseNode.Nodes)
                            {
                                if (node.URLName == path[1])
                                {
                                    return node;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached for three or more segments, and for an empty array passed in
                    // directly; string.Split never returns an empty array.
                    throw new Exception("Wrong path.");
                }
            }

            return null;
        }
        #endregion Open Node By URL        
        #region MountPoint Storage Child
        /// <summary>
        /// Returns the first child of the mount point that is a StorageNode, or null if there is
        /// none or mountPoint is null.
        /// </summary>
        public static StorageNode GetStorageChild(MountPointNode mountPoint)
        {
            if (mountPoint == null)
            {
                return null;
            }

            StorageNode storageChild = null;
            foreach (INode node in mountPoint.Nodes)
            {
                storageChild = node as StorageNode;
                if (storageChild != null)
                {
                    return storageChild;
                }
            }

            return null;
        }
        #endregion MountPoint Storage Child
    }
}
