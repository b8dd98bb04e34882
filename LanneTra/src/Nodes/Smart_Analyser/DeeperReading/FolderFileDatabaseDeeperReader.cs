namespace LanneTra.Nodes.Smart_Analyser.DeeperReading
{

	
	using LanneTra.Nodes.Storage;
	using LanneTra.NodesLogic;

	public class FolderFileDatabaseDeeperReader : IDeeperReader
	{
		public INodeCollection ReadDeeperNodes(INode owner, StorageNode storageNode)
		{
			return ReadFolderFileDatabaseNodes (owner, storageNode);
		}

		public static INodeCollection ReadFolderFileDatabaseNodes(INode owner, StorageNode storageNode)
		{
			// File nodes are read as single-file databases and virtual folder mounters as folder
			// databases; any other node yields null, which callers treat as no children.
			if(storageNode is StorageFileNode)
			{
				return FileDatabaseDeeperReader.ReadFileDatabaseNodes(owner, storageNode);
			}
			else if(storageNode is IVirtualFolderMounter)
			{
				return FolderDatabaseDeeperReader.ReadFolderDatabaseNodes(owner, storageNode);
			}
			
			return null;
		}
	}
}
