/*
 * Event callback types: processor only, processor with a bool flag, or a list of added results.
 */
namespace LanneTra.Tasks.Helpers
{
    public delegate void SearchProcessorDelegate(ISearchProcessor searchProcessor);
    public delegate void SearchProcessorFlagDelegate(ISearchProcessor searchProcessor, bool flag);
    public delegate void SearchResultDelegate(System.Collections.Generic.List<SearchResultData> addedResults);
}
