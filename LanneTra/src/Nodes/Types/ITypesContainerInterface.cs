using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Types
{
    internal interface ITypesContainerInterface: INode
    {
        /// <summary>
        /// isUnallocated selects the group for unallocated space instead of the regular one.
        /// </summary>
        TypesGroupNode GetGroupNodeById(int id, bool isUnallocated);
    }
}
