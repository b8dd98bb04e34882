/*
 * Represents a file in an NFS or FS storage as a tree node. The constructor asks the model for a
 * native icon and falls back to "unknown". ProcessStream captures the file attributes and path as
 * the storage reports them, and those values then drive the node's colour, its attribute
 * properties and the FilePath used by filters. The nested generator lets the storage node factory
 * create this node type.
 */
using System;
using System.Drawing;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Parsers;
using LanneTra.Utils;
using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes.Storage.NFS
{
	[NodeType("NFS")]
	[NodeType("FS")]
	public class NFSFileNode : DetectingFileNode, IFilePath
	{
		private string iconName = null;
		private uint attr;
		private string filePath = "";

		public NFSFileNode(INode parent, StorageWrapper storage): base (parent, storage)
		{
			try
			{
				// Only network, thread-abort and abort-reading exceptions leave the constructor.
				// Unsupported and not-found errors are ignored silently, and any other error is
				// passed to the model's handler; in all three cases the icon falls back to
				// "unknown".
				iconName = Model.Model.MainModel.DoAddNativeImage(this.Storage);
			}
			catch(NotSupportedNativeException)
			{
			}
			catch(NotFoundException)
			{
			}
			catch(GeneralNetworkNativeException)
			{
				throw;
			}
			catch(System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch(AbortReadingException)
			{
				throw;
			}
			catch(Exception ex)
			{
				Model.Model.MainModel.OnProcessException(ex);
			}
			if(iconName == null)
			{
				iconName = "unknown";
			}
		}
	
		/// <summary>
		/// The base class's icon wins unless it is "unknown", in which case the native icon chosen
		/// at construction is used.
		/// </summary>
		public override string IconName
		{
			get
			{
				if(base.IconName == "unknown")
					return iconName;
				else
					return base.IconName;
			}
		}
	
		public override Color Color
		{
			get
			{
				// Uses the configured compressed colour only when bit 0x800 of the stored
				// attributes is set and indexResult is null; otherwise the base colour applies.
				if((attr & 0x800u)>0 && indexResult == null)
					return Model.Model.MainModel.Config.CompressedItemColor;
				else
					return base.Color;
			}
		}

		internal override string PropertyResourcePrefics
		{
			get { return "Properties.NFS."; }
		}

		internal override string DefaultPropertyCategory
		{
			get { return resourceManager.GetHeader("Properties.Category.NFS"); }
		}

		/// <summary>
		/// Ignores the requested category and files every property under the node's own name.
		/// </summary>
		protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
		{
			return base.CreatePropertySpec(propertyName, this.name, val);
		}

		protected override void ProcessStream(IStreamValue stream)
		{
			if(stream.Name == "file_attributes")
			{
				// Kept in a field for the Color check and also expanded into attribute entries in
				// the property bag.
				uint attr = (uint)stream.Value;
				this.attr = attr;
				FileAttributesParser.AddToPropertyBag(attr, propertyBag, resourceManager.GetHeader("Nodes.Properties.Category.FileAttributes"), false);
			}
			else if(stream.Name == "file_path")
			{
				// Stored for FilePath; it stays "" until the storage reports a path.
				filePath = stream.Value.ToString();
			}
			else
				base.ProcessStream(stream);
		}

		public override bool IsContainer
		{
			get
			{
				return true;
			}
		}

		public string FilePath
		{
			get
			{
				return filePath;
			}
		}

		public bool IsFile
		{
			get
			{
				return true;
			}
		}
		public class NFSFileNodeGenerator : IStorageNodeGenerator
		{
			#region IStorageNodeGenerator Members

			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new NFSFileNode(parent, storage);
			}
			#endregion
		}
	}
}
