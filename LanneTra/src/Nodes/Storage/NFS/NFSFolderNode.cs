/*
 * Models a folder on an NFS share as a storage node. ProcessStream records the folder's
 * attributes, path and disk flag from incoming streams, and the attribute bits drive the display
 * color. A custom reader reorders loaded children so folders come before other nodes. Static
 * tables give the grid its localized column headers and a shared sorting value creator, exposed
 * through IGridNode.
 */
using System.Collections.Generic;
using System.Drawing;


using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;


namespace LanneTra.Nodes.Storage.NFS
{
	[NodeType( "FS" )]
	[NodeType( "FSFolder" )]
	[NodeType( "NFS" )]
	public class NFSFolderNode : FileCounterNode, IFilePath, IGridNode, IFolderDisk
	{
		internal static GenSortingValueCreator<NFSFolderNode> soringValueCreator = new GenSortingValueCreator<NFSFolderNode>( typeof( NFSFolderNode ) );

		private static string[] propertiesNames =
		{
			"creation_time",
			"last_access_time",
			"last_change_time",
			"last_modification_time",
			"allocated_length",
			"size"
		};

		private const uint FileAttributeCompressed = 0x800;

		internal static List<string> propertiesColumnsNames = new List<string>();
		private string filePath = "";

		private uint attr;

		private bool isFolderDisk = false;

		static NFSFolderNode()
		{
			foreach( string propertyName in propertiesNames )
				propertiesColumnsNames.Add( resourceManager.GetHeader( "Properties.NFS." + propertyName ) );
		}

		public NFSFolderNode( INode parent, StorageWrapper storage )
			: base( parent, storage )
		{
		}
		public NFSFolderNode( INode parent, StorageWrapper storage, Connection connection )
			: base( parent, storage )
		{
			// Stored in the inherited connection field after the base constructor has run.
			this.connection = connection;
		}

		protected override IReader CreateReader()
		{
			return new NFSFolderNodeReader( this );
		}

		/// <summary>
		/// Stable partition under a lock on the collection: folders keep their relative order and
		/// go first, then everything else. Example: [file a, folder B, file c, folder D] becomes
		/// [B, D, a, c].
		/// </summary>
		internal static void SortNodes( INodeCollection nodes )
		{
			INodeCollection foldersNodes, otherNodes;
			lock( nodes )
			{
				foldersNodes = new INodeCollection();
				otherNodes = new INodeCollection();
				foreach( INode currentNode in nodes )
				{
					if( currentNode is NFSFolderNode )
						foldersNodes.Add( currentNode );
					else
						otherNodes.Add( currentNode );
				}
				// Clearing and refilling happen inside the lock, so no other holder of that lock
				// sees a half-rebuilt list.
				nodes.Clear();
				nodes.AddRange( foldersNodes );
				nodes.AddRange( otherNodes );
			}
		}

		public class NFSFolderNodeGenerator : IStorageNodeGenerator
		{
			public StorageNode CreateNode( INode parent, StorageWrapper storage )
			{
				return new NFSFolderNode( parent, storage );
			}
		}

		internal class NFSFolderNodeReader : StorageFolderNode.StorageFolderNodeReader
		{
			public NFSFolderNodeReader( StorageNode storageNode )
				: base( storageNode )
			{
			}

			protected override void SortNodes()
			{
				// Reorders the children the base reader has loaded, using the shared static
				// SortNodes.
				NFSFolderNode.SortNodes( node.Nodes );
			}
		}

		public override System.Drawing.Color Color
		{
			get
			{
				// Index checkpoint membership wins over compression; with attr 0x810 the 0x800 bit
				// is set, so an unindexed folder shows the compressed color.
				if( BelongsToIndexCheckpoint )
					return Model.Model.MainModel.Config.IndexedItemColor;
				if( ( attr & FileAttributeCompressed ) > 0 )
					return Model.Model.MainModel.Config.CompressedItemColor;
				return Model.Model.MainModel.Config.DefaultItemColor;
			}
		}

		internal override string PropertyResourcePrefics
		{
			get
			{
				return "Properties.NFS.";
			}
		}
		internal override string DefaultPropertyCategory
		{
			get
			{
				return resourceManager.GetHeader( "Properties.Category.NFS" );
			}
		}

		protected override UtilsLib.PropertyUtils.PropertySpec CreatePropertySpec( string propertyName, string category, object val )
		{
			// The incoming category is ignored and the node's name is passed in its place, so
			// properties created here are grouped under the folder's name.
			return base.CreatePropertySpec(
				propertyName,
				name,
				val
			);
		}

		protected override void ProcessStream( IStreamValue stream )
		{
			if( stream.Name == "file_attributes" )
			{
				uint val = (uint)stream.Value;
				// The raw attribute word is kept for Color and is also expanded into the property
				// bag under the file-attributes category.
				attr = val;
				Utils.FileAttributesParser.AddToPropertyBag(
					val,
					propertyBag,
					LanneTra.NodesLogic.BaseContainerNode.resourceManager.GetHeader( "Nodes.Properties.Category.FileAttributes" ),
					false
				);
			}
			else if( stream.Name == "folder_name" )
            {
                filePath = stream.Value.ToString();
			}
			else if( stream.Name == "is_disk" )
                isFolderDisk = (bool)stream.Value;
            else
                base.ProcessStream( stream );
		}

		public string FilePath
		{
			get { return filePath; }
		}

		public bool IsFile
		{
			get 
			{ 
				return false; 
			}
		}

		public new ISortingValueCreator SortingValueCreator
		{
			get
			{
				return soringValueCreator;
			}
		}

		public new IEnumerable<string> PropertiesColumnsNames
		{
			get
			{
				return propertiesColumnsNames;
			}
		}

		public bool IsFolderDisk
		{
			// Set only from the "is_disk" stream; false until such a stream arrives.
			get { return isFolderDisk; }
		}

	}
}
