namespace LanneTra.Nodes.Smart_Analyser
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
    using System.ComponentModel;

    using UtilsLib.Generic;
	using UtilsLib.PropertyUtils;

	using P2CTypes;
	
	using LanneTra.NativeWrappers;
	
	using dorlafen.Interfaces;
	using LanneTra.Nodes.Storage;
	
	using LanneTra.NodesLogic;
	using SessionsWrapper;

	using LanneTra.Model;

    [NodeType("AdvancedSA")]
	public class AdvancedSaAvailableNode : AdvancedSaBaseDetectedNode, IDecoratedNode, IDetectingNode, 
        IGridNode, IFileStreamNode, IDeterminatedNode
	{
        /// <summary>
        /// Wrapped storage node viewed through each optional interface; a view stays null when the
        /// node does not implement it, and the matching members then return null, 0 or nothing.
        /// </summary>
        protected INode decoratedNode;
        protected BaseContainerNode decoratedBaseContainerNode;
        protected StorageNode storageNode;
        protected IDetectingNode decoratedDetectingNode;
        protected IGridNode decoratedGridNode;
        protected IFileStreamNode decoratedFileStreamNode;

		public AdvancedSaAvailableNode(INode parentNode, StorageNode storageNode, DetectorsDataFound commonDataEntry, DetectedData dataEntry, int urlIndex) 
			: base(parentNode, commonDataEntry, dataEntry, urlIndex)
		{
			this.decoratedNode = storageNode;
            decoratedBaseContainerNode = storageNode;
			this.storageNode = storageNode;
            if (storageNode is IDetectingNode)
            {
                decoratedDetectingNode = storageNode as IDetectingNode;
            }
            if (storageNode is IGridNode)
            {
                decoratedGridNode = storageNode as IGridNode;
            }
            if (storageNode is IFileStreamNode)
            {
                decoratedFileStreamNode = storageNode as IFileStreamNode;
            }

            // Path and properties are built only after the decorated fields are set, since both
            // read the wrapped node.
            BuildFullP2cPath();

			AddAdditionalPropertyNames();

            FillProperties();
		}

        public override string RealUrl
        {
            // Three levels up is assumed to exist, so this throws if the node is not nested that
            // deep.
            get { return Parent.Parent.Parent.URL + '/' + this.dataEntry.Url; }
        }

		protected override void FillProperties()
		{			
			// The bag is locked so a refill and a concurrent fill cannot interleave their
			// additions.
			lock(propertyBag)
			{
				base.FillProperties();			

				if(decoratedNode.PropertyBag != null)
				{					
					Dictionary<string, string> additionalPropertyNames = GetAdditionalPropertyNames(decoratedNode);
					
					if(additionalPropertyNames != null)
					{					
						foreach(PropertySpec additionalSpec in decoratedNode.PropertyBag.Properties)
						{
							// Only wrapped properties with a registered alias are copied, under
							// the alias name, in the file-system category as strings.
							if(additionalPropertyNames.ContainsKey(additionalSpec.Name))
							{
								propertyBag.Properties.Add(new PropertySpec(
									/* Name */ additionalPropertyNames[additionalSpec.Name], 
									/* Type */ typeof(string),
									/* Category */ resourceManager.GetHeader("Properties.AdvancedSa.FSCategory"),
									/* Description */ null,
									/* DefaultValue */ additionalSpec.DefaultValue));
							}
						}
					}
				}
			}
		}
		
		public void RefillProperies()
		{
			lock(propertyBag)
			{
				// The bag is cleared before refilling, otherwise every property would be added
				// twice.
				propertyBag.Properties.Clear();
				saTypes = (List<string>)StrTypes;
				FillProperties();
			}
		}
		
		protected void AddAdditionalPropertyNames()
		{
			// Size is not copied for virtual folder mounters; access time is copied for every
			// wrapped node.
			if(!(storageNode is IVirtualFolderMounter))
			{
				AddAdditionalProperty("NTFS", "file_size", "Size");
				AddAdditionalProperty("FAT", "size", "Size");
			}
			
			AddAdditionalProperty("NTFS", "last_access_time", "LastAccessTime");
			AddAdditionalProperty("FAT", "last_access_time", "LastAccessTime");
		}
		
		public INode Node
		{
			get 
			{
                return decoratedNode;
			}
		}

		public StorageNode StorageNode
		{
			get
			{
				return storageNode;
			}
		}

		public event DetectedDelegate Detected
		{
			add
			{
                // Throws if the wrapped node is not an IDetectingNode, because no null check
                // guards this.
                decoratedDetectingNode.Detected += value;
			}
			remove
			{
                decoratedDetectingNode.Detected -= value;
			}
		}

		public bool IsP2cStorage
		{
			get
			{
                // Mounted folders count as storage for every type except MyDocuments.
                if (storageNode is IVirtualFolderMounter && DataType != DataType.MyDocuments)
                {
                    return true;
                }
                return decoratedDetectingNode != null && decoratedDetectingNode.IsP2cStorage;
			}
		}

		public bool IsDetected
		{
			get 
			{
                return decoratedDetectingNode != null && decoratedDetectingNode.IsDetected; 
			}
		}

		public IEnumerable<string> StrTypes
		{
			get 
			{
                if (decoratedDetectingNode != null)
				{
                    // Mounted folders report the types kept on this node instead of the wrapped
                    // node's own types.
                    if (storageNode is IVirtualFolderMounter)
                    {
                        return saTypes;
                    }
                    else
                    {
                        return decoratedDetectingNode.StrTypes;
                    }
				}
				return null;
			}
		}

		public IEnumerable<int> Types
		{
			get
			{
                if (decoratedDetectingNode != null)
				{ 
                    return decoratedDetectingNode.Types;
				}
				return null;
			}
		}

		public System.Drawing.Image Thumbnail
		{
			get  
			{
                if (decoratedDetectingNode != null)
				{ 
                    return decoratedDetectingNode.Thumbnail;
				}
				return null;
			}
		}

		public long Size
		{
			get 
			{
                if (decoratedDetectingNode != null)
				{ 
                    return decoratedDetectingNode.Size;
				}
				return 0;
			}
		}
		
		public void SetDetectData(IDetectManager detectManager, IEnumerable<int> types, System.Drawing.Image thumbnail, long size)
		{
            if (decoratedDetectingNode != null)
			{
                decoratedDetectingNode.SetDetectData(detectManager, types, thumbnail, size);
			}
		}

		public ISortingValueCreator SortingValueCreator 
		{			
			get 
			{
                if (decoratedGridNode != null)
				{			
                    return decoratedGridNode.SortingValueCreator;
				}
				return null;
			}
		}
		
		public IEnumerable<string> PropertiesColumnsNames 
		{ 
			get 
			{
                if (decoratedGridNode != null)
				{			
					// Grid columns are passed through only for MyDocuments and RecentlyFiles;
					// other types show none.
					if(detectorType == DataType.MyDocuments || detectorType == DataType.RecentlyFiles)
					{
                        return decoratedGridNode.PropertiesColumnsNames;
					}
				}
				return null;
			} 
		}

		public override string URL
		{
			get
			{			
				// The index is appended so several detections of the same storage node get
				// distinct URLs, e.g. index 2 on "a/b" gives "a/b2".
				return decoratedNode.URL + urlIndex.ToString();
			}
		}
		
		public override string Path
		{
			get
			{
				return decoratedNode.Path + urlIndex.ToString();
			}
		}
		
		public override string Name
		{
			get
			{
				return decoratedNode.Name;
			}
		}
		
		public override string URLName
		{
			get
			{
				return decoratedNode.URLName + urlIndex.ToString();
			}
		}
		
		public override string NamePath
		{
			get
			{
				return decoratedNode.NamePath;
			}
		}

		public override bool IsContainer
		{
			get
			{
				return decoratedBaseContainerNode.IsContainer;
			}
		}
		
		public override string IconName
		{
			get
			{
                if (decoratedDetectingNode != null)
				{
					if(DataType == DataType.RecentlyFiles)
					{
						return decoratedNode.IconName;
					}
				}
				return base.IconName;
			}
		}

        protected override IReader CreateReader()
		{
			return new AdvancedSaAvailableNodeReader(this);
		}
		
		internal class AdvancedSaAvailableNodeReader : BaseContainerNode.BaseContainerNodeReader 
		{
			public AdvancedSaAvailableNodeReader(BaseContainerNode node) : base(node){}
	
			protected override void ReadNodes()
			{
                AdvancedSaAvailableNode advancedSaAvailableNode = node as AdvancedSaAvailableNode;

                // Children are read and published under the collection lock so a concurrent reader
                // never sees a half-added set.
                lock (node.Nodes)
                {
                    INodeCollection nodes = null;
                    try
                    {
                        nodes = LanneTra.Nodes.Smart_Analyser.DeeperReading.MainDeeperReader.ReadDeeperNodes(advancedSaAvailableNode.DataType, node,
                                                                    advancedSaAvailableNode.StorageNode);
                    }
                    catch (Exception ex)
                    {
                        // A failing deeper read is only traced, which leaves the node with no
                        // children.
                        Trace.WriteLine(ex, "Smart Analyzer");
                    }

                    // Parent refresh, notification, completion and selection of the first child
                    // happen only when children were found.
                    if (nodes != null && nodes.Count > 0)
                    {
                        node.Nodes.AddRange(nodes);						
                        ((BaseContainerNode)node.Parent).OnUpdate(true, true);
                        node.OnAddedChilds(nodes);
                        node.OnReadFinished();
                        node.OnSelect(nodes[0]);
                    }
                }
            }
			
			public override void UpdateIndexedData()
			{
				try
				{			
					if(node.Nodes.Count > 0)
					{
						IDecoratedNode decoratedNode = node as IDecoratedNode;
						StorageNode storageNode = decoratedNode.StorageNode;
						
						// This runs before the null check, so a null storage node throws here.
						storageNode.ResetIndexCheckPoint();

						if (storageNode != null)
						{
							StorageNode.StorageNodeReader storageNodeReader = storageNode.Reader as StorageNode.StorageNodeReader;
							if (storageNodeReader != null)
							{
								storageNodeReader.RecursiveUpdateIndexedData();
							}
						}
						
						node.OnUpdate(true);
					}
				}
				catch(CaseClosedException){}
			}

            public void DeterminatedRead(DeterminatedReadDelegate childsSender)
            {
                ObjectRef<bool> continueRead = new ObjectRef<bool>(true);

                foreach (INode searchNode in node.Nodes)
                {
                    // The callback can set the flag to false to stop after any child.
                    childsSender(searchNode as IDeterminatedNode, continueRead);

                    if ((bool)continueRead == false)
                    {
                        break;
                    }
                }
            }
		}

		public override bool HasSkipFlag
		{
            get { return decoratedNode.HasSkipFlag; }
		}

		public override void Dispose()
		{
			// This node owns the wrapped storage node and disposes it unless it is already
			// disposed.
			if(storageNode != null && storageNode.IsDisposed == false)
			{
				storageNode.Dispose();
			}
			
			base.Dispose();
		}
		
		public RandomStreamWrapper GetFileRandomStream()
		{
            if (decoratedFileStreamNode != null)
			{
                return decoratedFileStreamNode.GetFileRandomStream();
			}
			else
			{
				return null;
			}
		}
		
		public IStream GetFileStream()
		{
            if (decoratedFileStreamNode != null)
			{ 
                return decoratedFileStreamNode.GetFileStream();
			}
			else
			{
				return null;
			}
		}

		public StreamAdapterRef GefFileStreamAdapterRef()
		{
            if (decoratedFileStreamNode != null)
			{ 
                return decoratedFileStreamNode.GefFileStreamAdapterRef();
			}
			else
			{
				return null;
			}
		}
		
		public IStream GetFileStream(string streamName)
		{
            if (decoratedFileStreamNode != null)
			{ 
                // The named stream is requested from the wrapped node.
                return decoratedFileStreamNode.GetFileStream(streamName);
			}
			else
			{
				return null;
			}
		}

		public StreamAdapterRef GefFileStreamAdapterRef(string streamName)
		{
            if (decoratedFileStreamNode != null)
			{ 
                return decoratedFileStreamNode.GefFileStreamAdapterRef(streamName);
			}
			else
			{
				return null;
			}
		}

        public void DeterminatedRead(DeterminatedReadDelegate childsSender)
        {
            lock (synchNodesReaded)
            {
                // The reader is created and read only once, under the lock, so concurrent callers
                // share one read.
                if (reader == null)
                {
                    reader = CreateReader();
                    reader.Read();
                }
            }

            AdvancedSaAvailableNodeReader decoratedReader = (AdvancedSaAvailableNodeReader)reader;
            decoratedReader.DeterminatedRead(childsSender);
        }
	}
}
