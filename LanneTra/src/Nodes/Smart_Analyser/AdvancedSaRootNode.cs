using System;
using System.Collections.Generic;
using dorlafen.Interfaces;
using LanneTra.NativeWrappers;
using LanneTra.PluginContexts;
using UtilsLib;
using UtilsLib.Generic;
using LanneTra.NodesLogic;
using static LanneTra.NodesLogic.BaseContainerNode;
using UtilsLib.PropertyUtils;
using LanneTra.Model;
namespace LanneTra.Nodes.Smart_Analyser
{
	/// <summary>
	/// Represents the node Advanced Smart Analyser.
	/// </summary>
	[NodeType("AdvancedSA")]
    public class AdvancedSaRootNode : CheckableNode, IAdvancedSaManagerProvider, IDeterminatedNode, IContextNode
	{
		# region Fields

		/// <summary>
		/// The collection is wrapped in an ObjectRef so that the lock object stays the same while
		/// Value is built, cleared and rebuilt.
		/// </summary>
		private ObjectRef<INodeCollection> advancedSaCategories = new ObjectRef<INodeCollection>(null);
		private IAdvancedSaManager advancedSaManager;
		private StorageNode fsRootNode;

		#endregion

		# region Ctor

		/// <summary>
		/// Constructor for the progam.
		/// </summary>
		/// <param name="parentNode">A node that is connected to the instaniated node</param>
		/// <param name="fsRootNode">The root storage the node is mounted to</param>
		/// <param name="advancedSaType">Type of the Advanced Smart Analysis</param>
        public AdvancedSaRootNode(INode parentNode, StorageNode fsRootNode, AdvancedSaType advancedSaType)
			: base(parentNode)
		{
			this.fsRootNode = fsRootNode;
			// The manager is created once per node and bound to the mount point's source and
			// source type, so every category of this node reads from the same analysis.
			advancedSaManager = fsRootNode.Connection.AgentInfoProcessor.CreateAdvancedSaManager(
				fsRootNode.Connection.UserContext, fsRootNode.MountPointNode.Source, 
				fsRootNode.MountPointNode.MountSourceType, advancedSaType);
		}

		#endregion

		#region Properties

		/// inheritdoc
		public IAdvancedSaManager AdvancedSaManager
		{
			get
			{
				return advancedSaManager;
			}
		}

		#endregion

		#region Public

		/// <summary>
		/// Gets the list of categories.
		/// </summary>
		public INodeCollection Categories
		{
			get
			{
				// The categories are built lazily under the lock, so concurrent first readers see
				// one collection instead of racing to fill two.
				lock (advancedSaCategories)
				{
					// A null value means either never built or reset by Clear; either way the
					// categories are rebuilt from the manager's current found data.
					if (advancedSaCategories.Value == null)
					{
						advancedSaCategories.Value = new INodeCollection();
						// Categories are added in this fixed order and appear in the tree in this
						// order. A category with no found data is left out entirely, so the count
						// can be anywhere from zero to six.
						AddCategory(DetectorCategory.EmailsCategory, "AdvancedSaEmails");
						AddCategory(DetectorCategory.ChatsCategory, "AdvancedSaChats");
						AddCategory(DetectorCategory.BrowsersCategory, "AdvancedSaBrowsers");
						AddCategory(DetectorCategory.MyDocumentsCategory, "AdvancedSaMyDocs");
						AddCategory(DetectorCategory.RecentlyFilesCategory, "AdvancedSaRecentlyFiles");
						AddRegistryCategory();
					}
					return advancedSaCategories.Value;
				}
			}
		}

		#endregion

		#region Query

		/// <summary>
		/// Adds detectors of a certain detector category to Nodes list.
		/// </summary>
		/// <param name="detectorCategory"><see cref="DetectorCategory"/> value, category of user activity</param>
		/// <param name="categoryName">Name of the category</param>
		private void AddCategory(DetectorCategory detectorCategory, string categoryName)
		{
			// A null or empty result adds no node, so an empty category never shows up as a child.
			List<DetectorsDataFound> detectors = advancedSaManager.GetCategorizedFoundData(detectorCategory);
			if (detectors != null && detectors.Count > 0)
			{
				advancedSaCategories.Value.Add(new AdvancedSaCategoryNode(this, categoryName, detectors));
			}
		}

		/// <summary>
		/// Adds volume storages of a certain type for Registry to Nodes list.
		/// </summary>
		private void AddRegistryCategory()
		{
			INodeCollection nodes = new INodeCollection();
			// The registry category depends on root system storages, not on detector data, so it
			// is added only when the manager returns at least one storage.
			List<StorageWrapper> storages = advancedSaManager.PullRootSystemStorages();
			if (storages != null && storages.Count > 0)
			{
				advancedSaCategories.Value.Add(new AdvancedSaRegCategoryNode(this, storages));
			}
		}

		# endregion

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
			// The reader is created and started at most once per node under synchNodesReaded.
			// Later calls reuse it and only walk the children it has already loaded.
			lock(synchNodesReaded)
			{
				if( reader == null )
				{
					reader = CreateReader();
					reader.Read();
				}
			}

			 ((AdvancedSaRootNodeReader)reader).DeterminatedRead(childsSender);
		}

		#endregion

		#region ContainerNode implementation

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
				return "AdvancedSmartAnalyzer";
			}
		}

		/// <summary>
		/// An identifier of the Help-file associated with the node.
		/// </summary>
		public override string URLName
		{
			get
			{
				return "Data_Triage";
			}
		}

		/// <summary>
		/// The name of the node.
		/// </summary>
		public override string Name
		{
			get
			{
				return resourceManager.GetHeader("Nodes.AdvancedSaRootNode");
			}
		}

		/// <summary>
		/// A property collection of the node.
		/// </summary>
		public override PropertyBag PropertyBag
		{
			get
			{
				return new PropertyBag();
			}
		}

		/// <summary>
		/// Creates the read module enabling the node to load its children maintaining asynchronicity.
		/// </summary>
		/// <returns><see cref="IReader"/> object for reading the data the node is represented of</returns>
		protected override IReader CreateReader()
		{
			return new AdvancedSaRootNodeReader(this);
		}

		/// <summary>
		/// Indicates the ability of stopping reading the node.
		/// </summary>
		public override bool CanStopRead
		{
            // Stopping is offered only while a reader exists and it reports an analysis in
            // progress. Restoring saved results cannot be stopped.
            get { return reader != null && ((AdvancedSaRootNodeReader)reader).CanStopRead; }
		}

		#endregion

		#region BaseContainerNode implementation

		/// <summary>
		/// Clears the node.
		/// </summary>
		public override void Clear()
		{
			// The manager's state and the cached categories are reset together under the manager
			// lock, which RestoreAnalysisResults also takes, so a restore cannot interleave with
			// the reset.
			lock( advancedSaManager )
			{
				advancedSaManager.Analyzed = false;
				advancedSaManager.SaFoundDataList = null;
				advancedSaCategories.Value= null;
			}

			// The saved results are removed as well. Otherwise the next read would find context
			// data and restore the old results instead of running a fresh analysis.
			if( HasContextData )
			{
				fsRootNode.MountPointNode.EvidenceContextData.RemoveContextData(URL);
			}
			
			base.Clear();
			// Listeners are notified only after the base class has cleared its children.
			OnUpdate();
		}

		/// <summary>
		/// Gets the connection object.
		/// </summary>
		public Connection Connection
		{
			get { return fsRootNode.Connection; }
		}

		#endregion

		#region IContextNode members

		/// <summary>
		/// Indicates wether the node has context data.
		/// </summary>
		public bool HasContextData
		{
			// A missing mount point or evidence context counts as having no saved data, which
			// makes the reader run a new analysis.
			get { return fsRootNode.MountPointNode != null && fsRootNode.MountPointNode.EvidenceContextData != null && fsRootNode.MountPointNode.EvidenceContextData.HasContextData(URL); }
		}

		/// <summary>
		/// Return context data.
		/// </summary>
		public ContextData ContextData
		{
			get 
			{
				if( fsRootNode.MountPointNode != null && fsRootNode.MountPointNode.EvidenceContextData != null )
				{
					// A stored object of another type yields null here, the same as having no
					// data.
					return fsRootNode.MountPointNode.EvidenceContextData.JustGetContextData(URL) as ContextData;
				}
				else
					return null;
			}
		}

		#endregion

		/// <summary>
		/// Cleans the object up.
		/// </summary>
		public override void Dispose()
		{
			if (advancedSaManager != null)
			{
				advancedSaManager.Dispose();
			}
			base.Dispose();
		}

		/// <summary>
		/// Saves Advanced Smart Analysis results.
		/// </summary>
		public void SaveAnalysisResults()
		{
			if( fsRootNode.MountPointNode != null && fsRootNode.MountPointNode.EvidenceContextData != null )
			{
				// GetContextData, unlike JustGetContextData, is used so that the entry exists to
				// receive the parameter. ReplaceParameter keeps a single SmartAnalyzerParams per
				// URL.
				fsRootNode.MountPointNode.EvidenceContextData.GetContextData(URL).ReplaceParameter(new SmartAnalyzerParams(advancedSaManager.SaFoundDataList));
			}
		}

		/// <summary>
		/// Restores Advanced Smart Analysis results.
		/// </summary>
		public void RestoreAnalysisResults()
		{
			ContextData contextData = ContextData;
			if(contextData != null)
			{
				// The saved data is looked up by its parameter type. If it is absent, the manager
				// keeps its current state and Analyzed is left unchanged.
				SmartAnalyzerParams param = contextData[typeof(SmartAnalyzerParams)] as SmartAnalyzerParams;
				if( param != null )
				{
					lock( advancedSaManager )
					{
						// The list is set before Analyzed is raised, so any code that checks
						// Analyzed under this lock finds the data already in place.
						advancedSaManager.SaFoundDataList = param.SaFoundDataList;
						advancedSaManager.Analyzed = true;
					}
				}
			}
		}

		#region Inner Classes

		/// <summary>
		/// A node reader class which is responsible for storing and restoring Advanced Smart Analysis results, sorting categories.
		/// </summary>
		internal class AdvancedSaRootNodeReader : BaseContainerNodeReader
		{
			#region Fields

			/// <summary>
			/// Static, so the header is read once for all readers when the type is first used,
			/// which requires the main model to exist by then.
			/// </summary>
			private static string analyzingProcessStr = Model.Model.MainModel.ResourceManager.GetHeader("Nodes.AnalyzingProcess");            
            private EnumObserver enumObserver = new EnumObserver();
            /// <summary>
            /// These flags are wrapped in ObjectRef so they can serve as lock targets and still be
            /// reassigned through Value.
            /// </summary>
            private ObjectRef<bool> analyzing = new ObjectRef<bool>(false);
            private ObjectRef<bool> aborted = new ObjectRef<bool>(false);

			#endregion

			# region Ctor

			/// <summary>
			/// Constructor for the class.
			/// </summary>
            /// <param name="node">A root node of the Advanced Smart Analysis</param>
            public AdvancedSaRootNodeReader(BaseContainerNode node)
				: base(node)
			{                    
                // Progress from the running analysis passes through this handler, which is also
                // how a stop request reaches the manager, through the continue flag.
                enumObserver.Progress += new EnumObserver.ProgressDelegate(enumObserver_Progress);
			}

			# endregion

			#region Interface members

			/// <summary>
			/// A virtual method which is supposed to load the node and its children.
			/// </summary>
			/// <exception cref="Exception">An exception which could occur during read operations</exception>
			protected override void ReadNodes()
			{
                AdvancedSaRootNode asarn = node as AdvancedSaRootNode;
                IContextNode cn = node as IContextNode;

                // With no saved results, a full analysis runs and its results are stored. With
                // saved results, they are loaded, which skips the analysis.
                if (!cn.HasContextData)
                {
                    // CanStopRead reports true only between this line and the end of RunAnalysis.
                    analyzing.Value = true;

                    List<DataType> dataTypes = new List<DataType>();
                    // The analysis is started with a single data type in the list.
                    dataTypes.Add(DataType.PocoMail);

                    asarn.AdvancedSaManager.RunAnalysis(enumObserver, dataTypes);

                    analyzing.Value = false;
                    // The results are saved after the analysis and before the categories are
                    // built, so that a later Clear or reload can restore them.
                    asarn.SaveAnalysisResults();
                }
                else
                {
                    asarn.RestoreAnalysisResults();
                }

                // Categories are read only after the manager holds results from either branch,
                // because building them queries the manager's found data.
                lock (node.Nodes)
                {
                    foreach (INode categoryNode in asarn.Categories)
                    {
                        this.node.Nodes.Add(categoryNode);
                    }
                    // Children are announced once as a batch after they have all been added, while
                    // the collection is still locked.
                    node.OnAddedChilds(asarn.Categories);
                }
			}

			# endregion

			# region IDisposable implementation

			/// <summary>
			/// Frees unmanaged and managed resources.
			/// </summary>
			public override void Dispose()
			{
                if (enumObserver != null)
                {
                    // This detaches the handler so that the observer no longer keeps the reader
                    // reachable or calls into it after disposal.
                    enumObserver.Progress -= new EnumObserver.ProgressDelegate(enumObserver_Progress);
                }
                base.Dispose();                
            }

			# endregion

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
				// for the case when the node might have locked on one of its not-determinated children
				ObjectRef<Boolean> isDeterminatedLock_ = new ObjectRef<bool>(true);

				// check if any child has been locked on
				foreach( INode childNode_ in node.Nodes ) 
				{
					// The callback can clear the flag to stop the walk at the first child it locks
					// on. Every child must implement IDeterminatedNode, or the cast throws.
					childsSender((IDeterminatedNode)childNode_, isDeterminatedLock_);
					if( !isDeterminatedLock_ ) 
						return;
				}
			}

			# endregion

            public bool CanStopRead
            {
                get
                {
                    return analyzing.Value;
                }
            }

            public override void StopRead()
            {
                lock (aborted)
                {
                    // The flag is only set here. It takes effect at the next progress callback,
                    // through CanContinue.
                    aborted.Value = true;
                }
            }

            #region Query

            /// <summary>
            /// Checks if analysis has been finished or aborted and returns true if the search can be continued or false if not.
            /// </summary>
            /// <param name="continue_">Indicates wether to continue analyzing</param>
            /// <returns>True if analysis has not been finished or aborted or false if the analysis has already been finished or aborted</returns>
            protected bool CanContinue(out bool continue_)
            {
                // Once the node is disposed, the analysis is told to stop on every callback.
                if (node.IsDisposed)
                {
                    continue_ = false;
                    return false;
                }

                lock (aborted)
                {
                    if (aborted)
                    {
                        continue_ = false;
                        // The abort flag is consumed when it is seen, so a later read on the same
                        // reader starts out not aborted.
                        aborted.Value = false;
                        return false;
                    }
                }

                continue_ = true;
                return true;
            }

            private void enumObserver_Progress(long current, long maximum, ref bool continue_)
            {
                if (CanContinue(out continue_))
                {
                    // Progress is reported only while continuing. The callback that observes the
                    // abort sends no final update.
                    node.OnProgress(GetProgress(current));
                }
            }

            private string[] GetProgress(long current)
            {
                // The three entries are the header, an empty middle field, and the current value
                // with a percent sign, for example 42 gives "42 %".
                return new string[3]
	            {
		            analyzingProcessStr,
		            "",
                    string.Format("{0} %", current )
	            };
            }

            #endregion
        }

		#endregion
    }
}
