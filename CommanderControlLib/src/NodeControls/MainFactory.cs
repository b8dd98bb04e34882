/*
 * Maps node classes to the GUI factories that build their tree items, list rows, context menus,
 * views, grid items and column generators. The static constructor first resolves the fallback
 * DefaultGuiFactory, then fills factoriesMap with exact-type registrations, taking each factory
 * from factoriesStorage by its type. GetGuiFactory answers lookups. An exact hit returns at once;
 * otherwise the node's base classes are searched and the answer is cached under the node's own
 * type. Every public Create/Get method resolves the factory this way and forwards the node to it.
 */
using System;
using System.Collections.Generic;
using CommanderControlLib.NodeControls.GridControls;
using CommanderControlLib.NodeControls.ListControls;
using CommanderControlLib.NodeControls.ContextMenus;
using CommanderControlLib.NodeControls.SelectProcessors;
using CommanderControlLib.NodeControls.StorageFactories;
using CommanderControlLib.NodeControls.TreeControls;
using CommanderControlLib.Views;
using LanneTra.NodesLogic;
using UtilsLib.Generic;

using CommanderControlLib.NodeControls.StorageFactories.Advanced_SA;
using CommanderControlLib.NodeControls.StorageFactories.Chat;
using CommanderControlLib.NodeControls.StorageFactories.Archive;
using CommanderControlLib.NodeControls.StorageFactories.NFS;
using CommanderControlLib.NodeControls.StorageFactories.NTFS;
using CommanderControlLib.NodeControls.StorageFactories.EXT;
using CommanderControlLib.NodeControls.StorageFactories.FAT;
using CommanderControlLib.NodeControls.StorageFactories.HFS;
using CommanderControlLib.NodeControls.StorageFactories.NEMX;
using CommanderControlLib.NodeControls.StorageFactories.NEMX.Calendar;
using CommanderControlLib.NodeControls.StorageFactories.NEMX.Task;
using CommanderControlLib.NodeControls.StorageFactories.NEMX.Contacts;
using CommanderControlLib.NodeControls.StorageFactories.OLEStorage;
using CommanderControlLib.NodeControls.StorageFactories.Registry;
using CommanderControlLib.NodeControls.StorageFactories.IECache;
using CommanderControlLib.NodeControls.StorageFactories.Smart_Analyser;
using LanneTra.Nodes.Storage.OLEStorage;

using MB=LanneTra.Nodes;
using S=LanneTra.Nodes.Storage;

namespace CommanderControlLib.NodeControls
{
	public class MainFactory
	{
		/// <summary>
		/// Fallback returned by GetGuiFactory when neither a node's class nor any of its base
		/// classes is registered; set in the static constructor and not null once that constructor
		/// completes.
		/// </summary>
		private static IGuiFactory defaultGuiFactory=null;
		/// <summary>
		/// Source of factory instances, indexed by factory type; a null result means the type is
		/// unknown to it, which both Register and the static constructor check.
		/// </summary>
		private static DynamicSingletonsFactory<IGuiFactory> factoriesStorage=new DynamicSingletonsFactory<IGuiFactory>();
		/// <summary>
		/// Node type to factory. Holds both explicit registrations and cached lookups for
		/// unregistered subclasses, so it grows by one entry for each distinct unregistered node
		/// class seen; GetGuiFactory guards it with a lock.
		/// </summary>
		private static Dictionary<Type,IGuiFactory> factoriesMap=new Dictionary<Type, IGuiFactory>();

		/// <summary>
		/// The runtime runs this once, before any other static member of MainFactory is used, so
		/// registration finishes before the first lookup and needs no lock.
		/// </summary>
		static MainFactory()
		{
			defaultGuiFactory=factoriesStorage[typeof(DefaultGuiFactory)];
			// Throwing from a static constructor makes the type unusable: every later access to
			// MainFactory raises TypeInitializationException, so a missing default factory stops
			// all GUI creation rather than letting lookups return null.
			if (defaultGuiFactory==null)
			{
				throw new Exception("Could not find DefaultGuiFactory");
			}
			HookNodesWithFactories();
		}

		/// <summary>
		/// Registrations key on the exact node class; subclasses not listed here inherit the entry
		/// of their nearest registered ancestor through GetGuiFactory. Several node classes share
		/// one factory, as the file-system root and folder nodes share FolderCounterGuiFactory.
		/// Because Register uses Dictionary.Add, each node type may appear only once, and calling
		/// this method a second time throws ArgumentException at the first Register.
		/// </summary>
		public static void HookNodesWithFactories()
		{
			#region Advanced SA
			Register(typeof(MB.Smart_Analyser.AdvancedSaRootNode), typeof (AdvancedSaRootFactory));
			Register(typeof(MB.Smart_Analyser.AdvancedSaCategoryNode), typeof (AdvancedSaCategoryGuiFactory));
			Register(typeof(MB.Smart_Analyser.AdvancedSaAvailableNode), typeof (AdvancedSaAvailableGuiFactory));
			Register(typeof(MB.Smart_Analyser.AdvancedSaNotAvailableNode), typeof (AdvancedSaNotAvailableGuiFactory));
			

			#endregion

			#region Hashes

			Register(typeof (MB.Hashes.HashesRootNode), typeof (HashesRootGuiFactory));
			Register(typeof (MB.Hashes.TablesRootNode), typeof (TablesRootGuiFactory));
			Register(typeof (MB.Hashes.WrongDatabase), typeof (WrongDatabaseGuiFactory));
			Register(typeof (MB.Hashes.TableNode), typeof (TableGuiFactory));

			Register(typeof(MB.Hashes.WetstoneRootNode), typeof (WetstoneRootGuiFactory));
			Register(typeof (MB.Hashes.WetstoneNode), typeof (WetstoneGuiFactory));

			#endregion

			#region Other

			Register(typeof (MB.CaseNode), typeof (CaseGuiFactory));

			#endregion

			#region Types

			Register(typeof (MB.Types.IndexResultNode), typeof (IndexResultGuiFactory));
			Register(typeof(MB.Types.WetstoneResultNode), typeof (WetstoneResultGuiFactory));
			Register(typeof(MB.Types.WetstoneViewNode), typeof (WetstoneViewItemGuiFactory));
			Register(typeof(MB.Types.IndexDBOnlyNode), typeof (IndexDBOnlyGuiFactory));
			Register(typeof (MB.Types.TypesGroupNode), typeof (TypesGroupGuiFactory));
			Register(typeof (MB.Types.TypesRootNode), typeof (TypesRootGuiFactory));
			// ReportResultsNode is drawn by the same factory as TypesGroupNode.
			Register(typeof (MB.Types.ReportResultsNode), typeof (TypesGroupGuiFactory));
			Register(typeof (MB.Types.WetstoneViewNodeCollection), typeof (WetstoneViewGuiFactory));
			

			#endregion

			#region Bookmarks

			Register(typeof (MB.BookmarkFolderNode), typeof (BookmarkFolderGuiFactory));
			Register(typeof (MB.BookmarkNode), typeof (BookmarkGuiFactory));

			#endregion

			#region Storage

			Register(typeof (S.MountPointNode), typeof (MountPointGuiFactory));

			Register(typeof (LanneTra.NodesLogic.StorageNode), typeof (StorageFactories.StorageGuiFactory));
			Register(typeof (MB.Storage.StorageFileNode), typeof (StorageFactories.StorageFileGuiFactory));
			// Pseudo-stream and non-GUI storage nodes, like the NEMX body, recipient and header
			// nodes below, all resolve to StorageNoGuiFactory.
			Register(typeof (MB.Storage.PseudoStreamNode), typeof (StorageFactories.StorageNoGuiFactory));
			Register(typeof (MB.Storage.NonGuiStorageNode), typeof (StorageFactories.StorageNoGuiFactory));

			Register(typeof (S.Converted.ConvertedTextFileNode), typeof (ConvertedTextGuiFactory));

			//Network File System
			Register(typeof (S.NFS.NFSFileNode), typeof (NFSFileGuiFactory));
			Register(typeof (S.NFS.NFSFolderNode), typeof (NFSFolderGuiFactory));
			Register(typeof (S.NFS.NFSDriveNode), typeof (NFSFolderGuiFactory));

			Register(typeof(S.NTFS.NTFSRootNode), typeof(FolderCounterGuiFactory));
			Register(typeof(S.NTFS.NTFSFolderNode), typeof(FolderCounterGuiFactory));
			Register(typeof(S.NTFS.NTFSFileNode), typeof(NTFSFileGuiFactory));
			Register(typeof(S.NTFS.NTFSAttributeNode), typeof(NTFSAttributeGuiFactory));
			Register(typeof(S.NTFS.NTFSFreeSpaceContentNode), typeof(NTFSFreeSpaceContentGuiFactory));

			Register(typeof(S.FAT.FATRootNode), typeof(FolderCounterGuiFactory));
			Register(typeof(S.FAT.FATFolderNode), typeof(FolderCounterGuiFactory));
			Register(typeof(S.FAT.FATFileNode), typeof(FatFileGuiFactory));
			// Free-space nodes of FAT, HFS and EXT reuse the NTFS free-space factory.
			Register(typeof(S.FAT.FATFreeSpaceContentNode), typeof(NTFSFreeSpaceContentGuiFactory));

			Register(typeof(S.HFS.HFSRootNode), typeof(FolderCounterGuiFactory));
			Register(typeof(S.HFS.HFSPlusFolderNode), typeof(FolderCounterGuiFactory));
			Register(typeof(S.HFS.HFSPlusFileNode), typeof(HfsPlusFileGuiFactory));
			Register(typeof(S.HFS.HFSFreeSpaceContentNode), typeof(NTFSFreeSpaceContentGuiFactory));

			Register(typeof(S.EXT.EXTRootNode), typeof(FolderCounterGuiFactory));
			Register(typeof(S.EXT.EXTFolderNode), typeof(FolderCounterGuiFactory));
			Register(typeof(S.EXT.EXTFileNode), typeof(EXTFileGuiFactory));
			Register(typeof(S.EXT.EXTFreeSpaceContentNode), typeof(NTFSFreeSpaceContentGuiFactory));

			Register(typeof(OLEPropertyNode), typeof(OLEPropertyGuiFactory));
			Register(typeof(OLEPropertySetNode), typeof(OLEPropertySetGuiFactory));

			Register(typeof(S.NEMX.Calendar.NEMX_AppointmentNode), typeof(NEMX_AppointmentGuiFactory));
			Register(typeof(S.NEMX.Calendar.NEMX_CalendarNode), typeof(NEMX_CalendarGuiFactory));
			Register(typeof(S.NEMX.Calendar.NEMX_TaskFolderNode), typeof(NEMX_TaskFolderGuiFactory));
			Register(typeof(S.NEMX.Task.NEMX_TaskNode), typeof(NEMX_TaskGuiFactory));

			Register(typeof(S.NEMX.NEMX_DatabaseNode), typeof(NEMX_DatabaseGuiFactory));
			Register(typeof(S.NEMX.NEMX_MailboxNode), typeof(NEMX_FolderGuiFactory));
			Register(typeof(S.NEMX.NEMX_FolderNode), typeof(NEMX_FolderGuiFactory));
			Register(typeof(S.NEMX.NEMX_MessageNode), typeof(NEMX_MessageGuiFactory));
			Register(typeof(S.NEMX.NEMX_AttachmentNode), typeof(NEMX_AttachmentGuiFactory));
			Register(typeof(S.NEMX.NEMX_AttachmentsNode), typeof(NEMX_AttachmentsGuiFactory));
			Register(typeof(S.NEMX.NEMX_BodyNode), typeof(StorageNoGuiFactory));
			Register(typeof(S.NEMX.NEMX_BodiesNode), typeof(StorageNoGuiFactory));
			Register(typeof(S.NEMX.NEMX_RecipientNode), typeof(StorageNoGuiFactory));
			Register(typeof(S.NEMX.NEMX_RecipientsNode), typeof(StorageNoGuiFactory));
			Register(typeof(S.NEMX.NEMX_HeaderNode), typeof(StorageNoGuiFactory));
			Register(typeof(S.NEMX.Contacts.NEMX_ContactBookNode), typeof(NEMX_ContactBookGuiFactory));
			Register(typeof(S.NEMX.Contacts.NEMX_ContactRecordNode), typeof(NEMX_ContactRecordGuiFactory));
			Register(typeof(S.NEMX.Contacts.NEMX_ContactGroupNode), typeof(NEMX_ContactRecordGuiFactory));

			// Every chat message node here uses Chat_MessageGuiFactory. Containers of messages use
			// Chat_MessagesContainerGuiFactory, and other collections use
			// Chat_PropertiesContainerGuiFactory.
			Register(typeof(S.Chat.Yahoo.Yahoo_MessageNode), typeof(Chat_MessageGuiFactory));
			Register(typeof(S.Chat.Yahoo.Yahoo_DayBaseNode), typeof(Chat_MessagesContainerGuiFactory));
			Register(typeof(S.Chat.Skype.Skype_MessageNode), typeof(Chat_MessageGuiFactory));
			Register(typeof(S.Chat.Skype.Skype_ContactNode), typeof(Chat_MessagesContainerGuiFactory));
			Register(typeof(S.Chat.Skype.Skype_HistoryBaseNode), typeof(Chat_PropertiesContainerGuiFactory));
			Register(typeof(S.Chat.Skype.Skype_HistoryRecordNode), typeof(Chat_PropertiesGuiFactory));
			Register(typeof(S.Chat.Skype.Skype_TransferBaseNode), typeof(Chat_PropertiesContainerGuiFactory));
			Register(typeof(S.Chat.Skype.Skype_ContactBaseNode), typeof(Chat_PropertiesContainerGuiFactory));
			Register(typeof(S.Chat.Skype.Skype_TransferNode), typeof(Chat_PropertiesGuiFactory));
			Register(typeof(S.Chat.ICQ.ICQ_MessageNode), typeof(Chat_MessageGuiFactory));
			Register(typeof(S.Chat.ICQ.ICQ_ContactNode), typeof(Chat_MessagesContainerGuiFactory));
			Register(typeof(S.Chat.ICQ.ICQ_ProfileNode), typeof(Chat_PropertiesContainerGuiFactory));
			Register(typeof(S.Chat.ICQold.ICQold_MessageNode), typeof(Chat_MessageGuiFactory));
			Register(typeof(S.Chat.ICQold.ICQold_ContactNode), typeof(Chat_MessagesContainerGuiFactory));
			Register(typeof(S.Chat.ICQold.ICQold_GroupNode), typeof(Chat_PropertiesContainerGuiFactory));
			Register(typeof(S.Chat.Hello.Hello_MessageNode), typeof(Chat_MessageGuiFactory));
			Register(typeof(S.Chat.Hello.Hello_MessagesNode), typeof(Chat_MessagesContainerGuiFactory));
			Register(typeof(S.Chat.Hello.Hello_JournalNode), typeof(Chat_PropertiesContainerGuiFactory));
			Register(typeof(S.Chat.Hello.Hello_JournalRecordNode), typeof(Chat_PropertiesGuiFactory));
			Register(typeof(S.Chat.MSN.MSN_MessageNode), typeof(Chat_MessageGuiFactory));
			Register(typeof(S.Chat.MSN.MSN_ContactNode), typeof(Chat_MessagesContainerGuiFactory));
			Register(typeof(S.Chat.Trillian.Trillian_ProfileNode), typeof(CommanderControlLib.NodeControls.StorageFactories.Chat.Trillian_ProfileNodeGuiFactory));
			Register(typeof(S.Chat.Trillian.Trillian_MessageNode), typeof(Chat_MessageGuiFactory));
			Register(typeof(S.Chat.Trillian.Trillian_ContactNode), typeof(Trillian_ContactNodeGuiFactory));

			Register(typeof(S.Archive.ArchiveRootNode), typeof(Archive_RootGuiFactory));
			Register(typeof(S.Archive.ArchiveFolderNode), typeof(Archive_FolderGuiFactory));
			Register(typeof(S.Archive.ArchiveFileNode), typeof(StorageFileGuiFactory));

			Register(typeof(S.IECache.IECacheRootNode), typeof(CommanderControlLib.NodeControls.StorageFactories.IECache.IECacheRootGuiFactory));
			Register(typeof(S.IECache.IECacheRecordNode), typeof(CommanderControlLib.NodeControls.StorageFactories.IECache.IECacheRecordGuiFactory));

			Register(typeof(S.Registry.RegistryRootNode), typeof(CommanderControlLib.NodeControls.StorageFactories.Registry.RegistryRootTreeGUIFactory));
			Register(typeof(S.Registry.RegistryKeyNode), typeof(RegistryRootGuiFactory));
			Register(typeof(S.Registry.RegistrySecurityNode), typeof(RegistrySecurityGuiFactory));
			Register(typeof(S.Registry.RegistryValueNode), typeof(RegistryValueGuiFactory));

			Register(typeof(MB.Smart_Analyser.SARootNode),typeof(CommanderControlLib.NodeControls.StorageFactories.Smart_Analyser.SAGUIFactory));
			Register(typeof(MB.Smart_Analyser.SACategoryNode), typeof(RegistryRootGuiFactory));
			Register(typeof(MB.Smart_Analyser.SAUserNode), typeof(SAGUIFactory));

			#endregion
		}

		/// <summary>
		/// An unknown factory type is reported through the explorer's exception handler and the
		/// node type is left unregistered. Its nodes then fall back to a registered base class or
		/// to the default factory.
		/// </summary>
		private static void Register(Type nodeType,Type factoryType)
		{
			IGuiFactory factory=factoriesStorage[factoryType];
			if(factory==null)
			{
				Common.ExplorerManager.OnProcessException(new Exception(string.Format("Unknown gui factory type  : \"{0}\"",factoryType.Name)));
				return;
			}
			factoriesMap.Add(nodeType,factory);
		}

		/// <summary>
		/// Resolves a node's factory by its runtime class. Example: for an unregistered subclass of
		/// NEMX_MessageNode, the exact probe misses, and the first loop step moves to
		/// NEMX_MessageNode and finds NEMX_MessageGuiFactory. That factory is stored under the
		/// subclass, so the next call hits directly. node must not be null, since GetType is called
		/// on it.
		/// </summary>
		public static IGuiFactory GetGuiFactory(INode node)
		{
			IGuiFactory result=null;
			Type convertedType=node.GetType();
			Type localType=convertedType;
			
			// The lock keeps the miss-then-Add sequence atomic; without it, two threads resolving
			// the same new class could both reach Add, and the second would throw
			// ArgumentException.
			lock(factoriesMap)
			{
				if(!factoriesMap.TryGetValue(localType,out result))
				{
					// The loop condition stops at null and before probing a class named Object.
					// TryGetValue sets result to null on each miss, so result stays null when no
					// ancestor is registered.
					do
					{
						localType=localType.BaseType;
					}
						while(localType!=null && localType.Name!="Object" && !factoriesMap.TryGetValue(localType,out result));

					// No registered ancestor: use the default factory, and cache that too so later
					// lookups of this class skip the walk.
					if(result==null)
					{
						result=defaultGuiFactory;
					}
					// Keyed by the node's own class, not by the ancestor where the match was
					// found, which is already present.
					factoriesMap.Add(convertedType,result);
				}
			}
			return result;
		}

		/// <summary>
		/// This and the methods below each resolve the factory through GetGuiFactory, with its
		/// caching, and forward to it; what they return, including null, is up to the chosen
		/// factory.
		/// </summary>
		public static BaseTreeNode CreateTreeNode(INode node)
		{
			return GetGuiFactory(node).CreateTreeNode(node);
		}

		public static BaseListNode CreateListNode(INode node)
		{
			return GetGuiFactory(node).CreateListNode(node);
		}

		public static IContextMenu CreateContextMenu(INode node)
		{
			return GetGuiFactory(node).CreateContextMenu(node);
		}

		public static BaseView CreateView(INode node)
		{
			return GetGuiFactory(node).CreateView(node);
		}

		public static ISelectProcessor GetSelectProcessor(INode node)
		{
			// The select processor and columns generator are requested without the node, so they
			// depend only on which factory the node resolves to.
			return GetGuiFactory(node).GetSelectProcessor();
		}

		public static IColumnsGenerator GetColumnsGenerator(INode node)
		{
			return GetGuiFactory(node).GetColumnsGenerator();
		}

		public static BaseGridItem CreateGridItem(INode node, IGridColumnsGenerator columnsGenerator)
		{
			// columnsGenerator is passed unchanged to the factory's CreateGridItem.
			return GetGuiFactory(node).CreateGridItem(node,columnsGenerator);
		}

		public static IGridColumnsGenerator CreateGridColumnsGenerator(INode node)
		{
			return GetGuiFactory(node).CreateGridColumnsGenerator(node);
		}
	}
}
