/*
 * Root storage node shared by three cache views: history, cookies and cache. Each nested generator
 * keeps its own static list of resource keys and passes it to the constructor. The constructor
 * turns those keys into localized column headers for that instance, so the same class shows
 * different grid columns depending on which generator made it. The node cannot be indexed, turns
 * off native memory minimization, and creates its IEDetectManager on first use.
 */
using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using UtilsLib.Generic;
using dorlafen.Interfaces;
using UtilsLib.Utills;
using System.Collections;

namespace LanneTra.Nodes.Storage.IECache
{
	/// <summary>
	/// Root node "IE Cache"
	/// </summary>
	[NodeType("IECache")]
	public class IECacheRootNode : StorageNode, IGridNode, IDetectManagerProvider
	{
		private IEDetectManager detectManager;

		public IECacheRootNode(INode parent, StorageWrapper storage, List<string> _propertiesColumnsNames)
			: base(parent, storage)
		{
			// The propertiesColumnsNames field initializer runs before the base constructor and
			// before this body, so the list already exists here. Each instance gets its own header
			// list, while the key list stays shared through the generator.
			foreach (string s in _propertiesColumnsNames)
				propertiesColumnsNames.Add(resourceManager.GetHeader(s));
		}

		#region IDetectManagerProvider Members
		public IDetectManager DetectManager
		{
			get
			{
				// Created on the first access and reused after that.
				if (detectManager == null) 
					detectManager = new IEDetectManager(this);
				return detectManager;
			}
		} 
		#endregion

		#region StorageNode members

		/// <summary>
		/// This icon will be shwon for root node "IE Cache"
		/// </summary>
		public override string IconName
		{
			get { return "internet_explorer"; }
		}

		/// <summary>
		/// Cant be indexed without new StorageRoot
        /// </summary>
		override public bool CanBeIndexed
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Need to get whole windows available memory
		/// </summary>
		protected override bool MinimizeNativeMemory
		{
			get { return false; }
		}

		public ISortingValueCreator SortingValueCreator
		{
			get { return null; }
		}

		private List<string> propertiesColumnsNames = new List<string>();

		public IEnumerable<string> PropertiesColumnsNames
		{
			get { return propertiesColumnsNames; }
		}
		#endregion

		// Node generators of various types

		#region IE History node generator
		public class IEHistoryNodeGenerator : IStorageNodeGenerator
		{
			private static List<string> propertiesColumnsNames;

			/// <summary>
			/// Fills the key list once for the generator type; the keys are added in column order,
			/// seven in total and including Title.
			/// </summary>
			static IEHistoryNodeGenerator()
			{
				propertiesColumnsNames = new List<string>();
				propertiesColumnsNames.Add("Properties.IECacheRecord.Type");
				propertiesColumnsNames.Add("Properties.IECacheRecord.URL");
				propertiesColumnsNames.Add("Properties.IECacheRecord.User");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Title");
				propertiesColumnsNames.Add("Properties.IECacheRecord.HitCount");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Modified");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Access");
			}

			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new IECacheRootNode(parent, storage, propertiesColumnsNames);
			}
	 
			#endregion
		}
		#endregion
		
		#region IE Cookies node generator
		public class IECookiesNodeGenerator : IStorageNodeGenerator
		{
			private static List<string> propertiesColumnsNames;

			/// <summary>
			/// Seven keys as well, with Filename where the history list has Title.
			/// </summary>
			static IECookiesNodeGenerator()
			{
				propertiesColumnsNames = new List<string>();
				propertiesColumnsNames.Add("Properties.IECacheRecord.Type");
				propertiesColumnsNames.Add("Properties.IECacheRecord.URL");
				propertiesColumnsNames.Add("Properties.IECacheRecord.User");
				propertiesColumnsNames.Add("Properties.IECacheRecord.HitCount");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Filename");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Modified");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Access");
			}

			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new IECacheRootNode(parent, storage, propertiesColumnsNames);
			}
	 
			#endregion
		}
		#endregion

		#region IE Cache node generator
		public class IECacheNodeGenerator : IStorageNodeGenerator
		{
			private static List<string> propertiesColumnsNames;

			/// <summary>
			/// Nine keys, adding Header, Dir and Size and dropping User.
			/// </summary>
			static IECacheNodeGenerator()
			{
				propertiesColumnsNames = new List<string>();
				propertiesColumnsNames.Add("Properties.IECacheRecord.Type");
				propertiesColumnsNames.Add("Properties.IECacheRecord.URL");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Header");
				propertiesColumnsNames.Add("Properties.IECacheRecord.HitCount");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Filename");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Dir");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Size");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Modified");
				propertiesColumnsNames.Add("Properties.IECacheRecord.Access");
			}

			#region IStorageNodeGenerator

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new IECacheRootNode(parent, storage, propertiesColumnsNames);
			}

			#endregion
		}
		#endregion
	}
}
