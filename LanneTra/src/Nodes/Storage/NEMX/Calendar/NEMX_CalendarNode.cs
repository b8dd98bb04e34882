using System;

namespace LanneTra.Nodes.Storage.NEMX.Calendar
{
    using LanneTra.NativeWrappers;
    using LanneTra.NodesLogic;

    /// <summary>
    /// Calendar folder in a mail store; it differs from the base folder node only in its icon.
    /// </summary>
    [NodeType("SkipItem")]
    [NodeType("NEMX")]
    public class NEMX_CalendarNode : NEMX_FolderNode
    {
        public class NEMX_CalendarNodeNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(NodesLogic.INode parent, NativeWrappers.StorageWrapper storage)
            {
                return new NEMX_CalendarNode(parent, storage);
            }
        }

        public NEMX_CalendarNode(INode parent, StorageWrapper storage)
            : base(parent, storage)
        {
        }

        public override String IconName
        {
            get
            {
                return "mailcalendar";
            }
        }
    }
}
