/*
 * Parameterless callback type; it passes no result data to its handlers.
 */
namespace LanneTra.Tasks.Helpers
{
    public delegate void ManySearchResultDelegate();
}
