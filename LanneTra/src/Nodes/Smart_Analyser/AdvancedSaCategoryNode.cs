using System;
using System.Collections.Generic;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using static LanneTra.NodesLogic.BaseContainerNode;
using UtilsLib;
using UtilsLib.Generic;
using UtilsLib.PropertyUtils;
using LanneTra.Nodes.Smart_Analyser.AdvancedSaFactories;
using dorlafen.Interfaces;

namespace LanneTra.Nodes.Smart_Analyser
{
	/// <summary>
	/// Represents the node Advanced Smart Analyser category.
	/// </summary>
	[NodeType("AdvancedSA")]
    public class AdvancedSaCategoryNode : CheckableNode, IExistenceDataCounter, IGridNode, IDetectManagerProvider, IDeterminatedNode
	{
		private string name;
		private List<DetectorsDataFound> detectedDataEntries;
        /// <summary>
        /// The detect manager shares this node's Nodes collection, so it works on the same child
        /// nodes the reader adds.
        /// </summary>
        private AdvancedSaDetectManager detectManager;

        private List<string> propertiesColumnsNames = new List<string>();

		#region Ctor

		/// <summary>
		/// Constructor for the class.
		/// </summary>
		/// <param name="parentNode">A parent node for the instantiated node</param>
		/// <param name="name">Name of the category</param>
		/// <param name="detectedDataEntries">List of detectors providing founded information about users activity</param>
		public AdvancedSaCategoryNode(INode parentNode, string name, List<DetectorsDataFound> detectedDataEntries) : base(parentNode)
		{
			this.name = name;
			this.detectedDataEntries = detectedDataEntries;
            // This assumes the grandparent is a StorageNode. If it is not, the manager receives
            // null.
            detectManager = new AdvancedSaDetectManager((Parent.Parent as StorageNode), Nodes);

            // The column headers are added in this order and must match the order of the values
            // the detected nodes supply for the grid.
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.AdvancedSa.Path"));
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.AdvancedSa.UserName"));
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.AdvancedSa.Status"));
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.AdvancedSa.Size"));
            propertiesColumnsNames.Add(resourceManager.GetHeader("Properties.AdvancedSa.LastAccessTime"));
		}

		#endregion

		# region Properties

		private List<DetectorsDataFound> DetectedDataEntries
		{
			get
			{
				return detectedDataEntries;
			}
		}

        /// <summary>
        /// Only entries of main path type become nodes or are counted. Every other path type is
        /// ignored in both places.
        /// </summary>
        internal static bool SkipDataEntry(DetectedData dataEntry)
        {
            if (dataEntry.PathType != PathType.MainData)
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// A category the node belongs to.
		/// </summary>
		public override NodeCategory Category
		{
			get
			{
				return NodeCategory.Case;
			}
		}

		/// <summary>
		/// The name of the image for the node.
		/// </summary>
		public override string IconName
		{
			get
			{
				// The category name doubles as the icon name, so each name passed by the root node
				// needs a matching image.
				return name;
			}
		}

		/// <summary>
		/// The name of the node.
		/// </summary>
		public override string Name
		{
			get
			{
				// The display name is the resource key "Nodes." plus the category name, for
				// example "Nodes.AdvancedSaEmails".
				return resourceManager.GetHeader("Nodes." + name);
			}
		}

		#endregion

		#region BaseContainerNode implementation

		/// <summary>
		/// Creates the read module enabling the node to load its children maintaining asynchronicity.
		/// </summary>
		/// <returns><see cref="IReader"/> object for reading the data the node is represented of</returns>
		protected override IReader CreateReader()
		{
			return new AdvancedSaCategoryNodeReader(this);
		}

		/// <summary>
		/// A property collection of the node.
		/// </summary>
		public override PropertyBag PropertyBag
		{
			get
			{
				PropertyBag propertyBag = new PropertyBag();
				return propertyBag;
			}
		}

		#endregion

		#region ISortingValueCreator members

        /// <summary>
        /// Gets number of exist data in category
        /// </summary>
        /// <param name="existStatus">Exist status of the history data entry</param>
        /// <returns>Number of main data entries with the given exist status</returns>
        public int ExistenceDataCount(ExistStatus existStatus)
        {
            int count = 0;

            // This counts the same entries the reader turns into nodes, that is main data only,
            // filtered further by exist status.
            foreach (DetectorsDataFound dataEntry in detectedDataEntries)
            {
                foreach (DetectedData dataFound in dataEntry.DetectedDataList)
                {
                    if (dataFound.ExistStatus == existStatus && !SkipDataEntry(dataFound))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

		#endregion

        public ISortingValueCreator SortingValueCreator
        {
            // No sorting value creator is supplied for this node.
            get { return null; }
        }

        #region IGridNode Members

        /// <summary>
        /// Gets columns names that are displayed in column bar of parent's list view
        /// </summary>
        public IEnumerable<string> PropertiesColumnsNames
        {
            get { return this.propertiesColumnsNames; }
        }

        #endregion

        #region IDetectManagerProvider Members

        /// <summary>
        /// Gets detect manager
        /// </summary>
        public IDetectManager DetectManager
        {
            get { return detectManager; }
        }

        #endregion

        # region IDeterminatedNode implementation

        /// <summary>
        /// Scans the node and its descendants and reports the first non-determinated child that has been found, 
        /// otherwise it reports about the determinated node.
        /// If the method has not locked on any child it reports about itself.
        /// </summary>
        /// <param name="childsSender">Delegate which the method calls back for each child (pass through all the tree)</param>
        /// <example>
        /// <code>
        /// IteratorLockDelegate itHandler = new IteratorLockDelegate(IteratorLock); 
        /// node.IteratorLockCalc(itHandler);
        /// </code>
        /// </example>
        public void DeterminatedRead(DeterminatedReadDelegate childsSender)
		{
            lock (synchNodesReaded)
            {
                // The reader is created and read once. Later calls only walk the children already
                // loaded.
                if (reader == null)
                {
                    reader = CreateReader();
                    reader.Read();
                }
            }

            ((AdvancedSaCategoryNodeReader)reader).DeterminatedRead(childsSender);
        }

		#endregion

		#region Inner Classes

		/// <summary>
		/// A node reader class which is responsible for reading detected data nodes.
		/// </summary>
		internal class AdvancedSaCategoryNodeReader : BaseContainerNodeReader
		{
			# region Ctor

			/// <summary>
        /// Constructor for the class.
			/// </summary>
        /// <param name="node">A parent node for the detected data nodes</param>
        public AdvancedSaCategoryNodeReader(BaseContainerNode node)
				: base(node)
			{
			}

			# endregion

			#region Interface members

			/// <summary>
			/// A virtual method which is supposed to load the node and its children.
			/// </summary>
			/// <exception cref="Exception">An exception which could occur during read operations</exception>
			protected override void ReadNodes()
			{
                lock (node.Nodes)
                {
                    AdvancedSaCategoryNode categoryNode = node as AdvancedSaCategoryNode;
                    INodeCollection nodes = new INodeCollection();

                    // The URL index grows only for entries that are not skipped, so indexes run 0,
                    // 1, 2 across all detectors of the category, with no gaps.
                    int urlIndex = 0;

                    foreach (DetectorsDataFound dataFound in categoryNode.DetectedDataEntries)
                    {
                        foreach (DetectedData dataEntry in dataFound.DetectedDataList)
                        {
                            try
                            {
                                // The check is inside the try so that a fault on one entry is
                                // reported and the remaining entries are still processed.
                                if (AdvancedSaCategoryNode.SkipDataEntry(dataEntry))
                                {
                                    continue;
                                }
                                // The post-increment advances the index even when the factory
                                // returns null or throws after the call began.
                                AdvancedSaBaseDetectedNode asdn = MainAdvancedSaDetectedNodeFactory.CreateAdvancedSaDetectedNode(node, dataFound, dataEntry, urlIndex++);
                                if (asdn != null)
                                {
                                    nodes.Add(asdn);
                                }
                            }
                            catch (Exception ex)
                            {
                                Model.Model.MainModel.OnProcessException(ex);
                            }
                        }
                    }

                    // The new nodes are added in one batch. With no nodes, neither OnAddedChilds
                    // nor OnReadFinished is raised.
                    if (nodes.Count > 0)
                    {
                        this.node.Nodes.AddRange(nodes);
                        node.OnAddedChilds(nodes);
                        node.OnReadFinished();
                    }
                }
			}

			/// <summary>
			/// A method which reads nodes.
			/// </summary>
			/// <param name="childsSender">Delegate which the method calls back for each child (pass through all the tree)</param>
            public void DeterminatedRead(DeterminatedReadDelegate childsSender)
			{
				// for the case when the node might have locked on one of its not-determinated children
				ObjectRef<Boolean> isDeterminatedLock_ = new ObjectRef<bool>(true);

				// check if any child has been locked on
				foreach( INode childNode_ in node.Nodes ) 
				{
					childsSender((IDeterminatedNode)childNode_, isDeterminatedLock_);
					if( !isDeterminatedLock_ ) 
						return;
				}
			}

			# endregion
		}

		#endregion
	}
}
