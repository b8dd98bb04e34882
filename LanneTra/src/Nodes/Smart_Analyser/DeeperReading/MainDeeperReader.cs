namespace LanneTra.Nodes.Smart_Analyser.DeeperReading
{
	using System.Collections.Generic;

	using P2CTypes;
	using LanneTra.NativeWrappers;
	using LanneTra.Nodes;
	using LanneTra.NodesLogic;
	
	/// <summary>
	/// Picks the reader that expands a detected item into child nodes, keyed by its data type.
	/// </summary>
	public sealed class MainDeeperReader
	{
		private MainDeeperReader() { }

		private static Dictionary<DataType, IDeeperReader> deeperReadersMap;

		static MainDeeperReader()
		{
			// The map doubles as the lock object in ReadDeeperNodes, so it has to exist before any
			// reader is registered.
			deeperReadersMap = new Dictionary<DataType, IDeeperReader>();
			HookDataTypesWithDeeperReaders();
		}

		public static INodeCollection ReadDeeperNodes(DataType dataType, INode owner, StorageNode storageNode)
		{
			// The lock covers both the lookup and the lazy insert, since two threads could
			// otherwise add the same missing type and Add would throw on the duplicate key. The
			// read itself also runs under this lock, so deeper reads of all types are serialised.
			lock (deeperReadersMap)
			{
				IDeeperReader advancedReader = null;
				// Types with no registration get a SimpleDeeperReader, cached so later calls reuse
				// it.
				if (!deeperReadersMap.TryGetValue(dataType, out advancedReader))
				{
					// Use a default IDeeperReader instance.
					advancedReader = new SimpleDeeperReader();
					deeperReadersMap.Add(dataType, advancedReader);
				}

				return advancedReader.ReadDeeperNodes(owner, storageNode);
			}
		}
		
		private static void RegisterDeeperReader(DataType dataType, IDeeperReader advancedReader)
		{
			// Add throws on a duplicate key, so each data type may be registered only once.
			deeperReadersMap.Add(dataType, advancedReader);
		}
		
		private static void HookDataTypesWithDeeperReaders()
		{
			RegisterDeeperReader(DataType.Aol, new FileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Eudora, new FolderFileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Exchange, new FileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.GroupWise, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.LotusNotes, new FileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.WinMail, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.OutlookExpress, new FolderFileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Outlook, new FileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.PocoMail, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.TheBat, new FolderFileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Thunderbird, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Icq1999, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Icq2003, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Icq_6, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Icq_7, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Miranda, new FileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Msn, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Skype, new FolderFileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Trillian, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Yahoo, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Chrome, new FolderDatabaseDeeperReader());
			RegisterDeeperReader(DataType.Firefox, new FolderFileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.InternetExplorer, new FileDatabaseDeeperReader());
			RegisterDeeperReader(DataType.MyDocuments, new SimpleDeeperReader());
			RegisterDeeperReader(DataType.RecentlyFiles, new SimpleDeeperReader());
		}
	}
}
