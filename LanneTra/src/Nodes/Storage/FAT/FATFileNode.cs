/*
 * Represents one FAT file in the node tree and reuses FATFolderNode's cluster-chain helpers, so
 * the chain shows as an expandable list in the property grid. The constructor marks the chain
 * property expandable, GetPropertyValue replaces its text with a ClusterChain object, and
 * ProcessStream turns the file_attributes stream into attribute properties.
 */
using System.Collections.Generic;
using LanneTra.NodesLogic;
using UtilsLib;
using UtilsLib.PropertyUtils;
using LanneTra.Model;
using System.ComponentModel;
using LanneTra.NativeWrappers;
using LanneTra.Utils;








namespace LanneTra.Nodes.Storage.FAT
{
	/// <summary>
	/// Нода файла файловой системы FAT.
	/// </summary>
	[NodeType("FS")]
	[NodeType("FAT")]
	public class FATFileNode : DetectingFileNode, IGridNode
	{
		#region Sorting nodes
		public ISortingValueCreator SortingValueCreator { get { return soringValueCreator;} }
		/// <summary>
		/// Shared by every file node; built once for the FATFileNode type.
		/// </summary>
		private static FATSoringValueCreator soringValueCreator = new FATSoringValueCreator(typeof(FATFileNode));
		#endregion Sorting nodes

		#region IGridNode Members
		// сие требуется для работы Grid-Представления
		public IEnumerable<string> PropertiesColumnsNames { get { return null; } }
		#endregion IGridNode Members

		public class FATFileNodeGenerator: IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new FATFileNode(parent, storage);
			}
		}

		public FATFileNode(INode parent, StorageWrapper storage) : base(parent, storage)
		{
			// Runs after the base constructor, so the chain property must already be in
			// propertyBag for it to be marked expandable.
			FATFolderNode.FixClusterChainProperty(propertyBag);
		}

		internal override string PropertyResourcePrefics { get { return "Properties.FAT."; } }

		protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
		{
			return base.CreatePropertySpec(propertyName, name, val);
		}
		// Имя категории свойств 
		internal override string DefaultPropertyCategory { get { return resourceManager.GetHeader("Properties.Category.FAT"); } }

		protected override void GetPropertyValue(object sender, PropertySpecEventArgs e)
		{
			base.GetPropertyValue(sender, e);
			// Runs after the base has filled the value, so it sees the chain text and can replace
			// it.
			FATFolderNode.CheckClusterChainProperty(e);
		}

		protected override void ProcessStream(IStreamValue stream)
		{
			if (stream.Name == "file_attributes")
			{
				// The stream value must be a boxed uint; any other type throws
				// InvalidCastException here.
				uint attributes = (uint)stream.Value;
				FileAttributesParser.AddToPropertyBag(attributes, propertyBag, resourceManager.GetHeader("Nodes.Properties.Category.FileAttributes"), true);
			}
			else
				base.ProcessStream(stream);
		}

	}
}
