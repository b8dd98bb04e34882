using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LanneTra.NativeWrappers;
using UtilsLib.Generic;

namespace LanneTra.NodesLogic
{
    /// <summary>
    /// Creates the tree node for a storage from its storage type. Every node class keeps its
    /// generator as a nested IStorageNodeGenerator; the storage type it serves is the class name
    /// without "Node", with '_' read as '/' and a leading acronym set apart by '/' (NEMX_FolderNode
    /// serves "NEMX/Folder", NTFSRootNode "NTFS/Root"). A storage type with no generator of its
    /// own takes the generator of its nearest parent type ("NEMX/Folder/Inbox" takes
    /// "NEMX/Folder"), and a plain StorageNode when there is none.
    /// </summary>
    public class StorageNodeFactory
    {
        private Dictionary<string, IStorageNodeGenerator> generators = new Dictionary<string, IStorageNodeGenerator>();
        private IStorageNodeGenerator defaultGenerator = new StorageNode.DefaultStorageNodeGenerator();

        /// <summary>
        /// Collects the generators of this assembly; for a storage type served twice the first
        /// one found is kept.
        /// </summary>
        public void Init()
        {
            lock (generators)
            {
                foreach (Type type in GetType().Assembly.GetTypes())
                {
                    if (type.IsAbstract || type.DeclaringType == null || type.GetConstructor(Type.EmptyTypes) == null
                        || !typeof(IStorageNodeGenerator).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    string nodeName = type.DeclaringType.Name;
                    if (nodeName.EndsWith("Node"))
                    {
                        nodeName = nodeName.Substring(0, nodeName.Length - "Node".Length);
                    }
                    string storageType = nodeName.Contains("_")
                        ? nodeName.Replace('_', '/')
                        : Regex.Replace(nodeName, "^([A-Z]{2,})([A-Z][a-z])", "$1/$2");
                    if (!generators.ContainsKey(storageType))
                    {
                        generators.Add(storageType, (IStorageNodeGenerator)Activator.CreateInstance(type));
                    }
                }
            }
        }

        public StorageNode CreateNode(string storageType, INode parent, StorageWrapper storage)
        {
            IStorageNodeGenerator generator = null;
            lock (generators)
            {
                string type = storageType ?? "";
                while (!generators.TryGetValue(type, out generator) && type.LastIndexOf('/') > 0)
                {
                    type = type.Substring(0, type.LastIndexOf('/'));
                }
            }
            if (generator == null)
            {
                generator = defaultGenerator;
            }
            StorageNode node = generator.CreateNode(parent, storage);
            if (node == null)
            {
                throw new StorageNodeFactoryException("No node created for storage type " + storageType);
            }
            return node;
        }

        /// <summary>
        /// Gives the name path of the storage opened below the node at urlBegin through
        /// openedObjects: that node's name path followed by the names of the opened storages.
        /// </summary>
        public string RestoreNamePath(List<IDisposable> openedObjects, string urlBegin)
        {
            INode baseNode = URLNavigator.FoundLastReadedNode(ProjectsDefinition.p2c_prefics + urlBegin, new ObjectRef<string>(null));
            string namePath = baseNode != null ? baseNode.NamePath : urlBegin;
            if (openedObjects != null)
            {
                foreach (IDisposable item in openedObjects)
                {
                    StorageWrapper storage = item as StorageWrapper;
                    if (storage != null)
                    {
                        namePath += "/" + storage.StorageName;
                    }
                }
            }
            return namePath;
        }
    }
}
