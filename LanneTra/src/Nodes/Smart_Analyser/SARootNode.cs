/*
 * Builds the root of a registry analysis tree over a basis node, which is either a registry root
 * or an NTFS or FAT volume root. The constructor fills fixed lists of registry key paths for each
 * category and sets the display name. Registry roots are found lazily; for a volume this means
 * opening three hive files under windows\system32\config and taking the "registry file" child of
 * each. Categories are then built lazily from those roots, one SACategoryNode per key list, and
 * SARootNodeReader adds them as children. Opened hive file nodes are kept and disposed together
 * with this node.
 */
using System;
using System.Collections.Generic;
using LanneTra.Nodes.Storage;
using LanneTra.Nodes.Storage.NTFS;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using dorlafen.Interfaces;
using UtilsLib.Generic;
using UtilsLib.PropertyUtils;
using LanneTra.Nodes.Storage.Registry;
using LanneTra.Nodes.Storage.FAT;
using LanneTra.Model;

namespace LanneTra.Nodes.Smart_Analyser
{
	[NodeType("RegistrySA")]
	public class SARootNode : CheckableNode, IDeterminatedNode
	{
		private string iconName;
		private string name;
		private string urlName;
		private INodeCollection registryRootNodes;
		private INode basisNode;


        /// <summary>
        /// Key paths grouped by category; GetCategories passes each list to its own SACategoryNode.
        /// </summary>
        List<string> autoRunKeys = new List<string>();
        List<string> osInfoKeys = new List<string>();
        List<string> explorerKeys = new List<string>();
        List<string> driversKeys = new List<string>();
        List<string> servicesKeys = new List<string>();
        List<string> krownDllsKeys = new List<string>();
        List<string> usersInfoKeys = new List<string>();
        List<string> programsKeys = new List<string>();
        List<string> usbStor = new List<string>();

		public SARootNode(INode parentNode, INode basis, int urlIndex)
			: base(parentNode)
		{

            autoRunKeys.Add(@"Microsoft\Windows\CurrentVersion\Run");
            autoRunKeys.Add(@"ControlSet001\Control\Terminal Server\Wds\rdpwd\StartupPrograms");
            autoRunKeys.Add(@"Microsoft\Windows NT\CurrentVersion\Winlogon\Userinit");

            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\ProductName");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\CurrentVersion");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\CurrentBuild");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\CSDBuildNumber");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\SystemRoot");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\PathName");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\RegisteredOwner");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\RegisteredOrganization");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\ProductId");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\EditionId");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\CurrentType");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\SoftwareType");
            osInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\InstallationType");

            programsKeys.Add(@"Microsoft\Windows\CurrentVersion\Uninstall");

            explorerKeys.Add(@"Microsoft\Internet Explorer\Desktop\Components");
            explorerKeys.Add(@"Microsoft\Active Setup\Installed Components");
            explorerKeys.Add(@"Microsoft\Windows\CurrentVersion\Explorer\SharedTaskScheduler");
            explorerKeys.Add(@"Microsoft\Windows\CurrentVersion\ShellServiceObjectDelayLoad");
            explorerKeys.Add(@"Microsoft\Windows\CurrentVersion\Explorer\ShellExecuteHooks");
            explorerKeys.Add(@"Classes\*\ShellEx\ContextMenuHandlers");
            explorerKeys.Add(@"Classes\Directory\ShellEx\ContextMenuHandlers");
            explorerKeys.Add(@"Classes\Directory\Shellex\DragDropHandlers");
            explorerKeys.Add(@"Microsoft\Windows\CurrentVersion\Shell Extensions\Approved");

            servicesKeys.Add(@"ControlSet001\Services");

            krownDllsKeys.Add(@"ControlSet001\Control\Session Manager\KnownDLLs");

            usbStor.Add(@"ControlSet001\Enum\USBSTOR");

            usersInfoKeys.Add(@"Microsoft\Windows\CurrentVersion\Syncmgr\AutoSync");
            usersInfoKeys.Add(@"Microsoft\Windows NT\CurrentVersion\ProfileList");
            usersInfoKeys.Add(@"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\OpenSaveMRU");
            usersInfoKeys.Add(@"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs");
            usersInfoKeys.Add(@"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU");
            usersInfoKeys.Add(@"Software\Microsoft\Search Assistant\ACMru");
            usersInfoKeys.Add(@"Software\Microsoft\Internet Explorer\TypedURLs");

			// basisNode must be set before InitSystemName, which reaches it through
			// RegistryRootNodes and GetRegistryRootNodes.
			basisNode = basis;

			// For example, urlIndex 2 gives "SA_RootNode2".
			urlName = "SA_RootNode" + urlIndex.ToString();

			if (basisNode is RegistryRootNode)
			{
				iconName = "RegSmartAnalyser";				
				name = resourceManager.GetHeader("Nodes.AdvancedSaRegistry");
			}
			else
			{
				// For a volume root the name comes from the ProductName value in the hives that
				// were found; if none has it, name stays null.
				iconName = "WinIco";
				InitSystemName();

			}
            inited = true;

        }

		/// <summary>
		/// Wrapped in ObjectRef so that it can serve as a lock object even while its Value is still
		/// null.
		/// </summary>
		private ObjectRef<INodeCollection> categories = new ObjectRef<INodeCollection>(null);


		/// <summary>
		/// Built on first access under the categories lock, so concurrent callers share one
		/// collection.
		/// </summary>
		public INodeCollection Categories
		{
			get
			{
				lock (categories)
				{
					if (categories.Value == null)
					{
						categories.Value = GetCategories();
					}
					return categories.Value;
				}
			}
		}

        /// <summary>
        /// Holds the hive file nodes that GetSystemRegistryNodes opens with this node as parent.
        /// They are not children, so Dispose disposes them itself.
        /// </summary>
        INodeCollection fileNodesToDispose = new INodeCollection();

		public override void Dispose()
		{
            foreach (INode node in fileNodesToDispose)
            {
                node.Dispose();
            }
            // The Monitor lock is reentrant, so reading Categories inside it does not block.
            // Categories are disposed here only while nodes is empty, such as before
            // SARootNodeReader has moved them into nodes.
            lock (categories)
            {
                if (categories.Value != null && nodes.Count == 0)
                {
                    foreach (INode node in Categories)
                    {
                        node.Dispose();
                    }
                    categories.Value.Clear();
                }
            }
            fileNodesToDispose.Clear();
			base.Dispose();
		}


		protected override IReader CreateReader()
		{
			return new SARootNodeReader(this);
		}

		public override NodeCategory Category
		{
			get
			{
				return NodeCategory.Case;
			}
		}

		public override string IconName
		{
			get
			{
				return iconName;
			}
		}

		public override PropertyBag PropertyBag
		{
			get
			{
				// Returns a new empty bag on each access.
				return new PropertyBag();
			}
		}

		public override string Name
		{
			get
			{
				return name;
			}
		}

		public override string URLName
		{
			get
			{
				return urlName;
			}
		}

		private INodeCollection GetCategories()
		{
            INodeCollection resColl = new INodeCollection();

            AddCategory(resColl, "SA_Autorun", autoRunKeys);
            AddCategory(resColl, "SA_OsInfo", osInfoKeys);
            AddCategory(resColl, "SA_Explorer", explorerKeys);
            AddCategory(resColl, "SA_Programs", programsKeys);
            AddCategory(resColl, "SA_Services", servicesKeys);
            AddCategory(resColl, "SA_KnownDlls", krownDllsKeys);
            AddCategory(resColl, "SA_UsbStor", usbStor);
            AddCategory(resColl, "SA_UsersInfo", usersInfoKeys);

			return resColl;
		}

        /// <summary>
        /// A category whose node ends up with no children is dropped, so the result can hold fewer
        /// than eight entries.
        /// </summary>
        private void AddCategory(INodeCollection resultColl, string categoryName, List<string> keys)
        {
            SACategoryNode categoryNode = new SACategoryNode(this, basisNode, categoryName, keys);
            if (categoryNode.ChildNodes.Count > 0)
            {
                resultColl.Add(categoryNode);
            }
        }
        

		/// <summary>
		/// Находит имя системы.
		/// </summary>
		private void InitSystemName()
		{
			// Every root is checked and a later match overwrites an earlier one. The opened node
			// has no parent and is disposed by the using block.
			foreach (INode basis in RegistryRootNodes)
			{
				using (INode nameNode = OpenNodeByPath(basis, @"Microsoft\Windows NT\CurrentVersion\ProductName", null))
				{
					if (nameNode != null && nameNode is RegistryValueNode)
					{
						name = ((RegistryValueNode)nameNode).TextInfo;
					}
				}
			}
		}

		/// <summary>
		/// A registry root gives a one-item collection, NTFS or FAT roots give the hives found on
		/// the volume, and any other basis gives an empty collection.
		/// </summary>
		private INodeCollection GetRegistryRootNodes()
		{	
			if (basisNode is RegistryRootNode)
			{
				return new INodeCollection(basisNode);
			}

            if (basisNode is NTFSRootNode)
            {
                return GetSystemRegistryNodes(basisNode);
            }
            
            if (basisNode is FATRootNode)
			{
				return GetSystemRegistryNodes(basisNode);
			}

            
			return new INodeCollection();
		}

		private INodeCollection GetSystemRegistryNodes(INode systemRootNode)
		{
			List<string> relativePaths = new List<string>();
			relativePaths.Add(@"windows\system32\config\system");
			relativePaths.Add(@"windows\system32\config\software");
			relativePaths.Add(@"windows\system32\config\security");
            

			INodeCollection resultColl = new INodeCollection();
			
			foreach (string relativePath in relativePaths)
			{
				// A hive that cannot be opened is skipped. Each opened file node is kept for
				// disposal even when no registry root is found in it.
				INode node = OpenNodeByPath(systemRootNode, relativePath, this);
				if (node == null)
				{
					continue;
				}
                fileNodesToDispose.Add(node);

                INode rootNode = GetRegistryRootNode(node);

				if (rootNode != null)
				{
					resultColl.Add(rootNode);
				}
			}
			return resultColl;            
		}

		/// <summary>
		/// Reads the file node and returns the first child named "registry file", compared after
		/// lowercasing. It also reads a "$data" child and looks one level into it. Returns null
		/// when neither place holds a match.
		/// </summary>
		public static INode GetRegistryRootNode(INode registryFileNode)
		{
			registryFileNode.Read();

			foreach (INode child in registryFileNode.Nodes)
			{
				if (child.Name.ToLower() == "registry file")
				{
					return child;
				}
				if (child.Name.ToLower() == "$data")
				{
					child.Read();
                    foreach (INode datachild in child.Nodes)
                    {                       
                        if (datachild.Name.ToLower() == "registry file")
					    {
						    return datachild;
					    }
                    }
				}
			}
			return null;
		}

		public INodeCollection RegistryRootNodes
		{
			get
			{
				// Built lazily without a lock; on a volume root the first call opens the hive
				// files as a side effect.
				if (registryRootNodes == null)
				{
					registryRootNodes = GetRegistryRootNodes();
				}
				return registryRootNodes;
			}
		}

		/// <summary>
		/// Opens path relative to rootNode's storage through the connection's agent, then wraps the
		/// result in a node made by the main model's factory. Returns null for a non-storage root,
		/// for a path that does not open, or when any exception occurs; in that last case the
		/// opened storage is disposed.
		/// </summary>
		public static INode OpenNodeByPath(INode rootNode, string path, INode parent)
		{
			StorageNode storageRootNode = rootNode as StorageNode;
			if (storageRootNode == null)
			{
				return null;
			}
			StorageWrapper newStorage = null;
			try
			{
				newStorage = storageRootNode.Connection.AgentInfoProcessor.OpenStorageByPath(storageRootNode.Storage, path);
				if (newStorage != null)
				{
					StorageNode newNode = Model.Model.MainModel.StorageNodeFactory.CreateNode(newStorage.StorageType, parent, newStorage);
					StorageFileNode fileNode = newNode as StorageFileNode;
					if (fileNode != null)
					{
						// File nodes have InsertMode switched off before they are returned.
						fileNode.InsertMode = false;
					}
					if (newNode != null)
					{
						return newNode;
					}
				}
			}
			catch
            {
				if (newStorage != null)
				{
					newStorage.Dispose();
				}
			}
			return null;
		}


        /// <summary>
        /// Creates and reads the reader once under synchNodesReaded, then walks the children
        /// outside the lock through SARootNodeReader.
        /// </summary>
        public void DeterminatedRead(DeterminatedReadDelegate childsSender)
        {
            lock (synchNodesReaded)
            {
                if (reader == null)
                {
                    reader = CreateReader();
                    reader.Read();
                }
            }
            ((SARootNodeReader)reader).DeterminatedRead(childsSender);
        }

		internal class SARootNodeReader : BaseContainerNode.BaseContainerNodeReader
		{
			public SARootNodeReader(BaseContainerNode node)
				: base(node)
			{
			}

			/// <summary>
			/// Adds every category under the child-list lock, then reports the same collection
			/// through OnAddedChilds. Categories is cached, so both uses see the same nodes.
			/// </summary>
			protected override void ReadNodes()
			{
				lock (node.Nodes)
                {					
					SARootNode saNode = node as SARootNode;

					foreach (INode child in saNode.Categories)
					{
						node.Nodes.Add(child);
					}

					node.OnAddedChilds(saNode.Categories);

				}
			}

			/// <summary>
			/// Passes each child, cast to IDeterminatedNode, to the callback together with a shared
			/// flag. The walk stops as soon as the callback leaves the flag false.
			/// </summary>
			public void DeterminatedRead(DeterminatedReadDelegate childsSender)
			{
				ObjectRef<bool> needToContinue = new ObjectRef<bool>(true);

				foreach (INode child in node.Nodes)
                {
                    childsSender((IDeterminatedNode)child, needToContinue);
					if (!(bool)needToContinue) 
                    {
						return;
                    }
                                       
				}
			}
		}
	}
}
