/*
 * Treats an NTFS trash folder as a folder node with its own icon, with VFM disabled, and with a
 * reader whose progress text refers to building trash paths.
 */
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

using dorlafen.Interfaces;


namespace LanneTra.Nodes.Storage.NTFS
{
    [NodeType("FS")]
	[NodeType("NTFS")]
	public class NTFSTrashNode : NTFSFolderNode
	{
		static protected string strBuildingTrashPathes = resourceManager.GetHeader( "Nodes.BuildingTrashPathes");

		public NTFSTrashNode(LanneTra.NodesLogic.INode parent, StorageWrapper storage) : base(parent, storage)
		{
		}

		protected override LanneTra.NodesLogic.IReader CreateReader()
		{
			return new NTFSTrashNodeReader(this);
		}

        public class NTFSTrashNodeGenerator : LanneTra.NodesLogic.IStorageNodeGenerator
        {
            #region IStorageNodeGenerator Members

            public LanneTra.NodesLogic.StorageNode CreateNode(LanneTra.NodesLogic.INode parent, StorageWrapper storage)
            {
                return new NTFSTrashNode(parent, storage);
            }

            #endregion
        }

        internal class NTFSTrashNodeReader : NTFSFolderNodeReader
		{
			public NTFSTrashNodeReader (LanneTra.NodesLogic.StorageNode storageNode) : base (storageNode)
			{
			}
			/// <summary>
			/// When maximum is zero, the raw current value is shown as the percent under the
			/// generic processing header. Otherwise the percentage is 100*current/maximum in long
			/// arithmetic, truncated, so current 25 and maximum 200 give "12 %".
			/// </summary>
			protected override string[] CreateProgress(long current, long maximum)
			{
				if (maximum == 0)
					return new string[]{	strProcessingItems,
											"",
											string.Format( "{0} %", current)};
				else
					return new string[]{	strBuildingTrashPathes,
											"",
											string.Format( "{0} %",(int) (100*current/maximum) )};
			} 
		}

		public override string IconName
		{
			get { return "trash"; } 
		}

		/// <summary>
		/// Returns false for this node, overriding the folder base.
		/// </summary>
		public override bool AllowVFM
		{
			get { return false; } 
		}

	}
}
