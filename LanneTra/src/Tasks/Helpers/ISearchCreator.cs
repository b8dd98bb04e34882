/*
 * Builds a search processor from either a single node or a node collection.
 */
namespace LanneTra.Tasks.Helpers
{
    using LanneTra.NodesLogic;

    public interface ISearchCreator
    {
        ISearchProcessor Create(INode node);
        ISearchProcessor Create(INodeCollection nodes);
    }
}
