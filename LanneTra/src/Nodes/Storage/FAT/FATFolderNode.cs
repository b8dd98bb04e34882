/*
 * Represents a FAT folder node and holds the static helpers that FAT file nodes share with it. The
 * static constructor turns a fixed list of FAT field keys into localized grid column names. Its
 * reader sorts children so that folders come before everything else. The cluster_chain property
 * arrives as text of hexadecimal cluster numbers: FixClusterChainProperty marks it expandable, and
 * CheckClusterChainProperty replaces its value with a ClusterChain, a property bag with one
 * numbered entry per cluster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilsLib;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;


using System.IO;
using System.Text.RegularExpressions;
using System.ComponentModel;
using UtilsLib.PropertyUtils;
using LanneTra.Utils;




namespace LanneTra.Nodes.Storage.FAT
{
	[NodeType("FAT")]
	[NodeType("FSFolder")]
	[NodeType("FS")]
	public class FATFolderNode : FileCounterNode, IGridNode
	{
		/// <summary>
		/// Shared by every folder node; built once for the FATFolderNode type.
		/// </summary>
		internal static FATSoringValueCreator soringValueCreator = new FATSoringValueCreator(typeof(FATFolderNode));

		public ISortingValueCreator SortingValueCreator { get { return soringValueCreator; } }




		#region IGridNode Members
		// сие требуется для работы Grid-Представления
		static string[] propertiesNames = new string[] {"short_name", "long_name", "size", "allocated_size",
			"creation_time", "last_access_time", "last_modification_time", "is_deleted", "cluster", "check_sum", "cluster_chain" };
		/// <summary>
		/// Filled by the static constructor in the order of propertiesNames. Field initializers run
		/// before the static constructor body, so propertiesNames is already set.
		/// </summary>
		internal static List<string> propertiesColumnsNames = new List<string>();
		/// <summary>
		/// Localized header that identifies the chain property by name. strClusterChainItem is a
		/// format that receives a 1-based item number.
		/// </summary>
		static string strClusterChain = resourceManager.GetHeader("Properties.FAT.cluster_chain");
		static string strClusterChainItem = resourceManager.GetHeader("Properties.FAT.cluster_chain_item");
		static Regex reDigits = new Regex(@"\d+");
		public IEnumerable<string> PropertiesColumnsNames { get { return propertiesColumnsNames; } }

		static FATFolderNode()
		{
			foreach (string prop in propertiesNames)
			{
				string val = resourceManager.GetHeader("Properties.FAT." + prop);
				propertiesColumnsNames.Add(val);
			}
		}
		#endregion IGridNode Members

		public class FATFolderNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new FATFolderNode(parent, storage);
			}
		}

		public FATFolderNode(INode parent, StorageWrapper storage)
			: base(parent, storage)
		{
			FixClusterChainProperty(propertyBag);
		}

		protected override IReader CreateReader()
		{
			return new FATFolderNodeReader(this);
		}

		#region FileCounterNode member implementation

		// Префикс ключа ресурса, добавляемый к имени каждого поля
		internal override string PropertyResourcePrefics { get { return "Properties.FAT."; } }
		// Имя категории свойств 
		internal override string DefaultPropertyCategory { get { return resourceManager.GetHeader("Properties.Category.FAT"); } }

		protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
		{
			return base.CreatePropertySpec(propertyName, name, val);
		}

		protected override void GetPropertyValue(object sender, PropertySpecEventArgs e)
		{
			base.GetPropertyValue(sender, e);
			CheckClusterChainProperty(e);
		}

		protected override void ProcessStream(IStreamValue stream)
		{
			if (stream.Name == "file_attributes")
			{
				uint attributes = (uint)stream.Value;
				FileAttributesParser.AddToPropertyBag(attributes, propertyBag, resourceManager.GetHeader("Nodes.Properties.Category.FileAttributes"), true);
			}
			else
				base.ProcessStream(stream);
		}

		public override string IconName
		{
			get
			{
				// Storages whose type ends in /FreeSpace get the filesystem_free icon.
				if (storageType.EndsWith("/FreeSpace"))
				{
					return "filesystem_free";
				}
				else
					return base.IconName;
			}
		}

		#endregion FileCounterNode member implementation

		#region Sorting nodes
		// cluster_chain свойство требует дополнительной обработки: в левую колонку просто вставляется строка 
		// (а не список, так как список не имеет строкового представления). В правую - вставляется объект, 
		// тип которого перекрывает PropertyBag, что как раз и позволяет сделать дополнительную работу для представления свойств объекта.
		internal static void FixClusterChainProperty(PropertyBag propertyBag)
		{
			// Only the first property whose name matches the localized header is changed. The
			// added ExpandableObjectConverter lets the grid expand the ClusterChain value.
			foreach (PropertySpec property in propertyBag.Properties)
			{
				if (property.Name == strClusterChain)
				{
					List<Attribute> attribs = new List<Attribute>(property.Attributes);
					attribs.Add(new System.ComponentModel.TypeConverterAttribute(typeof(ExpandableObjectConverter)));
					property.Attributes = attribs.ToArray();
					break;
				}
			}
		}

		internal class FATFolderNodeReader : FileCounterNode.FileCounterNodeReader
		{
			public FATFolderNodeReader(StorageNode storageNode) : base(storageNode) { }

			/// <summary>
			/// Replaces the base sort with the folder-first order.
			/// </summary>
			protected override void SortNodes() { FATFolderNode.SortNodes(node.Nodes); }
		}

		internal static void SortNodes(INodeCollection nodes)
		{
			lock (nodes)
			{
				// Splits the nodes into folders and everything else, keeping the original order
				// within each group. For file f1, folder d1, file f2, folder d2, the result is d1,
				// d2, f1, f2. The lock covers both the clear and the refill.
				INodeCollection first = new INodeCollection();
				INodeCollection second = new INodeCollection();
				foreach (INode node in nodes)
				{
					if (node is FATFolderNode)
						first.Add(node);
					else
						second.Add(node);
				}
				nodes.Clear();
				nodes.AddRange(first);
				nodes.AddRange(second);
			}
		}

		// тоже самое, что и  FixClusterChainProperty(propertyBag), только во время получения значения свойства для PropertyGrid
		internal static void CheckClusterChainProperty(PropertySpecEventArgs e)
		{
			// Any failure, such as a token that is not hex or a null value, goes to the main
			// model, and the value is left as received.
			try
			{
				if (e.Property.Name == strClusterChain)
				{
					string chainText = e.Value.ToString();
					// Split with no arguments splits on whitespace, and the empty tokens left by
					// repeated spaces are skipped. Each token is parsed as hexadecimal, so "1A 1B
					// 2" gives 26, 27 and 2.
					string[] clusTokens = chainText.Split();
					List<long> vals = new List<long>();
					foreach (string token in clusTokens)
					{
						if (token != "")
							vals.Add(Convert.ToInt64(token, 16));
					}
					ClusterChain chain = new ClusterChain(vals);
					e.Value = chain;
				}
			}
			catch (Exception ex) 
			{ Model.Model.MainModel.OnProcessException(ex); }
		
		}

		public class ClusterChain : PropertyBag, IComparable
		{
			List<long> vals;

			public ClusterChain(List<long> vals)
			{
				this.vals = vals;
				PropertySpec realProp = null;
				// Adds one long property per cluster, named through strClusterChainItem with
				// numbers starting at 1.
				for(int i=0; i<vals.Count; i++)
				{
					realProp = new PropertySpec(String.Format(strClusterChainItem, i + 1), typeof(long));
					Properties.Add(realProp);
				}
			}

			public override string ToString()
			{
				return String.Format("{0} ({1})", strClusterChain, vals.Count);
			}

			protected override void OnGetValue(PropertySpecEventArgs e)
			{
				// The first run of digits in the property name is taken as the 1-based index, so
				// the item numbered 3 reads vals[2].
				Match m = reDigits.Match(e.Property.Name);
				if(m.Success)
				{
					int index = int.Parse(m.Value) - 1;
					e.Value = vals[index];
				}
			}

			#region IComparable Members

			public int CompareTo(object obj)
			{
				ClusterChain chain = obj as ClusterChain;
				if(chain != null)
				{
					// Compares only the common prefix, so [5, 7] against [5, 7, 9] gives 0. An
					// argument that is not a ClusterChain is compared by string form.
					int len = Math.Min(vals.Count, chain.vals.Count);
					for(int i=0; i<len; i++)
					{
						if (vals[i] > chain.vals[i])
							return 1;
						else
							if (vals[i] < chain.vals[i])
								return -1;
					}
					return 0;
				}
				return ToString().CompareTo(obj.ToString());
			}
			#endregion

			#region
			public override bool Equals(object obj)
			{
				if (obj == null)
					return false;
				// Equality is by string form, which holds only the header and the count, so any
				// two chains of the same length are equal.
				return ToString().Equals(obj.ToString());
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			#endregion
		}
		#endregion Sorting nodes

	}
}
