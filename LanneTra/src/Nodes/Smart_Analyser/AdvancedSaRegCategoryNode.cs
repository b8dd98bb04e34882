/*
 * A registry category node that groups root storage nodes built from a list of StorageWrapper
 * objects. The constructor makes a storage node for each wrapper through the model's factory.
 * Reading wraps each root storage node in an SARootNode with a running column number.
 * DeterminatedRead lets a caller walk the children one at a time and stop early. Dispose disposes
 * the storage nodes before the base class.
 */
using System;

using dorlafen.Interfaces;
using LanneTra.NodesLogic;
using UtilsLib;
using UtilsLib.Generic;
using LanneTra.NativeWrappers;
using LanneTra.Model;
using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes.Smart_Analyser
{
	[NodeType("AdvancedSA")]
	public class AdvancedSaRegCategoryNode : CheckableNode, ICallInsertRemove, IDeterminatedNode
	{
		private INodeCollection rootStorageNodes = new INodeCollection();

		
		#region All Detected nodes reader class
		internal class AdvancedSaRegCategoryNodeReader : BaseContainerNodeReader
		{
			public AdvancedSaRegCategoryNodeReader(BaseContainerNode node) : base(node)
			{	
			}

			#region to implement abstract class functions
			protected override void ReadNodes()
			{
				// The lock covers both building and adding, so other code that locks node.Nodes
				// never sees a partial list.
				lock (node.Nodes)
				{
					AdvancedSaRegCategoryNode currentOriginalNode = (AdvancedSaRegCategoryNode)this.node;
					INodeCollection rootStoragesNodes = new INodeCollection();
					int columnNum = 0;

					foreach (INode nodeToAdd in currentOriginalNode.SystemRootNodes)
					{
						#region-----Modifying address of each root node - ParentInCase

						// Column numbers follow list order, so the first root gets 0, the second
						// 1, and so on.
						rootStoragesNodes.Add(new SARootNode(this.node,nodeToAdd, columnNum++));
						
						#endregion
					}
					
					node.Nodes.AddRange(rootStoragesNodes);
					node.OnAddedChilds(rootStoragesNodes);
				}
			}

			public void DeterminatedRead(DeterminatedReadDelegate childsSender)
			{
				// The callback clears this shared flag to stop; with three children, clearing it
				// on the second skips the third.
				ObjectRef<bool> next = new ObjectRef<bool>(true);
				foreach (IDeterminatedNode childNode in node.Nodes)
				{
					childsSender(childNode, next);
					if (!next)
					{
						break;
					}
				}
			}

			#endregion

		}
		#endregion

		public AdvancedSaRegCategoryNode(INode parent, System.Collections.Generic.List<StorageWrapper> rootStorages) : base(parent)
		{
			foreach (StorageWrapper storage in rootStorages)
			{ 
				using (DisposeGuard<StorageWrapper> storageGuard = new DisposeGuard<StorageWrapper>(storage))
				{
					StorageNode storageNode =
						Model.Model.MainModel.StorageNodeFactory.CreateNode(storage.StorageType, this, storage);
					storageGuard.Release();//Now the node is responsible for storage lifetime
					// The collection owns the node from here on, and Dispose releases it.
					rootStorageNodes.Add(storageNode);
				}
			}
		}

		public INodeCollection SystemRootNodes
		{
			get
			{
				return rootStorageNodes;
			}
		}

		public override NodeCategory Category
		{
			get { return NodeCategory.Case; }
		}

		public override string Name
		{
			get
			{
				return resourceManager.GetHeader("Nodes.AdvancedSaRegistry");
			}
		}


		public override string IconName
		{
			get
			{
				return "registry";
			}
		}

		public override UtilsLib.PropertyUtils.PropertyBag PropertyBag
		{
			get
			{
				// A new empty bag is returned on each call, so nothing set on it is kept.
				return new UtilsLib.PropertyUtils.PropertyBag();
			}
		}

		protected override IReader CreateReader()
		{
			return new AdvancedSaRegCategoryNodeReader(this);
		}

		public override void Dispose()
		{
			// Each root storage node is cast to IDisposable, so every entry must implement it.
			foreach (INode rootStorageNode in rootStorageNodes)
				((IDisposable)rootStorageNode).Dispose();
			
			base.Dispose();
		}


		#region IDeterminatedNode Members

		public void DeterminatedRead(DeterminatedReadDelegate childsSender)
		{
			// The reader is created and read once under the lock, so concurrent callers share one
			// read; the walk itself runs outside the lock.
			lock (synchNodesReaded)
			{
				if (reader == null)
				{
					reader = CreateReader();
					reader.Read();
				}
			}
			((AdvancedSaRegCategoryNodeReader)reader).DeterminatedRead(childsSender);
		}

		#endregion
	}
}
