/*
 * Byte-backed choice between text search (0) and hex search (1).
 */
namespace LanneTra.Tasks.Helpers
{
    public enum SearchTypesEnum : byte
    {
        TextSearch,
        HexSearch
    }
}
