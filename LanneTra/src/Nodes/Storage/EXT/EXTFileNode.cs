/*
 * File node for EXT file systems that extends DetectingFileNode with EXT property names and
 * categories. A stream named file_attributes has its value kept as a raw number and expanded into
 * the property bag by AttributesParser. Every other stream goes to the base handling. For the grid
 * it provides a shared sorting value creator and no property column names.
 */
using System.Collections.Generic;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes.Storage.EXT {
	/// <summary>
	/// Реализует FS ноду для файла
	/// </summary>
	[NodeType("EXT"), NodeType("FS")]
    public class EXTFileNode : DetectingFileNode, IGridNode
    {
		/// <summary>
		/// Shared by all instances and created once with the EXTFileNode type.
		/// </summary>
		private static GenSortingValueCreator<EXTFolderNode> soringValueCreator = new GenSortingValueCreator<EXTFolderNode>(typeof(EXTFileNode));
		
		
		public EXTFileNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

        public class EXTFileNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new EXTFileNode(parent, storage);
            }
        }

		/// <summary>
		/// Holds the raw value of the most recent file_attributes stream.
		/// </summary>
		private uint attr;

		internal override string PropertyResourcePrefics
		{
			get
			{
				return "Properties.EXT.";
			}
		}

		protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
		{
			return base.CreatePropertySpec(propertyName, name, val);
		}

		internal override string DefaultPropertyCategory
		{
			get { return resourceManager.GetHeader("Properties.Category.EXT"); }
		}
		protected override void GetPropertyValue(object sender, PropertySpecEventArgs e)
		{
			base.GetPropertyValue(sender, e);
		}

		protected override void ProcessStream(IStreamValue stream)
		{
			if (stream.Name == "file_attributes")
			{
				// The unboxing cast needs the stream value to be a boxed uint; any other boxed
				// type throws InvalidCastException.
				uint val = (uint)stream.Value;
				attr = val;
				AttributesParser.AddToPropertyBag(val, propertyBag);
			}
			else
				base.ProcessStream(stream);
		}

		public ISortingValueCreator SortingValueCreator
		{
			get
			{
				return soringValueCreator;
			}
		}

		/// <summary>
		/// Returns null, so this node supplies no extra property columns.
		/// </summary>
		public IEnumerable<string> PropertiesColumnsNames
		{
			get
			{
				return null;
			}
		}
	}
}
